// Part of the plain stand-in for the sprite UI toolkit: one panel transition, a set of timed animations.
using UnityEngine;

[System.Serializable]
public class EZTransition
{
	public EZAnimation.ANIM_TYPE[] animationTypes = { EZAnimation.ANIM_TYPE.Translate };
	public AnimParams[] animParams = { new AnimParams() };

	/// <summary>The transition ends when its last animation does.</summary>
	internal float Duration
	{
		get
		{
			float end = 0f;
			foreach (AnimParams p in animParams)
			{
				end = Mathf.Max(end, p.delay + p.duration);
			}
			return end;
		}
	}
}
