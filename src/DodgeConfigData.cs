/*
 * Serialized dodge tuning: Delay before the sideways move, DodgeTime and Distance for the move,
 * BackDelay and BackTime for the return, and Rotate to keep the eye fixed so only the position
 * shifts. Times are seconds compared against Time.time.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DodgeConfigData
{
    public bool _rotate = false;
    public float _delay = 0.05f;
    public float _time = 0.2f;
    public float _distance = 1f;
    public float _backDelay = 0.1f;
    public float _backTime = 0.1f;

    public float Delay
    {
        get { return _delay; }
    }

    public float DodgeTime
    {
        get { return _time; }
    }

    public float Distance
    {
        get { return _distance; }
    }

    public float BackDelay
    {
        get { return _backDelay; }
    }

    public float BackTime
    {
        get { return _backTime; }
    }

    public bool Rotate
    {
        get { return _rotate; }
    }
}
