/*
 * Runs purchases end to end through a BuyHelper for the store screen: coin and gem prices with a
 * confirmation popup, refusals for level and tags, popups when money is short, and gem packs paid
 * through RemotePurchase with its timeout, cancel and delivery. Each fact first calls the private
 * Start helper, and _results gathers every BuyResult the helper reports, in order, so the
 * assertions compare whole sequences.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Buying through the BuyHelper that BuyHelperFactory hands out, with its popups and the billing stand-in.
/// </summary>
public class BuyTests : GameTestBase
{
	private GameManager _game;
	private BuyHelper _buyHelper;
	private readonly List<BuyHelper.BuyResult> _results = new List<BuyHelper.BuyResult>();

	private PlayerProfile Profile
	{
		get { return _game.PlayerProfile; }
	}

	private static PopupControl CurrentPopup
	{
		get { return WindowManager.Instance.Window.GetComponent<PopupControl>(); }
	}

	/// <summary>
	/// This is an ordinary private helper, not an engine callback, and only the facts themselves
	/// call it.
	/// </summary>
	private void Start()
	{
		_game = StartGame();
		_buyHelper = NewBuyHelper(_results);
	}

	private static BuyHelper NewBuyHelper(List<BuyHelper.BuyResult> results)
	{
		BuyHelper buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.Store);
		// Each helper made here writes to its own list, which is how
		// PaymentReachesTheHelperThatAskedForIt tells the second helper's results apart.
		buyHelper.EventBuyProcessCompleted += (storeData, result) => results.Add(result);
		return buyHelper;
	}

	private void Buy(string itemId)
	{
		_buyHelper.BuyItem(_game.ItemDatabase[itemId].StoreData[0]);
		EngineHost.Tick(Frame, 12);
	}

	private void Answer(bool yes)
	{
		(yes ? CurrentPopup._buttonOne : CurrentPopup._buttonTwo).Tap();
		EngineHost.Tick(Frame, 12);
	}

	[Fact]
	public void BuyingWithCoinsAndGemsGrantsTheItemsAndSaves()
	{
		// Only the constructor runs here, while Unity's CreateInstance also calls the new
		// instance's Awake and OnEnable.
		Start();
		Profile.AddSoftCurrency(1200);
		Profile.AddHardCurrency(7);

		Buy("Mace");
		// Coins are still 1200 after Buy, because they leave only once the confirmation is
		// accepted.
		Assert.Equal(1200, Profile.CurrentSoftCurrency);
		Answer(true);
		Buy("BronzeHelmet");
		Answer(true);
		Buy("HealthPotion");
		Answer(true);
		Buy("StarterSet");
		Answer(true);

		Assert.Equal(new[] { BuyHelper.BuyResult.Success, BuyHelper.BuyResult.Success, BuyHelper.BuyResult.Success, BuyHelper.BuyResult.Success }, _results);
		// The Mace costs 600, since the missing-coins fact needs 500 more over 100. The other two
		// coin items therefore cost 50 and 500, which leaves 50, and the reloaded profile shows
		// that 50 again.
		Assert.Equal(1200 - 600 - 50 - 500, Profile.CurrentSoftCurrency);
		// The helmet costs 5 gems, as the missing-gems popup shows, and 20 gems come in from the
		// purchases.
		Assert.Equal(7 - 5 + 20, Profile.CurrentHardCurrency);
		Assert.Equal("BronzeHelmet", Profile.PlayerEquipment.Helmet.Id);
		Assert.Equal("ChainArmor", Profile.PlayerEquipment.Armor.Id);
		Assert.Equal(2, Profile.PlayerConfig.ItemHealthPotion.Amount);
		Assert.Equal(1, Profile.PlayerInventory.GetItemAmount(_game.ItemDatabase["Mace"]));

		PlayerProfile loaded = RestartGame().PlayerProfile;
		Assert.Equal("ChainArmor", loaded.PlayerEquipment.Armor.Id);
		Assert.Equal(2, loaded.PlayerConfig.ItemHealthPotion.Amount);
		Assert.Equal(50, loaded.CurrentSoftCurrency);
	}

	[Fact]
	public void CancelledConfirmationBuysNothing()
	{
		Start();
		Profile.AddSoftCurrency(1000);

		Buy("Mace");
		Answer(false);

		Assert.Equal(new[] { BuyHelper.BuyResult.FailedCancel }, _results);
		Assert.Equal(1000, Profile.CurrentSoftCurrency);
		Assert.Equal("Gladius", Profile.PlayerEquipment.Weapon.Id);
	}

	[Fact]
	public void MissingCoinsWithNoPackToSuggestEndWithThePopupOfTheAmountNeeded()
	{
		Start();
		Profile.AddSoftCurrency(100);

		Buy("Mace");

		Assert.Equal(new[] { BuyHelper.BuyResult.FailedCostSoftCurrency }, _results);
		Assert.Equal("You need 500 more coins.", CurrentPopup._msgLabel.Text);
		Assert.Equal(100, Profile.CurrentSoftCurrency);
	}

	[Fact]
	public void ItemsAboveTheLevelOrMissingATagAreRefused()
	{
		Start();
		Profile.AddSoftCurrency(1000);
		Profile.AddHardCurrency(10);

		Buy("BronzeShield");
		Buy("ChampionHelmet");

		Assert.Equal(new[] { BuyHelper.BuyResult.FailedMinimumLevel, BuyHelper.BuyResult.FailedRequiredTags }, _results);
		Assert.Equal(1000, Profile.CurrentSoftCurrency);
		Assert.Equal(10, Profile.CurrentHardCurrency);
	}

	[Fact]
	public void MissingGemsProposeTheCheapestPackWhichStaysUnpaid()
	{
		Start();

		Buy("BronzeHelmet");
		Assert.Equal("You need 5 more gems. Buy Gem Pack?", CurrentPopup._msgLabel.Text);
		Answer(true);
		Assert.Equal("gladiator.gems20_cn", RemotePurchase.Instance.purchasingProduct);
		Assert.True(PopupManager.Instance.Loading);

		// 62 one-second ticks with no payment let the purchase run out, which clears the pending
		// product and the loading state.
		EngineHost.Tick(1f, 62);

		Assert.Equal(new[] { BuyHelper.BuyResult.FailedIAPTimeout }, _results);
		Assert.Equal(0, Profile.CurrentHardCurrency);
		Assert.Null(RemotePurchase.Instance.purchasingProduct);
		Assert.False(PopupManager.Instance.Loading);
	}

	[Fact]
	public void APaidPackIsGrantedOnce()
	{
		Start();

		Buy("GemPack");
		RemotePurchase.TestCompletePurchase((string)RemotePurchase.Instance.purchasingProduct);
		EngineHost.Tick(Frame, 12);

		Assert.Equal(new[] { BuyHelper.BuyResult.Success }, _results);
		Assert.Equal(20, Profile.CurrentHardCurrency);
		// The restart gives 20, not 40, which shows the pack is not granted again on load.
		Assert.Equal(20, RestartGame().PlayerProfile.CurrentHardCurrency);
	}

	[Fact]
	public void PaymentReachesTheHelperThatAskedForIt()
	{
		Start();
		List<BuyHelper.BuyResult> otherResults = new List<BuyHelper.BuyResult>();
		NewBuyHelper(otherResults);
		Buy("GemPack");

		RemotePurchase.TestCompletePurchase((string)RemotePurchase.Instance.purchasingProduct);
		EngineHost.Tick(Frame, 12);

		Assert.Equal(new[] { BuyHelper.BuyResult.Success }, _results);
		Assert.Empty(otherResults);
		Assert.Equal(20, Profile.CurrentHardCurrency);
	}

	[Fact]
	public void ACancelledPurchasesTimeoutDoesNotEndTheNextOne()
	{
		Start();
		Buy("GemPack");
		RemotePurchase.TestFailPurchase("purchase.cancelled");
		EngineHost.Tick(1f, 30);

		Buy("GemChest");
		EngineHost.Tick(1f, 40);

		// The first buy is followed by 30 seconds after its cancel and 40 more after the next buy,
		// 70 in all. That is past the 62 that ended a purchase in the missing-gems fact, so a
		// timer still running from the first buy would have ended the second one; instead the
		// second is still pending.
		Assert.Equal(new[] { BuyHelper.BuyResult.FailedIAPCancelled }, _results);
		Assert.Equal("gladiator.gemchest_cn", RemotePurchase.Instance.purchasingProduct);
	}
}
