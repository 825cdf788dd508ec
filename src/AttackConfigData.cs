/*
 * Holds serializable attack movement settings: forward distance and time, a wait, a move back, a
 * back-time factor and a camera shake id. The public fields are what gets serialized and edited,
 * while the properties give read-only access.
 */
using System;
using UnityEngine;

[Serializable]
public class AttackConfigData
{       
    public float MoveDistance
    {
        get
        {
            return _moveDistance;
        }
    }
	
	public float MoveTime
    {
        get
        {
            return _moveTime;
        }
	}
	
	public float WaitTime
    {
        get
        {
            return _waitTime;
        }
    }
    
    public float MoveBackDistance
    {
        get
        {
            return _moveBackDistance;
        }
    }
	
	public float MoveBackTime
    {
        get
        {
            return _moveBackTime;
        }
    }
    
    public float BackTimeMultiFactor
    {
        get
        {
            return _backTimeMultiFactor;
        }
    }

    public ShakeCameraBehaviour.ShakeConfig BackShake
    {
        get
        {
            return _backShake;
        }
    }

    /// <summary>
    /// With no initializer, _waitTime starts at 0 and _backShake at the enum's first member, NONE.
    /// </summary>
    public float _waitTime;
    public ShakeCameraBehaviour.ShakeConfig _backShake;
	
	public float _moveDistance = 0.5f;
	public float _moveTime = 0.3f;
	public float _moveBackDistance = 0.1f;
	public float _moveBackTime = 0.2f;
    public float _backTimeMultiFactor = 1.0f;
}
