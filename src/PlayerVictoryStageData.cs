/*
 * Holds the serializable settings for the player's victory sequence: three camera transforms,
 * camera speed values, a slow-down factor and time, several timing values and a light rotation.
 * Each public field has a read-only property. CamSpeed builds a fresh EasyInOut from the three
 * speed fields on every read.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerVictoryStageData
{
    public CameraTransform _victoryFromCamera;
    public CameraTransform _victoryToCamera;
    public CameraTransform _victoryLevelUpCamera;

    public CameraTransform VictoryFromCamera
    {
        get { return _victoryFromCamera; }
    }

    public CameraTransform VictoryToCamera
    {
        get { return _victoryToCamera; }
    }

    public CameraTransform VictoryLevelUpCamera
    {
        get { return _victoryLevelUpCamera; }
    }

    /// <summary>
    /// The defaults follow the order EasyInOut receives them in CamSpeed: max velocity, then
    /// acceleration, then deceleration.
    /// </summary>
    public float _cameraMaxVelocity = 0.2f;
    public float _cameraAcceleration = 0.1f;
    public float _cameraDeceleration = 0.1f;

    public EasyInOut CamSpeed
    {
        get { return new EasyInOut(_cameraMaxVelocity, _cameraAcceleration, _cameraDeceleration); }
    }

    /// <summary>
    /// Defaults for a new instance; the fields are public and serialized, so edited values replace
    /// them.
    /// </summary>
    public float _slowDownFactor = 0.4f;
    public float SlowDownFactor {
        get { return _slowDownFactor; }
    }

	public float _slowDownTime = 0.5f;    
    public float SlowDownTime {
        get { return _slowDownTime; }
    }

    public float _holdCameraTime = 1.00f;

    public float HoldCameraTime
    {
        get { return _holdCameraTime; }
    }

    public float _showVictoryTextFeedbackTime = 6.00f;

    public float ShowVictoryTextFeedbackTime
    {
        get { return _showVictoryTextFeedbackTime; }
    }

    public float _combatEndTime = 2.00f;

    public float CombatEndTime
    {
        get { return _combatEndTime; }
    }

    public float _delayPlayVictorySFX = 3.00f;

    public float DelayPlayVictorySFX
    {
        get { return _delayPlayVictorySFX; }
    }

    public Vector3 _lightRotation = Vector3.zero;

    public Vector3 LightRotation
    {
        get { return _lightRotation; }
    }

}
