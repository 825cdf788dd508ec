/*
 * Plays whole games through the shared fight test base and checks what AchievementsManager
 * reports: achievements unlocked by flawless wins and by the tournament chosen, leaderboard
 * scores, unlocks reported again after a save and restart, and a destroyed second manager copy
 * leaving the live one in place. The constructor empties the shared report lists, so each fact
 * sees only its own reports.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Achievements and leaderboards as AchievementsManager reports them through Game Center.
/// </summary>
public class AchievementsTests : FightTestBase
{
	public AchievementsTests()
	{
		GameCenterManager.ReportedAchievements.Clear();
		GameCenterManager.ReportedScores.Clear();
	}

	private static List<string> Unlocked
	{
		// An achievement counts as unlocked once any report of it reaches 100 or more, and
		// Distinct folds repeated reports of the same one into one entry.
		get { return GameCenterManager.ReportedAchievements.Where(a => a.Value >= 100f).Select(a => a.Key).Distinct().ToList(); }
	}

	private static int LastScore(string leaderboard)
	{
		return GameCenterManager.ReportedScores.Last(s => s.Key == leaderboard).Value;
	}

	[Fact]
	public void FlawlessWinsUnlockTheInvictusAchievementsAndReportTheLeaderboards()
	{
		StartGameForFight();
		EnterFight();
		Win();
		EnterFight();
		Win();

		Assert.Equal(new[] { "gc.achievGladioOppression", "gc.achievOhYeahBaby" }, Unlocked);
		Assert.Equal(2, LastScore("gc.Victories"));
		Assert.Equal(2, LastScore("gc.InvictusVictories"));
		// the two fights' 68 and 85 XP; the tournament's own reward is not counted
		Assert.Equal(153, LastScore("gc.GloryLevel"));
		Assert.Contains(GameCenterManager.ReportedAchievements, a => a.Key == "gc.achievTriumphus" && a.Value == 13f);
	}

	[Fact]
	public void AnEliteTournamentWinIsNotTheFirstLeagueGroups()
	{
		StartGameForFight();
		Leagues.OnTournamentSelection(0, 0, 1);
		EnterFight();
		Win();

		Assert.Contains("gc.achievImperialMaster", Unlocked);
		Assert.DoesNotContain(GameCenterManager.ReportedAchievements, a => a.Key == "gc.achievFirstLeagueWinner");
	}

	[Fact]
	public void DestroyingASecondCopyKeepsTheLiveManager()
	{
		StartGame();
		AchievementsManager live = AchievementsManager.Instance;
		GameObject copy = (GameObject)Object.Instantiate(Resources.Load("Managers/AchievementsManager"));
		EngineHost.Tick(Frame);
		// Destroy only queues the copy until the end of a frame, so the tick that follows is what
		// actually removes it.
		Object.Destroy(copy);
		EngineHost.Tick(Frame);

		Assert.Same(live, AchievementsManager.Instance);
	}

	[Fact]
	public void UnlocksSurviveASaveAndAreReportedAgainAfterLoading()
	{
		GameManager game = StartGame();
		game.PlayerProfile.AddXP(5000);
		Assert.Equal(new[] { "gc.achievBelovedByTheCrowds" }, Unlocked);
		Assert.True(game.SaveImmediately());
		// The list is cleared so that the check after the restart can pass only if loading reports
		// the unlock again.
		GameCenterManager.ReportedAchievements.Clear();

		RestartGame();

		Assert.Equal(new[] { "gc.achievBelovedByTheCrowds" }, Unlocked);
	}
}
