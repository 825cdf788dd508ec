// Part of the plain stand-in for the sprite UI toolkit: a progress bar holding a fill value from 0 to 1.
using UnityEngine;

public class UIProgressBar : AutoSpriteControlBase
{
	#region Fields
	public SpriteRoot[] filledLayers = new SpriteRoot[0];

	private float _value;
	#endregion

	#region Properties
	public float Value
	{
		get { return _value; }
		set { _value = Mathf.Clamp01(value); }
	}
	#endregion

	#region Methods
	/// <summary>
	/// Corners of the filled part in local space, centred on the bar: top left, bottom left, bottom
	/// right, top right.
	/// </summary>
	public Vector3[] GetVertices()
	{
		float left = -width / 2f;
		float right = left + width * _value;
		float top = height / 2f;
		return new Vector3[] { new Vector3(left, top, 0f), new Vector3(left, -top, 0f), new Vector3(right, -top, 0f), new Vector3(right, top, 0f) };
	}
	#endregion
}
