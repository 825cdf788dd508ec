// Part of the plain stand-in for the sprite UI toolkit: the settings of one animation in a transition.
using UnityEngine;

[System.Serializable]
public class AnimParams
{
	public EZAnimation.ANIM_MODE mode = EZAnimation.ANIM_MODE.To;
	public Vector3 vec;
	public Vector3 vec2;
	public float delay;
	public float duration = 0.3f;
}
