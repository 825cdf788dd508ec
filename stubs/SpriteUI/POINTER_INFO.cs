// Part of the plain stand-in for the sprite UI toolkit: what a control is told about one pointer event.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		PRESS,
		RELEASE,
		TAP,
		MOVE_OFF,
		RELEASE_OFF
	}

	public INPUT_EVENT evt;
	public RaycastHit hitInfo;
	public IUIObject targetObj;
}
