// Part of the plain stand-in for the sprite UI toolkit: a scroll list holding its items and snapping to one.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public delegate void ItemSnappedDelegate(IUIListObject item);

	#region Fields
	public Vector2 viewableArea;

	private List<IUIListObject> _items = new List<IUIListObject>();
	private ItemSnappedDelegate _itemSnappedDelegate;
	private int _snappedIndex;
	private int _targetIndex = -1;
	private float _snapTime;
	#endregion

	#region Properties
	public int Count
	{
		get { return _items.Count; }
	}

	/// <summary>0 at the first item, 1 at the last.</summary>
	public float ScrollPosition
	{
		get { return _items.Count > 1 ? (float)_snappedIndex / (_items.Count - 1) : 0f; }
	}
	#endregion

	#region Methods
	/// <summary>The list item on the object; an object without one becomes a container item.</summary>
	internal static IUIListObject ListObjectOf(GameObject go)
	{
		foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
		{
			IUIListObject item = behaviour as IUIListObject;
			if (item != null)
			{
				return item;
			}
		}
		return go.AddComponent<UIListItemContainer>();
	}

	public void AddItem(GameObject go)
	{
		AddItem(ListObjectOf(go));
	}

	/// <summary>The item goes to the end of the list and under the list's object.</summary>
	public void AddItem(IUIListObject item)
	{
		item.Index = _items.Count;
		item.gameObject.transform.parent = transform;
		_items.Add(item);
	}

	public IUIListObject GetItem(int index)
	{
		return _items[index];
	}

	/// <summary>Empties the list; destroy also destroys the items' objects.</summary>
	public void ClearList(bool destroy)
	{
		if (destroy)
		{
			foreach (IUIListObject item in _items)
			{
				Destroy(item.gameObject);
			}
		}
		_items.Clear();
		_snappedIndex = 0;
		_targetIndex = -1;
	}

	public void AddItemSnappedDelegate(ItemSnappedDelegate del)
	{
		_itemSnappedDelegate += del;
	}

	/// <summary>The list snaps to the item when scrollTime has passed (at once for 0).</summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		_targetIndex = index;
		_snapTime = Time.realtimeSinceStartup + scrollTime;
		if (scrollTime <= 0f)
		{
			Snap();
		}
	}

	private void Snap()
	{
		_snappedIndex = _targetIndex;
		_targetIndex = -1;
		if (_itemSnappedDelegate != null)
		{
			_itemSnappedDelegate(_items[_snappedIndex]);
		}
	}

	private void Update()
	{
		if (_targetIndex < 0)
		{
			return;
		}
		if (Time.realtimeSinceStartup >= _snapTime)
		{
			Snap();
		}
	}
	#endregion
}
