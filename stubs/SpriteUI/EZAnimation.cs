// Part of the plain stand-in for the sprite UI toolkit: the animation kinds a transition is made of.
public static class EZAnimation
{
	public enum ANIM_MODE
	{
		To,
		FromTo
	}

	public enum ANIM_TYPE
	{
		Translate,
		TranslateScreen
	}
}
