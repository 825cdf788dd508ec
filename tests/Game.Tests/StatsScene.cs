/*
 * Builds the player stats scene in code and registers it with EngineHost under PLAYER_STATS, so a
 * GameManager change to that state runs Build. Build creates the helper objects, fills a
 * StatsController's UI, model and offer fields with parts from StoreScene.Part, and then wires
 * named buttons to controller methods. Ui and Button find the StatsController object by name, so
 * tests can read labels and tap buttons once the scene is loaded.
 */
using UnityEngine;

/// <summary>
/// The PLAYER_STATS scene as the tests build it (scenes are not written): the "StatsController" object
/// with its labels, buttons and offers, the scene buttons calling it by name, "PlayerSpawner" and "BlackScreen".
/// </summary>
public static class StatsScene
{
	#region Scene
	public static void Register()
	{
		EngineHost.RegisterScene("PLAYER_STATS", Build);
	}

	/// <summary>
	/// The controller is made under an inactive root, so it wakes up with its fields set.
	/// </summary>
	public static void Build()
	{
		// The preview model is later spawned under PlayerSpawner; BlackScreen starts with its
		// renderer off.
		new GameObject("PlayerSpawner");
		new GameObject("BlackScreen").AddComponent<MeshRenderer>().enabled = false;

		GameObject root = new GameObject("StatsController");
		// Deactivating the root before AddComponent holds back the controller's Awake until the
		// SetActive(true) at the end, when every field below is assigned. Added to an active
		// object, it would wake with empty fields.
		root.SetActive(false);
		StatsController stats = root.AddComponent<StatsController>();
		stats._uiComponents = new StatsController.UIComponents
		{
			_xpProgressBar = StoreScene.Part<UIProgressBar>(root, "XpBar"),
			_lblLevel = StoreScene.Part<SpriteText>(root, "Level"),
			_lblXpAmount = StoreScene.Part<SpriteText>(root, "XpAmount"),
			_lblTotalHealth = StoreScene.Part<SpriteText>(root, "TotalHealth"),
			_lblGearHealth = StoreScene.Part<SpriteText>(root, "GearHealth"),
			_lblTotalAttack = StoreScene.Part<SpriteText>(root, "TotalAttack"),
			_lblGearAttack = StoreScene.Part<SpriteText>(root, "GearAttack"),
			_lblTotalStamina = StoreScene.Part<SpriteText>(root, "TotalStamina"),
			_lblGearStamina = StoreScene.Part<SpriteText>(root, "GearStamina"),
			_lblCritical = StoreScene.Part<SpriteText>(root, "Critical"),
			_lblXpBonus = StoreScene.Part<SpriteText>(root, "XpBonus"),
			_lblScBonus = StoreScene.Part<SpriteText>(root, "ScBonus"),
			_lblStatsPoints = StoreScene.Part<SpriteText>(root, "StatsPoints"),
			_btnBuyStats = StoreScene.Part<UIButton>(root, "BuyStats"),
			_btnHealthUp = StoreScene.Part<UIButton>(root, "HealthUp"),
			_btnAttackUp = StoreScene.Part<UIButton>(root, "AttackUp"),
			_btnStaminaUp = StoreScene.Part<UIButton>(root, "StaminaUp"),
			_btnPlayer = StoreScene.Part<UIButton>(root, "Player"),
			_visualHealthUp = StoreScene.Part<PackedSprite>(root, "HealthUpVisual"),
			_visualAttackUp = StoreScene.Part<PackedSprite>(root, "AttackUpVisual"),
			_visualStaminaUp = StoreScene.Part<PackedSprite>(root, "StaminaUpVisual"),
			_skillPointsAvaliable = new[] { StoreScene.Part<MeshRenderer>(root, "PointsAvailable").gameObject }
		};
		// The stats tests check that this clip, named Idle, is playing on the preview.
		stats._model = new StatsController.Model { _animation = new AnimationClip { name = "Idle" }, _animationTime = 1f };
		// Resources.Load returns null when the asset is missing, which would leave the tome and
		// the stat-point offer unset.
		stats._popupRespec = new StatsController.PopupContent { _tomeItem = Resources.Load<ItemData>("Items/RespecTome") };
		stats._additionalStats = Resources.Load<OfferStatPoints>("Offers/StatPoints");
		stats._bonusXp = "BonusXp";
		stats._bonusSc = "BonusSc";
		stats._bonusCritical = "BonusCritical";
		stats._xpSuffix = "Xp";

		// These names are the ones StatsScene.Button looks up; for example, Reset calls
		// GoToStoreStatsReset.
		StoreScene.Button(root, "Back", stats, "Back");
		StoreScene.Button(root, "Store", stats, "GoToStore");
		StoreScene.Button(root, "Reset", stats, "GoToStoreStatsReset");

		root.SetActive(true);
	}
	#endregion

	#region Looks and taps
	public static StatsController.UIComponents Ui
	{
		// Searches by object name on every call, so the result follows the scene currently loaded
		// and fails once PLAYER_STATS is gone.
		get { return GameObject.Find("StatsController").GetComponent<StatsController>()._uiComponents; }
	}

	public static UIButton Button(string name)
	{
		// transform.Find with a plain name searches only the root's direct children.
		return GameObject.Find("StatsController").transform.Find(name).GetComponent<UIButton>();
	}
	#endregion
}
