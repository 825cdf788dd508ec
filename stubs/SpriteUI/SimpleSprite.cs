// Part of the plain stand-in for the sprite UI toolkit: a single-image sprite.
using UnityEngine;

public class SimpleSprite : SpriteRoot
{
	#region Methods
	/// <summary>The sprite draws with the material of its renderer.</summary>
	public void SetMaterial(Material m)
	{
		GetComponent<Renderer>().material = m;
	}
	#endregion
}
