using UnityEngine;
using Xunit;

/// <summary>
/// The first-time tutorials through GameManager, in the fights of the tutorials' tournament (the
/// regular set's first): each tier's fight teaches one move, step by step, each step waiting for
/// the player's input while the fight is frozen.
/// </summary>
public class TutorialTests : FightTestBase
{
	/// <summary>
	/// A new game in the tutorials' tournament at this tier (the ones before won), in the fight past
	/// its intro.
	/// </summary>
	private void EnterTier(int tier)
	{
		StartGameForFight(0);
		for (int i = 0; i < tier; i++)
		{
			Leagues.CombatVictory(true);
		}
		EnterFight();
	}

	private static TutorialManager Tutorials
	{
		get { return GameObject.Find("TutorialManager").GetComponent<TutorialManager>(); }
	}

	private static bool Shows(string screen)
	{
		return GameObject.Find(screen + "(Clone)") != null;
	}

	private static void Until(string screen)
	{
		Assert.True(CombatScene.Until(() => Shows(screen), 300), screen);
	}

	private static void Tap()
	{
		CombatScene.Touch(TouchPhase.Began);
		CombatScene.Touch(TouchPhase.Ended);
	}

	/// <summary>
	/// A tap anywhere, once the screen has been up for a second, closes it.
	/// </summary>
	private static void TapOn(string screen)
	{
		Assert.True(Shows(screen), screen);
		EngineHost.Tick(Frame, 30);
		Tap();
		Assert.False(Shows(screen), screen);
	}

	/// <summary>
	/// Frames until the enemy's next attack swings.
	/// </summary>
	private void UntilAttack()
	{
		bool attacks = false;
		Enemy.EventStartAttackExecution += delegate { attacks = true; };
		Assert.True(CombatScene.Until(() => attacks, 150));
	}

	/// <summary>
	/// The dodge tutorial played: the left dodge (the right one is not taken then), the right one,
	/// the counter-hit.
	/// </summary>
	private void PlayDodgeTutorial()
	{
		TapOn("DodgeIntro");
		Until("DodgeLeft");
		CombatScene.Tap("RightButtonSet/buttonDodgeRight");
		Assert.True(Shows("DodgeLeft"));
		CombatScene.Tap("LeftButtonSet/buttonDodgeLeft");
		Until("DodgeRight");
		CombatScene.Tap("RightButtonSet/buttonDodgeRight");
		Until("DodgeStrike");
		EngineHost.Tick(Frame, 30);
		CombatScene.Swipe(60f, 0f);
		Until("DodgeEnd");
		TapOn("DodgeEnd");
	}

	[Fact]
	public void BlockTutorialRunsOnThePlayersInputAndEndsWithTheFightUnlocked()
	{
		EnterTier(0);
		Assert.True(Tutorials.FirstPlay);
		Assert.False(TutorialManager.TutorialIsOver);
		// A tap closes no screen before it has been up for a second; the enemy waits for the intro's.
		Tap();
		Assert.True(Shows("BlockIntro"));
		EngineHost.Tick(Frame, 60);
		Assert.Equal("Idle", EnemyAnim);
		TapOn("BlockIntro");

		// Each attack of the enemy's combo freezes the fight until block is pressed.
		Until("BlockFirst");
		EngineHost.Tick(Frame, 60);
		Assert.Equal(1350f, Stats.Hp);
		CombatScene.Tap("LeftButtonSet/buttonBlock");
		Assert.False(Shows("BlockFirst"));
		Until("BlockSecond");
		CombatScene.Tap("LeftButtonSet/buttonBlock");
		Until("BlockStrike");
		Assert.Equal(1350f, Stats.Hp);

		// The open enemy waits for a swipe, which hits for 1.
		EngineHost.Tick(Frame, 30);
		CombatScene.Swipe(60f, 0f);
		Until("BlockEnd");
		Assert.Equal(59f, EnemyHp);
		TapOn("BlockEnd");
		Assert.True(TutorialManager.TutorialIsOver);
		Assert.True(Player.CanHandleBlock && Player.CanHandleGesture);
		UntilAttack();
	}

	[Fact]
	public void DodgeTutorialTeachesBothSidesThenTheCounterHit()
	{
		EnterTier(1);
		bool scratched = false;
		Player.EventScratch += delegate { scratched = true; };
		PlayDodgeTutorial();
		Assert.Equal(1350f, Stats.Hp);
		// The counter-hit lands in full, which the tutorial turns into 1.
		Assert.False(scratched);
		Assert.Equal(59f, EnemyHp);
		Assert.True(TutorialManager.TutorialIsOver);
		Assert.True(Player.CanHandleDodge);
		UntilAttack();
	}

	[Fact]
	public void ParryTutorialAsksASwipeAtEachAttackOfAParryableCombo()
	{
		EnterTier(2);
		int parried = 0;
		Player.EventRegularParrySuccessful += delegate { parried++; };
		Player.EventLastAttackParrySuccessful += delegate { parried++; };
		TapOn("ParryIntro");

		// The enemy's rare combo, forced: the attack from the right, then the one from the left, each
		// met by a swipe to its side.
		Until("ParrySwipe");
		EngineHost.Tick(Frame, 30);
		CombatScene.Swipe(60f, 0f);
		Assert.False(Shows("ParrySwipe"));
		Until("ParrySwipe");
		CombatScene.Swipe(-60f, 0f);
		Until("ParryStrike");
		Assert.Equal(2, parried);
		Assert.Equal(1350f, Stats.Hp);

		EngineHost.Tick(Frame, 30);
		CombatScene.Swipe(60f, 0f);
		Until("ParryEnd");
		Assert.Equal(59f, EnemyHp);
		TapOn("ParryEnd");
		Assert.True(TutorialManager.TutorialIsOver);
		UntilAttack();
	}

	[Fact]
	public void SpecialAttackTutorialTeachesTheStunOnceItsLevelIsFilled()
	{
		EnterTier(3);
		int level = 0;
		Player.EventSpecialAttack += delegate(int used) { level = used; };
		TapOn("SpecialIntro");

		// A normal fight until the meter reaches the stun's 60 points: three blocks and three hits.
		BlockTheCombo();
		Strike(60f);
		Strike(-60f);
		Strike(60f);
		Until("SpecialButton");
		Assert.Equal(140f, EnemyHp);
		CombatScene.Tap("RightButtonSet/buttonSpecialAttack");
		Assert.Equal(2, level);
		Assert.False(Shows("SpecialButton"));

		// The stunned enemy waits for the hit.
		Until("SpecialStrike");
		Assert.Equal("Stunned", EnemyAnim);
		EngineHost.Tick(Frame, 30);
		Strike(60f);
		Until("SpecialEnd");
		Assert.Equal(125f, EnemyHp);
		TapOn("SpecialEnd");
		Assert.True(TutorialManager.TutorialIsOver);
		Assert.True(Player.CanHandleSpecialAttack);
		UntilAttack();
	}

	[Fact]
	public void PotionTutorialGivesAFreeHealthPotionAtHalfHealth()
	{
		EnterTier(4);
		TapOn("PotionIntro");

		// Two hits of 400 leave less than half of 1350; the enemy then waits in idle.
		Until("PotionMenu");
		Assert.Equal(550f, Stats.Hp);
		CombatScene.Tap("buttonPotionMenu");
		Until("PotionDrink");
		Assert.True(CombatScene.Until(() => Combat.GuiControllerWrapper.IsMenuPotionUpAnimationOver(), 30));
		CombatScene.Tap("PotionObjects/PotionMenu/HealthPotion");
		Until("PotionEnd");
		// Half the maximum back, though the player has no potion.
		Assert.Equal(1225f, Stats.Hp);
		Assert.Equal(0, Game.PlayerProfile.PlayerConfig.ItemHealthPotion.Amount);
		TapOn("PotionEnd");
		Assert.True(TutorialManager.TutorialIsOver);
		Assert.False(Player.PotionSystemWrapper.TutorialOn);
		UntilAttack();
	}

	[Fact]
	public void StoreTutorialAfterTheDodgeWinLeadsToItsItemAndEndsOnceBoughtForGood()
	{
		StoreScene.Register();
		EnterTier(1);
		PlayDodgeTutorial();
		Win();
		Assert.False(Tutorials.FirstPlay);
		TapWhenEnabled("buttonBackAnchor/buttonBack");

		// The enemy selection leaves only its store button (no potion to buy); it opens the store on
		// the item.
		Assert.True(Shows("StoreButton"));
		Assert.False(EnemySelectionScene.Button("AttackPotion/Empty").controlIsEnabled);
		EnemySelectionScene.Button("Store").Tap();
		Assert.True(Shows("StoreBuy"));
		StoreScene.Wait(4.1f);
		StoreScene.Card("TutorialStoreItem").BtnBuy.Tap();
		StoreScene.Wait();
		StoreScene.Popup._buttonOne.Tap();
		TapOn("StoreEnd");
		Assert.Equal(1, Game.PlayerProfile.PlayerInventory.GetItemAmount("TutorialStoreItem"));

		// Saved: after a restart the enemy selection and the store show no tutorial, and potions sell.
		GameManager game = RestartGame();
		EnemySelectionScene.Register();
		StoreScene.Register();
		game.GotoState(GameManager.State.RESUME_TOURNAMENT_CHECK);
		EngineHost.Tick(Frame);
		Assert.False(Tutorials.FirstPlay);
		Assert.False(Shows("StoreButton"));
		EnemySelectionScene.Button("AttackPotion/Empty").Tap();
		Assert.Equal("STORE", Application.loadedLevelName);
		Assert.False(Shows("StoreBuy"));
	}
}
