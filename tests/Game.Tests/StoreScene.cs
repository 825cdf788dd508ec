using System.Linq;
using UnityEngine;

/// <summary>
/// The STORE scene as the tests build it (scenes are not written): the "StoreController" object with
/// the parts it is given and the children it finds, using the game's prefabs under Resources/Store.
/// Also the looks and taps the store tests share; Part, Wait and Popup serve any screen.
/// </summary>
public static class StoreScene
{
	#region Scene
	public static void Register()
	{
		EngineHost.RegisterScene("STORE", Build);
	}

	/// <summary>
	/// Everything is made under an inactive root, so the scripts wake up with their fields set.
	/// </summary>
	private static void Build()
	{
		GameObject root = new GameObject("StoreController");
		root.SetActive(false);
		StoreController store = root.AddComponent<StoreController>();

		store._list = Part<UIPageScrollList>(root, "List");
		store._list.itemPrefab = Resources.Load<GameObject>("Store/ItemCard");
		store._list.visibleItems = 4;

		FilterController filter = Part<FilterController>(root, "Filter");
		filter._filterAnchor = Part(filter.gameObject, "Anchor");
		filter._filterPrefab = Resources.Load<GameObject>("Store/FilterButton");
		filter._featureIcon = Part<PackedSprite>(filter.gameObject, "FeatureIcon");
		filter._filterBg = Part(filter.gameObject, "Background");
		filter._currentFilterName = Part<SpriteText>(filter.gameObject, "CurrentName");
		filter._filterBgButton = Part<UIButton>(filter.gameObject, "BackgroundButton");
		filter._filterBgButton.gameObject.AddComponent<BoxCollider>();
		store._filterController = filter;

		store._softCurrencyLabel = Part<SpriteText>(root, "SoftCurrency");
		store._hardCurrencyLabel = Part<SpriteText>(root, "HardCurrency");
		store._btnBack = Button(root, "Back", store, "Back");
		store._btnPlayerStats = Button(root, "PlayerStats", store, "PlayerStats");
		Button(root, "Offers", store, "ShowOffers");
		store._statsPointsBuffer = Part<PackedSprite>(root, "StatPoints");
		store._statsPointsBuffer.gameObject.AddComponent<MeshRenderer>();
		store._righArrow = Part<MeshRenderer>(root, "RightArrow").gameObject;
		store._leftArrow = Part<MeshRenderer>(root, "LeftArrow").gameObject;
		store._btnGGN = Part<UIButton>(root, "GGN");
		Part<SpriteText>(Part(store._btnGGN.gameObject, "ggnNotif"), "notifLabel");

		store._storeCategoryDataList = Resources.Load<StoreCategoryDataList>("Store/Categories");
		store._compareWindowPrefab = Resources.Load<GameObject>("Store/CompareWindow");
		store._detailWindowPrefab = Resources.Load<GameObject>("Store/DetailWindow");
		store._respecTitle = "RespecTitle";
		store._respecDescription = "RespecDescription";
		store._respecBtnYes = "Yes";
		store._respecBtnNo = "No";
		store._purchaseFailTextId = "PurchaseFail";
		store._notEnoughLevel = "NotEnoughLevel";
		store._bankId = "Bank";
		store._giftId = "Gift";

		root.SetActive(true);
	}
	#endregion

	#region Parts
	public static GameObject Part(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static T Part<T>(GameObject parent, string name) where T : Component
	{
		return Part(parent, name).AddComponent<T>();
	}

	/// <summary>
	/// A button that calls a method of the script by name, as the scene wires it.
	/// </summary>
	public static UIButton Button(GameObject parent, string name, MonoBehaviour script, string method)
	{
		UIButton button = Part<UIButton>(parent, name);
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}
	#endregion

	#region Looks and taps
	public static StoreController Store
	{
		get { return GameObject.Find("StoreController").GetComponent<StoreController>(); }
	}

	/// <summary>
	/// The item ids the list's cards show, in list order.
	/// </summary>
	public static string[] ShownItems()
	{
		return Store.ListWrapper.GetComponentsInChildren<UIListItemContainer>()
			.Where(slot => slot.Index >= 0)
			.OrderBy(slot => slot.Index)
			.Select(slot => slot.GetComponent<ItemCardController>().StoreItemData.ItemData.Id)
			.ToArray();
	}

	public static ItemCardController Card(string itemId)
	{
		return Store.ListWrapper.GetComponentsInChildren<ItemCardController>()
			.First(card => card.StoreItemData != null && card.StoreItemData.ItemData.Id == itemId);
	}

	public static bool Shows(Component card, string child)
	{
		return card.transform.Find(child).gameObject.activeInHierarchy;
	}

	/// <summary>
	/// The top window, a popup or another window.
	/// </summary>
	public static GameObject Window
	{
		get { return WindowManager.Instance.Window; }
	}

	public static PopupControl Popup
	{
		get { return Window == null ? null : Window.GetComponent<PopupControl>(); }
	}

	/// <summary>
	/// Ticks past the panels' transitions (0.3 s), or longer.
	/// </summary>
	public static void Wait(float seconds = 0.4f)
	{
		EngineHost.Tick(1f / 30f, Mathf.CeilToInt(seconds * 30f));
	}
	#endregion
}
