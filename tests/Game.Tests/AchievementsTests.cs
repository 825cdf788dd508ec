using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Achievements and leaderboards as AchievementsManager reports them through Game Center.
/// </summary>
public class AchievementsTests : GameTestBase
{
	private static List<string> Reported
	{
		get { return GameCenterManager.ReportedAchievements.Where(a => a.Value >= 100f).Select(a => a.Key).ToList(); }
	}

	[Fact]
	public void UnlocksSurviveASaveAndAreReportedAgainAfterLoading()
	{
		GameCenterManager.ReportedAchievements.Clear();
		GameManager game = StartGame();
		game.PlayerProfile.AddXP(5000);
		Assert.Equal(new[] { "gc.achievBelovedByTheCrowds" }, Reported);
		Assert.True(game.SaveImmediately());
		GameCenterManager.ReportedAchievements.Clear();

		RestartGame();

		Assert.Equal(new[] { "gc.achievBelovedByTheCrowds" }, Reported);
	}
}
