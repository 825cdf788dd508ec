// Part of the plain stand-in for the sprite UI toolkit: any control that input can target.
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }

	object Data { get; set; }
}
