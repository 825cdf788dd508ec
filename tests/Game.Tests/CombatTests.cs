using UnityEngine;
using Xunit;

/// <summary>
/// A fight through GameManager and the engine's frames: start, attack, win, lose, pause. The fight
/// is the first combat of the Thrax and Varro tournament: Thrax, 60 HP, one combo of three attacks
/// (450, 450, 675); the player has 1350 HP and hits for 15.
/// </summary>
public class CombatTests : GameTestBase
{
	private CombatController _combat;
	private bool _started;
	private string _combatEnd;

	private GameManager StartFight()
	{
		CombatScene.Register();
		EnemySelectionScene.Register();
		GameManager game = StartGame();
		// The regular set's second tournament, as the league menu chooses it.
		GameObject.Find("LeagueManager").GetComponent<LeagueManager>().OnTournamentSelection(1, 0, 0);
		game.GotoState(GameManager.State.COMBAT);
		_combat = CombatScene.Combat;
		_combat.EventStartCombat += delegate { _started = true; };
		_combat.EventOnCombatEnd += delegate(bool victory, bool invictus, bool quit) { _combatEnd = victory + " " + invictus + " " + quit; };
		return game;
	}

	private float EnemyHp
	{
		get { return _combat.EnemyControllerWrapper.CurrentHitPoints; }
	}

	private GameObject Window
	{
		get { return WindowManager.Instance.Window; }
	}

	/// <summary>
	/// Holding block through the enemy's whole combo leaves it open.
	/// </summary>
	private void BlockTheCombo()
	{
		Assert.True(CombatScene.Until(() => _started, 60));
		bool lastBlocked = false;
		_combat.PlayerControllerWrapper.EventLastAttackBlockSuccessful += delegate { lastBlocked = true; };
		CombatScene.Press("LeftButtonSet/buttonBlock", () => lastBlocked, 150);
		Assert.True(lastBlocked);
	}

	/// <summary>
	/// A swipe, then frames until it has hit.
	/// </summary>
	private void Strike(float dx)
	{
		float hp = EnemyHp;
		CombatScene.Swipe(dx, 0f);
		Assert.True(CombatScene.Until(() => EnemyHp < hp, 15));
	}

	[Fact]
	public void FightStartsAfterTheStageIntro()
	{
		StartFight();
		EngineHost.Tick(Frame, 5);

		Assert.True(_combat._stageTransition);
		Assert.Equal("StageIntro", _combat.PlayerControllerWrapper.AnimationUtil.GetCurrentAnim().name);
		Assert.False(_combat.GuiControllerWrapper.GetVisible());
		Assert.False(_started);

		Assert.True(CombatScene.Until(() => _started, 60));
		Assert.False(_combat._stageTransition);
		Assert.True(_combat.GuiControllerWrapper.GetVisible());
		Assert.Equal(60f, EnemyHp);
	}

	[Fact]
	public void SwipesHitTheOpenEnemyAndTheFinisherDealsItsBonus()
	{
		StartFight();
		BlockTheCombo();
		int finisher = 0;
		_combat.PlayerControllerWrapper.EventLastAttack += delegate(int size, int hits) { finisher = size; };

		Strike(60f);
		Assert.Equal(45f, EnemyHp);
		Strike(-60f);
		Assert.Equal(30f, EnemyHp);
		// Right, left, right is the three-hit finisher: twice the attack power.
		Strike(60f);
		Assert.Equal(3, finisher);
		Assert.Equal(0f, EnemyHp);
	}

	[Fact]
	public void WinningPaysAndSavesTheFightThenContinuesToTheEnemySelection()
	{
		GameManager game = StartFight();
		PlayerProfile profile = game.PlayerProfile;
		BlockTheCombo();
		Strike(60f);
		Strike(-60f);
		Strike(60f);

		Assert.True(CombatScene.Until(() => Window != null, 200));
		Assert.Equal("ResultVictoryWindow(Clone)", Window.name);
		Assert.Equal("True True False", _combatEnd);
		// 40 XP and 60 SC, and 0.7 of them from the crowd: all the enemy's HP taken (0.5), every attack blocked (0.2).
		Assert.Equal(68, profile.CurrentXp);
		Assert.Equal(102, profile.CurrentSoftCurrency);

		// Continue, once the rewards are counted up, leads to the enemy selection.
		UIButton continueButton = Window.transform.Find("buttonBackAnchor/buttonBack").GetComponent<UIButton>();
		Assert.True(CombatScene.Until(() => continueButton.controlIsEnabled, 60));
		GameManager.State entered = GameManager.State.COMBAT;
		game.EventOnEnterState += delegate(GameManager.State state) { entered = state; };
		continueButton.Tap();
		Assert.Equal(GameManager.State.ENEMY_SELECT, entered);

		Assert.Equal(68, RestartGame().PlayerProfile.CurrentXp);
	}

	[Fact]
	public void LosingEndsTheFightWithTheConsolationReward()
	{
		PlayerProfile profile = StartFight().PlayerProfile;

		Assert.True(CombatScene.Until(() => Window != null, 300));
		Assert.Equal("ResultDefeatWindow(Clone)", Window.name);
		Assert.Equal(0f, profile.PlayerConfig.Stats.Hp);
		Assert.Equal("False False False", _combatEnd);
		// Half the fight's reward.
		Assert.Equal(20, profile.CurrentXp);
		Assert.Equal(30, profile.CurrentSoftCurrency);
		SpriteText coins = Window.transform.Find("ConsolationPrizeLabel/iconCoin/rewardCoinLabel").GetComponent<SpriteText>();
		SpriteText xp = Window.transform.Find("ConsolationPrizeLabel/iconXP/rewardXPLabel").GetComponent<SpriteText>();
		Assert.True(CombatScene.Until(() => coins.Text == "+30" && xp.Text == "+20", 30));
	}

	[Fact]
	public void PauseButtonFreezesTheFightUntilPressedAgain()
	{
		PlayerProfile profile = StartFight().PlayerProfile;
		Assert.True(CombatScene.Until(() => _started, 60));
		GameObject overlay = CombatScene.Find("UICamera/PauseOverlay");

		CombatScene.Tap("buttonPause");
		Assert.True(overlay.activeSelf);
		Assert.False(_combat.IsNotPaused());
		// Paused past the time the enemy's combo would have ended.
		EngineHost.Tick(Frame, 120);
		Assert.Equal(1350f, profile.PlayerConfig.Stats.Hp);

		CombatScene.Tap("buttonPause");
		EngineHost.Tick(Frame, 5);
		Assert.False(overlay.activeSelf);
		Assert.True(_combat.IsNotPaused());
		Assert.True(CombatScene.Until(() => profile.PlayerConfig.Stats.Hp < 1350f, 120));
	}
}
