using UnityEngine;

/// <summary>
/// Times the HUD fade that covers a combat restart. FadeOut starts it; FadeState is back to Idle once
/// _fadeTime has passed. Counted in unscaled time, so slow motion does not stretch it.
/// </summary>
public class HudFade : MonoBehaviour
{
	public enum State
	{
		Idle,
		FadeOut
	}

	public float _fadeTime = 0.5f;

	private State _fadeState = State.Idle;
	private float _fadeCurTime;

	public State FadeState
	{
		get { return _fadeState; }
	}

	public void FadeOut()
	{
		_fadeState = State.FadeOut;
		_fadeCurTime = 0.0f;
	}

	private void Update()
	{
		if (_fadeState == State.FadeOut)
		{
			if (!Mathf.Approximately(Time.timeScale, 0.0f))
			{
				_fadeCurTime += Time.deltaTime / Time.timeScale;
			}
			if (_fadeCurTime >= _fadeTime)
			{
				_fadeState = State.Idle;
			}
		}
	}
}
