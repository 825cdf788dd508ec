/*
 * Serializable data for one player level: XP required, extra stat points granted and a reward,
 * exposed read-only.
 */
using UnityEngine;

[System.Serializable]
public class Level 
{
	public int _requiredXP;
	public int _additionalStatPoints;

	public Reward _levelReward;

	public int RequiredXP
	{
		get{ return _requiredXP; }
	}

	public int AdditionalStatPoints
	{
		get{ return _additionalStatPoints; }
	}

	public Reward LevelReward
	{
		get{ return _levelReward; }
	}
}
