/*
 * Exercises the store screen reached through GameManager.GotoStore: category filters and
 * scrolling, buying with soft and hard currency, the pack offer when gems run short, the compare
 * and detail windows, offer-wall points, a payment with no pending order, and timed gift events.
 * The constructor registers the scenes, ends open purchases and clears recorded placements so each
 * test sees only its own. OpenStore starts a game past the store tutorial only when none is
 * prepared, adds currency and waits out the store's intro. Most tests end with RestartGame to
 * prove the change was saved.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The store screen, opened through GameManager on the scene StoreScene builds.
/// </summary>
public class StoreTests : GameTestBase
{
	/// <summary>
	/// Null until a test or OpenStore sets it; tests that first give the profile an item set it
	/// themselves.
	/// </summary>
	private GameManager _game;

	public StoreTests()
	{
		StoreScene.Register();
		EnemySelectionScene.Register();
		RemotePurchase.Instance.EndTransactions();
		// Without this, the bank test's placement list could hold requests from earlier tests.
		PlayHaven.PlayHavenManager.RequestedPlacements.Clear();
	}

	private PlayerProfile Profile
	{
		get { return _game.PlayerProfile; }
	}

	/// <summary>
	/// Opens the store (on an item when one is given) and waits until the filter buttons have come
	/// in one after another and the list has scrolled.
	/// </summary>
	private void OpenStore(int softCurrency, int hardCurrency, string itemId = null)
	{
		_game = _game ?? StoreTutorial.Skip(StartGame());
		Profile.AddSoftCurrency(softCurrency);
		Profile.AddHardCurrency(hardCurrency);
		// The second argument is null here; the gift tests pass Gift in that place.
		_game.GotoStore(itemId, null);
		StoreScene.Wait(4.1f);
	}

	/// <summary>
	/// Taps the top popup's first button (yes / ok) once its bring-in is over.
	/// </summary>
	private static void Confirm()
	{
		StoreScene.Popup._buttonOne.Tap();
		StoreScene.Wait();
	}

	[Fact]
	public void StoreShowsTheCardsByCategoryAndScrollsToThePickedOne()
	{
		OpenStore(120, 4);

		// With no item given, the store opens on these armor and helmet cards, in this order.
		Assert.Equal(new[] { "LeatherArmor", "ChainArmor", "LeatherHelmet", "BronzeHelmet" }, StoreScene.ShownItems());
		Assert.Equal("120", StoreScene.Store._softCurrencyLabel.Text);
		Assert.Equal("4", StoreScene.Store._hardCurrencyLabel.Text);
		FilterController filter = StoreScene.Store._filterController;
		Assert.Equal(8, filter._filters.Count);

		// The Bank filter swaps in the gem cards and requests bank_launch, the only placement
		// recorded since the constructor cleared the list.
		filter._filterAnchor.transform.Find("Bank").GetComponent<StoreFilterHandle>().FilterButton.Tap();
		StoreScene.Wait(4.1f);

		Assert.Equal(new[] { "GemPack", "HardCurrencyGlodVIP", "HardCurrencySilverVIP", "GemChest" }, StoreScene.ShownItems());
		Assert.Equal(new[] { "bank_launch" }, PlayHaven.PlayHavenManager.RequestedPlacements);

		StoreScene.Store._btnBack.Tap();

		// Back leads to ENEMY_SELECT while STORE is kept as the previous state.
		Assert.Equal("ENEMY_SELECT", Application.loadedLevelName);
		Assert.Equal(GameManager.State.STORE, _game.PreviousState);
	}

	[Fact]
	public void BuyingFromACardPaysAndShowsTheItemOwned()
	{
		// Starting from 1000 soft and 10 hard, the two buys leave 600 and 5, so together they cost
		// 400 soft and 5 hard.
		OpenStore(1000, 10);

		StoreScene.Card("ChainArmor").BtnBuy.Tap();
		StoreScene.Wait();
		Confirm();
		StoreScene.Card("BronzeHelmet").BtnBuy.Tap();
		StoreScene.Wait();
		Confirm();

		Assert.True(StoreScene.Shows(StoreScene.Card("ChainArmor"), "OwnedMark"));
		Assert.True(StoreScene.Shows(StoreScene.Card("BronzeHelmet"), "OwnedMark"));
		Assert.Equal("600", StoreScene.Store._softCurrencyLabel.Text);
		Assert.Equal("5", StoreScene.Store._hardCurrencyLabel.Text);
		Assert.Equal("BronzeHelmet", Profile.PlayerEquipment.Helmet.Id);
	}

	[Fact]
	public void ShortOfGemsTheStoreProposesTheSuggestedPackAndBillingLeavesItUnpaid()
	{
		// With 2 gems against the helmet's 5, the message asks for 5 - 2 = 3 more.
		OpenStore(0, 2, "BronzeHelmet");
		Assert.Equal("BronzeHelmet", StoreScene.ShownItems()[0]);

		StoreScene.Card("BronzeHelmet").BtnBuy.Tap();
		StoreScene.Wait();
		Assert.Equal("You need 3 more gems. Buy Gem Pack?", StoreScene.Popup._msgLabel.Text);
		Confirm();

		// Confirming starts billing for the suggested pack behind the Loading window. The
		// cancelled purchase then closes that window and leaves the gems and the helmet's
		// ownership unchanged.
		Assert.Equal("gladiator.gems20_cn", RemotePurchase.Instance.purchasingProduct);
		Assert.Equal("Loading(Clone)", StoreScene.Window.name);
		RemotePurchase.TestFailPurchase("purchase.cancelled");
		StoreScene.Wait();

		Assert.Null(StoreScene.Window);
		Assert.Equal(2, Profile.CurrentHardCurrency);
		Assert.False(StoreScene.Shows(StoreScene.Card("BronzeHelmet"), "OwnedMark"));
	}

	[Fact]
	public void ComparedItemIsBoughtFromTheCompareWindowAndAnOwnedOneEquippedAndSaved()
	{
		_game = StoreTutorial.Skip(StartGame());
		// Owned before the store opens, the armor's buy button later equips it instead of paying.
		Profile.AddItem(_game.ItemDatabase["ChainArmor"]);
		OpenStore(0, 10);

		StoreScene.Card("BronzeHelmet").transform.Find("DetailButton").GetComponent<UIButton>().Tap();
		StoreScene.Wait();
		ItemCompareController compare = StoreScene.Window.GetComponent<ItemCompareController>();
		// The compare window shows the equipped Leather Helmet beside the card being bought.
		Assert.Equal("Leather Helmet", compare._equippedCardPivot.Find("ItemCard(Clone)/Name").GetComponent<SpriteText>().Text);
		compare.StoreCard.BtnBuy.Tap();
		StoreScene.Wait();
		Confirm();
		Assert.Equal("BronzeHelmet", Profile.PlayerEquipment.Helmet.Id);
		Assert.True(StoreScene.Shows(StoreScene.Card("BronzeHelmet"), "EquippedMark"));

		// No Wait or Confirm follows, because equipping an owned item takes effect at once.
		StoreScene.Card("ChainArmor").BtnBuy.Tap();

		Assert.True(StoreScene.Shows(StoreScene.Card("ChainArmor"), "EquippedMark"));
		// The 10 gems less the helmet's 5; equipping the owned armor costs nothing.
		Assert.Equal(5, Profile.CurrentHardCurrency);
		Assert.Equal("ChainArmor", RestartGame().PlayerProfile.PlayerEquipment.Armor.Id);
	}

	[Fact]
	public void VipJoinedFromTheDetailWindowGoesThroughBillingAndStaysUnsubscribedUnpaid()
	{
		OpenStore(0, 0, "HardCurrencyGlodVIP");

		StoreScene.Card("HardCurrencyGlodVIP").transform.Find("DetailButton").GetComponent<UIButton>().Tap();
		StoreScene.Wait();
		StoreScene.Window.GetComponent<ItemDetailController>()._btnJoinGold.Tap();
		StoreScene.Wait();

		// The join button starts billing for the gold monthly product, and without a completed
		// purchase the profile stays unsubscribed.
		Assert.Equal("gladiator_cn.vip.gold.monthly", RemotePurchase.Instance.purchasingProduct);
		Assert.False(Profile.HasSubscribed(".gold"));
	}

	[Fact]
	public void OfferWallPointsAreCreditedSavedAndSpentAndAFailedSpendTakesThemBack()
	{
		OpenStore(0, 3);
		// The counter keeps counting across tests, so the check compares against its value before
		// the tap.
		int shown = TapjoyAndroid.OffersShown;

		StoreScene.Store.transform.Find("Offers").GetComponent<UIButton>().Tap();
		StoreScene.Wait(2f);
		Assert.Equal(shown + 1, TapjoyAndroid.OffersShown);
		Assert.Equal(3, Profile.CurrentHardCurrency);

		// Earning 20 points credits them as gems at once (3 to 23), updates the label and records
		// the same 20 as spent.
		TapjoyAndroidManager.TestEarnTapPoints("20");
		Assert.Equal(23, Profile.CurrentHardCurrency);
		Assert.Equal("23", StoreScene.Store._hardCurrencyLabel.Text);
		Assert.Equal(20, TapjoyAndroid.SpentPoints[TapjoyAndroid.SpentPoints.Count - 1]);

		_game = RestartGame();
		Assert.Equal(23, Profile.CurrentHardCurrency);
		StoreScene.Wait(1f);
		// After a restart, the saved 23 gems drop back to 3 when the spend of those 20 points
		// fails, and that drop is saved as well.
		TapjoyAndroidManager.TestSpendTapPointsFailed("20");
		Assert.Equal(3, Profile.CurrentHardCurrency);
		Assert.Equal(3, RestartGame().PlayerProfile.CurrentHardCurrency);
	}

	[Fact]
	public void PaidProductWithoutPendingOrderIsGrantedOnceAndSaved()
	{
		OpenStore(0, 1);

		// A completed product with no purchase started still credits its 20 gems: 1 + 20 = 21,
		// shown and saved.
		RemotePurchase.TestCompletePurchase("gladiator.gems20_cn");

		Assert.Equal(21, Profile.CurrentHardCurrency);
		Assert.Equal("21", StoreScene.Store._hardCurrencyLabel.Text);
		Assert.Equal(21, RestartGame().PlayerProfile.CurrentHardCurrency);
	}

	[Fact]
	public void GiftOfAnOwnedItemIsNotOffered()
	{
		_game = StoreTutorial.Skip(StartGame());
		Profile.AddItem(_game.ItemDatabase["Mace"]);
		// The event line defines a GIFT with id g1 for Mace, active over a span that covers the
		// present; here the item is already owned.
		_game.GetComponent<TimedEventManager>().UpdateEvents(
			"GIFT,g1,2000-01-01T00:00:00.0000000Z,2100-01-01T00:00:00.0000000Z,Mace", TimedEventManager.DataType.TXT);

		_game.GotoStore(null, "Gift");
		StoreScene.Wait(5f);

		Assert.DoesNotContain("Mace", StoreScene.ShownItems());
	}

	[Fact]
	public void ATakenGiftKeepsItsItemInTheInventoryAlsoAfterARestart()
	{
		_game = StoreTutorial.Skip(StartGame());
		_game.GetComponent<TimedEventManager>().UpdateEvents(
			"GIFT,g1,2000-01-01T00:00:00.0000000Z,2100-01-01T00:00:00.0000000Z,Mace", TimedEventManager.DataType.TXT);
		_game.GotoStore(null, "Gift");
		StoreScene.Wait(5f);

		// Taking the gift equips Mace and stores it in the inventory under the key Mace^Gift^g1,
		// which a restart keeps.
		StoreScene.Card("Mace").BtnBuy.Tap();
		StoreScene.Wait();

		Assert.Equal("Mace", Profile.PlayerEquipment.Weapon.Id);
		Assert.True(Profile.PlayerInventory["Mace^Gift^g1"].ItemData != null);
		Assert.True(RestartGame().PlayerProfile.PlayerInventory["Mace^Gift^g1"].ItemData != null);
	}
}
