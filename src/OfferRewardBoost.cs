/*
 * Asset describing the post-victory reward boost: XP and soft currency multipliers, a purchase cap
 * per victory window, and its store price data.
 */
using UnityEngine;

public class OfferRewardBoost : ScriptableObject
{
	public float 	_boostFactorXp;
	public float 	_boostFactorSc;
	public int		_maxPurchases;
	public StoreData _storeData;

	public float BoostFactorXp
	{
		get{ return _boostFactorXp; }
	}

	public float BoostFactorSc
	{
		get{ return _boostFactorSc; }
	}

	public int MaxPurchases
	{
		get{ return _maxPurchases; }
	}

	public StoreData StoreDataInfo
	{
		get{ return _storeData; }
	}
}
