using System;
using UnityEngine;

/// <summary>
/// A shake that jitters the camera randomly.
/// </summary>
[Serializable]
public class CameraVibrate : CameraShake
{
	protected override Vector3 Offset(float amplitude)
	{
		return new Vector3(UnityEngine.Random.Range(-amplitude, amplitude), UnityEngine.Random.Range(-amplitude, amplitude), 0.0f);
	}
}
