/*
 * Asset pairing a number of stat points with the store data for selling them.
 */
using UnityEngine;

public class OfferStatPoints : ScriptableObject 
{
	public int 		_statPoints;
	public StoreData _storeData;

	public int StatPoints
	{
		get{ return _statPoints; }
	}

	public StoreData StoreDataInfo
	{
		get{ return _storeData; }
	}
}
