/*
 * Each Current call adds _speed before Lerp clamps to 0..1, so speed 0.25 reaches 1 on the fourth
 * call.
 */
using UnityEngine;

public class Linear : Interpolation
{
	private float _progress;
	private float _speed;
	
	public Linear(float speed)
	{
		this._speed = speed;
	}
	
	public void Reset()
	{
		this._progress = 0.0f;
	}

    public float Current()
	{
		return Mathf.Lerp(0.0f, 1f, _progress+=_speed);
	}
}
