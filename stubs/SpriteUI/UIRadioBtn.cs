// Part of the plain stand-in for the sprite UI toolkit: a radio button; a tap selects it and clears the others beside it.
using UnityEngine;

public class UIRadioBtn : AutoSpriteControlBase
{
	#region Properties
	public bool Value { get; set; }
	#endregion

	#region Methods
	protected override void OnTap()
	{
		if (transform.parent != null)
		{
			foreach (UIRadioBtn other in transform.parent.GetComponentsInChildren<UIRadioBtn>())
			{
				other.Value = false;
			}
		}
		Value = true;
	}
	#endregion
}
