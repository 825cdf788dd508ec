/*
 * A serializable holder for two float bonus values, _bonusXp and _bonusSc, each with a read-write
 * property.
 */
using UnityEngine;

[System.Serializable]
public class FansBonus {
	
	public float _bonusXp;
	public float _bonusSc;
	
	public float BonusXp
	{
		get{return _bonusXp;}
		set{_bonusXp = value;}
	}
	public float BonusSc
	{
		get{return _bonusSc;}
		set{_bonusSc = value;}
	}
}
