using System;
using UnityEngine;

/// <summary>
/// Defeat sequence camera and light settings; times are in seconds.
/// </summary>
[Serializable]
public class PlayerLostStageData
{
	public CameraTransform _lostCamera;

	public CameraTransform LostCamera
	{
		get { return _lostCamera; }
	}

	public float _cameraMaxVelocity = 0.2f;
	public float _cameraAcceleration = 0.1f;
	public float _cameraDeceleration = 0.1f;

	/// <summary>
	/// Rebuilt on every read from the three serialized fields, like PlayerVictoryStageData.CamSpeed.
	/// </summary>
	public EasyInOut CamSpeed
	{
		get { return new EasyInOut(_cameraMaxVelocity, _cameraAcceleration, _cameraDeceleration); }
	}

	public float _holdCameraTime = 1.00f;

	public float HoldCameraTime
	{
		get { return _holdCameraTime; }
	}

	public float _showLostTextFeedbackTime = 3.00f;

	public float ShowLostTextFeedbackTime
	{
		get { return _showLostTextFeedbackTime; }
	}

	public Vector3 _lightRotation = Vector3.zero;

	public Vector3 LightRotation
	{
		get { return _lightRotation; }
	}
}
