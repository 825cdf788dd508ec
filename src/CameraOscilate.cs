using System;
using UnityEngine;

/// <summary>
/// A shake that swings the camera from side to side on a sine.
/// </summary>
[Serializable]
public class CameraOscilate : CameraShake
{
	public float Frequency = 20.0f;

	protected override Vector3 Offset(float amplitude)
	{
		return new Vector3(amplitude * Mathf.Sin(_elapsed * Frequency), 0.0f, 0.0f);
	}
}
