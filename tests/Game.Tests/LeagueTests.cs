using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Leagues, tournaments and enemy selection through GameManager's screen flow, for a player past the
/// store tutorial. The league's regular set holds the tutorials' tournament (five tiers) and the
/// tournament of two tiers (Thrax, then Varro), both open, and two one-tier tournaments locked for a
/// first play; the elite set one tournament whose entry costs 10 gems.
/// </summary>
public class LeagueTests : GameTestBase
{
	private GameManager _game;

	public LeagueTests()
	{
		RegisterScenes();
	}

	private static void RegisterScenes()
	{
		LeagueScene.Register();
		EnemySelectionScene.Register();
		CombatScene.Register();
		StoreScene.Register();
		StatsScene.Register();
	}

	private LeagueManager Leagues
	{
		get { return GameObject.Find("LeagueManager").GetComponent<LeagueManager>(); }
	}

	private static GameObject Window
	{
		get { return WindowManager.Instance.Window; }
	}

	private void OpenLeagueMenu()
	{
		_game = _game ?? StoreTutorial.Skip(StartGame());
		_game.GotoState(GameManager.State.LEAGUE_MENU);
		EngineHost.Tick(Frame);
	}

	/// <summary>
	/// The fight button takes taps once the screen's 2.85 s delay has passed; the enemy taunts, then
	/// the fight's scene is loaded.
	/// </summary>
	private void SelectEnemy()
	{
		StoreScene.Wait(3f);
		EnemySelectionScene.Button("Select").Tap();
		Assert.True(CombatScene.Until(() => Application.loadedLevelName == "Arena", 60));
		EngineHost.Tick(Frame);
	}

	/// <summary>
	/// What the league menu shows for the four regular tournaments and the elite one.
	/// </summary>
	private static string[] ShownTournaments()
	{
		return new[] { LeagueScene.Shows(0, 0), LeagueScene.Shows(0, 1), LeagueScene.Shows(0, 2), LeagueScene.Shows(0, 3), LeagueScene.Shows(1, 0) };
	}

	private TournamentData Tournament(int set, int index)
	{
		return Leagues.GetLeagues()[0].TournamentSets[set].Tournaments[index];
	}

	/// <summary>
	/// Blocks the enemy's whole combo, then strikes right, left, right: the three-hit finisher ends it.
	/// </summary>
	private static void WinFight()
	{
		CombatController combat = CombatScene.Combat;
		bool lastBlocked = false;
		Assert.True(CombatScene.Until(() => combat.PlayerControllerWrapper != null && combat.GuiControllerWrapper.GetVisible(), 90));
		combat.PlayerControllerWrapper.EventLastAttackBlockSuccessful += delegate { lastBlocked = true; };
		CombatScene.Press("LeftButtonSet/buttonBlock", () => lastBlocked, 150);
		foreach (float dx in new[] { 60f, -60f, 60f })
		{
			float hp = combat.EnemyControllerWrapper.CurrentHitPoints;
			CombatScene.Swipe(dx, 0f);
			Assert.True(CombatScene.Until(() => combat.EnemyControllerWrapper.CurrentHitPoints < hp, 15));
		}
		Assert.True(CombatScene.Until(() => Window != null, 300));
	}

	/// <summary>
	/// The enemy's first combo is not blocked.
	/// </summary>
	private static void LoseFight()
	{
		Assert.True(CombatScene.Until(() => Window != null, 300));
		Assert.Equal("ResultDefeatWindow(Clone)", Window.name);
	}

	/// <summary>
	/// Taps a result window's button once the rewards are counted up.
	/// </summary>
	private static void TapWhenEnabled(string button)
	{
		UIButton control = Window.transform.Find(button).GetComponent<UIButton>();
		Assert.True(CombatScene.Until(() => control.controlIsEnabled, 90));
		control.Tap();
	}

	/// <summary>
	/// Answers yes to the popup on top, once it has come in.
	/// </summary>
	private static void ConfirmPopup()
	{
		StoreScene.Wait();
		StoreScene.Popup._buttonOne.Tap();
		StoreScene.Wait();
	}

	[Fact]
	public void StartingATournamentShowsTheFirstTiersEnemyThenItsFight()
	{
		OpenLeagueMenu();

		LeagueScene.Button(0, 1).Tap();

		Assert.Equal("ENEMY_SELECT", Application.loadedLevelName);
		EngineHost.Tick(Frame);
		Assert.Equal("Thrax", EnemySelectionScene.Text("EnemyName"));
		Assert.Equal("Novice", EnemySelectionScene.Text("EnemyRank"));
		Assert.Equal("threat_Easy", EnemySelectionScene.Text("Threat"));
		Assert.Equal("Fight 1 of 2", EnemySelectionScene.Text("Progression"));
		Assert.Equal("1350/1350", EnemySelectionScene.Text("Health"));
		Assert.Equal("0", EnemySelectionScene.Text("HealthPotion/Count"));
		Assert.False(EnemySelectionScene.Button("HealthPotion/Empty").IsHidden());
		Assert.True(Leagues.IsUnfinishedTournament());

		SelectEnemy();
		Assert.Equal("enemy_Thrax", CombatScene.Combat.EnemyControllerWrapper.EnemyDataWrapper.EnemyStats.NameTextId);
	}

	[Fact]
	public void LeagueMenuShowsEachTournamentLockedOpenWonOrInvictus()
	{
		OpenLeagueMenu();
		Assert.Equal(new[] { "Open", "Open", "Locked", "Locked", "Open" }, ShownTournaments());
		LeagueScene.Button(0, 2).Tap();
		Assert.False(Leagues.IsUnfinishedTournament());

		// The first tournament won with no fight lost unlocks its group of four, the second is won
		// after a loss.
		Leagues.OnTournamentSelection(0, 0, 0);
		for (int tier = 0; tier < 5; tier++)
		{
			Leagues.CombatVictory(true);
		}
		Leagues.OnTournamentSelection(1, 0, 0);
		Leagues.CombatDefeat();
		Leagues.CombatVictory(false);
		Leagues.CombatVictory(false);
		_game.SaveImmediately();
		_game = RestartGame();
		RegisterScenes();
		OpenLeagueMenu();

		Assert.Equal(new[] { "Invictus", "Won", "Open", "Open", "Open" }, ShownTournaments());
	}

	[Fact]
	public void WinningEveryTierWinsTheTournamentInvictusAndPaysItsReward()
	{
		OpenLeagueMenu();
		PlayerProfile profile = _game.PlayerProfile;
		LeagueScene.Button(0, 1).Tap();
		SelectEnemy();
		WinFight();
		TapWhenEnabled("buttonBackAnchor/buttonBack");

		Assert.Equal("ENEMY_SELECT", Application.loadedLevelName);
		EngineHost.Tick(Frame);
		Assert.Equal("Varro", EnemySelectionScene.Text("EnemyName"));
		Assert.Equal("threat_Deadly", EnemySelectionScene.Text("Threat"));
		Assert.Equal("Fight 2 of 2", EnemySelectionScene.Text("Progression"));
		int softCurrency = profile.CurrentSoftCurrency;

		SelectEnemy();
		WinFight();
		// 80 SC and 0.7 of them from the crowd, then the tournament's 200.
		Assert.Equal(softCurrency + 136 + 200, profile.CurrentSoftCurrency);
		Assert.True(Tournament(0, 1).Won && Tournament(0, 1).Invictus);
		// Past the first of its group, a tournament unlocks the next group only with the other two won.
		Assert.True(Tournament(0, 2).Locked && Tournament(0, 3).Locked);
		Assert.False(Leagues.IsUnfinishedTournament());

		// The tournament's window, then the level reached, then the stats screen, whose Back leads to the league menu.
		TapWhenEnabled("buttonBackAnchor/buttonBack");
		Assert.Equal("ResultTournamentWindow(Clone)", Window.name);
		TapWhenEnabled("buttonBackAnchor/buttonBack");
		TapWhenEnabled("AnchorRight/buttonBack");
		Assert.Equal("PLAYER_STATS", Application.loadedLevelName);
		StatsScene.Button("Back").Tap();
		EngineHost.Tick(Frame);
		Assert.Equal(new[] { "Open", "Invictus", "Locked", "Locked", "Open" }, ShownTournaments());
	}

	[Fact]
	public void ATierOfTwoCombatsIsPlayedWholeOnEveryRunAndSkippedWhole()
	{
		// The two-tier tournament's first tier gets a second combat.
		_game = StoreTutorial.Skip(StartGame());
		TournamentData.Tier first = Tournament(0, 1).Tiers[0];
		first._combats = new[] { first.Combats[0], new TournamentData.CombatData() };
		Leagues.OnTournamentSelection(1, 0, 0);
		Leagues.OnCombatSelected(1);
		Leagues.CombatVictory(true);
		Leagues.OnCombatSelected(0);
		Leagues.CombatVictory(true);
		Assert.Equal(1, Leagues.CurrentTierIndex);

		// A new run wins both again before the second tier.
		Leagues.OnTournamentSelection(1, 0, 0);
		Leagues.CombatVictory(true);
		Assert.Equal(0, Leagues.CurrentTierIndex);

		// From the first tier's second combat to the tournament's third, the second tier's first.
		Leagues.OnCombatSelected(1);
		Leagues.GoToTournamentCombat(3);
		Assert.Equal(1, Leagues.CurrentTierIndex);
		Assert.Equal(0, Leagues.CurrentCombatIndex);
		Assert.Equal(TournamentData.CombatData.CombatStatus.INVICTUS, first.Combats[1].Status);
	}

	[Fact]
	public void MenuOpenedInALaterLeagueShowsThatLeaguesBackground()
	{
		// A copy of the league, with the stats background as its menu's.
		_game = StoreTutorial.Skip(StartGame());
		LeagueData second = Object.Instantiate(Leagues.GetLeagues()[0]);
		second._leagueMenuBackground = Resources.Load<GameObject>("Backgrounds/Stats");
		Leagues._leagues = new[] { Leagues.GetLeagues()[0], second };
		Leagues.OnTournamentSelection(1, 1, 0);
		OpenLeagueMenu();
		EngineHost.Tick(Frame, 3);

		Assert.NotNull(GameObject.Find("StatsBackground(Clone)"));
	}

	[Fact]
	public void LosingGoesBackToTheSameTiersEnemyAtFullHealthAndTheLossIsSaved()
	{
		OpenLeagueMenu();
		PlayerProfile profile = _game.PlayerProfile;
		LeagueScene.Button(0, 1).Tap();
		SelectEnemy();
		LoseFight();
		Assert.Equal(0f, profile.PlayerConfig.Stats.Hp);

		TapWhenEnabled("buttonBackAnchor/buttonBack");
		Assert.Equal("ENEMY_SELECT", Application.loadedLevelName);
		EngineHost.Tick(Frame);
		Assert.Equal("Fight 1 of 2", EnemySelectionScene.Text("Progression"));
		Assert.Equal("1350/1350", EnemySelectionScene.Text("Health"));
		Assert.Equal(1350f, profile.PlayerConfig.Stats.StartingHp);
		Assert.False(Leagues.CurrentInvictus);

		RestartGame();
		Assert.False(Leagues.CurrentInvictus);
		Assert.Equal(TournamentData.CombatData.CombatStatus.DEFEATED, Leagues.GetCurrentTier().Combats[0].Status);
	}

	[Fact]
	public void QuittingFromTheEnemySelectionThePauseMenuOrTheDefeatWindowEndsTheRun()
	{
		OpenLeagueMenu();
		LeagueScene.Button(0, 1).Tap();
		EngineHost.Tick(Frame);
		EnemySelectionScene.Button("QuitTournament").Tap();
		ConfirmPopup();
		Assert.Equal("LEAGUE_MENU", Application.loadedLevelName);
		Assert.False(Leagues.IsUnfinishedTournament());

		EngineHost.Tick(Frame);
		LeagueScene.Button(0, 1).Tap();
		SelectEnemy();
		Assert.True(CombatScene.Until(() => CombatScene.Combat.GuiControllerWrapper.GetVisible(), 90));
		CombatScene.Tap("buttonPause");
		CombatScene.Find("UICamera/PauseOverlay/QuitTournament").GetComponent<UIButton>().Tap();
		ConfirmPopup();
		Assert.Equal("LEAGUE_MENU", Application.loadedLevelName);
		Assert.False(Leagues.IsUnfinishedTournament());

		EngineHost.Tick(Frame);
		LeagueScene.Button(0, 1).Tap();
		SelectEnemy();
		LoseFight();
		TapWhenEnabled("buttonMoreGamesAnchor/buttonQuitTournament");
		ConfirmPopup();
		Assert.Equal("LEAGUE_MENU", Application.loadedLevelName);
		Assert.False(Leagues.IsUnfinishedTournament());
		RestartGame();
		Assert.False(Leagues.IsUnfinishedTournament());
	}

	[Fact]
	public void TitleTapResumesTheUnfinishedTournamentAtItsTier()
	{
		OpenLeagueMenu();
		LeagueScene.Button(0, 1).Tap();
		SelectEnemy();
		WinFight();

		RestartGame();
		RegisterScenes();
		new GameObject("Title").AddComponent<TapToContinue>();
		EngineHost.SetKey(KeyCode.Space, true);
		Assert.True(CombatScene.Until(() => Application.loadedLevelName == "ENEMY_SELECT", 60));
		EngineHost.SetKey(KeyCode.Space, false);
		EngineHost.Tick(Frame);

		Assert.Equal("Varro", EnemySelectionScene.Text("EnemyName"));
		Assert.Equal("Fight 2 of 2", EnemySelectionScene.Text("Progression"));
		Assert.True(Leagues.CurrentInvictus);
		Assert.Equal(1, Leagues.CurrentTournamentIndex);
	}

	[Fact]
	public void EliteEntryIsBoughtWithGemsAndRefusedWithoutThem()
	{
		OpenLeagueMenu();
		PlayerProfile profile = _game.PlayerProfile;
		LeagueScene.Button(1, 0).Tap();
		StoreScene.Wait();
		EliteTournamentController elite = Window.GetComponent<EliteTournamentController>();
		Assert.Equal("Enter for 10 gems", elite._txtEnterEliteText.GetComponent<SpriteText>().Text);
		Assert.Equal("Coins", elite._txtRewardScTitle.GetComponent<SpriteText>().Text);
		Assert.Equal("XP", elite._txtRewardXpTitle.GetComponent<SpriteText>().Text);

		elite._enterButton.GetComponent<UIButton>().Tap();
		StoreScene.Wait();
		Assert.Equal("You need 10 more gems. Buy Gem Pack?", StoreScene.Popup._msgLabel.Text);
		StoreScene.Popup._buttonTwo.Tap();
		StoreScene.Wait();
		Assert.Equal("LEAGUE_MENU", Application.loadedLevelName);
		Assert.False(Leagues.IsUnfinishedTournament());

		profile.AddHardCurrency(12);
		elite._enterButton.GetComponent<UIButton>().Tap();
		ConfirmPopup();

		Assert.Equal("ENEMY_SELECT", Application.loadedLevelName);
		Assert.Equal(2, profile.CurrentHardCurrency);
		Assert.Equal(1, Leagues.CurrentTournamentSetIndex);
		EngineHost.Tick(Frame);
		Assert.Equal("Varro", EnemySelectionScene.Text("EnemyName"));
		Assert.Equal("Fight 1 of 1", EnemySelectionScene.Text("Progression"));
	}

	[Fact]
	public void PotionBoughtFromTheEnemySelectionIsDrunkThereAndBuffsTheFight()
	{
		OpenLeagueMenu();
		PlayerProfile profile = _game.PlayerProfile;
		profile.AddSoftCurrency(100);
		LeagueScene.Button(0, 1).Tap();
		EngineHost.Tick(Frame);

		// The empty slot opens the store on the potions.
		EnemySelectionScene.Button("AttackPotion/Empty").Tap();
		Assert.Equal("STORE", Application.loadedLevelName);
		StoreScene.Wait(4.1f);
		Assert.Equal(new[] { "HealthPotion", "AttackPotion", "StaminaPotion" }, StoreScene.ShownItems().Take(3));
		StoreScene.Card("AttackPotion").BtnBuy.Tap();
		ConfirmPopup();
		StoreScene.Store._btnBack.Tap();

		Assert.Equal("ENEMY_SELECT", Application.loadedLevelName);
		EngineHost.Tick(Frame);
		Assert.Equal("1", EnemySelectionScene.Text("AttackPotion/Count"));
		EnemySelectionScene.Button("AttackPotion/Button").Tap();
		Assert.Equal("0", EnemySelectionScene.Text("AttackPotion/Count"));
		Assert.True(profile.AttackPotionUsed);

		// The drunk potion's buff stays through a visit to the store.
		EnemySelectionScene.Button("Store").Tap();
		Assert.Equal("STORE", Application.loadedLevelName);
		StoreScene.Store._btnBack.Tap();
		EngineHost.Tick(Frame);
		Assert.True(EnemySelectionScene.Find(EnemySelectionScene.Hud + "AttackBuff").renderer.enabled);

		SelectEnemy();
		Assert.True(CombatScene.Until(() => CombatScene.Combat.GuiControllerWrapper.GetVisible(), 90));
		Assert.Equal(5f, CombatScene.Combat.PlayerControllerWrapper.AdditionalDamage);
		Assert.Equal(0, profile.PlayerConfig.ItemAttackPotion.Amount);
	}

	[Fact]
	public void ReplayingAFightPaysTheDecayedRewardAlsoAfterARestart()
	{
		OpenLeagueMenu();
		LeagueScene.Button(0, 1).Tap();
		SelectEnemy();
		WinFight();
		Assert.Equal(102, _game.PlayerProfile.CurrentSoftCurrency);

		_game = RestartGame();
		RegisterScenes();
		OpenLeagueMenu();
		LeagueScene.Button(0, 1).Tap();
		SelectEnemy();
		WinFight();
		// Half of 60 SC, and 0.7 of it from the crowd.
		Assert.Equal(102 + 51, _game.PlayerProfile.CurrentSoftCurrency);
	}

	[Fact]
	public void SaveEntriesLeftEmptyAreSkippedAndTheRestStillReads()
	{
		SaveDocument document = new SaveDocument(1);
		SaveArray array = new SaveArray();
		array.Add(null);
		array.Add(3);
		document.Root["Empty"] = null;
		document.Root["Array"] = array;

		SaveDocument read = SaveDocument.FromRawBytes(document.ToRawBytes());

		SaveArray readArray = (SaveArray)read.Root["Array"];
		Assert.Equal(1, readArray.Count);
		Assert.Equal(3, (int)readArray[0]);
		Assert.False(read.Root.Has("Empty"));
	}

	[Fact]
	public void ALocalTimeSavedLoadsAsTheSameInstant()
	{
		string timeZone = System.Environment.GetEnvironmentVariable("TZ");
		System.Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
		System.TimeZoneInfo.ClearCachedData();
		try
		{
			System.DateTime local = new System.DateTime(2024, 6, 1, 10, 0, 0, System.DateTimeKind.Local);
			SaveDocument document = new SaveDocument(1);
			document.Root["Date"] = SaveUtils.SaveDateTime(local);

			SaveDocument read = SaveDocument.FromRawBytes(document.ToRawBytes());

			Assert.Equal(local.ToUniversalTime(), SaveUtils.LoadDateTime(read.Root["Date"]));
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("TZ", timeZone);
			System.TimeZoneInfo.ClearCachedData();
		}
	}
}
