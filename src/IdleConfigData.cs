using System;

/// <summary>
/// Idle camera sway: radii and the range its speed is rerolled in.
/// </summary>
[Serializable]
public class IdleConfigData
{
	public float RadiusXDistance;
	public float RadiusYDistance;
	public float MovementSpeedMin;
	public float MovementSpeedMax;
	public float CurrentSpeedTimeOut;
}
