// Part of the plain stand-in for the sprite UI toolkit: manager of panels; here only its show modes.
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	/// <summary>Each mode is the index of its transition in a panel's EZTransitionList.</summary>
	public enum SHOW_MODE
	{
		BringInForward = 0,
		DismissForward = 2,
		BRINGIN = BringInForward,
		DISMISS = DismissForward
	}
}
