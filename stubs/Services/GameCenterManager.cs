// Stands in for the game-center plugin. The player is never signed in here, so neither event is
// raised; what the game reports is recorded, and goes nowhere.
using System;
using System.Collections.Generic;

public static class GameCenterManager
{
#pragma warning disable 67
	public static event Action playerAuthenticated;
	public static event Action<string> playerFailedToAuthenticate;
#pragma warning restore 67

	// Every report, in order: achievement id and percent, score and leaderboard id.
	public static readonly List<KeyValuePair<string, float>> ReportedAchievements = new List<KeyValuePair<string, float>>();
	public static readonly List<KeyValuePair<string, int>> ReportedScores = new List<KeyValuePair<string, int>>();

	public static void reportAchievement(string identifier, float percentComplete)
	{
		ReportedAchievements.Add(new KeyValuePair<string, float>(identifier, percentComplete));
	}

	public static void reportScore(long score, string leaderboardId)
	{
		ReportedScores.Add(new KeyValuePair<string, int>(leaderboardId, (int)score));
	}
}
