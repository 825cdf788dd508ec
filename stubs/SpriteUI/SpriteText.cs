// Part of the plain stand-in for the sprite UI toolkit: a text label; holds its text and colour, draws nothing.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	#region Fields
	public string text = "";
	public Color color = Color.white;
	public Camera renderCamera;
	#endregion

	#region Properties
	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	/// <summary>The colours the text is drawn in; a plain label has one.</summary>
	public Color[] Colors
	{
		get { return new Color[] { color }; }
	}
	#endregion

	#region Methods
	public void SetColor(Color c)
	{
		color = c;
	}
	#endregion
}
