/*
 * Runs one combat between a player and an enemy. Init caches the profile, tournament and combat
 * data and spawns both characters under the arena anchor. Start then builds the HUD button
 * indicators, wires the player's and enemy's events to the GUI, text feedback, crowd,
 * AchievementsManager and FlurryManager handlers, and opens in cinematics mode. Enemy stage
 * changes switch to cinematics and camera moves, and the stage-end coroutine or a skip returns to
 * play and marks the combat as started. Pause and resume are split between PauseGame and Update,
 * each finishing after a 0.1 second delay; victory or defeat pays rewards into the profile and
 * opens the result windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start fetches InputController and GuiController with GetComponent on this GameObject, so both
/// must sit beside this component.
/// </summary>
public class CombatController : MonoBehaviour
{
    #region Public Attributes

    //Pause overlay stuff
    public GameObject _pauseOverlayObject;
    /// <summary>
    /// Init overwrites this from _pauseOverlayObject, so any Inspector value is replaced before
    /// use.
    /// </summary>
    public PauseOverlay _pauseOverlay;

    //Player stuff
    public GameObject _playerPrefab;

    //Enemy stuff
    public GameObject _enemyPrefab;

    /// <summary>
    /// Set in the Inspector or through the CrowdController property. It must be set before Start
    /// runs, because Start subscribes its animation handlers and CombatStart calls its Init.
    /// </summary>
    public CrowdController _crowdController;

    /// <summary>
    /// Start replaces this with a newly created sprite, so an Inspector value is never used.
    /// </summary>
    public GameObject _cursorbutton;

    /// <summary>
    /// Start creates and parents all seven indicators, replacing anything assigned in the
    /// Inspector.
    /// </summary>
    public GameObject BlockButtonIndicator;
    public GameObject DodgeLeftIndicator;
    public GameObject DodgeRightIndicator;
    public GameObject SpecialIndicator;
    public GameObject PotionIndicator;
    public GameObject BuffIndicator;
    public GameObject StaminaIndicator;

    /// <summary>
    /// Materials for the created sprites: cross for the cursor and block, square for dodge-left and
    /// health potion, circle for dodge-right and stamina potion, triangle for special attack and
    /// buff potion.
    /// </summary>
    public Material buttonCrossMaterial;
    public Material buttonSquareMaterial;
    public Material buttonTriangleMaterial;
    public Material buttonCircleMaterial;

    /// <summary>
    /// Anchor that Init moves to the combat's placement. Both characters are its children, and
    /// Start hands it to the camera controller as GlobalOffset, so camera transforms are relative
    /// to it.
    /// </summary>
    public Transform _combatPosition;
    /// <summary>
    /// Turned to the light rotation given by each enemy stage, the victory data and the loss data.
    /// </summary>
    public GameObject _directionalLight;

    #endregion

    #region Private Attributes

    //Player stuff
    private PlayerConfig _playerConfig = null;
    private PlayerProfile _playerProfile = null;

    private GameObject _player = null;
    private PlayerController _playerController = null;

    //Enemy stuff
    private EnemyData _enemyData = null;
    private GameObject _enemy = null;
    private EnemyController _enemyController = null;

    //Combat displays
    private TextFeedbackCombatController _textFbController = null;
    private GuiController _guiController = null;
    private GeneralEffectsController _effectsController = null;

    //Camera stuff
    private CameraController _cameraController = null;
    private CombatCameraController _combatCameraController = null;

    private InputController _inputController = null;

    /// <summary>
    /// Scales every XP and soft currency amount in GetRewards and the tournament completion reward.
    /// </summary>
    private RewardDecayFactor _rewardDecayFactor = null;
    /// <summary>
    /// Base amounts for this combat. GetRewards pays out fractions of its XP and SoftCurrency.
    /// </summary>
    private Reward _combatReward = null;

    private CombatTime _combatTime = null;

    private HudFade _hudFade = null;
    /// <summary>
    /// Holds the StageCameraTo of the latest enemy stage, and may be null. SkipStage jumps straight
    /// to it when skipping that stage's camera move.
    /// </summary>
    private CameraTransform _finalCamera = null;

    private TournamentData _tournament = null;
    private ResultWindowsController _resultWindowsController = null;
    private TournamentData.CombatData _currentCombat = null;
    /// <summary>
    /// Disabled 0.1 seconds after a pause so the scene stops rendering behind the overlay. It is
    /// enabled again on resume and on Restart.
    /// </summary>
    private Camera _mainCamera = null;

    /// <summary>
    /// These two restart requests are set by the pause overlay and the result windows. Update acts
    /// on them only once the HUD fade is idle, and Restart clears them.
    /// </summary>
    private bool _restartFromPause = false;
    private bool _restartFromResult = false;
    /// <summary>
    /// PauseGame toggles this. The resume step in Update passes it to the crowd after it has
    /// already gone back to false.
    /// </summary>
    private bool _pause = false;
    /// <summary>
    /// Set by victory and defeat. While it is true, pausing, the app-resume handling and stage
    /// skipping are ignored.
    /// </summary>
    private bool _combatEnded = false;
    /// <summary>
    /// Makes CombatStart initialise the crowd and raise EventStartCombat only once per combat.
    /// Restart clears it.
    /// </summary>
    private bool _isCombatStarted = false;
    /// <summary>
    /// True from an enemy stage change until StageFinished or a skip ends the transition. BackKey
    /// does nothing while it is true.
    /// </summary>
    public bool _stageTransition = false;
    /// <summary>
    /// Starts as the combat's InvictusCandidate value. Defeat and Restart clear it, and it picks
    /// the victory sound and is passed along with the combat-end and reward reports.
    /// </summary>
    private bool _invictus = false;

    /// <summary>
    /// Countdown shared by the pending pause step and the pending resume step. Each step sets it to
    /// 0.1 seconds.
    /// </summary>
    private float _pauseDelayTimer = 0;
    private bool _pauseCombatFlag = false;
    private bool _resumeCombatFlag = false;
    /// <summary>
    /// True until the first CombatStart. While it is true, a stage-0 change does not turn
    /// cinematics on again, because Start already did. Restart does not reset it.
    /// </summary>
    private bool _firstRun = true;

    /// <summary>
    /// Decides whether the defeat result only suggests hard currency items, which happens while the
    /// store tutorial is unfinished.
    /// </summary>
    private bool _finishedStoreTutorial = false;

    #endregion

    #region Constants

    #endregion

    #region Events

    /// <summary>
    /// The first argument is true only from the victory path, and the second is the invictus flag
    /// there. Every call shown passes false as the third. Start copies this delegate into the pause
    /// overlay and result windows, so handlers must be attached before Start.
    /// </summary>
    public Action<bool, bool, bool> EventOnCombatEnd = null;
    /// <summary>
    /// These navigation delegates must be assigned before Start. Start copies their current values
    /// into the pause overlay and result windows, so later reassignment does not reach those
    /// windows.
    /// </summary>
    public Action EventOnGoToEnemySelection = null;
    public Action EventOnGoToLeagueMenu = null;
    public Action EventOnGoToStatsMenu = null;
    /// <summary>
    /// Start binds this to the crowd's final-chant stop. PlayVictorySFX invokes it just before the
    /// victory sound.
    /// </summary>
    private Action StopFinalCrowdChant = null;

    #endregion

    #region Constructor

    #endregion

    #region Properties

    /// <summary>
    /// Handed to the GUI in Start, so changing it later has no effect on the running combat.
    /// </summary>
    public float _potionBlinkTime = 5.0f;

    /// <summary>
    /// This and the wrapper properties below return null until Start has run.
    /// </summary>
    public EnemyController EnemyControllerWrapper
    {
        get { return _enemyController; }
    }

    public PlayerController PlayerControllerWrapper
    {
        get { return _playerController; }
    }

    public TextFeedbackCombatController TextFeedbackCombatControllerWrapper
    {
        get { return _textFbController; }
    }

    public GuiController GuiControllerWrapper
    {
        get { return _guiController; }
    }

    public CombatCameraController CombatCameraControllerWrapper
    {
        get { return _combatCameraController; }
    }

    public InputController InputControllerWrapper
    {
        get { return _inputController; }
    }

    public CrowdController CrowdController
    {
        get { return _crowdController; }
        set { _crowdController = value; }
    }

    /// <summary>
    /// The CombatTime component that Start adds. It is shared with both characters through their
    /// Init calls.
    /// </summary>
    public CombatTime CombatTimeWrapper
    {
        get { return _combatTime; }
    }

    #endregion

    #region Unity Methods

    /// <summary>
    /// Must run before Start, which subscribes handlers of this text controller. An object named
    /// UICamera has to exist in the scene, otherwise GetComponent is called on null.
    /// </summary>
    private void Awake()
    {
        _textFbController = GameObject.Find("UICamera").GetComponent<TextFeedbackCombatController>();
    }

    /// <summary>
    /// Returns an unparented GameObject carrying a sprite button with the given material. The
    /// caller sets its parent, position and layer.
    /// </summary>
    public static GameObject CreateSprite(string name, Material material)
    {
        GameObject go = new GameObject(name);
        XperiaSpriteButton button = go.AddComponent<XperiaSpriteButton>();
        button.material = material;
        return go;
    }

    /// <summary>
    /// This must run before Start, because Start uses the player and enemy objects and the data
    /// cached here. Both characters are made children of _combatPosition, which is moved to this
    /// combat's placement, with their prefab positions kept as offsets from it, so they spawn at the
    /// arena spot.
    /// </summary>
    public void Init(PlayerProfile playerProfile, TournamentData.CombatData combatData, TournamentData tournament, RewardDecayFactor rewardDecayFactor, bool finishedStoreTutorial)
    {
        //Cache parameters
        this._currentCombat = combatData;

        // Both position and rotation are copied, so characters placed under the anchor follow the
        // arena's orientation too.
        _combatPosition.position = _currentCombat.CombatPosition.position;
        _combatPosition.rotation = _currentCombat.CombatPosition.rotation;

        this._combatReward = _currentCombat.CombatReward;

        this._rewardDecayFactor = rewardDecayFactor;
        
        _playerProfile = playerProfile;

        // The overlay needs the profile before Start subscribes to it and before any purchase
        // helper is used.
        _pauseOverlay = _pauseOverlayObject.GetComponent<PauseOverlay>();
        _pauseOverlay.SetPlayerProfile(_playerProfile);

        _playerConfig = _playerProfile.PlayerConfig;
        _enemyData = combatData.EnemyData;

        //Create the player object
        _player = UnityEngine.Object.Instantiate(this._playerPrefab) as GameObject;
        // Start reads the PlayerController and EnemyController components from these two
        // instances.
        _enemy = UnityEngine.Object.Instantiate(this._enemyPrefab) as GameObject;

        Utils.SetParent(_player.transform, _combatPosition);
        Utils.SetParent(_enemy.transform, _combatPosition);

        this._tournament = tournament;

        // Captured once per Init. Restart clears it, so a restarted combat never plays the
        // invictus victory.
        this._invictus = _currentCombat.InvictusCandidate;

        this._finishedStoreTutorial = finishedStoreTutorial;
    }

    private void Start()
    {
        // Every sprite created here goes on layer 8, the same layer as the cursor.
        _cursorbutton = CreateSprite("XperiaXCursor", buttonCrossMaterial);
        _cursorbutton.layer = 8;

        BlockButtonIndicator = CreateSprite("BlockIndicator", buttonCrossMaterial);
        DodgeLeftIndicator = CreateSprite("DodgeLeftIndicator", buttonSquareMaterial);
        DodgeRightIndicator = CreateSprite("DodgeRightIndicator", buttonCircleMaterial);
        SpecialIndicator = CreateSprite("SpecialIndicator", buttonTriangleMaterial);

        PotionIndicator = CreateSprite("PotionIndicator", buttonSquareMaterial);
        BuffIndicator = CreateSprite("BuffIndicator", buttonTriangleMaterial);
        StaminaIndicator = CreateSprite("StaminaIndicator", buttonCircleMaterial);

        // The HUD objects are found by full path. If one is renamed, Find returns null and the
        // following parent.transform throws.
        GameObject parent = GameObject.Find("UICamera/HUDElements/LeftButtonSet/BlockImage");
        Utils.SetParent(BlockButtonIndicator.transform, parent.transform);
        // All indicators share the same local z offset. The three potion indicators also share one
        // x/y offset under their own buttons.
        BlockButtonIndicator.transform.localPosition = new Vector3(0, -0.08150733f, -0.2183418f);
	    BlockButtonIndicator.layer = 8;

        parent = GameObject.Find("UICamera/HUDElements/LeftButtonSet/buttonDodgeLeft");
        Utils.SetParent(DodgeLeftIndicator.transform, parent.transform);
        DodgeLeftIndicator.transform.localPosition = new Vector3(0, 0, -0.2183418f);
        DodgeLeftIndicator.layer = 8;

        parent = GameObject.Find("UICamera/HUDElements/RightButtonSet/buttonDodgeRight");
        Utils.SetParent(DodgeRightIndicator.transform, parent.transform);
        DodgeRightIndicator.transform.localPosition = new Vector3(0, 0, -0.2183418f);
        DodgeRightIndicator.layer = 8;

        parent = GameObject.Find("UICamera/HUDElements/RightButtonSet/buttonSpecialAttack");
        Utils.SetParent(SpecialIndicator.transform, parent.transform);
        SpecialIndicator.transform.localPosition = new Vector3(0.01248613f, -0.03276265f, -0.2183418f);
        SpecialIndicator.layer = 8;

        parent = GameObject.Find("UICamera/HUDElements/PotionObjects/PotionMenu/HealthPotion");
        Utils.SetParent(PotionIndicator.transform, parent.transform);
        PotionIndicator.transform.localPosition = new Vector3(-0.07461675f, 0.04736324f, -0.2183418f);
        PotionIndicator.layer = 8;

        parent = GameObject.Find("UICamera/HUDElements/PotionObjects/PotionMenu/BuffPotion");
        Utils.SetParent(BuffIndicator.transform, parent.transform);
        BuffIndicator.transform.localPosition = new Vector3(-0.07461675f, 0.04736324f, -0.2183418f);
        BuffIndicator.layer = 8;

        parent = GameObject.Find("UICamera/HUDElements/PotionObjects/PotionMenu/StaminaPotion");
        Utils.SetParent(StaminaIndicator.transform, parent.transform);
        StaminaIndicator.transform.localPosition = new Vector3(-0.07461675f, 0.04736324f, -0.2183418f);
        StaminaIndicator.layer = 8;

        // A new CombatTime is added on each Start. It must exist before both character Init calls
        // below.
        _combatTime = gameObject.AddComponent<CombatTime>();

        _playerController = _player.GetComponent<PlayerController>();
        _enemyController = _enemy.GetComponent<EnemyController>();
        
        // PauseGame later reassigns this field from Camera.main, and the pause step disables
        // whichever camera it holds.
        _mainCamera = Camera.mainCamera;
        _cameraController = _mainCamera.GetComponent<CameraController>();
        _combatCameraController = _mainCamera.GetComponent<CombatCameraController>();
        _cameraController.GlobalOffset = _combatPosition;
        // The enemy's data chooses the combat camera setup for this fight.
        _combatCameraController.SetCameraConfig(_enemyData.CameraConfig);

        //Register to the player events
        _playerController.EventHitPointsChanged += this.PlayerHitPointsChanged;
        _enemyController.EventHitPointsChanged += this.EnemyHitPointsChanged;

        _enemyController.EventStageChanged += this.EnemyStageChanged;

        _playerController.EventVictory += this.PlayerVictory;
        _playerController.EventLost += this.PlayerLost;

        // Each character gets the other as its opponent. The enemy is initialised first, with the
        // same camera controller and combat time as the player.
        _enemyController.Init(_playerController, _combatCameraController, _enemyData, _combatTime);
        _playerController.Init(_enemyController, _combatCameraController, _playerProfile, _combatTime);
        // The player starts on the left of the screen. Stage changes may move it through their
        // StageCameraTo.
        _playerController.PlayerScreenPosition = CombatEnums.PlayerScreenPosition.Left;

        _inputController = GetComponent<InputController>();
        _inputController.SetPlayerInterface(_playerController);
        // The input controller calls back into PauseGame and the public SkipStage.
        _inputController.registerPauseEvent(this.PauseGame);
        _inputController.registerSkipStageEvent(this.SkipStage);

        //Gui Controller that collects gui events and routes to combat controller logic
        _guiController = GetComponent<GuiController>();        
        // The stamina bar is sized from the profile's current stamina.
        _guiController.SetupStaminaBar(_playerProfile.PlayerConfig.Stats.Stamina);

        // These player events forward directly to GUI handlers, so button state and bars follow
        // the player controller with no logic in this class.
        _playerController.EventStaminaChangedHandler += _guiController.StaminaChangedHandler;
        _playerController.EventSpecialAttackPointsChangedHandler += _guiController.SpecialAttackChangedHandler;
        _playerController.EventEnableButtons += _guiController.Enable;
        _playerController.EventEnableDodge += _guiController.EnableDodge;
        _playerController.EventEnableBlock += _guiController.EnableBlock;
        _playerController.EventEnableSpecialAttack += _guiController.EnableSpecialAttack;

        _playerController.EventEnableMenuPotion += _guiController.EnableMenuPotion;
        _playerController.EventEnablePotion += _guiController.EnablePotion;

        _playerController.EventSetDodgeVisible += _guiController.SetDodgeButtonVisible;
        _playerController.EventSetBlockVisible += _guiController.SetBlockButtonVisible;
        _playerController.EventSetSpecialAttackVisible += _guiController.SetSpecialAttackButtonVisible;
        _playerController.EventSetPotionMenuVisible += _guiController.SetMenuPotionButtonVisible;
        _playerController.EventSetPotionVisible += _guiController.SetPotionButtonVisible;

        _playerController.EventDodgePressed += _guiController.DodgePressed;
        _playerController.EventBlockPressed += _guiController.BlockPressed;
        _playerController.EventBlockDamage += _guiController.BlockDamage;

        // EventOutOfStamina has two subscribers: the GUI blocks stamina use here, and the text
        // feedback shows a message further down.
        _playerController.EventOutOfStamina += _guiController.BlockStaminaOut;

        _playerController.EventHandlePotionMenu += _guiController.HandlePotionMenu;
        _playerController.SetMenuPotionHandled += _guiController.SetMenuPotionHandled;
        _playerController.EventHandleHealthPotion += _guiController.HandleHealthPotion;
        _playerController.EventHandleAttackPowerPotion += _guiController.HandleAttackPowerPotion;
        _playerController.EventHandleStaminaPotion += _guiController.HandleStaminaPotion;

        _playerController.EventDisableBuffIcons += _guiController.DisableBuffIconRender;

        _playerController.EventCancelPotionMenuDown += _guiController.CancelPotionMenuDrop;

        _playerController.EventActiveHealthPotion += _guiController.HealthPotionActive;
        _playerController.EventActiveAttackPowerPotion += _guiController.AttackPowerPotionActive;
        _playerController.EventActiveStaminaPotion += _guiController.StaminaPotionActive;

        _playerController.EventBuffStaminaBar += _guiController.BuffStaminaBar;

        // EventStartCombat is raised by CombatStart. EventOnCombatEnd is raised by restart,
        // victory and defeat.
        EventStartCombat += FlurryManager.Instance.StartCombat;
        EventOnCombatEnd += FlurryManager.Instance.EndCombat;

        //Register to the gui events
        _pauseOverlay.EventRestart += this.OnRestartFromPause;
        _pauseOverlay.EventSurrender += this.EventOnGoToEnemySelection;
        _pauseOverlay.EventGoToLeagueMenu += this.EventOnGoToLeagueMenu;
        _pauseOverlay.EventCombatEnd += this.EventOnCombatEnd;
        _pauseOverlay.EventUpdateInventory += _playerController.UpdateInventory;
        _pauseOverlay.EventUpdatePotionImages += this.UpdatePotionImages;

        //Init some components
        _guiController.SetPotionBlinkTime(_potionBlinkTime);
        _guiController.StaminaChangedHandler(_playerConfig.Stats.Stamina, _playerConfig.Stats.BaseStamina);
        _guiController.PlayerLifeBarChanged(_playerConfig.Stats.Hp, _playerConfig.Stats.BaseHp, false);
        _guiController.EnemyLifeBarChanged(_enemyData.EnemyStats.HitPoints, _enemyData.EnemyStats.HitPoints, false);

        // Potion buttons with no stock, zero or below, start disabled. UpdatePotionImages can
        // enable them again later.
        if (_playerConfig.ItemHealthPotion.Amount <= 0)
        {
            _guiController.EnablePotion(false, PlayerPotionSystem.PotionTypes.Health);
        }

        if (_playerConfig.ItemAttackPotion.Amount <= 0)
        {
            _guiController.EnablePotion(false, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
        }

        if (_playerConfig.ItemStaminaPotion.Amount <= 0)
        {
            _guiController.EnablePotion(false, PlayerPotionSystem.PotionTypes.StaminaBuff);
        }

        // The result windows receive the restart and navigation callbacks and the tournament and
        // level data used to show results.
        _resultWindowsController = GameObject.Find("ResultWindows").GetComponent<ResultWindowsController>();

        _resultWindowsController.SetEventRestartBattle(OnRestartFromResult);
        _resultWindowsController.SetEventGoToEnemySelection(EventOnGoToEnemySelection);
        _resultWindowsController.SetEventGoToLeagueMenu(EventOnGoToLeagueMenu);
        _resultWindowsController.SetEventGoToStatsMenu(EventOnGoToStatsMenu);
        _resultWindowsController.SetEventEndCombat(EventOnCombatEnd);
        _resultWindowsController.Init(_tournament, _playerProfile.LevelsInfo, _playerProfile.CurrentLevel);

        // Found by tag. Update polls its FadeState to run deferred restarts.
        _hudFade = GameObject.FindGameObjectWithTag("UICamera").GetComponent<HudFade>();

        _playerController.EventSpecialAttack += _textFbController.Special;
        _playerController.EventOutOfStamina += _textFbController.OutOfStamina;
        _playerController.EventRegularBlockSuccessful += _textFbController.RegularBlockSuccessful;
        _playerController.EventRegularBlockFailed += _textFbController.RegularBlockFail;
        _playerController.EventLastAttackBlockSuccessful += _textFbController.LastBlockSuccessful;
        _playerController.EventLastAttackBlockFailed += _textFbController.LastBlockFail;
        _playerController.EventRegularDodgeSuccessful += _textFbController.DodgeSuccessful;
        _playerController.EventRegularDodgeFailed += _textFbController.DodgeFail;
        _playerController.EventLastAttackDodgeSuccessful += _textFbController.DodgeLastSuccessful;
        _playerController.EventLastAttackDodgeFailed += _textFbController.DodgeLastFail;
        _playerController.EventRegularParrySuccessful += _textFbController.ParrySuccessful;
        _playerController.EventRegularParryFailed += _textFbController.ParryFail;
        _playerController.EventLastAttackParrySuccessful += _textFbController.ParryLastSuccessful;
        _playerController.EventLastAttackParryFailed += _textFbController.ParryLastFail;
        _playerController.EventScratch += _textFbController.Scratch;
        _playerController.EventRegularAttack += _textFbController.Attack;
        _playerController.EventLastAttack += _textFbController.LastAttack;
        _playerController.EventAttackMissed += _textFbController.AttackMissed;
        _playerController.EventAttackBlocked += _textFbController.AttackBlocked;
        _playerController.EventHealthPotion += _textFbController.HealthPotion;
        _playerController.EventAttackPowerPotion += _textFbController.AttackPowerPotion;
        _playerController.EventStaminaPotion += _textFbController.StaminaPotion;
        _playerController.EventFullHealthWarning += _textFbController.FullHealthWarning;
        // The player signals the end of a stage transition here, which leads to StageFinished and
        // CombatStart.
        _playerController.EventPrepareStageEnd += this.PrepareStageEnd;

        // The crowd reacts to attacks, successful last-attack defences, regular parries, stage
        // changes and victory.
        _playerController.EventRegularAttack += _crowdController.PlayRegularAttackAnimation;
        _playerController.EventLastAttack += _crowdController.PlayLastAttackAnimation;
        _playerController.EventSpecialAttack += _crowdController.PlaySpecialAttackAnimation;
        StopFinalCrowdChant += _crowdController.StopFinalCrowdChant;
        _playerController.EventLastAttackBlockSuccessful += _crowdController.PlayCrowdAnimation;
        _playerController.EventLastAttackDodgeSuccessful += _crowdController.PlayCrowdAnimation;
        _playerController.EventLastAttackParrySuccessful += _crowdController.PlayCrowdAnimation;
        _playerController.EventRegularParrySuccessful += _crowdController.PlayCrowdAnimation;
        _enemyController.EventStageChanged += _crowdController.ChangeStageAnimation;

        _playerController.EventVictory += _crowdController.PlayerVictoryAnimation;

        _playerController.EventLastAttack += AchievementsManager.Instance.LastAttack;
        _playerController.EventSpecialAttackResult += AchievementsManager.Instance.SpecialAttack;

        _playerController.EventVictory += FlurryManager.Instance.PlayerVictory;
        _playerController.EventLost += FlurryManager.Instance.PlayerLost;
        _playerController.EventRegularBlockSuccessful += FlurryManager.Instance.PlayerRegularBlockSuccessful;
        _playerController.EventRegularBlockFailed += FlurryManager.Instance.PlayerRegularBlockFailed;
        _playerController.EventLastAttackBlockSuccessful += FlurryManager.Instance.PlayerLastAttackBlockSuccessful;
        _playerController.EventLastAttackBlockFailed += FlurryManager.Instance.PlayerLastAttackBlockFailed;
        _playerController.EventRegularDodgeSuccessful += FlurryManager.Instance.PlayerRegularDodgeSuccessful;
        _playerController.EventRegularDodgeFailed += FlurryManager.Instance.PlayerRegularDodgeFailed;
        _playerController.EventLastAttackDodgeSuccessful += FlurryManager.Instance.PlayerLastAttackDodgeSuccessful;
        _playerController.EventLastAttackDodgeFailed += FlurryManager.Instance.PlayerLastAttackDodgeFailed;
        _playerController.EventRegularParrySuccessful += FlurryManager.Instance.PlayerRegularParrySuccessful;
        _playerController.EventRegularParryFailed += FlurryManager.Instance.PlayerRegularParryFailed;
        _playerController.EventLastAttackParrySuccessful += FlurryManager.Instance.PlayerLastAttackParrySuccessful;
        _playerController.EventLastAttackParryFailed += FlurryManager.Instance.PlayerLastAttackParryFailed;
        _playerController.EventScratch += FlurryManager.Instance.PlayerScratch;
        _playerController.EventRegularAttack += FlurryManager.Instance.PlayerRegularAttack;
        _playerController.EventLastAttack += FlurryManager.Instance.PlayerLastAttack;
        _playerController.EventAttackMissed += FlurryManager.Instance.PlayerAttackMissed;
        _playerController.EventAttackBlocked += FlurryManager.Instance.PlayerAttackBlocked;
        _playerController.EventSpecialAttack += FlurryManager.Instance.PlayerSpecialAttack;
        _playerController.EventReduceHitPoints += FlurryManager.Instance.PlayerReduceHitPoints;
        _playerController.EventHealthPotion += FlurryManager.Instance.PlayerHealthPotion;
        _playerController.EventAttackPowerPotion += FlurryManager.Instance.PlayerAttackPowerPotion;
        _playerController.EventStaminaPotion += FlurryManager.Instance.PlayerStaminaPotion;

        // Found by name. SetCinematicsMode needs it just below, so the lookup must come before
        // that call.
        _effectsController = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();

        // The fight opens in cinematics mode with the skip option. Play begins only when
        // StageFinished or SkipStage calls CombatStart.
        SetCinematicsMode(true, true);
    }

    private void Update()
    {
        // A restart first starts a HUD fade-out and sets a flag. Once the fade reports Idle, the
        // pending restart runs. A restart from pause also reports the interrupted combat as not
        // won before resetting.
        if (_hudFade.FadeState == HudFade.State.Idle)
        {
            if (_restartFromPause)
            {
                if (this.EventOnCombatEnd != null)
                {
                    this.EventOnCombatEnd(false, false, false);
                }
                
                this.Restart();
            }
            else if (_restartFromResult)
            {
                this.Restart();
            }
        }

        // Pause step: the subsystems froze at once in PauseGame. The camera is turned off once the
        // 0.1 second delay has run out, for example after about six frames at 60 fps.
        if (_pauseCombatFlag)
        {
            _pauseDelayTimer -= Time.deltaTime;

            if (_pauseDelayTimer <= 0)
            {
                _pauseCombatFlag = false;
                _mainCamera.enabled = false;
            }
        }

        // Resume step: the camera came back at once in PauseGame. After the 0.1 second delay the
        // overlay closes and every subsystem resumes in the order below.
        if (_resumeCombatFlag)
        {
            _pauseDelayTimer -= Time.deltaTime;
            
            if (_pauseDelayTimer <= 0)
            {
                _resumeCombatFlag = false;
                
                _guiController.TogglePause(false);
                _pauseOverlay.Disable();
                _combatTime.Resume();
                _enemyController.Resume();
                _playerController.Resume();
                _combatCameraController.Resume();
                _textFbController.Resume();
                _guiController.Enable(true);
                
                if(_crowdController!=null)
                    _crowdController.PauseCrowd(_pause);
            }
        }
    }

    /// <summary>
    /// Clears _firstRun every time, but initialises the crowd and raises EventStartCombat only on
    /// the first call after Init or Restart.
    /// </summary>
    private void CombatStart()
    {
        _firstRun = false;

        if (!_isCombatStarted)
        {
            this._isCombatStarted = true;
            this._crowdController.Init(_textFbController);
            if (this.EventStartCombat != null)
            {
                this.EventStartCombat();
            }
        }
    }

    /// <summary>
    /// Hides the HUD, the cinematics strip, the text feedback and the effects. Unlike cinematics
    /// mode, it leaves GUI input as it is.
    /// </summary>
    public void HideAll()
    {
        _guiController.CinematicsStrip(false, false);
        _guiController.SetVisible(false);
        _textFbController.Enable(false);
        _effectsController.Enable(false);
    }

    /// <summary>
    /// Cinematics on shows the strip, optionally with skip, and disables and hides the HUD, text
    /// and effects. Cinematics off removes the strip and restores all of them.
    /// </summary>
    private void SetCinematicsMode(bool enabled, bool showSkip)
    {
        if (enabled)
        {
            _guiController.CinematicsStrip(true, showSkip);
            _guiController.Enable(false);
            _guiController.SetVisible(false);
            _textFbController.Enable(false);
            _effectsController.Enable(false);
        }
        else
        {
            _guiController.HideCinematicsStrip();
            _guiController.SetVisible(true);
            _guiController.Enable(true);
            _textFbController.Enable(true);
            _effectsController.Enable(true);
        }
    }

    /// <summary>
    /// Start adds a FlurryManager handler. CombatStart raises it once per combat.
    /// </summary>
    public Action EventStartCombat = null;

    /// <summary>
    /// PlayVictorySFX plays a victory sound only when both victory clips are assigned. The lose
    /// clip is played if assigned.
    /// </summary>
    public AudioClip _sfxVictory;
    public AudioClip _sfxVictoryInvictus;
    public AudioClip _sfxLose;

    /// <summary>
    /// Each part is the combat's XP or soft currency times a factor times the decay factor,
    /// truncated by the int cast. For example, XP 50, crowd factor 0.5 and XpFactor 0.9 give 22.5,
    /// which becomes 22. CrowdPerformanceFactor places the crowd factor within its min-max range:
    /// with min 1, max 2 and factor 1.5 it is 0.5.
    /// </summary>
    private RewardInfo GetRewards(bool victory)
    {
        RewardInfo rewardInfo = new RewardInfo();

        float crowdMin;
        float crowdMax;
        _playerController.Statistics.GetMinMaxCrowdFactor(victory, out crowdMin, out crowdMax);

        float perfFactor = _playerController.Statistics.GetCrowdFactor(victory);
        
        rewardInfo.CrowdXp = (int)(_combatReward.XP * perfFactor * this._rewardDecayFactor.XpFactor);
        rewardInfo.CrowdSc = (int)(_combatReward.SoftCurrency * perfFactor * this._rewardDecayFactor.ScFactor);

        float crowdRange = crowdMax - crowdMin;
        rewardInfo.CrowdPerformanceFactor = (perfFactor - crowdMin) / crowdRange;

        // The same variable is reused for the base factor, which is a separate value from the
        // crowd factor.
        perfFactor = _playerController.Statistics.GetBaseFactor(victory);
        
        rewardInfo.BaseXp = (int)(_combatReward.XP * perfFactor * this._rewardDecayFactor.XpFactor);
        rewardInfo.BaseSc = (int)(_combatReward.SoftCurrency * perfFactor * this._rewardDecayFactor.ScFactor);

        rewardInfo.BonusXp = (int)(_combatReward.XP * _playerConfig.Stats.XpBonusFactor * this._rewardDecayFactor.XpFactor);
        rewardInfo.BonusSc = (int)(_combatReward.SoftCurrency * _playerConfig.Stats.SoftCurrencyBonusFactor * this._rewardDecayFactor.ScFactor);

        rewardInfo.FansXp = (int)(_combatReward.XP * _playerProfile.GetFansBonus().BonusXp * this._rewardDecayFactor.XpFactor);
        rewardInfo.FansSc = (int)(_combatReward.SoftCurrency * _playerProfile.GetFansBonus().BonusSc * this._rewardDecayFactor.ScFactor);

        return rewardInfo;
    }

    /// <summary>
    /// StopAllCoroutines also ends any pending camera move, stage-finish, deferred pause or victory
    /// and defeat sequence started by this component.
    /// </summary>
    private void StopCombatCoroutines()
    {
        StopAllCoroutines();
    }

    #endregion

    #region EventHandlers
    /// <summary>
    /// A potion button is enabled again once its cooldown timer reaches its maximum and the player
    /// has at least one potion of its type.
    /// </summary>
    public void UpdatePotionImages()
    {
        float curTime = _playerController.PotionSystemWrapper.HealthPotionCurrentTimmer;
        float maxTime = _playerController.PotionSystemWrapper.HealthMaxTimmer;
        
        // This only re-enables potion buttons and never disables one. Each check needs stock above
        // zero and a finished cooldown.
        if (_playerConfig.ItemHealthPotion.Amount > 0 && curTime >= maxTime)
        {
            _guiController.EnablePotion(true, PlayerPotionSystem.PotionTypes.Health);
        }
        
        curTime = _playerController.PotionSystemWrapper.AttackPowerPotionCurrentTimmer;
        maxTime = _playerController.PotionSystemWrapper.AttackPowerMaxTimmer;
        
        if (_playerConfig.ItemAttackPotion.Amount > 0 && curTime >= maxTime)
        {
            _guiController.EnablePotion(true, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
        }
        
        curTime = _playerController.PotionSystemWrapper.StaminaPotionCurrentTimmer;
        maxTime = _playerController.PotionSystemWrapper.StaminaMaxTimmer;
        
        if (_playerConfig.ItemStaminaPotion.Amount > 0 && curTime >= maxTime)
        {
            _guiController.EnablePotion(true, PlayerPotionSystem.PotionTypes.StaminaBuff);
        }
    }

    /// <summary>
    /// Unity calls this with false when the app comes back. During an unpaused, unfinished combat,
    /// any stage transition is skipped without a flash, then a pause is scheduled if input allows
    /// one.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (!pause && !_pause && !_combatEnded)
        {
            SkipStage(false);
            if (_inputController.CanPause)
            {
                this.StartCoroutine(this.deferPausing());
            }
        }
    }

    public IEnumerator deferPausing()
    {
        // Waiting about 1.1 times the last frame time lets at least one frame pass before pausing.
        yield return new WaitForSeconds(Time.deltaTime * 1.1f);
        PauseGame();
    }

    /// <summary>
    /// True only while the combat is running, input allows pausing, and the game is not paused.
    /// </summary>
    public bool IsNotPaused()
    {
        return !_combatEnded && _inputController.CanPause && !_pause;
    }

    /// <summary>
    /// With back false this only pauses a running combat. With back true it calls PauseGame even
    /// when already paused, which toggles back to resume. Both are ignored during a stage
    /// transition.
    /// </summary>
    public void BackKey(bool back)
    {
        if (this._stageTransition)
        {
            return;
        }

        if (!back)
        {
            if (!_combatEnded && _inputController.CanPause && !_pause)
            {
                PauseGame();
            }
        }
        else
        {
            if (!_combatEnded && _inputController.CanPause)
            {
                PauseGame();
            }
        }
    }

    /// <summary>
    /// Works as a toggle. Pausing freezes everything at once and schedules the camera shutdown.
    /// Resuming re-enables the camera at once and schedules the rest. Clearing the other step's
    /// flag lets a quick second toggle replace a pending step.
    /// </summary>
    public void PauseGame()
    {
        if (!_pause)
        {
            _pause = true;
        
            _guiController.TogglePause(true);
            
            _mainCamera = Camera.main;

            _pauseOverlay.Enable();
            _combatTime.Pause();
            _enemyController.Pause();
            _playerController.Pause();
            _combatCameraController.Pause();
            _textFbController.Pause();
            _textFbController.Hide();
            _guiController.Enable(false);
            
            if(_crowdController!=null)
                _crowdController.PauseCrowd(_pause);
        
            _resumeCombatFlag = false;
            _pauseCombatFlag = true;
            _pauseDelayTimer = 0.1f;
        }
        else
        {
            _pause = false;
            _mainCamera.enabled = true;

            _pauseCombatFlag = false;
            _resumeCombatFlag = true;
            _pauseDelayTimer = 0.1f;
        }
    }

    /// <summary>
    /// The restart itself waits in Update until the fade-out finishes.
    /// </summary>
    private void OnRestartFromPause()
    {
        _hudFade.FadeOut();
        this._restartFromPause = true;
    }

    /// <summary>
    /// Unlike a restart from pause, this path does not raise EventOnCombatEnd, because the result
    /// flow has already raised it.
    /// </summary>
    private void OnRestartFromResult()
    {
        _hudFade.FadeOut();
        this._restartFromResult = true;
    }

    /// <summary>
    /// Clears every combat flag, resets subsystems in order, closes the pause overlay and
    /// re-enables the camera. It does not reset _firstRun, so the next stage-0 change turns
    /// cinematics on.
    /// </summary>
    private void Restart()
    {
        this._invictus = false;

        _pause = false;
        this._restartFromPause = false;
        this._restartFromResult = false;
        this._combatEnded = false;
        this._isCombatStarted = false;
        _stageTransition = false;

        _textFbController.Restart();
        _effectsController.Restart();
        _effectsController.Enable(true);

        _combatTime.Restart();
        _combatCameraController.Restart();
        _guiController.Restart();
        _inputController.Restart();
        AchievementsManager.Instance.ResetCombatValues();
        _playerController.Restart();
        _enemyController.Restart();
        _pauseOverlay.InitBuyHelper();
        _pauseOverlay.Disable();
        _mainCamera.enabled = true;
    }

    /// <summary>
    /// The public skip, as called by input, reports the cutscene skip to FlurryManager and skips
    /// with a flash.
    /// </summary>
    public void SkipStage()
    {
        FlurryManager.Instance.PlayerSkipCutscene();
        SkipStage(true);
    }

    /// <summary>
    /// Works only during a stage transition of an unfinished combat. It stops all coroutines, so
    /// the pending camera move and StageFinished never run. It then jumps to the final stage
    /// camera, idles both characters and starts play directly.
    /// </summary>
    private void SkipStage(bool flash)
    {
        if (!this._combatEnded)
        {
            if (this._stageTransition)
            {
                this._stageTransition = false;
                if (flash)
                {
                    this._effectsController.LongFlash();
                }

                this.StopCombatCoroutines();
                if (this._finalCamera != null)
                {
                    this._cameraController.JumpToTransform(this._finalCamera);
                }

                this._guiController.HideCinematicsStrip();
                this._playerController.ForceIdle();
                this._enemyController.ForceIdle();

                this.SetCinematicsMode(false, false);
                CombatStart();
            }
        }
    }

    /// <summary>
    /// Starts a stage transition, updates the player's screen side and the light, chooses whether
    /// to show cinematics, and schedules the camera move. Stages above 0 show cinematics only when
    /// both cameras are set. Stage 0 shows them only after the first CombatStart, and also starts a
    /// slow idle camera when a to-camera is set.
    /// </summary>
    private void EnemyStageChanged(int currentStage, EnemyData.EnemyStageVariationData currentStageData)
    {
        this._stageTransition = true;

        // StageCameraTo may be unset: the player's screen side and the camera are then left as
        // they are.
        this._finalCamera = currentStageData.CameraAndLight.StageCameraTo;
        if (currentStageData.CameraAndLight.StageCameraTo != null)
        {
            this._playerController.PlayerScreenPosition = currentStageData.CameraAndLight.StageCameraTo.PlayerScreenPosition;
        }
        this._directionalLight.transform.localEulerAngles = currentStageData.CameraAndLight.LightRotation;

        if (currentStage > 0)
        {
            if (currentStageData.CameraAndLight.StageCameraFrom != null && currentStageData.CameraAndLight.StageCameraTo != null)
            {
                this.SetCinematicsMode(true, true);
            }
        }
        else
        {
            if (currentStageData.CameraAndLight.StageCameraTo != null)
            {
                this._combatCameraController.ExecuteIdle(IdleCameraBehaviour.IdleConfig.SLOW);
            }

            if (!_firstRun)
            {
                this.SetCinematicsMode(true, true);
            }
        }

        // Any running special-attack camera is stopped before the stage camera takes over.
        this._combatCameraController.ExecuteSpecialStop();
        // The camera first jumps to the from-camera. After HoldCameraTime it moves to the
        // to-camera at CamSpeed. An unset camera is skipped.
        if (currentStageData.CameraAndLight.StageCameraFrom != null)
        {
            this._cameraController.JumpToTransform(currentStageData.CameraAndLight.StageCameraFrom);
        }

        StartCoroutine(MoveToStageCombatCamera(currentStageData));
    }

    /// <summary>
    /// Waits HoldCameraTime, then moves at CamSpeed. SkipStage can stop it before it moves.
    /// </summary>
    private IEnumerator MoveToStageCombatCamera(EnemyData.EnemyStageVariationData currentStageData)
    {
        yield return new WaitForSeconds(currentStageData.CameraAndLight.HoldCameraTime);
        if (currentStageData.CameraAndLight.StageCameraTo != null)
        {
            _cameraController.MoveToTransform(currentStageData.CameraAndLight.StageCameraTo, currentStageData.CameraAndLight.CamSpeed);
        }
    }

    /// <summary>
    /// Starts the strip's closing animation, then waits that animation's length before handing
    /// control back to play.
    /// </summary>
    private void PrepareStageEnd(float cinematicsStripAnimTime)
    {
        _guiController.CinematicsStrip(false, true);

        StartCoroutine(StageFinished(cinematicsStripAnimTime));
    }

    /// <summary>
    /// Ends the transition and restores the HUD once the strip animation time has passed.
    /// </summary>
    private IEnumerator StageFinished(float cinematicsStripAnimTime)
    {
        yield return new WaitForSeconds(cinematicsStripAnimTime);

        _stageTransition = false;

        SetCinematicsMode(false, false);
        CombatStart();
    }

    /// <summary>
    /// Ends the combat and starts three independent coroutines timed from the same stage data: the
    /// camera move, the result sequence and the victory sound.
    /// </summary>
    private void PlayerVictory(PlayerVictoryStageData victoryStageData)
    {
        _directionalLight.transform.localEulerAngles = victoryStageData.LightRotation;
        _combatEnded = true;
        
        SetCinematicsMode(true, false);
        _combatCameraController.ExecuteSpecialStop();
        _cameraController.JumpToTransform(victoryStageData.VictoryFromCamera);
        StartCoroutine(MoveToPlayerVictoryCamera(victoryStageData));
        StartCoroutine(ShowPlayerVictoryFeedback(victoryStageData));
        StartCoroutine(PlayVictorySFX(victoryStageData));
    }

    /// <summary>
    /// Holds the from-camera for HoldCameraTime, then moves to the victory camera at CamSpeed.
    /// </summary>
    private IEnumerator MoveToPlayerVictoryCamera(PlayerVictoryStageData victoryStageData)
    {
        yield return new WaitForSeconds(victoryStageData.HoldCameraTime);
        _cameraController.MoveToTransform(victoryStageData.VictoryToCamera, victoryStageData.CamSpeed);
    }

    /// <summary>
    /// After the feedback delay, rewards are computed, scaled by the profile multipliers, paid into
    /// the profile, and reported before EventOnCombatEnd is raised. For example, BaseSc 40 with a
    /// multiplier of 1.5 gives 60.
    /// </summary>
    private IEnumerator ShowPlayerVictoryFeedback(PlayerVictoryStageData victoryStageData)
    {
        yield return new WaitForSeconds(victoryStageData.ShowVictoryTextFeedbackTime);
        _guiController.CinematicsStrip(false, false);
        _guiController.SetVisible(false);
        _textFbController.Enable(false);

        RewardInfo rewardInfo = GetRewards(true);

        ResultVictoryData data = new ResultVictoryData();

        float scMultiplier = _playerProfile.GetScMultiplier();
        float xpMultiplier = _playerProfile.GetXpMultiplier();
        float hcMultiplier = _playerProfile.GetHcMultiplier();
        float statsMultiplier = _playerProfile.GetStatsMultiplier();

        data.Profile = _playerProfile;

        data.BaseSoftCurrencyReward = (int)(rewardInfo.BaseSc * scMultiplier);
        data.BaseXpReward = (int)(rewardInfo.BaseXp * xpMultiplier);

        data.CrowdSoftCurrencyBonus = (int)(rewardInfo.CrowdSc * scMultiplier);
        data.CrowdXpBonus = (int)(rewardInfo.CrowdXp * xpMultiplier);
        data.CrowdPerformance = rewardInfo.CrowdPerformanceFactor;

        data.EquipmentSoftCurrencyBonus = (int)(rewardInfo.BonusSc * scMultiplier);
        data.EquipmentXpBonus = (int)(rewardInfo.BonusXp * xpMultiplier);

        data.FansSoftCurrencyBonus = (int)(rewardInfo.FansSc * scMultiplier);
        data.FansXpBonus = (int)(rewardInfo.FansXp * xpMultiplier);

        data.CurrentSc = _playerProfile.CurrentSoftCurrency;
        data.CurrentXp = _playerProfile.CurrentXp;

        data.ItemReward = null;
        data.LevelUpEvent = this.LevelUpCameraAdjust;

        _playerProfile.AddXP(data.BaseXpReward + data.CrowdXpBonus + data.EquipmentXpBonus + data.FansXpBonus);
        _playerProfile.AddSoftCurrency(data.BaseSoftCurrencyReward + data.CrowdSoftCurrencyBonus + data.EquipmentSoftCurrencyBonus + data.FansSoftCurrencyBonus);

        FlurryManager.Instance.CombatEndReward(data.BaseXpReward + data.CrowdXpBonus + data.EquipmentXpBonus + data.FansXpBonus,
                                               data.BaseSoftCurrencyReward + data.CrowdSoftCurrencyBonus + data.EquipmentSoftCurrencyBonus + data.FansSoftCurrencyBonus,
                                               true, _invictus);

        // Both tournament flags are read before EventOnCombatEnd is raised, so the reports below
        // compare against the values from before this combat.
        bool tournamentFirstPlay = !this._tournament.Won;
        bool wasInvictus = this._tournament.Invictus;

        if (this.EventOnCombatEnd != null)
        {
            this.EventOnCombatEnd(true, this._invictus, false);
        }

        // The tournament counts as completed when the first combat of the last tier is FINISHED or
        // INVICTUS. The tournament reward uses the same decay and multipliers as the combat
        // reward.
        TournamentData.CombatData.CombatStatus lastCombatStatus = this._tournament.Tiers[this._tournament.Tiers.Length - 1].Combats[0].Status;
        if (lastCombatStatus == TournamentData.CombatData.CombatStatus.FINISHED || lastCombatStatus == TournamentData.CombatData.CombatStatus.INVICTUS)
        {
            int addXp = (int)(this._tournament.TournamentReward.XP * this._rewardDecayFactor.XpFactor * xpMultiplier);
            this._playerProfile.AddXP(addXp);

            int addSc = (int)(this._tournament.TournamentReward.SoftCurrency * this._rewardDecayFactor.ScFactor * scMultiplier);
            this._playerProfile.AddSoftCurrency(addSc);

            ResultTournamentData resultTournament = new ResultTournamentData();
            resultTournament.XpReward = addXp;
            resultTournament.ScReward = addSc;
            data.ResultTournament = resultTournament;
            
            // The prize item is added only if ValidatePrize returns one. The save runs right after
            // the tournament payout.
            ItemData item = _playerProfile.ValidatePrize(_tournament.TournamentReward.Item);
            if (item != null)
            {
                this._playerProfile.AddRewardItem(item);
                data.ItemReward = item;
            }
            
            GameManager.Instance.SaveImmediately();

            if (tournamentFirstPlay)
            {
                FlurryManager.Instance.TournamentEndReward(this._tournament, addXp, addSc, this._tournament.Invictus);
            }
            else
            {
                FlurryManager.Instance.TournamentReplayEndReward(this._tournament, addXp, addSc, wasInvictus, this._tournament.Invictus);
            }
        }

        this._resultWindowsController.ShowVictoryFeedback(this._invictus, this._tournament);

        // Holds the victory banner for 3 seconds of frame time, counted down by Time.deltaTime one
        // frame at a time.
        float waitTime = 3.0f;
        while (waitTime > 0.0f)
        {
            waitTime -= Time.deltaTime;
            yield return null;
        }

        // The completion test is read again after the wait and decides whether the tournament
        // banner is shown and later hidden.
        int lastTierIndex = this._tournament.Tiers.Length - 1;
        bool lastCombat = this._tournament.Tiers[lastTierIndex].Combats[0].Status == TournamentData.CombatData.CombatStatus.FINISHED
                          || this._tournament.Tiers[lastTierIndex].Combats[0].Status == TournamentData.CombatData.CombatStatus.INVICTUS;

        if (lastCombat)
        {
            this._resultWindowsController.ShowTournamentVictoryFeedback(this._tournament.Invictus);
            waitTime = 3.0f;
            while (waitTime > 0.0f)
            {
                waitTime -= Time.deltaTime;
                yield return null;
            }
        }

        this._resultWindowsController.HideVictoryFeedback();
        if (lastCombat)
        {
            this._resultWindowsController.HideTournamentVictoryFeedback();
        }

        // The multipliers are passed to the result windows before the victory window opens with
        // the already-scaled amounts.
        this._resultWindowsController.SetMultipliers(scMultiplier, hcMultiplier, xpMultiplier, statsMultiplier);
        this._resultWindowsController.ShowResultVictoryWindow(data);

        // Achievement updates run after the result window opens, ending with ShowAchievements.
        AchievementsManager.Instance.CombatEnd(true, _enemyController.EnemyDataWrapper.EnemyFightStyle.FightStyle, rewardInfo);
        AchievementsManager.Instance.TournamentEnd();
        AchievementsManager.Instance.TournamentGroupEnd();
        AchievementsManager.Instance.LeagueEnd();

        AchievementsManager.Instance.ShowAchievements();
    }

    /// <summary>
    /// Passed to the victory result as LevelUpEvent. It flashes and jumps to the level-up camera of
    /// the first victory stage entry.
    /// </summary>
    private void LevelUpCameraAdjust()
    {
        _effectsController.LongFlash();
        _cameraController.JumpToTransform(_playerController.PlayerCombatData.Victory.VictoryStageData[0].VictoryLevelUpCamera);
    }

    /// <summary>
    /// Ends the combat, clears invictus so no invictus result is reported, enters cinematics
    /// without skip, and plays the lose clip if one is assigned.
    /// </summary>
    private void PlayerLost(PlayerLostStageData lostStageData)
    {
        _directionalLight.transform.localEulerAngles = lostStageData.LightRotation;
        _invictus = false;
        _combatEnded = true;
        
        SetCinematicsMode(true, false);
        
        if (_sfxLose != null)
        {
            SoundManager.Instance.PlaySoundEffect(_sfxLose);
        }
        
        StartCoroutine(ShowPlayerLostFeedback(lostStageData));
    }

    /// <summary>
    /// Holds the camera, moves it to the lost camera, waits the feedback time, then shows the
    /// defeat banner for 3 seconds before paying rewards.
    /// </summary>
    private IEnumerator ShowPlayerLostFeedback(PlayerLostStageData lostStageData)
    {
        yield return new WaitForSeconds(lostStageData.HoldCameraTime);
        _cameraController.MoveToTransform(lostStageData.LostCamera, lostStageData.CamSpeed);

        yield return new WaitForSeconds(lostStageData.ShowLostTextFeedbackTime);
        this._guiController.CinematicsStrip(false, false);
        this._guiController.SetVisible(false);
        this._textFbController.Enable(false);

        this._resultWindowsController.ShowDefeatFeedback(this._tournament);

        float waitTime = 3.0f;
        while (waitTime > 0.0f)
        {
            waitTime -= Time.deltaTime;
            yield return null;
        }

        this._resultWindowsController.HideDefeatFeedback();

        RewardInfo rewardInfo = GetRewards(false);

        float scMultiplier = _playerProfile.GetScMultiplier();
        float hcMultiplier = _playerProfile.GetHcMultiplier();
        float xpMultiplier = _playerProfile.GetXpMultiplier();
        float statsMultiplier = _playerProfile.GetStatsMultiplier();

        ResultDefeatData data = new ResultDefeatData();

        data.Profile = _playerProfile;
        // Defeat pays all four reward parts as one base figure. For example, 10 + 5 + 3 + 2 soft
        // currency with a multiplier of 1.5 gives 30.
        data.BaseScReward = (int)((rewardInfo.BaseSc + rewardInfo.CrowdSc + rewardInfo.BonusSc + rewardInfo.FansSc) * scMultiplier);
        data.BaseXpReward = (int)((rewardInfo.BaseXp + rewardInfo.CrowdXp + rewardInfo.BonusXp + rewardInfo.FansXp) * xpMultiplier);
        data.CurrentSc = _playerProfile.CurrentSoftCurrency;
        data.CurrentXp = _playerProfile.CurrentXp;
        data.SuggestOnlyHardCurrencyItems = !this._finishedStoreTutorial;

        _playerProfile.AddXP(data.BaseXpReward);
        _playerProfile.AddSoftCurrency(data.BaseScReward);

        FlurryManager.Instance.CombatEndReward(data.BaseXpReward, data.BaseScReward, false, false);

        // Raised after the payout, with all three flags false.
        if (this.EventOnCombatEnd != null)
        {
            this.EventOnCombatEnd(false, false, false);
        }

        this._resultWindowsController.SetMultipliers(scMultiplier, hcMultiplier, xpMultiplier, statsMultiplier);
        this._resultWindowsController.ShowResultLoseWindow(data);

        AchievementsManager.Instance.CombatEnd(false, _enemyController.EnemyDataWrapper.EnemyFightStyle.FightStyle, rewardInfo);
    }

    /// <summary>
    /// Strong attacks are marked as massive so the GUI can show a heavier bar change.
    /// </summary>
    private void PlayerHitPointsChanged(float currentHitPoints, float maxHitPoints, CombatEnums.AttackType attackType)
    {
        bool massive = false;
        if (attackType == CombatEnums.AttackType.Strong)
        {
            massive = true;
        }

        _guiController.PlayerLifeBarChanged(currentHitPoints, maxHitPoints, massive);
    }

    /// <summary>
    /// A value equal to its maximum rebuilds the enemy bar, for example 500 of 500 sets up a
    /// 500-point bar. Any other value, such as 320 of 500, animates a change, marked massive for
    /// strong attacks.
    /// </summary>
    private void EnemyHitPointsChanged(float currentHitPoints, float maxHitPoints, CombatEnums.AttackType attackType)
    {
        if (currentHitPoints == maxHitPoints)
        {
            _guiController.SetupEnemyEnergyBar(maxHitPoints);
        }
        else
        {
            bool massive = false;
            if (attackType == CombatEnums.AttackType.Strong)
            {
                massive = true;
            }

            _guiController.EnemyLifeBarChanged(currentHitPoints, maxHitPoints, massive);
        }
    }

    /// <summary>
    /// Only when both victory clips are assigned: waits the feedback delay, stops the crowd chant,
    /// then plays the invictus or normal clip. Otherwise it yields one frame and plays nothing.
    /// </summary>
    private IEnumerator PlayVictorySFX(PlayerVictoryStageData victoryStageData)
    {
        if (_sfxVictory != null && _sfxVictoryInvictus != null)
        {
            yield return new WaitForSeconds(victoryStageData.ShowVictoryTextFeedbackTime);
            StopFinalCrowdChant();
            
            if (_invictus)
            {
                SoundManager.Instance.PlaySoundEffect(_sfxVictoryInvictus);   
            }
            else
            {
                SoundManager.Instance.PlaySoundEffect(_sfxVictory);   
            }
            
        }
        else
        {
            yield return null;                
        }
    }

    #endregion
}
