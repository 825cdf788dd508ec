/*
 * Pairs an item definition with a held count through plain read-write properties that apply no
 * checks.
 */
using UnityEngine;

public  class ItemInventory {

	ItemData _itemData = null;
	int _amount = 0;

	#region Getters & Setter
	
	public ItemData ItemData
	{
		get{
			return this._itemData;
		}
		set{
			this._itemData = value;
		}
	}
	
	public  int Amount
	{
		get{
			return this._amount;
		}
		set{
			this._amount = value;
		}
	}
	
	#endregion
}
