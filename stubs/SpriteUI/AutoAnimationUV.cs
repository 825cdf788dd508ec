// Part of the plain stand-in for the sprite UI toolkit: a looping UV frame animation (crowd), run on the engine clock.
using UnityEngine;

public class AutoAnimationUV : MonoBehaviour
{
	#region Fields
	public int frameCount = 1;
	public float framerate = 15f;
	public bool IsIdleAnimation;
	public bool Pause;

	private float _animTime;
	#endregion

	#region Properties
	public int CurFrame
	{
		get { return (int)(_animTime * framerate) % frameCount; }
	}
	#endregion

	#region Methods
	public void ResetAnimation()
	{
		_animTime = 0f;
	}

	private void Update()
	{
		if (Pause)
		{
			return;
		}
		_animTime += Time.deltaTime;
	}
	#endregion
}
