/*
 * Bundles experience, hard currency, soft currency and an item array into one serializable reward,
 * read through getter-only properties over its public fields.
 */
using System;
using UnityEngine;

[Serializable]
public class Reward {
    public int		_xp;
    public int		_hardCurrency;
    public int		_softCurrency;
    public ItemData[] 	_item;
	
	public int XP {
		get { return _xp; }
	}
	public int HardCurrency {
		get { return _hardCurrency; }
	}
	public int SoftCurrency {
		get { return _softCurrency; }
	}
	public ItemData[] Item {
		get { return _item; }
	}
}
