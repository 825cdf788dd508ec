/*
 * Serializable record of a title, an integer ID defaulting to 0 and a string ID, each exposed
 * read-only.
 */
using System;
using UnityEngine;

[Serializable]
public class LeaderboardData 
{

	public string	_title;
	public int		_uniqueId = 0;
	public string	_gameCenterId;
	
	public string	Name
	{
		get {return _title; }
	}

	public int UniqueId
	{
		get { return _uniqueId; }
	}
	
	public string GameCenterId
	{
		get { return _gameCenterId; }
	}
	
}
