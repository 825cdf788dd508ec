/*
 * Serialized tuning for one damage reaction: the eye lift distance and time, the position
 * pull-back distance and time, and the shake to raise. Each time covers both the outward and
 * return halves.
 */
using UnityEngine;
using System;

[Serializable]
public class DamageConfigData
{
    public float _moveUpDistance = 0.5f;
    public float _moveUpTime = 0.3f;

    public float _moveBackDistance = 0.5f;
    public float _moveBackTime = 0.3f;

    public ShakeCameraBehaviour.ShakeConfig _shake;

    public float MoveUpDistance
    {
        get { return _moveUpDistance; }
    }

    public float MoveUpTime
    {
        get { return _moveUpTime; }
    }

    public float MoveBackDistance
    {
        get { return _moveBackDistance; }
    }

    public float MoveBackTime
    {
        get { return _moveBackTime; }
    }

    public ShakeCameraBehaviour.ShakeConfig Shake
    {
        get { return _shake; }
    }
}
