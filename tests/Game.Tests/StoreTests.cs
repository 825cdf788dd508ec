using UnityEngine;
using Xunit;

/// <summary>
/// The store screen, opened through GameManager on the scene StoreScene builds.
/// </summary>
public class StoreTests : GameTestBase
{
	private GameManager _game;

	public StoreTests()
	{
		StoreScene.Register();
		RemotePurchase.Instance.EndTransactions();
		RemotePurchase.Instance.PurchaseRequests.Clear();
	}

	private PlayerProfile Profile
	{
		get { return _game.PlayerProfile; }
	}

	private void OpenStore(int softCurrency, int hardCurrency)
	{
		_game = StartGame();
		Profile.AddSoftCurrency(softCurrency);
		Profile.AddHardCurrency(hardCurrency);
		_game.GotoState(GameManager.State.STORE);
		// the filter buttons come in one after another
		StoreScene.Wait(1f);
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

		Assert.Equal(new[] { "LeatherArmor", "ChainArmor", "LeatherHelmet", "BronzeHelmet" }, StoreScene.ShownItems());
		Assert.Equal("120", StoreScene.Store._softCurrencyLabel.Text);
		Assert.Equal("4", StoreScene.Store._hardCurrencyLabel.Text);
		FilterController filter = StoreScene.Store._filterController;
		Assert.Equal(7, filter._filters.Count);

		filter._filterAnchor.transform.Find("Weapon").GetComponent<StoreFilterHandle>().FilterButton.Tap();
		StoreScene.Wait(4.1f);

		Assert.Equal(new[] { "Gladius", "Mace", "HealthPotion", "AttackPotion" }, StoreScene.ShownItems());

		StoreScene.Store._btnBack.Tap();

		Assert.Equal("LEAGUE_MENU", Application.loadedLevelName);
		Assert.Equal(GameManager.State.STORE, _game.PreviousState);
	}

	[Fact]
	public void BuyingFromACardPaysAndShowsTheItemOwned()
	{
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
}
