/*
 * Drives the store screen. Init deep-copies the store database and applies the player's timed
 * visibility and gift records to the copy. It then filters and sorts the shown entries into
 * _storeItemList and removes sets the player already owns part of. Start builds a table from
 * category to list index, connects the paged scroll list and the category filter to the callbacks
 * here, and scrolls to a requested item or category. Card events send purchases through a
 * BuyHelper, and its completion callback BuyResult refreshes the labels, the category table and
 * the cards. Init must run before Start, because Start skips all list setup while _storeItemList
 * is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoreController : MonoBehaviour
{
	/// <summary>
	/// Upper bound for the currency labels, so a balance of 12000000 is shown as 9999999.
	/// </summary>
	private const int _labelCurrencyMaxValue = 9999999;

	public UIPageScrollList _list;

	public FilterController _filterController;

	public Action EventGoToLeagueMenu;

	public Action EventGoToEnemySelection;

	public Action EventPlayerStats;

	public SpriteText _softCurrencyLabel;

	public SpriteText _hardCurrencyLabel;

	public UIButton _btnBack;

	public UIButton _btnPlayerStats;

	public PackedSprite _statsPointsBuffer;

	public GameObject _storeNewOfferTag;

	public Transform _storeNewOfferAnchor;

	private ButtonOffer _btnOffer;

	/// <summary>
	/// Card picked with the arrow keys in phone-controller mode; Update keeps it between 0 and the
	/// item count minus one.
	/// </summary>
	private int _itemSelectedIndex;

	/// <summary>
	/// Highlighted filter while the filter panel is open; Update wraps it around at both ends.
	/// </summary>
	private int _filterSeletedIndex;

	public StoreCategoryDataList _storeCategoryDataList;

	public GameObject _compareWindowPrefab;

	public GameObject _cursorbutton;

	public Material cursorButtonMaterial;

	/// <summary>
	/// True while a window opened by DetailPopup is up; the buy, equip and back handlers close that
	/// window first and clear this flag.
	/// </summary>
	private bool _compareWindowVisible;

	[TextId]
	public string _respecTitle;

	[TextId]
	public string _respecDescription;

	[TextId]
	public string _respecBtnYes;

	[TextId]
	public string _respecBtnNo;

	[TextId]
	public string _purchaseFailTextId;

	[TextId]
	public string _notEnoughLevel;

	private PlayerProfile _playerProfile;

	private string _initialCategory;

	private string _initialItem;

	/// <summary>
	/// Category id to the list index that CategorySelected scrolls to; filled by
	/// BuildCategoryTable.
	/// </summary>
	private Dictionary<string, int> _categoryIndexes;

	private List<StoreData> _storeItemList;

	private GameObject _compareWindow;

	private BuyHelper _buyHelper;

	/// <summary>
	/// Holds the respec item between the confirmation popup and ConfirmBuyRespecTome.
	/// </summary>
	private StoreData _storeDataBuffer;

	/// <summary>
	/// When true, FillCardData uses FillDataSuccess on the next list refresh; Equip, BuyResult and
	/// CancelBuyRespecTome reset it.
	/// </summary>
	private bool _success;

	private bool _tournamentFinished;

	private string _cardFeedbackText;

	public string _bankId;

	public string _giftId;

	public GameObject _giftTagPrefab;

	public Collider _storeInputBlocker;

	/// <summary>
	/// Makes the bank ad show at most once per Init, the first time a bank-category card scrolls
	/// into view.
	/// </summary>
	private bool _showBankPlayHaven;

	public GameObject _righArrow;

	public GameObject _leftArrow;

	public UIButton _btnGGN;

	public GameObject _storeGWalletOfferTag;

	public GameObject _storeSVIPOfferTag;

	public GameObject _storeGVIPOfferTag;

	public GameObject _detailWindowPrefab;

	private int _ggnNotification;

	private bool _hasGifts;

	public UIPageScrollList ListWrapper
	{
		get
		{
			return _list;
		}
	}

	public BuyHelper BuyHelperWrapper
	{
		get
		{
			return _buyHelper;
		}
	}

	public int GGNNotification
	{
		get
		{
			return _ggnNotification;
		}
		set
		{
			_ggnNotification = value;
			// The badge is looked up by child name on each set. Zero or a negative count hides it,
			// and a positive count is written to its label before it is shown.
			GameObject notification = _btnGGN.transform.FindChild("ggnNotif").gameObject;
			if (value <= 0)
			{
				notification.SetActiveRecursively(false);
				return;
			}
			notification.transform.FindChild("notifLabel").gameObject.GetComponent<SpriteText>().Text = value.ToString();
			notification.SetActiveRecursively(true);
		}
	}

	/// <summary>
	/// The wallet check's callback writes the returned count through GGNNotification, which updates
	/// the badge; it runs from Start and again on resume.
	/// </summary>
	public System.Collections.IEnumerator CheckGGN()
	{
		return GWalletBehavior.CheckGGN(delegate(int v)
		{
			GGNNotification = v;
		});
	}

	public void Init(PlayerProfile playerProfile, StoreDatabase storeDatabase, GameObject background, bool tournamentFinished)
	{
		_playerProfile = playerProfile;
		_tournamentFinished = tournamentFinished;
		// Works on a deep copy, so the visibility and gift changes below stay out of the database
		// that was passed in.
		StoreDatabase storeDatabaseCopy = storeDatabase.DeepCopy();
		ProcessVisibilityList(storeDatabaseCopy);
		ProcessGiftList(storeDatabaseCopy);
		// A subscription is kept only if the player hasn't subscribed to it and subscriptions are
		// available; other types pass this test. Every entry must also be visible on the store, or
		// be an equippable marked to stay visible that the player owns at least one of. Kept
		// entries are sorted by Order.
		IEnumerable<StoreData> visibleEntries = from i in storeDatabaseCopy
			where (ItemData.GetItemType(i.ItemData) != ItemData.ItemType.Subscription || (!_playerProfile.HasSubscribed(((ItemSubscription)i.ItemData).SubscriptionID) && GWallet.IsSubscriptionAvailable())) && (i.VisibleOnStore || (i.KeepVisibleOnStoreIfOwned && ItemData.GetItemType(i.ItemData) == ItemData.ItemType.Equippable && _playerProfile.PlayerInventory.GetItemAmount(i.ItemData) > 0))
			orderby i.Order
			select i;
		_storeItemList = new List<StoreData>();
		_storeItemList.AddRange(visibleEntries);
		// Must run after _storeItemList is filled, because it removes entries from that list.
		DeactivateItemSets(storeDatabaseCopy);
		_btnGGN.gameObject.SetActiveRecursively(true);
		_btnGGN.AddInputDelegate(OnGGNTap);
		_showBankPlayHaven = true;
		if (_storeInputBlocker)
		{
			_storeInputBlocker.enabled = false;
		}
		// Brings the labels, the stat-point marker and the offer tag up to date with the new
		// profile.
		PlayerStatsChanged();
		StatPointsChanged();
		DecideOffer();
	}

	public void SetInitialCategory(string category)
	{
		_initialCategory = category;
	}

	public void SetInitialItem(string itemName)
	{
		_initialItem = itemName;
	}

	/// <summary>
	/// Walks the ordered list and records for each category the index where its run begins; a
	/// category split into separate runs ends up with the start of its last run. In a category
	/// flagged IsAlignedByEquipped, an equipped item overrides that index. For example, A,A,B,B
	/// with the second B equipped in an aligned category gives A→0 and B→3. Keys from earlier calls
	/// stay, because the dictionary is only created when null.
	/// </summary>
	private void BuildCategoryTable()
	{
		if (_categoryIndexes == null)
		{
			_categoryIndexes = new Dictionary<string, int>();
		}
		int index = 0;
		string category = string.Empty;
		foreach (StoreData storeData in _storeItemList)
		{
			if (category != storeData.Category)
			{
				category = storeData.Category;
				_categoryIndexes[category] = index;
			}
			if (_playerProfile.IsEquipped(storeData.ItemData))
			{
				foreach (StoreCategoryData categoryData in _storeCategoryDataList.Categories)
				{
					if (categoryData.CategoryId == storeData.Category && categoryData.IsAlignedByEquipped)
					{
						_categoryIndexes[category] = index;
						break;
					}
				}
			}
			index++;
		}
	}

	public void Awake()
	{
		// Created here so the helper exists before Start subscribes BuyResult to it.
		_buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.Store);
	}

	/// <summary>
	/// Picks the offer banner to put under the anchor. When subscriptions are available it uses the
	/// wallet tag, or the VIP tag matching the player's subscription, checking gold before silver;
	/// otherwise it uses the plain new-offer tag. Runs from Init and again after a subscription
	/// purchase.
	/// </summary>
	public void DecideOffer()
	{
		if (_storeNewOfferTag == null || _storeNewOfferAnchor == null)
		{
			return;
		}
		GameObject offerTag = null;
		if (GWallet.IsSubscriptionAvailable())
		{
			offerTag = _storeGWalletOfferTag;
			// Removes the first child left by an earlier call before the new tag is added.
			if (_storeNewOfferAnchor.GetChildCount() > 0)
			{
				Transform child = _storeNewOfferAnchor.GetChild(0);
				Utils.SetParent(child, null);
				UnityEngine.Object.Destroy(child.gameObject);
			}
			if (_playerProfile.HasSubscribed(".gold"))
			{
				offerTag = _storeGVIPOfferTag;
			}
			else if (_playerProfile.HasSubscribed(".silver"))
			{
				offerTag = _storeSVIPOfferTag;
			}
		}
		else
		{
			offerTag = _storeNewOfferTag;
		}
		if (offerTag != null)
		{
			offerTag = UnityEngine.Object.Instantiate(offerTag) as GameObject;
			Utils.SetParent(offerTag.transform, _storeNewOfferAnchor);
			// The tag prefab needs a ButtonOffer with a HitArea, since taps on it go to
			// OnOfferTap.
			_btnOffer = offerTag.GetComponent<ButtonOffer>();
			_btnOffer.HitArea.AddInputDelegate(OnOfferTap);
		}
	}

	public void Start()
	{
		_cursorbutton = CombatController.CreateSprite("XperiaCursor", cursorButtonMaterial);
		_cursorbutton.layer = 8;
		if (_storeItemList != null)
		{
			BuildCategoryTable();
			// A mismatch is only logged. A category with no listed items gets no index, so
			// selecting it does nothing in CategorySelected.
			if (_categoryIndexes.Count != _storeCategoryDataList.Categories.Count())
			{
				UnityEngine.Debug.LogWarning("_categoryIndexes.Count != _storeCategoryDataList.Categories.Count");
			}
			_list.Init(_storeItemList.Count());
			_filterController.CreateFilters(_storeCategoryDataList.Categories);
			_list.EventFillData = FillCardData;
			_list.EventFreeData = FreeCardData;
			_list.EventItemEnterVisibleArea = ChangeCurrentCategoryName;
			_filterController.EventFilterSelected = CategorySelected;
			// Reads the first category, so at least one category must exist.
			_filterController.SetCurrentFilterName(_storeCategoryDataList.Categories[0].CategoryName);
			FlurryManager.Instance.StoreChangeCurrentCategoryName(_storeCategoryDataList.Categories[0].CategoryName);
			// A requested item takes priority over a requested category; with neither, the filter
			// panel is shown.
			if (!string.IsNullOrEmpty(_initialItem))
			{
				ScrollToItem(_initialItem);
			}
			else if (!string.IsNullOrEmpty(_initialCategory))
			{
				CategorySelected(_initialCategory);
			}
			else
			{
				_filterController.ShowFilter();
			}
			// Subscribed only when the list was set up, so purchase results refresh a list that
			// exists.
			_buyHelper.EventBuyProcessCompleted += BuyResult;
		}
		// Hides the badge until CheckGGN returns a count.
		GGNNotification = 0;
		StartCoroutine(CheckGGN());
	}

	/// <summary>
	/// Shows the marker only while the profile has unspent stat points; without a profile it stays
	/// hidden.
	/// </summary>
	private void StatPointsChanged()
	{
		if (_playerProfile != null)
		{
			if (_playerProfile.StatPointsBuffer > 0)
			{
				_statsPointsBuffer.renderer.enabled = true;
			}
			else
			{
				_statsPointsBuffer.renderer.enabled = false;
			}
		}
		else
		{
			_statsPointsBuffer.renderer.enabled = false;
		}
	}

	public void Update()
	{
		UIManager.UpdateXPeriaButtonCursor(_cursorbutton);
		// At or past the end only the left arrow shows, at or before the start only the right
		// arrow shows, and in between both show.
		if (_list.ScrollPosition >= 1f)
		{
			_righArrow.renderer.enabled = false;
			_leftArrow.renderer.enabled = true;
		}
		else if (_list.ScrollPosition <= 0f)
		{
			_righArrow.renderer.enabled = true;
			_leftArrow.renderer.enabled = false;
		}
		else
		{
			_righArrow.renderer.enabled = true;
			_leftArrow.renderer.enabled = true;
		}
		// The key navigation below applies only when the phone controller is enabled.
		if (!UIManager.phoneControllerEnabled)
		{
			return;
		}
		// Left and Right move one card and scroll there with duration 1. Left at index 0 stays at
		// 0, and Right at the last card stays there.
		if (!_filterController.FilterActive)
		{
			if (Input.GetKeyUp(KeyCode.LeftArrow))
			{
				_itemSelectedIndex--;
				if (_itemSelectedIndex <= 0)
				{
					_itemSelectedIndex = 0;
				}
				_list.ScrollToItemIndex(_itemSelectedIndex, 1f);
			}
			else if (Input.GetKeyUp(KeyCode.RightArrow))
			{
				_itemSelectedIndex++;
				if (_itemSelectedIndex >= _storeItemList.Count())
				{
					_itemSelectedIndex = _storeItemList.Count() - 1;
				}
				_list.ScrollToItemIndex(_itemSelectedIndex, 1f);
			}
		}
		// Down opens the filter panel and resets the highlight to 0. While the panel is open, Down
		// and Up move the highlight, and joystick button 3 or O calls ShowFilter again.
		if (Input.GetKeyUp(KeyCode.DownArrow) && !_filterController.FilterActive)
		{
			_filterSeletedIndex = 0;
			_filterController.ShowFilter();
		}
		else if (Input.GetKeyUp(KeyCode.DownArrow) && _filterController.FilterActive)
		{
			_filterSeletedIndex++;
			// Down wraps using the category count, while Up wraps using the filter controller's
			// count.
			if (_filterSeletedIndex >= _storeCategoryDataList.Categories.GetLength(0))
			{
				_filterSeletedIndex = 0;
			}
		}
		else if (Input.GetKeyUp(KeyCode.UpArrow) && _filterController.FilterActive)
		{
			_filterSeletedIndex--;
			if (_filterSeletedIndex < 0)
			{
				_filterSeletedIndex = _filterController._filters.Count() - 1;
			}
		}
		else if ((Input.GetKeyUp("joystick button 3") || Input.GetKeyUp(KeyCode.O)) && _filterController.FilterActive)
		{
			_filterController.ShowFilter();
		}
	}

	public void PlayerStatsChanged()
	{
		if (_playerProfile != null)
		{
			if (_softCurrencyLabel != null)
			{
				int softCurrency = Mathf.Min(_labelCurrencyMaxValue, _playerProfile.CurrentSoftCurrency);
				_softCurrencyLabel.Text = softCurrency.ToString();
			}
			if (_hardCurrencyLabel != null)
			{
				int hardCurrency = Mathf.Min(_labelCurrencyMaxValue, _playerProfile.CurrentHardCurrency);
				_hardCurrencyLabel.Text = hardCurrency.ToString();
			}
		}
	}

	/// <summary>
	/// Runs when a card enters view. It sets the filter label to the card's category name and
	/// reports that name to analytics. On the first bank card since Init it also shows the bank ad.
	/// </summary>
	private void ChangeCurrentCategoryName(IUIListObject obj, int itemIndex)
	{
		StoreData storeData = _storeItemList.ElementAt(itemIndex);
		_filterController.SetCurrentFilterName(_storeCategoryDataList.GetCategoryName(storeData.Category));
		if (_showBankPlayHaven && storeData.Category == _bankId)
		{
			_showBankPlayHaven = false;
			PlayHavenManagerWrapper.Instance.ShowOnBank(true);
		}
		FlurryManager.Instance.StoreChangeCurrentCategoryName(_storeCategoryDataList.GetCategoryName(storeData.Category));
	}

	/// <summary>
	/// Does nothing without a profile. The card's events are reassigned on every fill, so whichever
	/// card is filled calls back into this controller.
	/// </summary>
	private void FillCardData(IUIListObject itemObject, int itemIndex)
	{
		if (_playerProfile != null)
		{
			ItemCardController card = itemObject.gameObject.GetComponent<ItemCardController>();
			if (_success)
			{
				card.FillDataSuccess(_storeItemList.ElementAt(itemIndex), _playerProfile);
			}
			else
			{
				card.FillData(_storeItemList.ElementAt(itemIndex), _playerProfile);
			}
			card.EventBuy = BuyItem;
			card.EventNotEnoughCurrency = NotEnoughCurrency;
			card.EventEquip = Equip;
			card.EventDetailPopup = DetailPopup;
		}
	}

	private void FreeCardData(IUIListObject itemObject, int itemIndex)
	{
		ItemCardController card = itemObject.gameObject.GetComponent<ItemCardController>();
		card.FreeData();
	}

	/// <summary>
	/// If a compare or detail window is open, closes it and sets the screen id to DetailPopup for
	/// subscriptions and Store for everything else. Respec tomes wait for a confirmation popup, and
	/// their item is kept in _storeDataBuffer. Other stat modifiers are bought at once and the stat
	/// marker is updated. All remaining items are bought directly.
	/// </summary>
	private void BuyItem(StoreData storeData)
	{
		if (_compareWindowVisible)
		{
			WindowManager.Instance.CloseWindow();
			_compareWindowVisible = false;
			if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Subscription)
			{
				Debug.Log("jdoe subs");
				_buyHelper._screenId = BuyHelper.ScreenID.DetailPopup;
			}
			else
			{
				Debug.Log("jdoe iap");
				_buyHelper._screenId = BuyHelper.ScreenID.Store;
			}
		}
		else
		{
			_buyHelper._screenId = BuyHelper.ScreenID.Store;
		}
		_storeDataBuffer = null;
		if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.StatsModifier)
		{
			if (((ItemStatsModifier)storeData.ItemData).RespecPoints)
			{
				_storeDataBuffer = storeData;
				// The popup calls back by method name on this object, so ConfirmBuyRespecTome and
				// CancelBuyRespecTome must keep these names.
				PopupManager.Instance.ShowTwoButtonIconPopup(_respecTitle, _respecDescription, PopupManager.PopupType.BigIcon, _respecBtnYes, "ConfirmBuyRespecTome", this, _respecBtnNo, "CancelBuyRespecTome", this, PopupManager.WindowIconType.StatsReset);
			}
			else
			{
				_buyHelper.BuyItem(storeData);
				StatPointsChanged();
			}
		}
		else
		{
			_buyHelper.BuyItem(storeData);
		}
	}

	private void ConfirmBuyRespecTome()
	{
		WindowManager.Instance.CloseWindow();
		if (_storeDataBuffer != null)
		{
			_buyHelper._screenId = BuyHelper.ScreenID.Store;
			_buyHelper.BuyItem(_storeDataBuffer, true);
			Debug.Log("ConfirmBuyItem " + _storeDataBuffer.Id);
		}
	}

	private void CancelBuyRespecTome()
	{
		WindowManager.Instance.CloseWindow();
		_success = false;
		// Redraws the cards without the success state.
		_list.RefreshListItems();
	}

	/// <summary>
	/// After closing any open compare window, a currency shortfall goes to BuyHelper.BuyItem like a
	/// normal purchase, with the screen id set to Store.
	/// </summary>
	private void NotEnoughCurrency(StoreData storeData, ItemCardController.CurrencyType currencyType, float needed)
	{
		if (_compareWindowVisible)
		{
			WindowManager.Instance.CloseWindow();
			_compareWindowVisible = false;
		}
		_buyHelper._screenId = BuyHelper.ScreenID.Store;
		_buyHelper.BuyItem(storeData);
	}

	/// <summary>
	/// Only equippables are equipped. The profile is saved at once and the category table rebuilt,
	/// so aligned categories point at the new item. The refresh then draws cards with the success
	/// fill.
	/// </summary>
	private void Equip(ItemData itemData)
	{
		_success = false;
		if (_compareWindowVisible)
		{
			WindowManager.Instance.CloseWindow();
			_compareWindowVisible = false;
		}
		if (ItemData.GetItemType(itemData) == ItemData.ItemType.Equippable)
		{
			_success = true;
			_playerProfile.EquipItem((ItemEquippable)itemData);
			GameManager.Instance.SaveImmediately();
			BuildCategoryTable();
			_list.RefreshListItems();
		}
	}

	/// <summary>
	/// Ignored while a window is already open. Subscriptions open the detail window and other items
	/// open the compare window against the equipped item. Buys from either window come back to
	/// BuyItem, which sees the visible flag and closes the window.
	/// </summary>
	private void DetailPopup(ItemData equippedItem, StoreData storeItemData)
	{
		if (!_compareWindowVisible)
		{
			if (ItemData.GetItemType(storeItemData.ItemData) == ItemData.ItemType.Subscription)
			{
				_compareWindow = WindowManager.Instance.CreateWindow(_detailWindowPrefab);
				ItemDetailController detailWindow = _compareWindow.GetComponent<ItemDetailController>();
				detailWindow.Init(storeItemData, _playerProfile);
				detailWindow.EventBuy += BuyItem;
				detailWindow.EventCloseCompare = OnCloseCompareWindow;
			}
			else
			{
				_compareWindow = WindowManager.Instance.CreateWindow(_compareWindowPrefab);
				ItemCompareController compareWindow = _compareWindow.GetComponent<ItemCompareController>();
				compareWindow.Init(equippedItem, storeItemData, _playerProfile);
				compareWindow.StoreCard.EventBuy += BuyItem;
				compareWindow.StoreCard.EventNotEnoughCurrency += NotEnoughCurrency;
				compareWindow.EventCloseCompare = OnCloseCompareWindow;
			}
			_compareWindowVisible = true;
		}
	}

	public void OnCloseCompareWindow()
	{
		if (_compareWindowVisible)
		{
			WindowManager.Instance.CloseWindow();
			_compareWindowVisible = false;
		}
	}

	private void QuitNotConfirmed()
	{
		// Removes both handlers so later popups don't call back here.
		PopupManager.Instance.EventPopupConfirmed -= QuitConfirmed;
		PopupManager.Instance.EventPopupNotConfirmed -= QuitNotConfirmed;
	}

	private void QuitConfirmed()
	{
		PopupManager.Instance.EventPopupConfirmed -= QuitConfirmed;
		PopupManager.Instance.EventPopupNotConfirmed -= QuitNotConfirmed;
		// Quits only after both handlers are removed.
		AppManager.Instance.Quit();
	}

	/// <summary>
	/// Closes, in this order: the filter panel, then the compare window, and only then leaves the
	/// store.
	/// </summary>
	public void BackKey()
	{
		if (_filterController.FilterActive)
		{
			_filterController.ShowFilter();
		}
		else if (_compareWindowVisible)
		{
			OnCloseCompareWindow();
		}
		else
		{
			Back();
		}
	}

	/// <summary>
	/// Goes to the league menu when the tournament is finished, or else to enemy selection. The
	/// list is cleared only when the matching handler is set.
	/// </summary>
	public void Back()
	{
		if (_tournamentFinished)
		{
			if (EventGoToLeagueMenu != null)
			{
				_list.ClearList(true);
				EventGoToLeagueMenu();
			}
		}
		else if (EventGoToEnemySelection != null)
		{
			_list.ClearList(true);
			EventGoToEnemySelection();
		}
	}

	public void PlayerStats()
	{
		if (EventPlayerStats != null)
		{
			_list.ClearList(true);
			EventPlayerStats();
		}
	}

	public void CategorySelected(string category)
	{
		// Unknown categories are ignored. The gift category, matched case-insensitively, also
		// reports whether any gifts are shown.
		if (_categoryIndexes.ContainsKey(category))
		{
			if (category.ToLower() == "Gift".ToLower())
			{
				FlurryManager.Instance.GiftStoreCategoryEvent(_hasGifts);
			}
			_list.ScrollToItemIndex(_categoryIndexes[category], 4f);
		}
	}

	/// <summary>
	/// Finds the first entry whose item id matches, skipping entries without item data. An unknown
	/// id scrolls to the first card.
	/// </summary>
	public void ScrollToItem(string itemName)
	{
		int index = 0;
		bool found = false;
		foreach (StoreData storeItem in _storeItemList)
		{
			ItemData itemData = storeItem.ItemData;
			if (itemData && itemData.Id == itemName)
			{
				found = true;
				break;
			}
			index++;
		}
		if (found)
		{
			_list.ScrollToItemIndex(index, 4f);
		}
		else
		{
			_list.ScrollToItemIndex(0, 4f);
		}
	}

	public void SellItem(StoreData storeData)
	{
		_buyHelper._screenId = BuyHelper.ScreenID.Store;
		_buyHelper.SellItem(storeData);
	}

	public void BuyResult(StoreData storeData, BuyHelper.BuyResult result)
	{
		// On success, a respec tome opens the stats screen. A subscription redraws the offer tag
		// and clears _success, so cards use the normal fill. Every success updates the stat marker
		// and the category table. A minimum-level failure shows a popup. Every result refreshes
		// the currency labels and the cards.
		_success = false;
		switch (result)
		{
		case BuyHelper.BuyResult.Success:
			_success = true;
			if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.StatsModifier)
			{
				if (((ItemStatsModifier)storeData.ItemData).RespecPoints)
				{
					PlayerStats();
				}
			}
			else if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Subscription)
			{
				DecideOffer();
				_success = false;
			}
			StatPointsChanged();
			BuildCategoryTable();
			break;
		case BuyHelper.BuyResult.FailedMinimumLevel:
			PopupManager.Instance.ShowSimplePopup(_purchaseFailTextId, _notEnoughLevel, PopupManager.PopupType.Small);
			break;
		}
		PlayerStatsChanged();
		_list.RefreshListItems();
	}

	public void MoveCardBuyButton(string itemId, float zDistance)
	{
		// Moves the buy button of the first visible card with this item id by zDistance along z;
		// does nothing if no card matches.
		ItemCardController[] componentsInChildren = _list.GetComponentsInChildren<ItemCardController>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (componentsInChildren[i].StoreItemData.ItemData.Id == itemId)
			{
				UIButton btnBuy = componentsInChildren[i].BtnBuy;
				btnBuy.transform.localPosition = new Vector3(btnBuy.transform.localPosition.x, btnBuy.transform.localPosition.y, btnBuy.transform.localPosition.z + zDistance);
				break;
			}
		}
	}

	public void ShowOffers()
	{
		TapjoyAndroid.showOffers();
		if (_storeInputBlocker)
		{
			_storeInputBlocker.enabled = true;
		}
		// Input stays blocked for one second, until DisableStoreInputBlocker is invoked by name.
		Invoke("DisableStoreInputBlocker", 1f);
	}

	public void OnGGNTap(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			GWalletBehavior.OpenGGN();
		}
	}

	public void OnOfferTap(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// A link takes priority over a promo item; a promo item scrolls the list to that item.
			if (_btnOffer.Link != null && _btnOffer.Link != string.Empty)
			{
				FlurryManager.Instance.StoreOfferBannerClick("Store", "URL:" + _btnOffer.Link);
				Application.OpenURL(_btnOffer.Link);
			}
			else if (_btnOffer.PromoItem != null)
			{
				FlurryManager.Instance.StoreOfferBannerClick("Store", _btnOffer.PromoItem.Name + "; " + _btnOffer.PromoItem.Id);
				ScrollToItem(_btnOffer.PromoItem.Id);
			}
		}
	}

	/// <summary>
	/// Removes from the shown list each visible set with at least one equippable element the player
	/// owns. The sets come from the same copied database that filled _storeItemList, so Remove
	/// matches those same entries.
	/// </summary>
	private void DeactivateItemSets(StoreDatabase storeDatabase)
	{
		if (_storeItemList == null)
		{
			return;
		}
		IEnumerable<StoreData> sets = from i in storeDatabase
			where i.VisibleOnStore && ItemData.GetItemType(i.ItemData) == ItemData.ItemType.Set
			orderby i.Order
			select i;
		List<StoreData> ownedSets = new List<StoreData>();
		foreach (StoreData set in sets)
		{
			ItemSet itemSet = (ItemSet)set.ItemData;
			bool ownsElement = false;
			foreach (ItemData element in itemSet.Elements)
			{
				if (ItemData.GetItemType(element) == ItemData.ItemType.Equippable && _playerProfile.PlayerInventory.GetItemAmount(element) > 0)
				{
					ownsElement = true;
				}
			}
			if (ownsElement)
			{
				ownedSets.Add(set);
			}
		}
		foreach (StoreData ownedSet in ownedSets)
		{
			_storeItemList.Remove(ownedSet);
		}
	}

	/// <summary>
	/// Each timed visibility record overrides visibility on entries whose item id and store id both
	/// match; a later record for the same entry wins.
	/// </summary>
	private void ProcessVisibilityList(StoreDatabase database)
	{
		List<TimedItemVisibility> itemVisibilityList = _playerProfile.GetItemVisibilityList();
		foreach (TimedItemVisibility visibility in itemVisibilityList)
		{
			foreach (StoreData storeData in database)
			{
				if (visibility.ItemId == storeData.ItemData.Id && storeData.Id == visibility.StoreDataId)
				{
					storeData.VisibleOnStore = visibility.Visible;
				}
			}
		}
	}

	/// <summary>
	/// Gift entries are those whose item id matches a gift and whose store id equals _giftId. Each
	/// gets the gift id as a suffix, and the one-time id is built from the suffixed store id. A
	/// gift counts as taken if it is an owned equippable or its one-time id is in the consumed
	/// list. Taken gifts are hidden and get their id restored; the rest are shown as one-time
	/// consumables and counted.
	/// </summary>
	private void ProcessGiftList(StoreDatabase database)
	{
		List<TimedItemGift> giftsList = _playerProfile.GetGiftsList();
		List<string> listOfOneTimeConsumables = _playerProfile.PlayerInventory.GetListOfOneTimeConsumables();
		int giftsShown = 0;
		foreach (TimedItemGift gift in giftsList)
		{
			foreach (StoreData storeData in database)
			{
				if (gift.ItemId != storeData.ItemData.Id || storeData.Id != _giftId)
				{
					continue;
				}
				storeData.AddIdSuffix(gift.Id);
				string oneTimeId = gift.ItemId + StoreData.OneTimeSeparator + storeData.Id;
				bool alreadyTaken = ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Equippable && _playerProfile.PlayerInventory.GetItemAmount(storeData.ItemData) > 0;
				foreach (string takenId in listOfOneTimeConsumables)
				{
					if (oneTimeId == takenId)
					{
						alreadyTaken = true;
					}
				}
				storeData.VisibleOnStore = !alreadyTaken;
				storeData.OneTimeConsumable = !alreadyTaken;
				if (alreadyTaken)
				{
					storeData.RestoreGiftId();
				}
				else
				{
					giftsShown++;
				}
			}
		}
		// The last category's tag is cleared. Only when at least one gift is shown does it get the
		// gift tag, and then every filler entry is hidden.
		_storeCategoryDataList.Categories.Last().TagPrefab = null;
		if (giftsShown <= 0)
		{
			return;
		}
		_hasGifts = true;
		_storeCategoryDataList.Categories.Last().TagPrefab = _giftTagPrefab;
		foreach (StoreData storeData in database)
		{
			if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Filler)
			{
				storeData.VisibleOnStore = false;
			}
		}
	}

	private void DisableStoreInputBlocker()
	{
		if (_storeInputBlocker)
		{
			_storeInputBlocker.enabled = false;
		}
	}

	/// <summary>
	/// On iOS the input blocker is turned off on both pause and resume. On resume the currency
	/// labels are refreshed and the wallet check runs again.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer && _storeInputBlocker)
		{
			_storeInputBlocker.enabled = false;
		}
		if (!pause)
		{
			PlayerStatsChanged();
		}
		if (!pause)
		{
			StartCoroutine(CheckGGN());
		}
	}
}
