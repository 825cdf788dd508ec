using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The program's start and its screen flow. It lives on the object named "GameManager", kept across
/// scenes; on Awake it loads the data assets, builds the item databases, the managers and the player
/// profile, and loads the save file or starts a new game.
/// </summary>
public class GameManager : MonoBehaviour
{
	#region Enums
	public enum State
	{
		RESUME_TOURNAMENT_CHECK,
		LEAGUE_MENU,
		ENEMY_SELECT,
		COMBAT,
		STORE,
		PLAYER_STATS
	}
	#endregion

	#region Constants
	private const int SAVE_VERSION = 1;
	private const string SAVE_FILE = "Save";
	private const string SAVE_TAG_PLAYER_PROFILE = "PlayerProfile";
	private const string SAVE_TAG_ACHIEVEMENTS = "AchievementsManager";
	private const string SAVE_TAG_LEAGUE_MANAGER = "LeagueManager";
	private const string SAVE_TAG_TUTORIAL_MANAGER = "TutorialManager";

	private const string LEVEL_TABLE_PATH = "Data/LevelTable";
	private const string DEFAULT_ITEMS_TABLE_PATH = "Data/DefaultItemsTable";
	private const string PLAYER_STATS_TABLE_PATH = "Data/PlayerStatsTable";
	private const string FANS_BONUS_TABLE_PATH = "Data/FansBonusTable";
	private const string ITEM_LISTS_FOLDER = "ItemLists";
	private const string ACHIEVEMENTS_MANAGER_PATH = "Managers/AchievementsManager";
	private const string LEAGUE_MANAGER_PATH = "Managers/LeagueManager";
	private const string TUTORIAL_MANAGER_PATH = "Managers/TutorialManager";
	private const string WINDOW_MANAGER_PATH = "Managers/WindowManager";
	private const string POPUP_MANAGER_PATH = "Managers/PopupManager";
	private const string BUY_HELPER_FACTORY_PATH = "Managers/BuyHelperFactory";
	private const string SOUND_MANAGER_PATH = "Managers/SoundManager";
	private const string TIP_MANAGER_PATH = "Managers/TipManager";
	private const string ETCETERA_MANAGER_PATH = "Managers/EtceteraManagerWrapper";
	private const string ETCETERA2_MANAGER_PATH = "Managers/Etcetera2ManagerWrapper";
	private const string PUSH_NOTIFICATION_MANAGER_PATH = "Managers/PushNotificationManager";
	private const string PLAYHAVEN_MANAGER_PATH = "Managers/PlayHavenManagerWrapper";
	private const string AD_MANAGER_PATH = "Managers/AdManager";
	private const string RATE_GAME_KEY = "RateGame";
	private const int RATE_GAME_RATED = 2;
	#endregion

	#region Fields
	private static GameManager _instance;

	private LevelTable _levelTable;
	private DefaultItemsTable _defaultItemsTable;
	private PlayerStatsTable _playerStatsTable;
	private FansBonusTable _fansBonusTable;

	private ItemDatabase _itemDatabase;
	private PlayerProfile _playerProfile;
	private TimedEventManager _timedEventManager;
	private TipManager _tipManager;
	private AchievementsManager _achievementsManager;
	private LeagueManager _leagueManager;
	private TutorialManager _tutorialManager;

	private State _currentState;
	private State _previousState;
	private bool _reviewRequestPending;

	private string _storeInitialItem;
	private string _storeInitialCategory;
	#endregion

	#region Events
	public Action<State> EventBeforeEnterState;
	public Action<State> EventOnEnterState;
	#endregion

	#region Properties
	public static GameManager Instance
	{
		get { return _instance; }
	}

	public PlayerProfile PlayerProfile
	{
		get { return _playerProfile; }
	}

	public ItemDatabase ItemDatabase
	{
		get { return _itemDatabase; }
	}

	public StoreDatabase StoreDatabase
	{
		get { return _itemDatabase.StoreDatabase; }
	}

	public State PreviousState
	{
		get { return _previousState; }
	}

	/// <summary>
	/// A negative soft balance read from the save restarts from zero.
	/// </summary>
	public int SoftCurrencyValueToRestore
	{
		get { return 0; }
	}

	private string SavePath
	{
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE); }
	}
	#endregion

	#region Unity
	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);

		_levelTable = Resources.Load<LevelTable>(LEVEL_TABLE_PATH);
		_defaultItemsTable = Resources.Load<DefaultItemsTable>(DEFAULT_ITEMS_TABLE_PATH);
		_playerStatsTable = Resources.Load<PlayerStatsTable>(PLAYER_STATS_TABLE_PATH);
		_fansBonusTable = Resources.Load<FansBonusTable>(FANS_BONUS_TABLE_PATH);

		_itemDatabase = new ItemDatabase(Resources.LoadAll<ItemDataList>(ITEM_LISTS_FOLDER));
		ItemEquippable.StatToPower = _playerStatsTable.StatToPower;

		gameObject.AddComponent<AppManager>();
		gameObject.AddComponent<TapjoyManagerWrapper>();
		_timedEventManager = gameObject.AddComponent<TimedEventManager>();
		_leagueManager = CreateManager(LEAGUE_MANAGER_PATH).GetComponent<LeagueManager>();
		_achievementsManager = CreateManager(ACHIEVEMENTS_MANAGER_PATH).GetComponent<AchievementsManager>();
		_achievementsManager._leagueManager = _leagueManager;
		_tutorialManager = CreateManager(TUTORIAL_MANAGER_PATH).GetComponent<TutorialManager>();
		CreateManager(WINDOW_MANAGER_PATH);
		CreateManager(POPUP_MANAGER_PATH);
		CreateManager(BUY_HELPER_FACTORY_PATH);
		CreateManager(SOUND_MANAGER_PATH);
		_tipManager = CreateManager(TIP_MANAGER_PATH).GetComponent<TipManager>();
		CreateManager(ETCETERA_MANAGER_PATH);
		CreateManager(ETCETERA2_MANAGER_PATH);
		CreateManager(PUSH_NOTIFICATION_MANAGER_PATH);
		CreateManager(PLAYHAVEN_MANAGER_PATH);
		CreateManager(AD_MANAGER_PATH);

		_playerProfile = new PlayerProfile("Player", _levelTable, _defaultItemsTable, _playerStatsTable, _fansBonusTable, _timedEventManager);
		if (!Load())
		{
			StartNewGame();
		}
		_tutorialManager.Init(_playerProfile.PlayerInventory);
		_playerProfile.Launching();
		SaveImmediately();
		_reviewRequestPending = _playerProfile.LaunchTime == 0 && PlayerPrefs.GetInt(RATE_GAME_KEY) != RATE_GAME_RATED;

		BuyHelperFactory.Instance.Init(_playerProfile, StoreDatabase);
		EventOnEnterState += ShowMenuExtras;
	}

	/// <summary>
	/// The timed events are fetched from AppManager.UpdateUrl, which the host may set before the first frame.
	/// </summary>
	void Start()
	{
		_timedEventManager.StartDownloadGameEvents();
	}

	/// <summary>
	/// Back in the game, the reminders scheduled when it was paused are no longer needed.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			CLocalNotification.CancelAllLocalNotifications();
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
	#endregion

	#region State flow
	/// <summary>
	/// Records the state, loads its scene with a loading tip, then raises EventBeforeEnterState and
	/// EventOnEnterState. RESUME_TOURNAMENT_CHECK goes on to the unfinished tournament's enemy
	/// selection, else to the league menu.
	/// </summary>
	public void GotoState(State state)
	{
		if (state == State.RESUME_TOURNAMENT_CHECK)
		{
			GotoState(_leagueManager.IsUnfinishedTournament() ? State.ENEMY_SELECT : State.LEAGUE_MENU);
			return;
		}

		_previousState = _currentState;
		_currentState = state;

		Application.LoadLevel(SceneName(state));
		ShowLoadingTip();

		if (EventBeforeEnterState != null)
		{
			EventBeforeEnterState(state);
		}
		InitScreen(state);
		if (EventOnEnterState != null)
		{
			EventOnEnterState(state);
		}
	}

	/// <summary>
	/// Hands the screen just loaded what it needs and wires its navigation to the next states.
	/// </summary>
	private void InitScreen(State state)
	{
		switch (state)
		{
		case State.LEAGUE_MENU:
			InitLeagueMenu();
			break;
		case State.ENEMY_SELECT:
			InitEnemySelection();
			break;
		case State.STORE:
			InitStore();
			break;
		case State.PLAYER_STATS:
			InitPlayerStats();
			break;
		case State.COMBAT:
			InitCombat();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// A fight is played in its arena's scene; every other state has a scene of its own name.
	/// </summary>
	private string SceneName(State state)
	{
		if (state == State.COMBAT)
		{
			return _leagueManager.GetCurrentTier().Arena.Scene;
		}
		return state.ToString();
	}

	/// <summary>
	/// Fills the loading tip of the scene just loaded, if it has one.
	/// </summary>
	private void ShowLoadingTip()
	{
		LoadingTip loadingTip = FindObjectOfType(typeof(LoadingTip)) as LoadingTip;
		if (loadingTip != null)
		{
			TipManager.Tip tip = _tipManager.GenerateLoadingTip();
			loadingTip.SetTip(LocaleManager.GetString(tip.Title), LocaleManager.GetString(tip.Text));
		}
	}
	#endregion

	#region Menu extras
	/// <summary>
	/// The fight shows no banner and no popups. Any other screen shows the banner, the rate prompt on
	/// every seventh launch until the game is rated, and each timed message not displayed before.
	/// </summary>
	private void ShowMenuExtras(State state)
	{
		if (state == State.COMBAT)
		{
			AdManager.Instance.HideAds();
			return;
		}
		AdManager.Instance.ShowAds();

		if (_reviewRequestPending)
		{
			_reviewRequestPending = false;
			EtceteraManagerWrapper.Instance.ShowReviewRequest();
		}

		foreach (TimedMessage message in _timedEventManager.GetValidMessages())
		{
			if (!_timedEventManager.MessageWasDisplayed(message.Id))
			{
				PopupManager.Instance.ShowSimplePopup(LocaleManager.GetString(message.Id), LocaleManager.GetString(message.Message), PopupManager.PopupType.Small);
				_timedEventManager.MarkMessageAsDisplayed(message.Id);
			}
		}
	}
	#endregion

	#region Store
	/// <summary>
	/// Opens the store on an item, else on a category (either may be null).
	/// </summary>
	public void GotoStore(string itemId, string categoryId)
	{
		_storeInitialItem = itemId;
		_storeInitialCategory = categoryId;
		GotoState(State.STORE);
	}

	private void InitStore()
	{
		StoreController store = GameObject.Find("StoreController").GetComponent<StoreController>();
		store.Init(_playerProfile, StoreDatabase, null, _leagueManager.TournamentEnded());
		// The store's Start prefers the item to the category.
		store.SetInitialItem(_storeInitialItem);
		store.SetInitialCategory(_storeInitialCategory);
		_storeInitialItem = null;
		_storeInitialCategory = null;

		store.EventGoToLeagueMenu = delegate { GotoState(State.LEAGUE_MENU); };
		store.EventGoToEnemySelection = delegate { GotoState(State.ENEMY_SELECT); };
		store.EventPlayerStats = delegate { GotoState(State.PLAYER_STATS); };
	}
	#endregion

	#region Player stats
	private void InitPlayerStats()
	{
		StatsController stats = GameObject.Find("StatsController").GetComponent<StatsController>();
		LeagueData league = _leagueManager.GetCurrentLeague();
		stats.Init(_playerProfile, league.StatsMenuBackground, league.LeagueEnvironmentMap, _leagueManager.TournamentEnded());

		stats.EventGoToEnemySelection = delegate { GotoState(State.ENEMY_SELECT); };
		stats.EventGoToLeagueMenu = delegate { GotoState(State.LEAGUE_MENU); };
		stats.EventOnGoToStore = delegate { GotoState(State.STORE); };
		stats.EventGoToItemInStore = delegate(string itemId) { GotoStore(itemId, null); };
	}
	#endregion

	#region League menu
	/// <summary>
	/// Back at the league menu the tournament just won no longer counts as ended.
	/// </summary>
	private void InitLeagueMenu()
	{
		_leagueManager.ResetTournamentEnd();
		LeagueMenuController menu = GameObject.Find("LeagueMenuController").GetComponent<LeagueMenuController>();
		menu.Init(_leagueManager.GetLeagues(), _leagueManager.CurrentLeagueIndex, _playerProfile);
		menu.OnTournamentSelectionDelegate = delegate(int tournament, int league, int set)
		{
			_leagueManager.OnTournamentSelection(tournament, league, set);
			GotoState(State.ENEMY_SELECT);
		};
	}
	#endregion

	#region Enemy selection
	/// <summary>
	/// The current tier's enemy. Leaving for the league menu (confirmed by the player) ends the run.
	/// </summary>
	private void InitEnemySelection()
	{
		EnemySelectionController selection = GameObject.Find("EnemySelectionController").GetComponent<EnemySelectionController>();
		selection.Init(_playerProfile, _leagueManager.GetCurrentTier(), _leagueManager.GetTournamentProgression());

		selection.EventOnCombatSelected = delegate(int combat)
		{
			_leagueManager.OnCombatSelected(combat);
			GotoState(State.COMBAT);
		};
		selection.EventGoToLeagueMenu = delegate
		{
			_leagueManager.ResetCurrentTournament();
			SaveImmediately();
			GotoState(State.LEAGUE_MENU);
		};
		selection.EventGoToItemInStore = delegate(string itemId) { GotoStore(itemId, null); };
		selection.EventGoToCategoryInStore = delegate(string categoryId) { GotoStore(null, categoryId); };
	}
	#endregion

	#region Combat
	/// <summary>
	/// The controller copies its navigation events in its Start, so they are set here, in the frame
	/// the scene is loaded. The end of a fight goes to the league manager (a quit ends the run), then
	/// to the tutorial manager, and is saved.
	/// </summary>
	private void InitCombat()
	{
		CombatController combat = GameObject.Find("CombatController").GetComponent<CombatController>();
		combat.Init(_playerProfile, _leagueManager.GetCombatData(), _leagueManager.GetCurrentTournament(), _leagueManager.GetRewardFactor(), _tutorialManager.FinishedStoreTutorialAtCombat);

		combat.EventOnCombatEnd = delegate(bool victory, bool invictus, bool quitTournament)
		{
			if (quitTournament)
			{
				_leagueManager.ResetCurrentTournament();
			}
			else if (victory)
			{
				_leagueManager.CombatVictory(invictus);
			}
			else
			{
				_leagueManager.CombatDefeat();
			}
			_tutorialManager.CombatEnd(victory, invictus);
			SaveImmediately();
		};
		combat.EventOnGoToEnemySelection = delegate { GotoState(State.ENEMY_SELECT); };
		combat.EventOnGoToLeagueMenu = delegate { GotoState(State.LEAGUE_MENU); };
		combat.EventOnGoToStatsMenu = delegate { GotoState(State.PLAYER_STATS); };
	}
	#endregion

	#region Purchases
	/// <summary>
	/// Grants a paid product that arrived with no order of its own pending: the store entry whose
	/// product id, as requested from the store, it is. The loading popup closes and the transaction ends.
	/// </summary>
	public void HandleAsyncIAP(string productId)
	{
		PopupManager.Instance.ClosePopup();
		RemotePurchase.Instance.EndTransactions();

		foreach (StoreData storeData in StoreDatabase)
		{
			if (storeData.IapCost.IsValid() && storeData.ItemData != null
				&& (RequestedProductId(storeData.IapCost) == productId || RequestedProductId(storeData.IapCost) == productId + ".monthly"))
			{
				switch (ItemData.GetItemType(storeData.ItemData))
				{
				case ItemData.ItemType.Currency:
					ItemCurrency currency = (ItemCurrency)storeData.ItemData;
					_playerProfile.AddSoftCurrency(currency.SoftCurrency);
					_playerProfile.AddHardCurrency(currency.HardCurrency, productId);
					break;
				case ItemData.ItemType.Subscription:
					_playerProfile.Subscribe(((ItemSubscription)storeData.ItemData).SubscriptionID);
					break;
				default:
					_playerProfile.AddItem(storeData);
					break;
				}
				SaveImmediately();
				// An open store shows the new balances.
				GameObject store = GameObject.Find("StoreController");
				if (store != null && store.GetComponent<StoreController>())
				{
					store.GetComponent<StoreController>().PlayerStatsChanged();
				}
				return;
			}
		}
		Debug.LogWarning("Paid product without a store entry: " + productId);
	}

	/// <summary>
	/// The product id the billing store is asked for: the Android id with the language's suffix.
	/// </summary>
	private static string RequestedProductId(IAPCost cost)
	{
		string iap = cost.IapIdAndroid.ToLower().Trim();
		if (iap.EndsWith("monthly"))
		{
			return iap.Replace("gladiator", "gladiator_cn");
		}
		if (GameVersion.curLanguage == GameVersion.Language.Japanese)
		{
			return iap + "_ja";
		}
		return iap + (GameVersion.curLanguage == GameVersion.Language.Korean ? "_ko" : "_cn");
	}
	#endregion

	#region Save/Load
	/// <summary>
	/// Writes the whole game to the save file at once; false when the file could not be written.
	/// </summary>
	public bool SaveImmediately()
	{
		SaveDocument document = new SaveDocument(SAVE_VERSION);

		SaveObject profile = new SaveObject();
		_playerProfile.Save(profile, document);
		document.Root[SAVE_TAG_PLAYER_PROFILE] = profile;

		SaveObject achievements = new SaveObject();
		_achievementsManager.Save(achievements, document);
		document.Root[SAVE_TAG_ACHIEVEMENTS] = achievements;

		SaveObject leagues = new SaveObject();
		_leagueManager.Save(leagues, document);
		document.Root[SAVE_TAG_LEAGUE_MANAGER] = leagues;

		SaveObject tutorial = new SaveObject();
		_tutorialManager.Save(tutorial, document);
		document.Root[SAVE_TAG_TUTORIAL_MANAGER] = tutorial;

		return document.Save(SavePath);
	}

	public void Save()
	{
		SaveImmediately();
	}

	/// <summary>
	/// False when there is no save file, or it is damaged, or it holds no profile.
	/// </summary>
	private bool Load()
	{
		SaveDocument document = SaveDocument.Load(SavePath);
		if (document == null)
		{
			return false;
		}

		SaveObject profile = document.Root[SAVE_TAG_PLAYER_PROFILE] as SaveObject;
		if (profile == null)
		{
			return false;
		}

		_playerProfile.Load(profile, document);

		SaveObject achievements = document.Root[SAVE_TAG_ACHIEVEMENTS] as SaveObject;
		if (achievements != null)
		{
			_achievementsManager.Load(achievements, document);
		}

		SaveObject leagues = document.Root[SAVE_TAG_LEAGUE_MANAGER] as SaveObject;
		if (leagues != null)
		{
			_leagueManager.Load(leagues, document);
		}

		SaveObject tutorial = document.Root[SAVE_TAG_TUTORIAL_MANAGER] as SaveObject;
		if (tutorial != null)
		{
			_tutorialManager.Load(tutorial, document);
		}
		return true;
	}

	/// <summary>
	/// A new player owns and wears the default items (the fight's item suggestions expect one owned
	/// item of each kind), at full health, and holds the potion stock of the inventory. Its tutorial
	/// progress, read as a save holds it, is a first play with no tutorial finished.
	/// </summary>
	private void StartNewGame()
	{
		foreach (ItemEquippable item in new ItemEquippable[] { _defaultItemsTable.Armor, _defaultItemsTable.Helmet, _defaultItemsTable.Shield, _defaultItemsTable.Weapon })
		{
			_playerProfile.AddItem(item);
			_playerProfile.EquipItem(item);
		}

		PlayerConfig.PlayerStats stats = _playerProfile.PlayerConfig.Stats;
		stats.Hp = stats.BaseHp;
		stats.StartingHp = stats.Hp;

		_playerProfile.PlayerConfig.ItemHealthPotion = _playerProfile.GetItemPotion("HealthPotion");
		_playerProfile.PlayerConfig.ItemAttackPotion = _playerProfile.GetItemPotion("AttackPotion");
		_playerProfile.PlayerConfig.ItemStaminaPotion = _playerProfile.GetItemPotion("StaminaPotion");

		SaveObject tutorial = new SaveObject();
		tutorial["FirstPlay"] = true;
		tutorial["FinishedCombatBeforeStoreTutorial"] = false;
		tutorial["FinishedStoreTutorial"] = false;
		_tutorialManager.Load(tutorial, null);
	}
	#endregion

	#region Helpers
	/// <summary>
	/// Instantiates a manager's prefab, named after the manager and kept across scenes.
	/// </summary>
	private GameObject CreateManager(string prefabPath)
	{
		GameObject manager = (GameObject)Instantiate(Resources.Load(prefabPath));
		manager.name = Path.GetFileName(prefabPath);
		DontDestroyOnLoad(manager);
		return manager;
	}
	#endregion
}
