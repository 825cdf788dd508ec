// Part of the plain stand-in for the sprite UI toolkit: a paging list that shows many data entries through a few item objects.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Init(count) makes up to visibleItems copies of itemPrefab under the list. In the list's Update
/// each copy is bound to a visible data index: a copy leaving its index gets EventFreeData, one
/// taking a new index gets EventFillData and then EventItemEnterVisibleArea.
/// </summary>
public class UIPageScrollList : MonoBehaviour
{
	#region Fields
	public GameObject itemPrefab;
	public int visibleItems = 3;

	public Action<IUIListObject, int> EventFillData;
	public Action<IUIListObject, int> EventFreeData;
	public Action<IUIListObject, int> EventItemEnterVisibleArea;

	private List<IUIListObject> _slots = new List<IUIListObject>();
	private int _count;
	private float _position;
	private float _target;
	private float _scrollFrom;
	private float _scrollStart;
	private float _scrollTime;
	private bool _dirty;
	#endregion

	#region Properties
	public int Count
	{
		get { return _count; }
	}

	/// <summary>0 with the first entries shown, 1 with the last ones.</summary>
	public float ScrollPosition
	{
		get { return LastFirst > 0 ? _position / LastFirst : 0f; }
	}

	private int LastFirst
	{
		get { return Mathf.Max(0, _count - _slots.Count); }
	}
	#endregion

	#region Methods
	public void Init(int count)
	{
		ClearList(true);
		_count = count;
		if (itemPrefab != null)
		{
			for (int i = 0; i < Mathf.Min(visibleItems, count); i++)
			{
				GameObject go = Instantiate(itemPrefab) as GameObject;
				go.transform.parent = transform;
				IUIListObject slot = UIScrollList.ListObjectOf(go);
				slot.Index = -1;
				_slots.Add(slot);
			}
		}
		_dirty = true;
	}

	/// <summary>Frees every shown entry; destroy also destroys the item objects.</summary>
	public void ClearList(bool destroy)
	{
		foreach (IUIListObject slot in _slots)
		{
			if (slot.Index >= 0)
			{
				Free(slot);
			}
			if (destroy)
			{
				Destroy(slot.gameObject);
			}
		}
		if (destroy)
		{
			_slots.Clear();
		}
		_count = 0;
		_position = _target = _scrollTime = 0f;
	}

	/// <summary>Frees and fills again every shown entry at once.</summary>
	public void RefreshListItems()
	{
		foreach (IUIListObject slot in _slots)
		{
			if (slot.Index >= 0)
			{
				int index = slot.Index;
				Free(slot);
				Fill(slot, index);
			}
		}
	}

	/// <summary>Scrolls over time seconds (at once for 0) until the entry is the first shown, or as near as the end allows.</summary>
	public void ScrollToItemIndex(int index, float time = 0f)
	{
		_target = Mathf.Max(0, Mathf.Min(index, LastFirst));
		_scrollFrom = _position;
		_scrollStart = Time.realtimeSinceStartup;
		_scrollTime = time;
		if (time <= 0f)
		{
			_position = _target;
		}
		_dirty = true;
	}

	private void Update()
	{
		if (_scrollTime > 0f)
		{
			float done = (Time.realtimeSinceStartup - _scrollStart) / _scrollTime;
			_position = done >= 1f ? _target : _scrollFrom + (_target - _scrollFrom) * done;
			if (done >= 1f)
			{
				_scrollTime = 0f;
			}
			_dirty = true;
		}
		if (_dirty)
		{
			_dirty = false;
			Bind();
		}
	}

	private void Bind()
	{
		int first = Mathf.Min(Mathf.FloorToInt(_position), LastFirst);
		int end = Mathf.Min(first + _slots.Count, _count);
		foreach (IUIListObject slot in _slots)
		{
			if (slot.Index >= 0 && (slot.Index < first || slot.Index >= end))
			{
				Free(slot);
			}
		}
		for (int index = first; index < end; index++)
		{
			if (_slots.Exists(s => s.Index == index))
			{
				continue;
			}
			IUIListObject slot = _slots.Find(s => s.Index < 0);
			Fill(slot, index);
			if (EventItemEnterVisibleArea != null)
			{
				EventItemEnterVisibleArea(slot, index);
			}
		}
	}

	private void Fill(IUIListObject slot, int index)
	{
		slot.Index = index;
		if (EventFillData != null)
		{
			EventFillData(slot, index);
		}
	}

	private void Free(IUIListObject slot)
	{
		int index = slot.Index;
		slot.Index = -1;
		if (EventFreeData != null)
		{
			EventFreeData(slot, index);
		}
	}
	#endregion
}
