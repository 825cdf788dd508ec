using System;

/// <summary>
/// One special attack camera level: where it goes, how long it holds, and the return's motion profile.
/// </summary>
[Serializable]
public class SpecialAttackConfigData
{
	public CameraTransform TargetCamera;
	public float HoldPositionTime;
	public float MaxVel;
	public float Acceleration;
	public float Deceleration;
}
