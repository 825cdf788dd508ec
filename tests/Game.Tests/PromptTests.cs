/*
 * Checks the league-menu rate prompt that opens every seventh launch, the options panel's
 * more-games button with the events it reports, and the banner that shows on menus and hides in
 * combat. Each test starts from StartGame and moves the game on with restarts, state changes and
 * EngineHost ticks. The helpers here read the top popup, restart until the launch counter reads 0,
 * build an options panel by reflection and send placement events to the wrapper object.
 */
using System.Linq;
using System.Reflection;
using PlayHaven;
using UnityEngine;
using Xunit;

/// <summary>
/// The rate prompt, the more-games placement and the banner ad, through their stand-ins.
/// </summary>
public class PromptTests : GameTestBase
{
	/// <summary>
	/// Reads the PopupControl of the top window, so it fails when no window is open; where a popup
	/// may be absent, check WindowManager.Instance.Window first, as the last assertion of the rate
	/// test does.
	/// </summary>
	private static PopupControl CurrentPopup
	{
		get { return WindowManager.Instance.Window.GetComponent<PopupControl>(); }
	}

	/// <summary>
	/// Restarts, nothing else saving, until the launch counter wraps to 0 (every seventh launch).
	/// </summary>
	private GameManager NextSeventhLaunch(GameManager game)
	{
		// The do-while always restarts at least once, so a game already at 0 moves on to the next
		// wrap; the cap of seven makes a counter that never reaches 0 fail the assertion below
		// instead of looping forever.
		int launches = 0;
		do
		{
			game = RestartGame();
			launches++;
		}
		while (game.PlayerProfile.LaunchTime != 0 && launches < 7);
		Assert.Equal(0, game.PlayerProfile.LaunchTime);
		return game;
	}

	/// <summary>
	/// The options panel with one child per control it is wired to; each image has a label.
	/// </summary>
	private static OptionsController BuildOptions()
	{
		OptionsController options = new GameObject("Options").AddComponent<OptionsController>();
		// Every public field except _pauseOverlay gets a child named after the field. GameObject
		// fields get a list container (_settingList gets a scroll list), and Component fields get
		// a component of their exact type plus a SpriteText child named Label. A field of any
		// other type still gets a bare child but stays unset.
		foreach (FieldInfo field in typeof(OptionsController).GetFields().Where(f => f.Name != "_pauseOverlay"))
		{
			GameObject child = new GameObject(field.Name);
			child.transform.parent = options.transform;
			if (field.FieldType == typeof(GameObject))
			{
				child.AddComponent(field.Name == "_settingList" ? typeof(UIScrollList) : typeof(UIListItemContainer));
				field.SetValue(options, child);
			}
			else if (typeof(Component).IsAssignableFrom(field.FieldType))
			{
				field.SetValue(options, child.AddComponent(field.FieldType));
				new GameObject("Label").AddComponent<SpriteText>().transform.parent = child.transform;
			}
		}
		return options;
	}

	private static void PlayHavenSends(string param)
	{
		// GameObject.Find returns null when the wrapper is absent, so call this only after
		// StartGame has created it.
		GameObject.Find("PlayHavenManagerWrapper").SendMessage("OnPlayHavenEvent", param);
	}

	[Fact]
	public void RateAnswerGrantsFiveHardCurrencyOnceAndSaves()
	{
		GameManager game = NextSeventhLaunch(StartGame());
		LeagueScene.Register();
		int hardCurrency = game.PlayerProfile.CurrentHardCurrency;

		game.GotoState(GameManager.State.LEAGUE_MENU);
		// Twelve frames let the league menu come up and the prompt open; the first button leads to
		// the Gems awarded popup.
		EngineHost.Tick(Frame, 12);
		Assert.Equal("Having fun?", CurrentPopup._titleLabel.Text);
		CurrentPopup._buttonOne.Tap();
		EngineHost.Tick(Frame, 75);
		Assert.Equal("Gems awarded", CurrentPopup._titleLabel.Text);

		// The restart shows that the 5 gems were saved. The next seventh launch shows that an
		// answered prompt is not offered again.
		game = RestartGame();
		Assert.Equal(hardCurrency + 5, game.PlayerProfile.CurrentHardCurrency);
		game = NextSeventhLaunch(game);
		LeagueScene.Register();
		game.GotoState(GameManager.State.LEAGUE_MENU);
		EngineHost.Tick(Frame, 12);
		Assert.True(WindowManager.Instance.Window == null);
	}

	[Fact]
	public void MoreGamesButtonShowsThePlayHavenPlacement()
	{
		StartGame();
		OptionsController options = BuildOptions();
		EngineHost.Tick(Frame);
		// Cleared after the first tick so that only the request caused by the tap is compared.
		PlayHavenManager.RequestedPlacements.Clear();

		options._contentButton.Tap();

		Assert.Equal(new[] { "more_games" }, PlayHavenManager.RequestedPlacements);
	}

	[Fact]
	public void MoreGamesAnswersAreReportedAsMoreGamesEachTime()
	{
		StartGame();
		OptionsController options = BuildOptions();
		EngineHost.Tick(Frame);
		FlurryAgent.Events.Clear();

		options._contentButton.Tap();
		// One tap followed by two Launch events gives a single Clicked record, and the second tap
		// followed by Dismiss gives a Dismissed one. Each record carries action and flow
		// parameters, and flow is Options here.
		PlayHavenSends("Launch");
		PlayHavenSends("Launch");
		options._contentButton.Tap();
		PlayHavenSends("Dismiss");

		Assert.Equal(new[] { "Clicked Options", "Dismissed Options" }, FlurryAgent.Events
			.Where(e => e.Name == "PLAYHAVEN_MORE_GAMES").Select(e => e.Parameters["action"] + " " + e.Parameters["flow"]));
	}

	[Fact]
	public void BannerShowsOnMenusAndHidesInTheFight()
	{
		CombatScene.Register();
		LeagueScene.Register();
		GameManager game = StartGame();

		game.GotoState(GameManager.State.LEAGUE_MENU);
		Assert.True(CAdManager.Initialized && CAdManager.Visible);
		game.GotoState(GameManager.State.COMBAT);
		Assert.False(CAdManager.Visible);
	}
}
