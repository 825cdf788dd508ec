using System;
using UnityEngine;

/// <summary>
/// A camera shake: once started, adds a decaying offset to the camera's position and eye each frame until its time runs out.
/// </summary>
[Serializable]
public class CameraShake
{
	public float Duration = 0.3f;
	public float Amplitude = 0.1f;

	protected float _elapsed;
	protected bool _active;

	public virtual void Shake()
	{
		_elapsed = 0.0f;
		_active = true;
	}

	public virtual void Update(CameraTransform localTransform, CameraTransform globalTransform)
	{
		if (!_active) return;

		_elapsed += Time.deltaTime;
		if (_elapsed >= Duration)
		{
			_active = false;
			return;
		}
		Vector3 offset = Offset(Amplitude * (1.0f - _elapsed / Duration));
		localTransform.Position += offset;
		localTransform.Eye += offset;
	}

	public virtual void StopBehaviour()
	{
		_active = false;
	}

	protected virtual Vector3 Offset(float amplitude)
	{
		return Vector3.zero;
	}
}
