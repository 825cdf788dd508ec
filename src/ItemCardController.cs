using System;
using UnityEngine;

/// <summary>
/// Item card of the store lists and windows. Shows an item or store entry with the children it
/// finds under itself: "Name" and "Price" (SpriteText), "Icon" (anchor of the item's thumb),
/// "OwnedMark", "EquippedMark", "SuccessMark", and the buttons "BuyButton" and "DetailButton".
/// </summary>
public class ItemCardController : MonoBehaviour
{
	public enum CurrencyType
	{
		SoftCurrency,
		HardCurrency
	}

	public Action<StoreData> EventBuy;
	public Action<ItemData> EventEquip;
	public Action<ItemData, StoreData> EventDetailPopup;
	public Action<StoreData, CurrencyType, float> EventNotEnoughCurrency;

	private SpriteText _nameLabel;
	private SpriteText _priceLabel;
	private Transform _iconAnchor;
	private GameObject _ownedMark;
	private GameObject _equippedMark;
	private GameObject _successMark;
	private UIButton _btnBuy;
	private UIButton _btnDetail;

	private GameObject _icon;
	private ItemData _itemData;
	private StoreData _storeData;
	private PlayerProfile _playerProfile;
	private bool _owned;
	private bool _equipped;
	// An owned, unequipped wearable turns the buy button into an equip button.
	private bool _equipMode;

	public UIButton BtnBuy
	{
		get { return _btnBuy; }
	}

	public StoreData StoreItemData
	{
		get { return _storeData; }
	}

	#region Unity Namesake Methods
	private void Awake()
	{
		_nameLabel = transform.Find("Name").GetComponent<SpriteText>();
		_priceLabel = transform.Find("Price").GetComponent<SpriteText>();
		_iconAnchor = transform.Find("Icon");
		_ownedMark = transform.Find("OwnedMark").gameObject;
		_equippedMark = transform.Find("EquippedMark").gameObject;
		_successMark = transform.Find("SuccessMark").gameObject;
		_btnBuy = transform.Find("BuyButton").GetComponent<UIButton>();
		_btnDetail = transform.Find("DetailButton").GetComponent<UIButton>();
		_btnBuy.AddInputDelegate(OnBuy);
		_btnDetail.AddInputDelegate(OnDetail);
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Shows an item with no store entry (e.g. the equipped item): no price and no buttons.
	/// </summary>
	public void FillData(ItemData itemData, PlayerProfile profile)
	{
		_storeData = null;
		_equipMode = false;
		Fill(itemData, profile);
		_priceLabel.Text = string.Empty;
		_btnBuy.gameObject.SetActiveRecursively(false);
		_btnDetail.gameObject.SetActiveRecursively(false);
	}

	public void FillData(StoreData storeData, PlayerProfile profile)
	{
		FillData(storeData, profile, true);
	}

	/// <summary>
	/// Shows a store entry. With allowEquip an owned, unequipped wearable offers equipping
	/// instead of buying; without it such a card has no buy button.
	/// </summary>
	public void FillData(StoreData storeData, PlayerProfile profile, bool allowEquip)
	{
		_storeData = storeData;
		Fill(storeData.ItemData, profile);
		_priceLabel.Text = PriceText(storeData);

		ItemData.ItemType type = ItemData.GetItemType(_itemData);
		bool ownedWearable = _owned && type == ItemData.ItemType.Equippable;
		_equipMode = allowEquip && ownedWearable && !_equipped;
		_btnBuy.gameObject.SetActiveRecursively(_equipMode || !ownedWearable);
		_btnDetail.gameObject.SetActiveRecursively(type == ItemData.ItemType.Equippable || type == ItemData.ItemType.Subscription);
	}

	/// <summary>
	/// Shows a store entry after a purchase or equip: as FillData, with the success mark on the
	/// card of an equipped item.
	/// </summary>
	public void FillDataSuccess(StoreData storeData, PlayerProfile profile)
	{
		FillData(storeData, profile);
		_successMark.SetActiveRecursively(_equipped);
	}

	/// <summary>
	/// A card shown on its own in a window, outside the store list: it has no detail button.
	/// </summary>
	public void StandaloneCard()
	{
		_btnDetail.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Releases the shown item when the list recycles the card.
	/// </summary>
	public void FreeData()
	{
		DestroyIcon();
		_itemData = null;
		_storeData = null;
		_playerProfile = null;
		_equipMode = false;
	}
	#endregion

	#region Private Methods
	private void Fill(ItemData itemData, PlayerProfile profile)
	{
		_itemData = itemData;
		_playerProfile = profile;
		_nameLabel.Text = itemData == null ? _storeData.Id : LocaleManager.GetString(itemData.Name);

		_equipped = itemData != null && profile.IsEquipped(itemData);
		_owned = _equipped || (itemData != null && profile.PlayerInventory.GetItemAmount(itemData) > 0);
		_ownedMark.SetActiveRecursively(_owned);
		_equippedMark.SetActiveRecursively(_equipped);
		_successMark.SetActiveRecursively(false);

		DestroyIcon();
		GameObject thumb = itemData == null ? null : itemData.ThumbImagePrefab;
		if (thumb != null)
		{
			_icon = Instantiate(thumb) as GameObject;
			_icon.transform.parent = _iconAnchor;
			_icon.transform.localPosition = Vector3.zero;
		}
	}

	private void DestroyIcon()
	{
		if (_icon != null)
		{
			Destroy(_icon);
			_icon = null;
		}
	}

	/// <summary>
	/// In-game prices show their amount, hard currency first; store purchases show no amount.
	/// </summary>
	private static string PriceText(StoreData storeData)
	{
		if (storeData.IapCost.IsValid())
		{
			return string.Empty;
		}
		if (storeData.BuyCost.HardCurrency > 0)
		{
			return storeData.BuyCost.HardCurrency.ToString();
		}
		return storeData.BuyCost.SoftCurrency.ToString();
	}

	/// <summary>
	/// Equips in equip mode; otherwise buys, or reports the currency short and by how much.
	/// Store purchases (IAP) always go to EventBuy.
	/// </summary>
	private void OnBuy(ref POINTER_INFO inf)
	{
		if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP || _storeData == null)
		{
			return;
		}
		if (_equipMode)
		{
			if (EventEquip != null)
			{
				EventEquip(_itemData);
			}
			return;
		}
		if (!_storeData.IapCost.IsValid())
		{
			Cost cost = _storeData.BuyCost;
			int hardNeeded = cost.HardCurrency - _playerProfile.CurrentHardCurrency;
			int softNeeded = cost.SoftCurrency - _playerProfile.CurrentSoftCurrency;
			if (cost.HardCurrency > 0 && hardNeeded > 0)
			{
				NotEnoughCurrency(CurrencyType.HardCurrency, hardNeeded);
				return;
			}
			if (cost.SoftCurrency > 0 && softNeeded > 0)
			{
				NotEnoughCurrency(CurrencyType.SoftCurrency, softNeeded);
				return;
			}
		}
		if (EventBuy != null)
		{
			EventBuy(_storeData);
		}
	}

	private void NotEnoughCurrency(CurrencyType currencyType, float needed)
	{
		if (EventNotEnoughCurrency != null)
		{
			EventNotEnoughCurrency(_storeData, currencyType, needed);
		}
	}

	/// <summary>
	/// Opens the detail window with the item equipped in the same slot (null for other items).
	/// </summary>
	private void OnDetail(ref POINTER_INFO inf)
	{
		if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP || _storeData == null || EventDetailPopup == null)
		{
			return;
		}
		ItemEquippable equippable = _itemData as ItemEquippable;
		ItemData equipped = equippable == null ? null : _playerProfile.GetItemEquipped(ItemEquippable.GetEquipType(equippable));
		EventDetailPopup(equipped, _storeData);
	}
	#endregion
}
