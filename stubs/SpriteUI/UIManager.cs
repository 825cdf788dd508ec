// Part of the plain stand-in for the sprite UI toolkit: the hardware-controller cursor of the menus.
using UnityEngine;

public static class UIManager
{
	/// <summary>True when a phone with game controls (Xperia Play style) drives the menus.</summary>
	public static bool phoneControllerEnabled;

	/// <summary>The cursor shows only while a phone controller drives the menus.</summary>
	public static void UpdateXPeriaButtonCursor(GameObject cursorButton)
	{
		cursorButton.renderer.enabled = phoneControllerEnabled;
	}
}
