using UnityEngine;

/// <summary>
/// A read-only list of assets, each slot given directly or by its id and resolved when read.
/// </summary>
public class LateList<T> where T : Object
{
	private T[] _items;
	private string[] _ids;

	public LateList(T[] items, string[] ids)
	{
		_items = items;
		_ids = ids;
	}

	public int Length
	{
		get { return Mathf.Max(_items != null ? _items.Length : 0, _ids != null ? _ids.Length : 0); }
	}

	public int Count
	{
		get { return Length; }
	}

	public T this[int index]
	{
		get
		{
			T direct = _items != null && index < _items.Length ? _items[index] : null;
			string id = _ids != null && index < _ids.Length ? _ids[index] : null;
			return AssetId.Resolve(direct, id);
		}
	}
}
