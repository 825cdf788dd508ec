// Part of the plain stand-in for the sprite UI toolkit: base of every sprite; holds colour, size and hidden state, draws nothing.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	#region Fields
	public Color color = Color.white;
	public float width;
	public float height;

	private bool _hidden;
	#endregion

	#region Properties
	public Color Color
	{
		get { return color; }
		set { color = value; }
	}
	#endregion

	#region Methods
	public void SetColor(Color c)
	{
		color = c;
	}

	public void Hide(bool tf)
	{
		_hidden = tf;
	}

	public bool IsHidden()
	{
		return _hidden;
	}
	#endregion
}
