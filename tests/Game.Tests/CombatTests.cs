using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A fight through GameManager and the engine's frames: start, attack, win, lose, pause. The fight
/// is the first combat of the Thrax and Varro tournament: Thrax, 60 HP, one combo of three attacks
/// (450, 450, 675); the player has 1350 HP and hits for 15.
/// </summary>
public class CombatTests : FightTestBase
{
	[Fact]
	public void FightStartsAfterTheStageIntro()
	{
		StartGameForFight();
		EnterIntro();
		EngineHost.Tick(Frame, 5);

		Assert.True(Combat._stageTransition);
		Assert.Equal("StageIntro", Player.AnimationUtil.GetCurrentAnim().name);
		Assert.False(Combat.GuiControllerWrapper.GetVisible());
		Assert.Equal(0, Starts);

		Assert.True(CombatScene.Until(() => Starts == 1, 60));
		Assert.False(Combat._stageTransition);
		Assert.True(Combat.GuiControllerWrapper.GetVisible());
		Assert.Equal(60f, EnemyHp);
	}

	[Fact]
	public void TheFightersStandAtTheCombatsSpotAndTheCameraRollsAboutItsView()
	{
		StartGameForFight();
		// A spot away from the origin, facing along x, and a combat camera with a tilt of 0.3 rad.
		Transform spot = Leagues.GetCombatData().CombatPosition;
		spot.position = new Vector3(10f, 0f, 4f);
		spot.rotation = Quaternion.Euler(0f, 90f, 0f);
		Resources.Load<CameraTransform>("Cameras/Combat").Tilt = 0.3f;
		EnterFight();

		Assert.Equal(spot.position, Player.transform.position);
		// A roll leans the camera's right side out of the horizontal.
		Assert.InRange(Mathf.Abs(CombatScene.Find("MainCamera").transform.right.y), 0.2f, 0.3f);
	}

	[Fact]
	public void SwipesHitTheOpenEnemyAndTheFinisherDealsItsBonus()
	{
		StartGameForFight();
		// The store tutorial's sword, a helmet and an armor.
		Wear(Game, "TutorialStoreItem", "BronzeHelmet", "ChainArmor");
		EnterFight();
		BlockTheCombo();
		int finisher = 0;
		Player.EventLastAttack += delegate(int size, int hits) { finisher = size; };

		Strike(60f);
		Assert.Equal(43f, EnemyHp);
		Strike(-60f);
		Assert.Equal(26f, EnemyHp);
		// Right, left, right is the three-hit finisher: twice the attack power; it counts for the special attack too.
		float points = Player.SpecialAttackPoints;
		Strike(60f);
		Assert.Equal(3, finisher);
		Assert.Equal(0f, EnemyHp);
		Assert.True(Player.SpecialAttackPoints > points);
	}

	[Fact]
	public void AChainLeftForABlockStartsAgainWithoutItsSwipes()
	{
		StartFight();
		BlockTheCombo();
		int finisher = 0;
		Player.EventLastAttack += delegate(int size, int hits) { finisher = size; };
		Strike(60f);
		Strike(-60f);
		EngineHost.Tick(Frame, 8);
		CombatScene.Tap("LeftButtonSet/buttonBlock");
		Assert.Equal("BlockIn", PlayerAnim);
		Assert.True(CombatScene.Until(() => PlayerAnim == "Idle", 30));

		// Right, left, then a block: the next right swipe opens a new chain, it is not the right, left, right finisher.
		Strike(60f);
		Assert.Equal(0, finisher);
		Assert.Equal(15f, EnemyHp);
	}

	[Fact]
	public void TheVoiceOversChosenForAFightAreEachPlayed()
	{
		StartGameForFight();
		// Thrax's two stages choose both clips; the clips' VoiceOver event plays one of the chosen at random.
		Leagues.GetCombatData().EnemyData.EnemyFightStyle.EnemySounds.VoiceOverSoundBank = new[] { new AudioClip { name = "VoiceA" }, new AudioClip { name = "VoiceB" } };
		bool both = false;
		for (int fight = 0; fight < 5 && !both; fight++)
		{
			EnterFight();
			both = VoiceOver() != VoiceOver();
		}
		Assert.True(both);
	}

	/// <summary>
	/// The enemy model's VoiceOver event, as a clip sends it; the voice-over clip it started.
	/// </summary>
	private string VoiceOver()
	{
		Enemy.EnemyModelSpawner.ModelInstance.SendMessage("PlayRandomSound", "VoiceOver");
		AudioSource played = SoundManager.Instance.GetComponents<AudioSource>().First(s => s.isPlaying && s.clip.name.StartsWith("Voice"));
		EngineHost.Tick(Frame);
		return played.clip.name;
	}

	[Fact]
	public void WinningPaysAndSavesTheFightThenContinuesToTheEnemySelection()
	{
		StartFight();
		Win();

		Assert.Equal("ResultVictoryWindow(Clone)", Window.name);
		Assert.Equal("True True False", CombatEnd);
		// 40 XP and 60 SC, and 0.7 of them from the crowd: all the enemy's HP taken (0.5), every attack blocked (0.2).
		Assert.Equal(68, Game.PlayerProfile.CurrentXp);
		Assert.Equal(102, Game.PlayerProfile.CurrentSoftCurrency);

		// Continue, once the rewards are counted up, leads to the enemy selection.
		TapWhenEnabled("buttonBackAnchor/buttonBack");
		Assert.Equal(GameManager.State.ENEMY_SELECT, Entered);

		Assert.Equal(68, RestartGame().PlayerProfile.CurrentXp);
	}

	[Fact]
	public void LosingEndsTheFightWithTheConsolationReward()
	{
		StartFight();
		Lose();

		Assert.Equal("ResultDefeatWindow(Clone)", Window.name);
		Assert.Equal(0f, Stats.Hp);
		Assert.Equal("False False False", CombatEnd);
		// Half the fight's reward.
		Assert.Equal(20, Game.PlayerProfile.CurrentXp);
		Assert.Equal(30, Game.PlayerProfile.CurrentSoftCurrency);
		Assert.True(CombatScene.Until(() => Text("ConsolationPrizeLabel/iconCoin/rewardCoinLabel") == "+30"
			&& Text("ConsolationPrizeLabel/iconXP/rewardXPLabel") == "+20", 30));
	}

	[Fact]
	public void PauseButtonFreezesTheFightUntilPressedAgain()
	{
		StartFight();
		GameObject overlay = CombatScene.Find("UICamera/PauseOverlay");

		CombatScene.Tap("buttonPause");
		Assert.True(overlay.activeSelf);
		Assert.False(Combat.IsNotPaused());
		// Paused past the time the enemy's combo would have ended.
		EngineHost.Tick(Frame, 120);
		Assert.Equal(1350f, Stats.Hp);

		CombatScene.Tap("buttonPause");
		EngineHost.Tick(Frame, 5);
		Assert.False(overlay.activeSelf);
		Assert.True(Combat.IsNotPaused());
		Assert.True(CombatScene.Until(() => Stats.Hp < 1350f, 120));
	}
}
