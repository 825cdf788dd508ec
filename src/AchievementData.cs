using System;

/// <summary>
/// One achievement: the name the game unlocks it by, its index and its Game Center id.
/// </summary>
[Serializable]
public class AchievementData
{
	public string Name;
	public int UniqueId;
	public string GameCenterId;
}
