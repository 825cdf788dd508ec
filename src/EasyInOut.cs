/*
 * _time starts at zero and only grows, so Reset is needed before every later run. Each Current
 * adds Time.deltaTime and returns the distance at the new time, so two calls in one frame advance
 * the run twice.
 */
using UnityEngine;

/// <summary>
/// Accelerates, cruises and brakes over a normalised distance of 1, advancing by the frame's time on each Current call.
/// </summary>
public class EasyInOut : Interpolation
{
	#region Fields
	private float _maxVelocity;
	private float _acceleration;
	private float _deceleration;
	private float _t1, _t2, _t3;
	private float _s1, _s2;
	private float _time;
	#endregion

	public EasyInOut(float maxVelocity, float acceleration, float deceleration)
	{
		_maxVelocity = maxVelocity;
		_acceleration = acceleration;
		_deceleration = deceleration;

		// Solves the phase lengths so the three distances add up to 1. With maxVelocity 1,
		// acceleration 4 and deceleration 4: t1 = 0.25, s1 = 0.125, t3 = 0.25, s3 = 0.125, so s2 =
		// 0.75, t2 = 0.75, and the run lasts 1.25 s.
		_t1 = _maxVelocity / _acceleration;
		_s1 = _acceleration * _t1 * _t1 / 2.0f;
		_t3 = _maxVelocity / _deceleration;
		float s3 = _maxVelocity * _t3 - _deceleration * _t3 * _t3 / 2.0f;
		_s2 = 1.0f - _s1 - s3;
		_t2 = _s2 / _maxVelocity;
	}

	public void Reset()
	{
		_time = 0.0f;
	}

	public float Current()
	{
		_time += Time.deltaTime;

		float s;
		if (_time < _t1)
		{
			s = _acceleration * _time * _time / 2.0f;
		}
		else if (_time < _t1 + _t2)
		{
			s = _s1 + _maxVelocity * (_time - _t1);
		}
		else if (_time < _t1 + _t2 + _t3)
		{
			float t = _time - _t1 - _t2;
			s = _s1 + _s2 + _maxVelocity * t - _deceleration * t * t / 2.0f;
		}
		else
		{
			s = 1.0f;
		}
		return Mathf.Clamp01(s);
	}
}
