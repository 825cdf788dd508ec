using UnityEngine;
using Xunit;

/// <summary>
/// The fight's other moves: skipping the stage intro, block, dodge, parry, special
/// attacks, potions and the enemy's second stage, each through the HUD buttons and swipes.
/// </summary>
public class CombatDefenceTests : FightTestBase
{
	private int _preparations;

	/// <summary>
	/// Frames until the enemy starts preparing its attack number n of the fight (1-based).
	/// </summary>
	private void UntilAttack(int n)
	{
		if (_preparations == 0 && n == 1)
		{
			Enemy.EventStartAttackPreparation += delegate { _preparations++; };
		}
		Assert.True(CombatScene.Until(() => _preparations >= n, 300));
	}

	[Fact]
	public void SkipButtonOrAnAppResumeEndsTheStageIntro()
	{
		StartGameForFight();
		EnterIntro();
		EngineHost.Tick(Frame, 3);
		FlurryAgent.Events.Clear();
		CombatScene.Tap("buttonSkip");
		// One tap, one skip.
		Assert.Single(FlurryAgent.Events, e => e.Name == "PLAYER_SKIP_CUTSCENE");
		Assert.Equal(1, Starts);
		Assert.False(Combat._stageTransition);
		Assert.True(Combat.GuiControllerWrapper.GetVisible());
		Assert.Equal("Idle", Player.AnimationUtil.GetCurrentAnim().name);

		// Back from the background during the intro: the intro is cut and the fight waits paused.
		EnterIntro();
		EngineHost.Tick(Frame, 3);
		EngineHost.SendApplicationPause(true);
		EngineHost.SendApplicationPause(false);
		EngineHost.Tick(Frame, 3);
		Assert.Equal(2, Starts);
		Assert.False(Combat._stageTransition);
		Assert.False(Combat.IsNotPaused());
		Assert.True(CombatScene.Find("UICamera/PauseOverlay").activeSelf);
	}

	[Fact]
	public void AStageWithoutATargetCameraStillPlaysItsIntroAndCanBeSkipped()
	{
		StartGameForFight();
		Resources.Load<EnemyCameraAndLightData>("Enemies/Thrax/StageCamera").StageCameraTo = null;
		EnterFight();

		EnterIntro();
		EngineHost.Tick(Frame, 3);
		CombatScene.Tap("buttonSkip");
		Assert.Equal(2, Starts);
		Assert.False(Combat._stageTransition);
		Assert.True(Combat.GuiControllerWrapper.GetVisible());
	}

	[Fact]
	public void HeldBlockStopsTheComboForStaminaUntilItRunsOut()
	{
		StartFight();
		float staminaAfterCombo = 0f;
		Player.EventLastAttackBlockSuccessful += delegate { staminaAfterCombo = Stats.Stamina; };
		BlockTheCombo();
		Assert.Equal(1350f, Stats.Hp);
		// 10 + 10 + 20 of 70.
		Assert.Equal(30f, staminaAfterCombo);
		// The blocked last attack opens the enemy.
		Assert.True(CombatScene.Until(() => EnemyAnim == "Staggered", 5));

		// Held through the next combo, 30 stamina stop the first two attacks; the last breaks the block.
		bool broken = false;
		bool outOfStamina = false;
		Player.EventOutOfStamina += delegate(bool outOf) { outOfStamina |= outOf; };
		Player.EventLastAttackBlockFailed += delegate { broken = outOfStamina; };
		CombatScene.Press("LeftButtonSet/buttonBlock", () => broken, 400);
		Assert.True(broken);
		Assert.Equal(1350f - 675f, Stats.Hp);
	}

	[Fact]
	public void DodgedAttacksMissAndADodgedLastAttackOpensTheEnemyToAFullCounterHit()
	{
		StartFight();
		int dodged = 0;
		bool lastDodged = false;
		Player.EventRegularDodgeSuccessful += delegate { dodged++; };
		Player.EventLastAttackDodgeSuccessful += delegate { lastDodged = true; };
		// Right, left, then down, which either side evades.
		string[] sides = { "RightButtonSet/buttonDodgeRight", "LeftButtonSet/buttonDodgeLeft", "LeftButtonSet/buttonDodgeLeft" };
		for (int attack = 1; attack <= 3; attack++)
		{
			UntilAttack(attack);
			CombatScene.Press(sides[attack - 1], () => dodged + (lastDodged ? 1 : 0) == attack, 40);
		}
		Assert.True(lastDodged);
		Assert.Equal(2, dodged);
		Assert.Equal(1350f, Stats.Hp);

		// The counter-hit in the slow motion deals the full attack power, not a scratch.
		Strike(60f);
		Assert.Equal(45f, EnemyHp);
		// The enemy recovers and attacks again.
		UntilAttack(4);
	}

	[Fact]
	public void AQuickDodgeAfterAHeldOneReturnsAfterTheShortPause()
	{
		StartFight();
		BlockTheCombo();
		// With the enemy open: a quick tap's dodge pauses 0.2 s before its return, a held one 0.6 s.
		int quick = DodgeFrames(() => true);
		Assert.True(DodgeFrames(() => PlayerAnim == "DodgeOut") > quick);
		// The held press, let go only once the return had begun, leaves the next tap's dodge short.
		Assert.Equal(quick, DodgeFrames(() => true));
	}

	/// <summary>
	/// Frames from putting a finger on the left dodge, lifted once the condition holds, until the
	/// return clip starts; then frames until idle.
	/// </summary>
	private int DodgeFrames(System.Func<bool> liftWhen)
	{
		int start = Time.frameCount;
		CombatScene.Press("LeftButtonSet/buttonDodgeLeft", liftWhen, 60);
		Assert.True(CombatScene.Until(() => PlayerAnim == "DodgeOut", 60));
		int frames = Time.frameCount - start;
		Assert.True(CombatScene.Until(() => PlayerAnim == "Idle", 30));
		return frames;
	}

	[Fact]
	public void ASwingInTheParryWindowParriesTheAttack()
	{
		StartFight();
		bool parried = false;
		Player.EventRegularParrySuccessful += delegate { parried = true; };
		// The first attack comes from the right; a swipe to the right meets it.
		UntilAttack(1);
		CombatScene.Swipe(60f, 0f);
		Assert.True(parried);

		// The parried attack deals nothing and the combo goes on with the next one.
		UntilAttack(2);
		Assert.Equal(1350f, Stats.Hp);
	}

	[Fact]
	public void TheSpecialAttackDamagesOrStunsByItsLevel()
	{
		StartFight();
		int level = 0;
		Player.EventSpecialAttack += delegate(int used) { level = used; };
		// Three blocks earn the 30 points of level 1: damage, twice the attack power.
		BlockTheCombo();
		CombatScene.Tap("RightButtonSet/buttonSpecialAttack");
		Assert.Equal(1, level);
		Assert.Equal(0f, Player.SpecialAttackPoints);
		Assert.True(CombatScene.Until(() => EnemyHp == 30f, 60));

		// With the meter at level 2 the special attack stuns and deals nothing.
		EngineHost.Tick(Frame, 30);
		Player.SpecialAttackPoints = 60f;
		CombatScene.Tap("RightButtonSet/buttonSpecialAttack");
		Assert.Equal(2, level);
		Assert.True(CombatScene.Until(() => EnemyAnim == "Stunned", 90));
		Assert.Equal(30f, EnemyHp);
	}

	[Fact]
	public void AHealthPotionFromTheMenuRefillsButOnlyWarnsAtFullHealth()
	{
		StartGameForFight();
		Game.PlayerProfile.AddItem(Game.ItemDatabase["HealthPotion"].StoreData[0]);
		EnterFight();
		bool warned = false;
		Player.EventFullHealthWarning += delegate { warned = true; };

		DrinkFromTheMenu("HealthPotion");
		Assert.True(warned);
		Assert.Equal(1, Player.PotionSystemWrapper.HealthPotionQuantity);

		UntilAttack(1);
		Assert.True(CombatScene.Until(() => Stats.Hp < 1350f, 30));
		Assert.Equal(900f, Stats.Hp);
		// Half the maximum back, up to the maximum.
		DrinkFromTheMenu("HealthPotion");
		Assert.Equal(1350f, Stats.Hp);
		Assert.Equal(0, Player.PotionSystemWrapper.HealthPotionQuantity);
		Assert.Equal(0, Game.PlayerProfile.PlayerConfig.ItemHealthPotion.Amount);
	}

	[Fact]
	public void BuffsFromBeforeTheFightOrTheMenuApplyUntilTheyExpire()
	{
		StartGameForFight();
		PlayerConfig config = Game.PlayerProfile.PlayerConfig;
		Game.PlayerProfile.AddItem(Game.ItemDatabase["StaminaPotion"].StoreData[0]);
		// Drunk on the enemy selection screen: the attack potion of 5 acts from the fight's start.
		((ItemPotion)config.ItemAttackPotion.ItemData).Used = true;
		EnterFight();
		Assert.Equal(5f, Player.AdditionalDamage);

		// The stamina potion halves the drain of blocks.
		DrinkFromTheMenu("StaminaPotion");
		Assert.Equal(0, config.ItemStaminaPotion.Amount);
		BlockTheCombo();
		Assert.InRange(Stats.Stamina, 50f, 51f);
		Strike(60f);
		Assert.Equal(40f, EnemyHp);

		// Both last ten seconds.
		bool staminaBuff = true;
		Player.EventBuffStaminaBar += delegate(bool on) { staminaBuff = on; };
		EngineHost.Tick(Frame, 300);
		Assert.Equal(0f, Player.AdditionalDamage);
		Assert.False(staminaBuff);
	}

	[Fact]
	public void ATouchWhileThePotionMenuShowsDropsItOnlyOnceItIsUp()
	{
		StartFight();
		Animation menu = CombatScene.Find(CombatScene.Hud + "PotionObjects/PotionMenu").GetComponent<Animation>();
		AnimationClip halfSecond = Resources.Load<AnimationClip>("Anims/UI/TextPop");
		menu.AddClip(halfSecond, "Show");
		menu.AddClip(halfSecond, "Hide");
		CombatScene.Tap("buttonPotionMenu");
		Assert.True(menu.IsPlaying("Show"));

		// A tap off the menu while it shows: it stays up and drops 0.1 s after the Show ends.
		CombatScene.Touch(TouchPhase.Began);
		CombatScene.Touch(TouchPhase.Ended);
		EngineHost.Tick(Frame, 4);
		Assert.True(menu.IsPlaying("Show"));
		Assert.True(CombatScene.Until(() => Combat.GuiControllerWrapper.IsMenuPotionUpAnimationOver(), 30));
		EngineHost.Tick(Frame, 2);
		Assert.False(menu.IsPlaying("Hide"));
		Assert.True(CombatScene.Until(() => menu.IsPlaying("Hide"), 5));
	}

	/// <summary>
	/// Opens the potion menu, then taps the potion's button (HealthPotion, BuffPotion, StaminaPotion)
	/// once the menu is up.
	/// </summary>
	private void DrinkFromTheMenu(string button)
	{
		CombatScene.Tap("buttonPotionMenu");
		Assert.True(CombatScene.Until(() => Combat.GuiControllerWrapper.IsMenuPotionUpAnimationOver(), 30));
		CombatScene.Tap("PotionObjects/PotionMenu/" + button);
	}

	[Fact]
	public void TheEnemyChangesStageWhenItsHitPointsCrossTheThresholdAndTheIntroPlaysAgain()
	{
		StartGameForFight();
		// An attack potion drunk before the fight: hits of 20.
		((ItemPotion)Game.PlayerProfile.PlayerConfig.ItemAttackPotion.ItemData).Used = true;
		EnterFight();
		int stage = 0;
		Enemy.EventStageChanged += delegate(int changed, EnemyData.EnemyStageVariationData data) { stage = changed; };
		BlockTheCombo();
		CombatScene.Tap("RightButtonSet/buttonSpecialAttack");
		Assert.True(CombatScene.Until(() => EnemyHp == 30f, 60));
		EngineHost.Tick(Frame, 30);
		Assert.Equal(0, stage);
		// 50 of 60 lost passes stage 1's 0.8.
		Strike(60f);
		Assert.Equal(10f, EnemyHp);
		Assert.Equal(1, stage);
		Assert.True(Combat._stageTransition);
		Assert.True(CombatScene.Until(() => Player.AnimationUtil.GetCurrentAnim().name == "StageIntro", 5));
		Assert.False(Combat.GuiControllerWrapper.GetVisible());

		Assert.True(CombatScene.Until(() => !Combat._stageTransition, 90));
		Assert.True(Combat.GuiControllerWrapper.GetVisible());
		Assert.Equal(1, Enemy.CurrentStage);
	}
}
