/*
 * Checks the player stats screen: spending and buying stat points, the respec tome bought in the
 * store, leaving the store, and the equipped-model preview. The constructor registers the scenes
 * the screen moves between and ends any open purchase. OpenStats reuses a game a test has prepared
 * or starts one past the store tutorial, then adds points, changes state and ticks once. A
 * RestartGame after each action checks that the result was saved.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The player stats screen, opened through GameManager on the scene StatsScene builds.
/// </summary>
public class StatsTests : GameTestBase
{
	/// <summary>
	/// Null until a test or OpenStats sets it; set it before OpenStats when the profile has to be
	/// prepared first.
	/// </summary>
	private GameManager _game;

	public StatsTests()
	{
		StatsScene.Register();
		StoreScene.Register();
		EnemySelectionScene.Register();
		// Ends any purchase still open so that each test starts with no product pending.
		RemotePurchase.Instance.EndTransactions();
	}

	private PlayerProfile Profile
	{
		get { return _game.PlayerProfile; }
	}

	private void OpenStats(int statPoints)
	{
		_game = _game ?? StoreTutorial.Skip(StartGame());
		Profile.AddPointsStatPoints(statPoints);
		_game.GotoState(GameManager.State.PLAYER_STATS);
		EngineHost.Tick(Frame);
	}

	[Fact]
	public void SpendingPointsRaisesTheStatsAndSavesUntilNoneAreLeft()
	{
		// With 3 points unspent, health reads 1350, of which 350 comes from gear.
		OpenStats(3);
		Assert.Equal("1350", StatsScene.Ui.LblTotalHealth.Text);
		Assert.Equal("(+350)", StatsScene.Ui.LblGearHealth.Text);
		Assert.Equal("3", StatsScene.Ui.LblStatsPoints.Text);

		// Four taps with only three points. The assertions expect none left and saved base stats
		// equal to the shown totals.
		StatsScene.Ui.BtnHealthUp.Tap();
		StatsScene.Ui.BtnAttackUp.Tap();
		StatsScene.Ui.BtnStaminaUp.Tap();
		StatsScene.Ui.BtnHealthUp.Tap();

		Assert.Equal("1400", StatsScene.Ui.LblTotalHealth.Text);
		Assert.Equal("16", StatsScene.Ui.LblTotalAttack.Text);
		Assert.Equal("72", StatsScene.Ui.LblTotalStamina.Text);
		Assert.Equal("0", StatsScene.Ui.LblStatsPoints.Text);
		// A disabled renderer means the points-available marker is hidden at zero.
		Assert.False(StatsScene.Ui.SkillPointsAvaliable[0].renderer.enabled);
		PlayerConfig.PlayerStats saved = RestartGame().PlayerProfile.PlayerConfig.Stats;
		Assert.Equal(new[] { 1400f, 16f, 72f }, new[] { saved.BaseHp, saved.BaseAttackPower, saved.BaseStamina });
		Assert.Equal(0, GameManager.Instance.PlayerProfile.StatPointsBuffer);
	}

	[Fact]
	public void BoughtStatPointsAreAddedOnlyOncePaidAndSaved()
	{
		OpenStats(0);

		StatsScene.Ui.BtnBuyStats.Tap();
		// The wait covers the start of the purchase; the buffer stays 0 until the payment
		// completes.
		StoreScene.Wait(2f);
		Assert.Equal("gladiator.statpoints_cn", RemotePurchase.Instance.purchasingProduct);
		Assert.Equal(0, Profile.StatPointsBuffer);

		// Completing the product adds 5 points, which are shown, marked available and still there
		// after a restart.
		RemotePurchase.TestCompletePurchase("gladiator.statpoints_cn");
		StoreScene.Wait();

		Assert.Equal("5", StatsScene.Ui.LblStatsPoints.Text);
		Assert.True(StatsScene.Ui.SkillPointsAvaliable[0].renderer.enabled);
		Assert.Equal(5, RestartGame().PlayerProfile.StatPointsBuffer);
	}

	[Fact]
	public void ResetOpensTheTomeInTheStoreWhoseBuyReturnsTheSpentPoints()
	{
		_game = StoreTutorial.Skip(StartGame());
		// Three points are spent (2 on health, 1 on attack) and 3 gems pay for the tome. After the
		// buy, the points return to 3, health goes back to 1350 and gems reach 0.
		Profile.AddPointsHP(2);
		Profile.AddPointsAttack(1);
		Profile.AddHardCurrency(3);
		OpenStats(0);

		StatsScene.Button("Reset").Tap();
		// The 4.1 seconds let the store bring in its filters and scroll, after which the tome must
		// be the first card.
		StoreScene.Wait(4.1f);
		Assert.Equal("RespecTome", StoreScene.ShownItems()[0]);
		StoreScene.Card("RespecTome").BtnBuy.Tap();
		StoreScene.Wait();
		StoreScene.Popup._buttonOne.Tap();

		Assert.Equal("PLAYER_STATS", Application.loadedLevelName);
		Assert.Null(StoreScene.Window);
		Assert.Equal("3", StatsScene.Ui.LblStatsPoints.Text);
		Assert.Equal("1350", StatsScene.Ui.LblTotalHealth.Text);
		Assert.Equal(0, Profile.CurrentHardCurrency);
		Assert.Equal(3, RestartGame().PlayerProfile.StatPointsBuffer);
	}

	[Fact]
	public void BackAfterTheStoreGoesToEnemySelection()
	{
		OpenStats(0);

		StatsScene.Button("Store").Tap();
		Assert.Equal("STORE", Application.loadedLevelName);
		// The store's player-stats button goes back to the stats screen, and Back then leads to
		// ENEMY_SELECT instead of the store.
		StoreScene.Store._btnPlayerStats.Tap();
		StatsScene.Button("Back").Tap();

		Assert.Equal("ENEMY_SELECT", Application.loadedLevelName);
	}

	[Fact]
	public void ThePreviewWearsTheEquippedItemsAndTurnsOnlyWhileDragged()
	{
		_game = StoreTutorial.Skip(StartGame());
		// The store tutorial's sword, a helmet and an armor.
		Wear(_game, "TutorialStoreItem", "BronzeHelmet", "ChainArmor");
		OpenStats(0);
		// The armor's clone is the body root, and the helmet and weapons hang from its pos_ bones.
		// The shield shows in the left hand even though this test does not wear it.
		Transform body = GameObject.Find("PlayerSpawner").transform.Find("ChainArmor(Clone)");
		Assert.NotNull(body.Find("pos_helmet/BronzeHelmet(Clone)"));
		Assert.NotNull(body.Find("pos_L_hand/WoodenShield(Clone)"));
		Assert.NotNull(body.Find("pos_R_hand/TutorialStoreItem(Clone)"));
		Assert.True(body.GetComponent<Animation>().IsPlaying("Idle"));
		Touch drag = new Touch { deltaPosition = new Vector2(-12f, 0f), phase = TouchPhase.Moved };

		// Three dragged frames, one frame without touches, then three more dragged frames; the 30
		// degree yaw below must come from the dragged frames alone.
		EngineHost.SetTouches(drag);
		StatsScene.Ui.BtnPlayer.Tap();
		EngineHost.Tick(Frame, 3);
		EngineHost.ClearTouches();
		EngineHost.Tick(Frame);
		EngineHost.SetTouches(drag);
		EngineHost.Tick(Frame, 3);

		// Compared to 2 decimal places.
		Assert.Equal(30f, body.localEulerAngles.y, 2);
	}
}
