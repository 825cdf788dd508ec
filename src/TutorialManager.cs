/*
 * Runs the tutorial as a state machine whose states this component owns, switching state when
 * GameManager changes state or a combat starts. Start builds the machine, and Init, called from
 * outside with the player inventory, looks up GameManager and LeagueManager and subscribes to
 * GameManager's state events; both must have run before a state change arrives. Each change resets
 * the machine to the none state and looks up that screen's controller, and the store tutorials
 * start when progress flags and inventory allow. Tutorial states reach the cached controllers
 * through the wrapper properties, and three progress flags persist through Save and Load.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public static bool TutorialIsOver = true;

    public class TutorialState : Fsm<TutorialManager>.StateBase
    {
        public override void Init(TutorialManager owner, Fsm<TutorialManager> fsm)
        {
            base.Init(owner, fsm);
        }
    }

    /// <summary>
    /// Set on entering the COMBAT state and cleared on every other state change.
    /// </summary>
    private CombatController _combatController;
    /// <summary>
    /// This field and the enemy, player, camera, GUI and text feedback controllers are set only in
    /// StartCombat and are not cleared on a game state change.
    /// </summary>
    private CombatTime _combatTime;
    private EnemyController _enemyController;
    private PlayerController _playerController;
    /// <summary>
    /// Set by Init and read to check whether the player already holds the store tutorial item.
    /// </summary>
    private PlayerInventory _playerInventory;
    private CombatCameraController _combatCameraController;
    private GameManager _gameManager;
    private LeagueManager _leagueManager;
    private GuiController _guiController;
    private InputController _inputController;
    private TextFeedbackCombatController _textFeedbackCombatController;
    private EnemySelectionController _enemySelectionController;
    private StoreController _storeController;

	/// <summary>
	/// Public so Unity serializes it and it can be assigned in the inspector.
	/// </summary>
	public TutorialData _tutorialData;
    public TutorialData TutorialData
    {
        get { return _tutorialData; }
    }
    public CombatController CombatController
    {
        get { return _combatController; }
    }
    public CombatTime CombatTimeWrapper
    {
        get { return _combatTime; }
    }
    public EnemyController EnemyControllerWrapper
    {
        get { return _enemyController; }
    }
    public PlayerController PlayerControllerWrapper
    {
        get { return _playerController; }
    }
    public CombatCameraController CombatCameraControllerWrapper
    {
        get { return _combatCameraController; }
    }
    public GameManager GameManagerWrapper
    {
        get { return _gameManager; }
    }
    public LeagueManager LeagueManagerWrapper
    {
        get { return _leagueManager; }
    }
    public GuiController GuiControllerWrapper
    {
        get { return _guiController; }
    }
    public InputController InputControllerWrapper
    {
        get { return _inputController; }
    }
    public TextFeedbackCombatController TextFeedbackCombatControllerWrapper
    {
        get { return _textFeedbackCombatController; }
    }
    public EnemySelectionController EnemySelectionControllerWrapper
    {
        get { return _enemySelectionController; }
    }
    public StoreController StoreControllerWrapper
    {
        get { return _storeController; }
    }

    //Save
    private const string SAVE_TAG_FIRST_PLAY = "FirstPlay";
    /// <summary>
    /// Save and Load use these same keys, so a key renamed here no longer matches the entry written
    /// by older saves.
    /// </summary>
    private const string SAVE_TAG_FINISHED_COMBAT_BEFORE_STORE_TUTORIAL = "FinishedCombatBeforeStoreTutorial";
    private const string SAVE_TAG_FINISHED_STORE_TUTORIAL = "FinishedStoreTutorial";
    /// <summary>
    /// Set to false by every won combat; otherwise only Load changes it.
    /// </summary>
    private bool _firstPlay;
    public bool FirstPlay
    {
        get { return _firstPlay; }
    }
    /// <summary>
    /// Set when a combat is won while the second combat tutorial state is active, which lets the
    /// store tutorial start on the enemy select screen.
    /// </summary>
    private bool _finishedCombatBeforeStoreTutorial;
    private bool _finishedStoreTutorial;
    public bool FinishedStoreTutorial
    {
        get { return _finishedStoreTutorial; }
        set { _finishedStoreTutorial = value; }
    }
    /// <summary>
    /// False only while the store tutorial is pending: the earlier combat is won, the store
    /// tutorial is unfinished and the player holds none of the store item. For example, flags true
    /// and false with 0 items give false, and holding 1 item gives true. Needs Init to have set the
    /// inventory.
    /// </summary>
    public bool FinishedStoreTutorialAtCombat
    {
        get
        {
            return !(_finishedCombatBeforeStoreTutorial &&
                     !_finishedStoreTutorial && 
                     _playerInventory.GetItemAmount(StateStore02.StoreItemId) == 0);
        }
    }

    //State Machine
    private Fsm<TutorialManager> _fsm;

    //states
    public TutorialStateNone _stateNone;
    public TutorialStateNone StateNone
    {
        get { return _stateNone; }
    }
    public TutorialStateFirstStartUp _stateFirstStartUp;
    public TutorialStateFirstStartUp StateFirstStartUp
    {
        get { return _stateFirstStartUp; }
    }
    public TutorialStateStore01 _stateStore01;
    public TutorialStateStore01 StateStore01
    {
        get { return _stateStore01; }
    }
    public TutorialStateStore02 _stateStore02;
    public TutorialStateStore02 StateStore02
    {
        get { return _stateStore02; }
    }
    public TutorialStateCombat01 _stateCombat01;
    public TutorialStateCombat01 StateCombat01
    {
        get { return _stateCombat01; }
    }
    public TutorialStateCombat02 _stateCombat02;
    public TutorialStateCombat02 StateCombat02
    {
        get { return _stateCombat02; }
    }
    public TutorialStateCombat03 _stateCombat03;
    public TutorialStateCombat03 StateCombat03
    {
        get { return _stateCombat03; }
    }
    public TutorialStateCombat04 _stateCombat04;
    public TutorialStateCombat04 StateCombat04
    {
        get { return _stateCombat04; }
    }
    public TutorialStateCombat05 _stateCombat05;
    public TutorialStateCombat05 StateCombat05
    {
        get { return _stateCombat05; }
    }
    public TutorialStateCombat06 _stateCombat06;
    public TutorialStateCombat06 StateCombat06
    {
        get { return _stateCombat06; }
    }
    public TutorialStateCombat07 _stateCombat07;
    public TutorialStateCombat07 StateCombat07
    {
        get { return _stateCombat07; }
    }
    public TutorialStateCombat08 _stateCombat08;
    public TutorialStateCombat08 StateCombat08
    {
        get { return _stateCombat08; }
    }
    public TutorialStateCombat09 _stateCombat09;
    public TutorialStateCombat09 StateCombat09
    {
        get { return _stateCombat09; }
    }
    public TutorialStateCombat10 _stateCombat10;
    public TutorialStateCombat10 StateCombat10
    {
        get { return _stateCombat10; }
    }

    /// <summary>
    /// Creates fresh state objects on every call, replacing any already assigned, and hands them
    /// all to the machine with the none state as the start.
    /// </summary>
    public void InitStateMachine()
    {
        _stateNone = new TutorialStateNone();
        _stateFirstStartUp = new TutorialStateFirstStartUp();
        _stateStore01 = new TutorialStateStore01();
        _stateStore02 = new TutorialStateStore02();
        _stateCombat01 = new TutorialStateCombat01();
        _stateCombat02 = new TutorialStateCombat02();
        _stateCombat03 = new TutorialStateCombat03();
        _stateCombat04 = new TutorialStateCombat04();
        _stateCombat05 = new TutorialStateCombat05();
        _stateCombat06 = new TutorialStateCombat06();
        _stateCombat07 = new TutorialStateCombat07();
        _stateCombat08 = new TutorialStateCombat08();
        _stateCombat09 = new TutorialStateCombat09();
        _stateCombat10 = new TutorialStateCombat10();

        Fsm<TutorialManager>.StateBase[] states = new Fsm<TutorialManager>.StateBase[]
        {
            _stateNone, _stateFirstStartUp, _stateStore01, _stateStore02,
            _stateCombat01, _stateCombat02, _stateCombat03, _stateCombat04,
            _stateCombat05, _stateCombat06, _stateCombat07, _stateCombat08,
            _stateCombat09, _stateCombat10
        };

        // StateNone reads _stateNone, so this must follow the assignments above or the machine
        // would start with null.
        _fsm = new Fsm<TutorialManager>(this, states, StateNone);
    }

    /// <summary>
    /// Unity calls Start before the first Update, so the machine exists before Update forwards to
    /// it.
    /// </summary>
    private void Start()
    {
        InitStateMachine();
    }

    /// <summary>
    /// Needs scene objects named exactly GameManager and LeagueManager; each call adds another pair
    /// of subscriptions, so calling it twice runs both handlers twice per event.
    /// </summary>
    public void Init(PlayerInventory playerInventory)
    {
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        _leagueManager = GameObject.Find("LeagueManager").GetComponent<LeagueManager>();
        _playerInventory = playerInventory;

        _gameManager.EventOnEnterState += GameManagerOnEnterState;
        _gameManager.EventBeforeEnterState += GameManagerBeforeEnterState;
    }

    /// <summary>
    /// For enemy select, turns off buying more potions while the store tutorial is unfinished; the
    /// controller is looked up again in GameManagerOnEnterState.
    /// </summary>
    public void GameManagerBeforeEnterState(GameManager.State state)
    {
        if (state == GameManager.State.ENEMY_SELECT)
        {
            _enemySelectionController = GameObject.Find("EnemySelectionController").GetComponent<EnemySelectionController>();
	        if (_finishedStoreTutorial == false)
	        {
		        _enemySelectionController.CanBuyMorePotions = false;
	        }
        }
    }

    public void GameManagerOnEnterState(GameManager.State state)
    {
        // Resets to the none state first, so a tutorial state is active afterwards only if a
        // branch below selects it again.
        _fsm.SetState(_stateNone);

        // Cleared so tutorial states reading these get null rather than an object from the
        // previous screen.
        _combatController = null;
        _enemySelectionController = null;
        _storeController = null;
        _inputController = null;

        if (state == GameManager.State.COMBAT)
        {
            _combatController = GameObject.Find("CombatController").GetComponent<CombatController>();
            // When this controller raises its start event, StartCombat caches the combat
            // controllers and then chooses a combat tutorial.
            _combatController.EventStartCombat += StartCombat;
        }
			
        if (state == GameManager.State.ENEMY_SELECT)
        {
            _enemySelectionController = GameObject.Find("EnemySelectionController").GetComponent<EnemySelectionController>();

            // Same condition that makes FinishedStoreTutorialAtCombat false.
            if (_finishedCombatBeforeStoreTutorial &&
                _finishedStoreTutorial == false && 
                _playerInventory.GetItemAmount(StateStore02.StoreItemId) == 0)
            {
                _fsm.SetState(_stateStore01);
            }
        }
			
        if (state == GameManager.State.STORE)
        {
            _storeController = GameObject.Find("StoreController").GetComponent<StoreController>();

            // Unlike enemy select, this does not require the earlier combat, only an unfinished
            // store tutorial and none of the store item.
            if (_finishedStoreTutorial == false && 
                _playerInventory.GetItemAmount(StateStore02.StoreItemId) == 0)
            {
				FlurryManager.Instance.StartTutorialStore();
                _fsm.SetState(_stateStore02);
            }
        }
    }

    public void StartCombat()
    {
        // Cached before choosing a state because tutorial states read them through the wrapper
        // properties.
        _combatTime = _combatController.CombatTimeWrapper;
        _enemyController = _combatController.EnemyControllerWrapper;
        _playerController = _combatController.PlayerControllerWrapper;
        _combatCameraController = _combatController.CombatCameraControllerWrapper;
        _guiController = _combatController.GuiControllerWrapper;
        _textFeedbackCombatController = _combatController.TextFeedbackCombatControllerWrapper;
        _inputController = _combatController.InputControllerWrapper;
        SelectCombatTutorialState();
    }

    public void CombatEnd(bool victory, bool invictus)
    {
        if (victory)
        {
            _firstPlay = false;
            _gameManager.SaveImmediately();
        }

        // Checked before the reset below, which changes the current state.
        if (victory && _fsm.CurrentState == _stateCombat02)
        {
            _finishedCombatBeforeStoreTutorial = true;
            _gameManager.SaveImmediately();
        }

        _fsm.SetState(_stateNone);
    }

    public void SelectCombatTutorialState()
    {
        _fsm.SetState(_stateNone);

        // Combat tutorials exist only in the first league, tournament set and tournament, at
        // combat 0 of tiers 0 to 4; for example tier 2, combat 0 starts combat state 3, while tier
        // 0, combat 1 stays in the none state.
        if (_leagueManager.CurrentLeagueIndex == 0 && 
            _leagueManager.CurrentTournamentSetIndex == 0 &&
            _leagueManager.CurrentTournamentIndex == 0)
        {
            if (_leagueManager.CurrentTierIndex == 0 && 
                _leagueManager.CurrentCombatIndex == 0)
            {
				FlurryManager.Instance.StartTutorialCombat1();
                _fsm.SetState(_stateCombat01);
            }
            if (_leagueManager.CurrentTierIndex == 1 && 
                _leagueManager.CurrentCombatIndex == 0)
            {
				FlurryManager.Instance.StartTutorialCombat2();
                _fsm.SetState(_stateCombat02);
            }
            if (_leagueManager.CurrentTierIndex == 2 && 
                _leagueManager.CurrentCombatIndex == 0)
            {
				FlurryManager.Instance.StartTutorialCombat3();
                _fsm.SetState(_stateCombat03);
            }
            if (_leagueManager.CurrentTierIndex == 3 && 
                _leagueManager.CurrentCombatIndex == 0)
            {
				FlurryManager.Instance.StartTutorialCombat4();
                _fsm.SetState(_stateCombat04);
            }
            // Tier 4 starts combat state 6 together with the fifth tutorial analytics event.
            if (_leagueManager.CurrentTierIndex == 4 && 
                _leagueManager.CurrentCombatIndex == 0)
            {
				FlurryManager.Instance.StartTutorialCombat5();
                _fsm.SetState(_stateCombat06);
            }
        }
    }

    private void Update()
    {
        // Advances the current tutorial state once per frame.
        _fsm.Update();
    }

    /// <summary>
    /// Needs StartCombat to have run, since the wrapped controllers are null before it.
    /// </summary>
    public void PauseCombat()
    {
        EnemyControllerWrapper.CanAnimate = false;
        EnemyControllerWrapper.CanUpdate = false;
        PlayerControllerWrapper.CanAnimate = false;
        PlayerControllerWrapper.CanUpdate = false;
        CombatCameraControllerWrapper.CanUpdate = false;
        _textFeedbackCombatController.Hide();
    }

    /// <summary>
    /// Turns back on the flags that PauseCombat turned off; the hidden text feedback is not shown
    /// again here.
    /// </summary>
    public void ResumeCombat()
    {
        EnemyControllerWrapper.CanAnimate = true;
        EnemyControllerWrapper.CanUpdate = true;
        PlayerControllerWrapper.CanAnimate = true;
        PlayerControllerWrapper.CanUpdate = true;
        CombatCameraControllerWrapper.CanUpdate = true;
    }

    #region Load / Save
    /// <summary>
    /// Each bool is stored through SaveBool's implicit conversion from bool.
    /// </summary>
    public void Save(SaveObject saveObject, SaveDocument document)
    {
        saveObject[SAVE_TAG_FIRST_PLAY] = _firstPlay;
        saveObject[SAVE_TAG_FINISHED_COMBAT_BEFORE_STORE_TUTORIAL] = _finishedCombatBeforeStoreTutorial;
        saveObject[SAVE_TAG_FINISHED_STORE_TUTORIAL] = _finishedStoreTutorial;
    }

    /// <summary>
    /// Reads the same three keys that Save writes.
    /// </summary>
    public void Load(SaveObject saveObject, SaveDocument document)
    {
        _firstPlay = (bool)saveObject[SAVE_TAG_FIRST_PLAY];
        _finishedCombatBeforeStoreTutorial = (bool)saveObject[SAVE_TAG_FINISHED_COMBAT_BEFORE_STORE_TUTORIAL];
        _finishedStoreTutorial = (bool)saveObject[SAVE_TAG_FINISHED_STORE_TUTORIAL];
    }
    #endregion
}
