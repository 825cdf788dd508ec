/*
 * Each test starts a game through GameTestBase, supplies the scenes it needs, then checks either
 * which states GameManager enters over frames or what the built screen's components hold.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The title screen and the loading tip shown when a screen is entered.
/// </summary>
public class ScreenFlowTests : GameTestBase
{
	[Fact]
	public void TitleTapAfterItsIgnoreTimeGoesToTheLeagueMenu()
	{
		LeagueScene.Register();
		GameManager game = StartGame();
		List<GameManager.State> entered = new List<GameManager.State>();
		game.EventOnEnterState += entered.Add;
		new GameObject("Title").AddComponent<TapToContinue>();

		// Space is held from the first frame: after 15 frames (0.5 s) no state has been entered,
		// and after 20 more (35 in all, about 1.17 s) exactly one, the league menu.
		EngineHost.SetKey(KeyCode.Space, true);
		EngineHost.Tick(Frame, 15);
		Assert.Empty(entered);
		EngineHost.Tick(Frame, 20);

		Assert.Equal(new[] { GameManager.State.LEAGUE_MENU }, entered);
	}

	[Fact]
	public void EnteringAScreenFillsItsLoadingTip()
	{
		GameManager game = StartGame();
		LoadingTip loadingTip = null;
		// The scene builder also makes the LoadingTip and its two labels, so they exist when
		// PLAYER_STATS loads.
		EngineHost.RegisterScene("PLAYER_STATS", () =>
		{
			StatsScene.Build();
			loadingTip = new GameObject("LoadingTip").AddComponent<LoadingTip>();
			loadingTip._tipTitle = new GameObject("Title").AddComponent<SpriteText>();
			loadingTip._tipText = new GameObject("Text").AddComponent<SpriteText>();
		});

		// No tick follows, so the tip is filled during the state change itself.
		game.GotoState(GameManager.State.PLAYER_STATS);

		// One of the TipManager's tips, title and text from the strings table.
		Assert.Contains(loadingTip._tipTitle.Text + ": " + loadingTip._tipText.Text, new[]
		{
			"Block: Hold the block button to stop the enemy's attacks.",
			"Dodge: Dodge as the enemy swings and strike back while it is open."
		});
	}
}
