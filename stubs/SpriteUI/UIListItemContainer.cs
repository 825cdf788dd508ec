// Part of the plain stand-in for the sprite UI toolkit: a list item made of the controls under it.
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	#region Fields
	private List<GameObject> _children = new List<GameObject>();
	#endregion

	#region Properties
	public int Index { get; set; }

	public object Data { get; set; }
	#endregion

	#region Methods
	private void Awake()
	{
		foreach (Transform child in transform)
		{
			_children.Add(child.gameObject);
		}
	}

	/// <summary>The object no longer counts as part of the item.</summary>
	public void RemoveChild(GameObject go)
	{
		_children.Remove(go);
	}
	#endregion
}
