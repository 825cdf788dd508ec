// Part of the plain stand-in for the sprite UI toolkit: a named frame animation of a sprite.
[System.Serializable]
public class UVAnimation
{
	public string name;
	public int frameCount;
	public float framerate = 15f;
	public bool loop;
}
