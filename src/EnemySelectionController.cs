/*
 * Drives the screen before a fight, where the player sees the next enemy, uses potions and chooses
 * to start the combat. Init must run before Start, because Start reads the profile and potion
 * items that Init stores. Init spawns the enemy model, resets potion and HP state, and fills the
 * threat and progress texts. The first Update after Init runs Setup once, which places the camera,
 * reveals the texts and hooks every button handler. Each frame also keeps the fight button over
 * the enemy; a fight tap fades the UI, plays a taunt and then raises EventOnCombatSelected, while
 * other buttons raise store or league events or open external panels.
 */
using System.Collections;
using UnityEngine;

public class EnemySelectionController : MonoBehaviour
{
    #region Potions

    /// <summary>
    /// Groups the scene objects for one potion slot: the usable button, the empty-slot button, a
    /// text button, the "get more" label, the count, the plus marker and the consume effect.
    /// InitializePotionButtons and ConsumePotion switch between these objects to show whether the
    /// slot has potions, can be restocked or is simply empty.
    /// </summary>
    [System.Serializable]
    public class PotionButton
    {
        public GameObject _button;
        public GameObject _buttonEmpty;
        public GameObject _buttonText;
        public GameObject _txtGetMore;
        public GameObject _txtCount;
        public GameObject _txtPlus;

        public GameObject _potionEffect;

        public GameObject Button
        {
            get { return this._button; }
        }

        public GameObject ButtonEmpty
        {
            get { return this._buttonEmpty; }
        }

        public GameObject ButtonText
        {
            get { return this._buttonText; }
        }

        public GameObject TxtGetMore
        {
            get { return this._txtGetMore; }
        }

        public GameObject TxtCount
        {
            get { return this._txtCount; }
        }

        public GameObject TxtPlus
        {
            get { return this._txtPlus; }
        }
        public GameObject PotionEffect
        {
            get { return _potionEffect; }
        }
    }

    /// <summary>
    /// Highest count the potion labels display. A larger stock shows this value with the plus
    /// marker turned on; for example, 150 potions display as 99 with the plus.
    /// </summary>
    private const int _potionMax = 99;

    #endregion
    
    /// <summary>
    /// Data for displaying a threat level.
    /// </summary>
    [System.Serializable]
    public class ThreatLevel
    {
        /// <summary>
        /// Label (textID) to display as the current threat level
        /// </summary>
        [TextId]
        public string _label;

        /// <summary>
        /// Limit below wich we display the current threat level.
        /// The threat arrays are currently ordered by ascending percentage limit.
        /// </summary>
        public float _limit;

        public string Label
        {
            get { return _label; }
        }
        public float Limit
        {
            get { return _limit; }
        }
    }

    #region References
    public GameObject _itemsToFade;
    public GameObject _directionalLight;
    public GameObject _txtHealthIndicator;
    public GameObject _txtEnemySelection;
    public GameObject _txtEnemyName;
    public GameObject _txtEnemyRank;
    public GameObject _txtEnemyThreat;
    public GameObject _txtProgression;
    public GameObject _txtHpGetMore;
    public GameObject _txtAttackGetMore;
    public GameObject _txtStaminaGetMore;
    
    /// <summary>
    /// Replaced in Start by a newly created cursor sprite, so any value assigned in the inspector
    /// is discarded. UIManager then updates it every frame.
    /// </summary>
    public GameObject _cursorbutton;
    public Material cursorButtonMaterial;

    public GameObject _softCurrencyLabel;
    public GameObject _hardCurrencyLabel;

    public PotionButton _buttonHpPotion;
    public PotionButton _buttonAttackPowerPotion;
    public PotionButton _buttonStaminaPotion;
    public GameObject _buttonGGN;
    public GameObject _buttonStore;
    public GameObject _buttonMoreGames;
    public GameObject _buttonQuitTournament;
    public GameObject _selectCombatButton;
    public GameObject _optionsButton;
    public GameObject _optionsPanel;

    public GameObject _pressIndicator;
    /// <summary>
    /// These three animations are looked up under the press indicator in Init and are started
    /// together by PlayPulseEffect.
    /// </summary>
    private Animation _pulseEffectRotate;
    private Animation _pulseEffectFade;
    private Animation _textEffectFade;

    public GameObject _buffAttackPotionIcon;
    public GameObject _buffStaminaPotionIcon;
    public GameObject _lifeBarPlayerObject;

    public TextFeedback _potionTextFeedback;

    // Localization for TextFeedback
    [TextId]
    public string _healthPotionId;
    [TextId]
    public string _attackPowerPotionId;
    [TextId]
    public string _staminaPotionId;
    [TextId]
    public string _fullHealthId;

    // Localization for PopUps
    [TextId]
    public string _confirmQuitTournamentPopUpTitleTextId;
    [TextId]
    public string _confirmQuitTournamentPopUpBodyTextId;
    [TextId]
    public string _confirmQuitTournamentPopUpYesTextId;
    [TextId]
    public string _confirmQuitTournamentPopUpNoTextId;

    // Sounds
    public AudioClip _chooseEnemySound;
    public AudioClip _consumePotionHealthSound;
    public AudioClip _consumePotionAttackSound;
    public AudioClip _consumePotionStaminaSound;


    #endregion
    #region Internal State
    /// <summary>
    /// Filled in Start from the life bar object, and refreshed when an HP potion is used.
    /// </summary>
    private LifeBar _lifeBarPlayer;
    private PlayerProfile _playerProfile;
    private AnimationClip _selectedEnemyTauntAnim;
    private bool _startFading;
    private System.Collections.ArrayList _shaders;

    public ThreatLevel[] _threat;

    private int _ggnNotification;

	[TextId]
	public string _healthIndicatorLabel;

    [TextId]
    public string _getMoreLabel;

    [TextId]
    public string _potionAmountLabel;

    /// <summary>
    /// Setting this value also drives the notification badge on the GGN button, so the "ggnNotif"
    /// child and its "notifLabel" child must exist. A value of zero or less hides the badge; a
    /// positive value writes the number into the label and shows it.
    /// </summary>
    public int GGNNotification
    {
        get { return _ggnNotification; }
        set
        {
            _ggnNotification = value;
            var notif = _buttonGGN.transform.FindChild("ggnNotif").gameObject;
            if (value <= 0)
            {
                notif.SetActiveRecursively(false);
            }
            else
            {
                var notifLabel = notif.transform.FindChild("notifLabel").gameObject;
                notifLabel.GetComponent<SpriteText>().Text = value.ToString();
                notif.SetActiveRecursively(true);
            }
        }
    }

    /// <summary>
    /// Wraps the wallet check as a coroutine for StartCoroutine. The callback feeds the reported
    /// count into GGNNotification, which updates the badge.
    /// </summary>
    public System.Collections.IEnumerator CheckGGN()
    {
        return GWalletBehavior.CheckGGN((v) =>
        {
            GGNNotification = v;
        });
    }

    ItemInventory _itemHealthPotion;
    ItemInventory _itemAttackPotion;
    ItemInventory _itemStaminaPotion;

    PlayerConfig _playerConfig;
    
    TournamentData.Tier _tier;
    /// <summary>
    /// True until Setup has run. Update calls Setup only while this is true and _isInitialized is
    /// set, so Setup runs exactly once after Init.
    /// </summary>
    private bool _setup = true;
    private ModelSpawner _enemyModel;
    private EnemyData _enemyData;

    // Cameras
    private CameraController _cameraController;
    private EnemySelectionCamera _enemySelectionCamera;

    // Anchors for UI updating
    private Transform _selectionAnchorNeck;
    private Transform _selectionAnchorLeftFoot;

    private Camera _uiCamera;
    private Camera _mainCamera;

    // Flags
    private bool _isInitialized;
    /// <summary>
    /// The fight button and the HP store button ignore taps until this is true. Update sets it once
    /// _adManagerTime passes _adManagerDelay, measured in seconds from Setup; opening the options
    /// panel also sets it.
    /// </summary>
    private bool _adDelayOver;
    private float _adManagerTime;
    private float _adManagerDelay = 2.85f;
    /// <summary>
    /// Decides what an empty potion slot shows: with purchases allowed it shows the "get more" text
    /// and the text button, and otherwise only the empty button. All three store handlers also
    /// refuse taps while it is false.
    /// </summary>
    private bool _canBuyMorePotions = true;

    public bool CanBuyMorePotions
    {
        get { return _canBuyMorePotions; }
        set { _canBuyMorePotions = value; }
    }

    // Sound:
    private EnemySoundController _soundController;

    // Arrays
    private UIButton[] _uiButtonFade;
    private PackedSprite[] _packedSpriteFade;
    private SpriteText[] _textFade;
    private UIProgressBar[] _barFade;
    #endregion

    #region Direct calls
    /// <summary>
    /// Raised with combat index 0 after the taunt ends, matching the single combat that Init reads
    /// from the tier.
    /// </summary>
    public System.Action<int> EventOnCombatSelected;
    public System.Action<string> EventGoToItemInStore;
    public System.Action<string> EventGoToCategoryInStore;
    public System.Action EventGoToLeagueMenu;
    #endregion

    /// <summary>
    /// Writes both balances from the profile into their labels. A label left unassigned is skipped,
    /// so scenes without one of them still work.
    /// </summary>
    public void UpdateCurrencies()
    {
        if (_softCurrencyLabel != null)
        {
            int currency = _playerProfile.CurrentSoftCurrency;
            _softCurrencyLabel.GetComponent<SpriteText>().Text = currency.ToString();
        }

        if (_hardCurrencyLabel != null)
        {
            int currency = _playerProfile.CurrentHardCurrency;
            _hardCurrencyLabel.GetComponent<SpriteText>().Text = currency.ToString();
        }
    }

    /// <summary>
    /// When the app resumes, the balances and the GGN badge are refreshed, since they may have
    /// changed while the app was in the background.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            UpdateCurrencies();
            StartCoroutine(CheckGGN());
        }
    }

    /// <summary>
    /// Hooks the options close callback before any frame runs. Setting the notification count to
    /// zero hides the GGN badge until CheckGGN reports a count.
    /// </summary>
    public void Awake()
    {
        _optionsPanel.GetComponent<OptionsController>().EventOptionsClose =
            OnOptionClose;
        GGNNotification = 0;
    }
    
    void OnDestroy()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Start relies on Init having already stored _playerProfile and the potion items. Start
        // creates the cursor sprite on layer 8, caches the cameras, hides the texts and buttons
        // that Setup will show later, and starts the GGN check.
        _cursorbutton = CombatController.CreateSprite("XperiaCursor", cursorButtonMaterial);
        _cursorbutton.layer = 8;

        // The camera controller stays off until Setup turns it back on and moves it to the arena's
        // selection view.
        _cameraController = Camera.mainCamera.GetComponent<CameraController>();
        _cameraController.enabled = false;
        
        var uiGameObject = GameObject.FindGameObjectWithTag("UICamera");
        _uiCamera = uiGameObject.camera;

        _enemySelectionCamera = Camera.mainCamera.GetComponent<EnemySelectionCamera>();

        _txtHealthIndicator.renderer.enabled = false;
        _txtProgression.renderer.enabled = false;
        _txtEnemyThreat.renderer.enabled = false;
        _buttonStore.GetComponent<UIButton>().Hide(true);
        _buttonGGN.GetComponent<UIButton>().Hide(true);

        StartCoroutine(CheckGGN());

        _lifeBarPlayer = _lifeBarPlayerObject.GetComponent<LifeBar>();
        // Shows the HP value that Init has already refilled or clamped.
        _lifeBarPlayer.ChangeLife(_playerProfile.PlayerConfig.Stats.Hp, _playerProfile.PlayerConfig.Stats.BaseHp, false);

        _buffAttackPotionIcon.GetComponent<BounceAlpha>().enabled = false;
        _buffStaminaPotionIcon.GetComponent<BounceAlpha>().enabled = false;

        _buffAttackPotionIcon.renderer.enabled = false;
        _buffStaminaPotionIcon.renderer.enabled = false;

        // Init cleared the Used flag on every potion item, so the attack and stamina buffs saved
        // in the profile are put back here and their icons shown. A visible icon is also what
        // blocks a second use in the consume handlers.
        if (_playerProfile.AttackPotionUsed)
        {
            ((ItemPotion)_itemAttackPotion.ItemData).Used = true;
            _playerProfile.AttackPotionUsed = true;
            _buffAttackPotionIcon.renderer.enabled = true;
        }

        if (_playerProfile.StaminaPotionUsed)
        {
            ((ItemPotion)_itemStaminaPotion.ItemData).Used = true;
            _playerProfile.StaminaPotionUsed = true;
            _buffStaminaPotionIcon.renderer.enabled = true;
        }

        // Registered here rather than in Setup, so the options button works before Setup has run.
        _optionsButton.GetComponent<UIButton>().AddInputDelegate(OnOption);

        // Starts the wait that holds back fight taps; Setup resets the timer to zero, so the 2.85
        // seconds are counted from Setup.
        _adDelayOver = false;

    }

    #region Initialization functions

    /// <summary>
    /// Caches every fadeable UI component under _itemsToFade once, during Init. FadeAllElements
    /// only touches these cached arrays, so objects added under the root later will not fade.
    /// </summary>
    private void GetComponentsToFade()
    {
        _uiButtonFade = _itemsToFade.GetComponentsInChildren<UIButton>();
        _packedSpriteFade = _itemsToFade.GetComponentsInChildren<PackedSprite>();
        _textFade = _itemsToFade.GetComponentsInChildren<SpriteText>();
        _barFade = _itemsToFade.GetComponentsInChildren<UIProgressBar>();
    }

    /// <summary>
    /// Must be called once before Start and before the first Update. It stores the profile and
    /// tier, builds the enemy model with its sounds and idle loop, resets potion buttons,
    /// normalizes HP, fills the texts and picks a taunt. Setting _isInitialized at the end is what
    /// lets Update run Setup.
    /// </summary>
    public void Init(
        PlayerProfile playerProfile,
        TournamentData.Tier tier,
        TournamentData.Progression tournamentProgression)
    {
        GetComponentsToFade();

        this._playerProfile = playerProfile;
        this._tier = tier;
        _enemyData = _tier.Combats[0].EnemyData; // Only one is allow on non championship
        
        // Model spawn
        Transform enemySpawner = Instantiate(_tier.Arena.EnemySelectionSpawner) as Transform;
        // The spawner instantiated from the arena prefab gets a ModelSpawner, which builds the
        // enemy model. A sound controller is then attached to that model and loaded with the enemy
        // style's voice, scream, effect and combat banks.
        _enemyModel = enemySpawner.gameObject.AddComponent<ModelSpawner>();
        _enemyModel.InitEnemy(_enemyData.EnemyVisual);
        EnemySoundController soundController = (EnemySoundController)_enemyModel.ModelInstance.gameObject.AddComponent(typeof(EnemySoundController));
        soundController.SetVoiceOverBank(_enemyData.EnemyFightStyle.EnemySounds.VoiceOverSoundBank);
        soundController.SetUpRandomVoiceSounds(1);
        soundController.SetScreamsBank(_enemyData.EnemyFightStyle.EnemySounds.ScreamsSoundBank);
        soundController.SetEffectsBank(_enemyData.EnemyFightStyle.EnemySounds.EffectsSoundBank);
        soundController.SetCombatBank(_enemyData.EnemyFightStyle.EnemySounds.CombatSoundBank);

        // Idle
        _enemyModel.GetAnimationUtil().Play(_enemyData.EnemyFightStyle.EnemySelection.Idle, WrapMode.Loop);

        // These two bones act as anchors: UpdateSelectionBox projects them every frame to place
        // the fight button between the enemy's head and foot.
        _selectionAnchorNeck = _enemyModel.GetNode("pos_helmet").transform;
        _selectionAnchorLeftFoot = _enemyModel.GetNode("L_Foot").transform;

        _pulseEffectRotate = _pressIndicator.transform.Find("PulseOrigin").gameObject.GetComponent<Animation>();
        _pulseEffectFade = _pressIndicator.transform.Find("PulseOrigin/PressIndicator").gameObject.GetComponent<Animation>();
        _textEffectFade = _pressIndicator.transform.Find("Fight").gameObject.GetComponent<Animation>();
        PlayPulseEffect();

        // These are the profile's own inventory entries, so count changes made by ConsumePotion
        // affect the profile data directly.
        _itemHealthPotion = _playerProfile.PlayerConfig.ItemHealthPotion;
        _itemAttackPotion = _playerProfile.PlayerConfig.ItemAttackPotion;
        _itemStaminaPotion = _playerProfile.PlayerConfig.ItemStaminaPotion;


        // Restore potion settings
        ((ItemPotion) _itemHealthPotion.ItemData).Used = false;
        ((ItemPotion) _itemAttackPotion.ItemData).Used = false;
        ((ItemPotion) _itemStaminaPotion.ItemData).Used = false;
        // Every Used flag was cleared just before this call; Start later sets the attack and
        // stamina flags again from the profile. InitializePotionButtons also resets attack power
        // and stamina to their base values.
        InitializePotionButtons();
        
        // Recharge player live

        // setting for first combat of first tier that the player gets 100%, each next combat the player goes up
        if ((tournamentProgression.CurrentCombat == 0) &&
            (_tier.Combats[0].Status == TournamentData.CombatData.CombatStatus.DEFEATED))
        {
            // HP is refilled to BaseHp when progression is at combat 0 and the tier's first combat
            // is already DEFEATED. Otherwise, HP of zero or less is restored from StartingHp, and
            // HP above BaseHp is clamped, so 120 of 100 becomes 100. The result is then saved as
            // the new StartingHp.
            _playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.BaseHp;
        }
        else if (_playerProfile.PlayerConfig.Stats.Hp <= 0)
        {
            _playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.StartingHp;
        }
        else if (_playerProfile.PlayerConfig.Stats.Hp > _playerProfile.PlayerConfig.Stats.BaseHp)
        {
            _playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.BaseHp;
        }

		// Save health
		_playerProfile.PlayerConfig.Stats.StartingHp = _playerProfile.PlayerConfig.Stats.Hp;

        // Update Hp indicator
		_healthIndicatorLabel = LocaleManager.GetString(_healthIndicatorLabel);
        // The key in _healthIndicatorLabel has just been replaced by its localized format string,
        // which ConsumeHpPotion reuses. Both values are cut to int, so 73.6 of 100 is shown as 73
        // and 100.
        string healthText = string.Format(_healthIndicatorLabel, (int)_playerProfile.PlayerConfig.Stats.Hp, (int)_playerProfile.PlayerConfig.Stats.BaseHp);
        _txtHealthIndicator.GetComponent<SpriteText>().Text = healthText;

        if (_softCurrencyLabel != null)
        {
            _softCurrencyLabel.GetComponent<SpriteText>().Text =
                _playerProfile.CurrentSoftCurrency.ToString();
        }

        if (_hardCurrencyLabel != null)
        {
            _hardCurrencyLabel.GetComponent<SpriteText>().Text =
                _playerProfile.CurrentHardCurrency.ToString();
        }

        // EnemyInfo
        InitializeEnemyInfo(playerProfile, tournamentProgression);

        // From the next Update on, Setup can run.
        _isInitialized = true;
        // The upper bound of Random.Range with ints is exclusive, so the index covers every taunt;
        // the enemy style needs at least one taunt.
        int index = Random.Range(0, _enemyData.EnemyFightStyle.EnemySelection.Taunts.Length);
        _selectedEnemyTauntAnim = _enemyData.EnemyFightStyle.EnemySelection.Taunts[index];
    }

    /// <summary>
    /// Chooses the threat label from the ratio between the player's score and the enemy's score,
    /// then fills the progression text. _threat must have at least one entry; its last label is the
    /// default.
    /// </summary>
    private void InitializeEnemyInfo(PlayerProfile playerProfile, TournamentData.Progression tournamentProgression)
    {
        float enemyScore = _tier.Combats[0].EnemyData.EnemyStats.Score;
        float currentScore = playerProfile.GetScore();
        string currentLabel = _threat[_threat.Length - 1].Label;

        // An enemy score of zero would make the ratio a division by zero, so the default last
        // label is used directly.
        if (enemyScore == 0f)
        {
            _txtEnemyThreat.GetComponent<SpriteText>().Text = LocaleManager.GetString(currentLabel);
        }
        else
        {
            // The first level whose Limit is above the ratio wins, which needs the limits in
            // ascending order. With limits 0.5, 1 and 1.5, a player score of 80 against 100 gives
            // 0.8 and picks the second label. A ratio at or above every limit keeps the last
            // label.
            float threatRatio = currentScore / enemyScore;

            for (int i = 0; i < _threat.Length; i++)
            {
                if (threatRatio < _threat[i].Limit)
                {
                    currentLabel = _threat[i].Label;
                    break;
                }
            }
        }

        _txtEnemyThreat.GetComponent<SpriteText>().Text = LocaleManager.GetString(currentLabel);

        // Tournament current progression
		string currentProgressLocale = LocaleManager.GetString (_txtProgression.GetComponent<SpriteText> ().Text);
        // The text already in the progression label is used as the localization key of a format
        // string. It receives a one-based combat number, so CurrentCombat 2 of 5 combats shows 3
        // and 5.
        _txtProgression.GetComponent<SpriteText>().Text = string.Format(currentProgressLocale, tournamentProgression.CurrentCombat + 1, tournamentProgression.TotalCombats);
    }

    /// <summary>
    /// Resets attack power and stamina to their base values, then sets each potion slot's count,
    /// plus marker and visible buttons from its stock.
    /// </summary>
    private void InitializePotionButtons()
    {
        // Set max stat values
        _playerProfile.PlayerConfig.Stats.Stamina = _playerProfile.PlayerConfig.Stats.BaseStamina;
        _playerProfile.PlayerConfig.Stats.AttackPower = _playerProfile.PlayerConfig.Stats.BaseAttackPower;

        // Parallel arrays in the same order: index 0 is health, 1 is attack power and 2 is
        // stamina. Every array must keep this order for the loop to pair each count with its own
        // slot.
        GameObject[] buttons = { _buttonHpPotion.Button, _buttonAttackPowerPotion.Button, _buttonStaminaPotion.Button };
        GameObject[] buttonsText = { _buttonHpPotion.ButtonText, _buttonAttackPowerPotion.ButtonText, _buttonStaminaPotion.ButtonText };
        GameObject[] buttonsNotAvailable = { _buttonHpPotion.ButtonEmpty, _buttonAttackPowerPotion.ButtonEmpty, _buttonStaminaPotion.ButtonEmpty };
        GameObject[] txtGetMore = { _buttonHpPotion.TxtGetMore, _buttonAttackPowerPotion.TxtGetMore, _buttonStaminaPotion.TxtGetMore };
        int[] amounts = { _itemHealthPotion.Amount, _itemAttackPotion.Amount, _itemStaminaPotion.Amount };
        GameObject[] txtsCount = { _buttonHpPotion.TxtCount, _buttonAttackPowerPotion.TxtCount, _buttonStaminaPotion.TxtCount };
        GameObject[] txtsPlus = { _buttonHpPotion.TxtPlus, _buttonAttackPowerPotion.TxtPlus, _buttonStaminaPotion.TxtPlus };

		_potionAmountLabel = LocaleManager.GetString(_potionAmountLabel);

        for (int i = 0; i < amounts.Length; i++)
        {
            txtGetMore[i].GetComponent<SpriteText>().Text = _getMoreLabel;
            // The shown count is capped at _potionMax, and the plus marker appears only above the
            // cap: 99 shows 99 with no plus, and 100 shows 99 with the plus.
            txtsCount[i].GetComponent<SpriteText>().Text = Mathf.Min(_potionMax, amounts[i]).ToString();
            if (amounts[i] > _potionMax)
            {
                txtsPlus[i].renderer.enabled = true;
            }
            else
            {
                txtsPlus[i].renderer.enabled = false;
            }

            // The three states match those in ConsumePotion. With stock, only the potion button
            // shows. With no stock and purchases allowed, the empty button, the text button and
            // "get more" show. With no stock and no purchases, only the empty button shows.
            if (amounts[i] > 0)
            {
                txtGetMore[i].renderer.enabled = false;
                buttons[i].GetComponent<UIButton>().Hide(false);
                buttonsNotAvailable[i].GetComponent<UIButton>().Hide(true);
                buttonsText[i].GetComponent<UIButton>().Hide(true);
            }
            else if (_canBuyMorePotions)
            {
                txtGetMore[i].renderer.enabled = true;
                buttons[i].GetComponent<UIButton>().Hide(true);
                buttonsNotAvailable[i].GetComponent<UIButton>().Hide(false);
                buttonsText[i].GetComponent<UIButton>().Hide(false);
            }
            else
            {
                txtGetMore[i].renderer.enabled = false;
                buttons[i].GetComponent<UIButton>().Hide(true);
                buttonsNotAvailable[i].GetComponent<UIButton>().Hide(false);
                buttonsText[i].GetComponent<UIButton>().Hide(true);
            }

            // To hide the potion effects on init
            _buttonHpPotion.PotionEffect.GetComponent<Animation>().Play("hidden");
            _buttonAttackPowerPotion.PotionEffect.GetComponent<Animation>().Play("hidden");
            _buttonStaminaPotion.PotionEffect.GetComponent<Animation>().Play("hidden");
        }
    }

    #endregion

    #region Update functions
    /// <summary>
    /// Keeps the fight button and the press indicator over the enemy. Both anchors are projected
    /// from the main camera to the screen, then back into the UI camera's world space. Nothing
    /// moves while there is no main camera, for example while the options panel has disabled it.
    /// </summary>
    private void UpdateSelectionBox()
    {
        if (Camera.mainCamera != null)
        {
            // From world Pos -> screen coordinates
            Vector3 screenFoot = Camera.mainCamera.WorldToScreenPoint(_selectionAnchorLeftFoot.position);
            Vector3 screenNeck = Camera.mainCamera.WorldToScreenPoint(_selectionAnchorNeck.position);

            // From screen coordinates -> UI world position
            Vector3 worldFoot = _uiCamera.ScreenToWorldPoint(screenFoot);
            Vector3 worldNeck = _uiCamera.ScreenToWorldPoint(screenNeck);

            // Calculte UI position
            Vector3 posSelBar;
            posSelBar.x = worldNeck.x; // Only on y axis
            posSelBar.y = (worldNeck.y + worldFoot.y) / 2.0f; // Middle point between head and foot (Screen space)
            posSelBar.z = 10.0f;
            // With the neck at y 4 and the foot at y 0, the midpoint is 2 and the push adds 1, so
            // the button sits three quarters of the way up from foot to neck.
            posSelBar.y += Mathf.Abs(worldNeck.y - worldFoot.y) * 0.25f; // push a littlem more up

            // Set the final position
            _selectCombatButton.transform.position = posSelBar;
            _pressIndicator.transform.position = posSelBar;
        }
    }
    
    /// <summary>
    /// Called when a fight is chosen, so no other control reacts while the UI fades and the taunt
    /// plays.
    /// </summary>
    private void DisableAllButtons()
    {
        _buttonHpPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonHpPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonHpPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonAttackPowerPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonAttackPowerPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonAttackPowerPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonStaminaPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonStaminaPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonStaminaPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonStore.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonGGN.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonMoreGames.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonQuitTournament.GetComponent<UIButton>().controlIsEnabled = false;
        _optionsButton.GetComponent<UIButton>().controlIsEnabled = false;
        _selectCombatButton.GetComponent<UIButton>().controlIsEnabled = false;
    }

    private void PlayPulseEffect()
    {
        _pulseEffectRotate.Play();
        _pulseEffectFade.Play();
        _textEffectFade.Play();
    }

    /// <summary>
    /// A tap opens the options panel and turns off the main camera, keeping a reference so
    /// OnOptionClose can turn it back on. Opening options also ends the ad delay early.
    /// </summary>
    void OnOption(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        if (Camera.mainCamera)
        {
            _adDelayOver = true;
            _optionsPanel.SetActiveRecursively(true);
            _mainCamera = Camera.mainCamera;
            _mainCamera.enabled = false;
        }
    }

    private void OnOptionClose()
    {
        _mainCamera.enabled = true;
    }

    /// <summary>
    /// The order within each frame is: cursor, button placement, fade (once a fight is chosen), the
    /// one-time Setup, and the ad delay timer.
    /// </summary>
    void Update()
    {
        UIManager.UpdateXPeriaButtonCursor(_cursorbutton);

        UpdateSelectionBox();

        if (_startFading)
        {
            FadeAllElements();
        }

        if (_isInitialized && _setup)
        {
            Setup();
        }

        if (!_adDelayOver)
        {
            _adManagerTime += Time.deltaTime;
            if (_adManagerTime > _adManagerDelay)
            {
                _adDelayOver = true;
            }
        }
    }

    /// <summary>
    /// Ignores taps until the ad delay is over. After that, it starts the taunt coroutine, hides
    /// the press indicator, starts the per-frame fade, plays the selection sound and disables every
    /// button, so later taps cannot select again.
    /// </summary>
    void SelectCombat(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP || !_adDelayOver)
            return;

        StartCoroutine(TauntAndGoToCombat());
        _pressIndicator.SetActiveRecursively(false);
        _startFading = true;
        SoundManager.Instance.PlaySoundEffect(_chooseEnemySound);
        DisableAllButtons();
    }

    /// <summary>
    /// Lowers each cached element's alpha by the frame time, so elements that start fully opaque
    /// reach zero after about one second of fading.
    /// </summary>
    private void FadeAllElements()
    {
        Color alphaColor = new Color(0f, 0f, 0f, 0f);
        float textAlpha = 1f;
        for (int i = 0; i < _uiButtonFade.Length; i++)
        {
            alphaColor = _uiButtonFade[i].Color;
            alphaColor.a -= Time.deltaTime;
            _uiButtonFade[i].Color = alphaColor;
        }
        for (int i = 0; i < _packedSpriteFade.Length; i++)
        {
            alphaColor = _packedSpriteFade[i].Color;
            alphaColor.a -= Time.deltaTime;
            _packedSpriteFade[i].Color = alphaColor;
        }
        for (int i = 0; i < _textFade.Length; i++)
        {
            // Text keeps the red, green and blue of its first color entry, but takes its alpha
            // from the current Color minus the frame time.
            alphaColor = _textFade[i].Colors[0];
            textAlpha = _textFade[i].Color.a - Time.deltaTime;
            alphaColor.a = textAlpha;
            _textFade[i].Color = alphaColor;
        }
        for (int i = 0; i < _barFade.Length; i++)
        {
            alphaColor = _barFade[i].Color;
            alphaColor.a -= Time.deltaTime;
            _barFade[i].Color = alphaColor;
        }
    }

    /// <summary>
    /// Removes one potion from the given stock, when any is left, and refreshes that slot.
    /// potionType picks the sound ("Hp", "AttackPower" or "Stamina") and names the effect clip, for
    /// example "potionEffectHp". Any other type plays no sound but still asks for the clip by that
    /// name.
    /// </summary>
    private void ConsumePotion(PotionButton button, ItemInventory potion, string potionType)
    {
        if (potion.Amount > 0)
        {
            potion.Amount--;
            if (potionType == "Hp")
            {
				SoundManager.Instance.PlaySoundEffect (_consumePotionHealthSound);
            }
            else if (potionType == "AttackPower")
            {
				SoundManager.Instance.PlaySoundEffect (_consumePotionAttackSound);
            }
            else if (potionType == "Stamina")
            {
				SoundManager.Instance.PlaySoundEffect (_consumePotionStaminaSound);
            }

            button.PotionEffect.GetComponent<Animation>().Play("potionEffect" + potionType);

            // Going from 101 to 100 still shows 99 with the plus; going from 100 to 99 shows 99
            // and hides the plus.
            var consumableAmount = Mathf.Min(_potionMax, potion.Amount);
            button.TxtCount.GetComponent<SpriteText>().Text = consumableAmount.ToString();

            if (potion.Amount > _potionMax)
            {
                button.TxtPlus.renderer.enabled = true;
            }
            else
            {
                button.TxtPlus.renderer.enabled = false;
            }

            // An emptied slot switches to the same empty state that InitializePotionButtons would
            // choose for a zero count.
            if (potion.Amount == 0)
            {
                if (_canBuyMorePotions)
                {
                    button.Button.GetComponent<UIButton>().Hide(true);
                    button.ButtonEmpty.GetComponent<UIButton>().Hide(false);
                    button.ButtonText.GetComponent<UIButton>().Hide(false);
                    button.TxtGetMore.renderer.enabled = true;
                }
                else
                {
                    button.Button.GetComponent<UIButton>().Hide(true);
                    button.ButtonEmpty.GetComponent<UIButton>().Hide(false);
                    button.ButtonText.GetComponent<UIButton>().Hide(true);
                    button.TxtGetMore.renderer.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Works only while HP is below BaseHp. It then uses one potion, refills HP to the full BaseHp
    /// and records it as StartingHp, so the next Init keeps the refill; at full HP it only shows
    /// the full-health message.
    /// </summary>
    void ConsumeHpPotion(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        if (_playerProfile.PlayerConfig.Stats.Hp < _playerProfile.PlayerConfig.Stats.BaseHp)
        {
            ConsumePotion(_buttonHpPotion, _itemHealthPotion, "Hp");

            _playerProfile.PlayerInventory.ConsumeItemHealthPotion();

            _playerProfile.PlayerConfig.Stats.Hp = _playerProfile.PlayerConfig.Stats.BaseHp;

            // The button's control is turned off, so each visit to this screen allows at most one
            // health potion.
            _buttonHpPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
            _potionTextFeedback.SetText(_healthPotionId);
            _potionTextFeedback.Show();

            _lifeBarPlayer.ChangeLife(_playerProfile.PlayerConfig.Stats.Hp, _playerProfile.PlayerConfig.Stats.BaseHp, false);
            _txtHealthIndicator.GetComponent<SpriteText>().Text = string.Format(_healthIndicatorLabel, _playerProfile.PlayerConfig.Stats.Hp, _playerProfile.PlayerConfig.Stats.BaseHp);
            _playerProfile.PlayerConfig.Stats.StartingHp = _playerProfile.PlayerConfig.Stats.Hp;

            // Saving is skipped while no GameManager instance exists.
            if (GameManager.Instance != null)
            {
                GameManager.Instance.SaveImmediately();
            }
        }
        else
        {
            _potionTextFeedback.SetText(_fullHealthId);
            _potionTextFeedback.Show();
        }
    }

    /// <summary>
    /// The buff icon doubles as the "already used" flag: once visible, either from this handler or
    /// restored in Start, further taps are ignored. Using the potion sets the flag on both the item
    /// and the profile, plays the feedback and saves.
    /// </summary>
    void ConsumeAttackPotion(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP || _buffAttackPotionIcon.renderer.enabled)
            return;

        ((ItemPotion)_itemAttackPotion.ItemData).Used = true;
        _playerProfile.AttackPotionUsed = true;
        _buffAttackPotionIcon.renderer.enabled = true;
        _potionTextFeedback.SetText(_attackPowerPotionId);
        _potionTextFeedback.Show();

        _buttonAttackPowerPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
        ConsumePotion(_buttonAttackPowerPotion, _itemAttackPotion, "AttackPower");
        _playerProfile.PlayerInventory.ConsumeItemAttackPotion();

        if (GameManager.Instance != null)
        {
            GameManager.Instance.SaveImmediately();
        }
    }

    /// <summary>
    /// Follows the same steps as ConsumeAttackPotion, and also plays the bounce animation on the
    /// stamina buff icon.
    /// </summary>
    void ConsumeStaminaPotion(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP || _buffStaminaPotionIcon.renderer.enabled)
            return;

        ((ItemPotion)_itemStaminaPotion.ItemData).Used = true;
        _playerProfile.StaminaPotionUsed = true;
        _buffStaminaPotionIcon.renderer.enabled = true;
        _buffStaminaPotionIcon.GetComponent<Animation>().Play("defenseBuffBounce");
        _potionTextFeedback.SetText(_staminaPotionId);
        _potionTextFeedback.Show();

        _buttonStaminaPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
        ConsumePotion(_buttonStaminaPotion, _itemStaminaPotion, "Stamina");
        _playerProfile.PlayerInventory.ConsumeItemStaminaPotion();

        if (GameManager.Instance != null)
        {
            GameManager.Instance.SaveImmediately();
        }
    }

    /// <summary>
    /// Each empty-slot and text button sends the player to the "Consumable" store category. Of the
    /// three potion store handlers, only this one also waits for the ad delay.
    /// </summary>
    void GoToStoreHpPotion(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP || !_adDelayOver || !_canBuyMorePotions)
            return;

        if (EventGoToCategoryInStore != null)
            EventGoToCategoryInStore("Consumable");
    }

    void GoToStoreAttackPotion(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP || !_canBuyMorePotions)
            return;

        if (EventGoToCategoryInStore != null)
            EventGoToCategoryInStore("Consumable");
    }

    void GoToStoreStaminaPotion(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP || !_canBuyMorePotions)
            return;

        if (EventGoToCategoryInStore != null)
            EventGoToCategoryInStore("Consumable");
    }

    private void GoToGGN(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;
        
        GWalletBehavior.OpenGGN();
    }

    /// <summary>
    /// Opens the store with an empty item id, and does nothing while no listener is attached.
    /// </summary>
    void GoToStore(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP || EventGoToItemInStore == null)
            return;

        EventGoToItemInStore(string.Empty);
    }

    /// <summary>
    /// Asks for a two-button confirmation before leaving the tournament. The yes action is given as
    /// the method name "GoToLeagueMenu" together with this component, so that method is referenced
    /// only by that string and must keep its name.
    /// </summary>
    void ShowConfirmationPopup(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        PopupManager.Instance.ShowTwoButtonPopup(
            _confirmQuitTournamentPopUpTitleTextId,
            _confirmQuitTournamentPopUpBodyTextId,
            PopupManager.PopupType.Big,
            _confirmQuitTournamentPopUpYesTextId,
            "GoToLeagueMenu",
            this,
            _confirmQuitTournamentPopUpNoTextId);
    }

    void GoToLeagueMenu()
    {
        if (EventGoToLeagueMenu != null)
            EventGoToLeagueMenu();
    }

    void MoreGames(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        PlayHavenManagerWrapper.Instance.ShowMoreGames("Next Enemy");
    }

    void Pause(ref POINTER_INFO inf)
    {
        if (inf.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;
    }

    /// <summary>
    /// Cross-fades into the chosen taunt and checks each frame until the model's animation stops.
    /// Only then is combat 0 reported to the listener.
    /// </summary>
    private IEnumerator TauntAndGoToCombat()
    {
        PlayTaunt();
        while(_enemyModel.GetAnimationUtil().IsPlaying())
        {
            yield return null;
        }

        if (EventOnCombatSelected != null)
            EventOnCombatSelected(0);
        
    }

    /// <summary>
    /// Runs once, on the first Update after Init. It resets the ad timer, moves the camera and
    /// light to the arena's selection setup, shows the enemy texts and buttons, and registers every
    /// handler except options, so taps before this do nothing.
    /// </summary>
    private void Setup()
    {
        _adManagerTime = 0f;
        _setup = false;

        // - Ensure the camera is enabled
        _cameraController.enabled = true;

        // - Jump the camero to the right positon
        _cameraController.JumpToTransform(_tier.Arena.EnemySelectionCamera);

        // - Idle camera effect
        _enemySelectionCamera.ExecuteIdle(IdleCameraBehaviour.IdleConfig.SLOW);

        // - Move light to the requiered position
        _directionalLight.transform.localEulerAngles = _tier.Arena.EnemySelectionLightRotation;

        // - Show texts
        _txtEnemySelection.renderer.enabled = true;
        _txtEnemyName.renderer.enabled = true;
        _txtEnemyName.GetComponent<SpriteText>().Text = LocaleManager.GetString(_tier.Combats[0].EnemyData.EnemyStats.NameTextId);
        _txtEnemyRank.renderer.enabled = true;
        _txtEnemyRank.GetComponent<SpriteText>().Text = LocaleManager.GetString(_tier.Combats[0].EnemyData.EnemyStats.EnemyRank);

        // - Show Enemy Info
        _txtHealthIndicator.renderer.enabled = true;
        _txtProgression.renderer.enabled = true;
        _txtEnemyThreat.renderer.enabled = true;

        _buttonStore.GetComponent<UIButton>().Hide(false);
        _buttonGGN.GetComponent<UIButton>().Hide(false);

        // - Select button
        _selectCombatButton.renderer.enabled = false;
        // The fight button's renderer is hidden, so only the press indicator is seen, but the
        // button still receives taps through SelectCombat.
        _selectCombatButton.GetComponent<UIButton>().AddInputDelegate(SelectCombat);

        _buttonHpPotion.Button.GetComponent<UIButton>().AddInputDelegate(ConsumeHpPotion);
        _buttonAttackPowerPotion.Button.GetComponent<UIButton>().AddInputDelegate(ConsumeAttackPotion);
        _buttonStaminaPotion.Button.GetComponent<UIButton>().AddInputDelegate(ConsumeStaminaPotion);
        
        _buttonHpPotion.ButtonEmpty.GetComponent<UIButton>().AddInputDelegate(GoToStoreHpPotion);
        _buttonHpPotion.ButtonText.GetComponent<UIButton>().AddInputDelegate(GoToStoreHpPotion);
        _buttonAttackPowerPotion.ButtonEmpty.GetComponent<UIButton>().AddInputDelegate(GoToStoreAttackPotion);
        _buttonAttackPowerPotion.ButtonText.GetComponent<UIButton>().AddInputDelegate(GoToStoreAttackPotion);
        _buttonStaminaPotion.ButtonEmpty.GetComponent<UIButton>().AddInputDelegate(GoToStoreStaminaPotion);
        _buttonStaminaPotion.ButtonText.GetComponent<UIButton>().AddInputDelegate(GoToStoreStaminaPotion);

        _buttonStore.GetComponent<UIButton>().AddInputDelegate(GoToStore);
        _buttonGGN.GetComponent<UIButton>().AddInputDelegate(GoToGGN);
        _buttonMoreGames.GetComponent<UIButton>().AddInputDelegate(MoreGames);
        _buttonQuitTournament.GetComponent<UIButton>().AddInputDelegate(ShowConfirmationPopup);

    }
    #endregion

    /// <summary>
    /// The taunt index was chosen in Init. Nothing plays if no model has been spawned.
    /// </summary>
    private void PlayTaunt()
    {
        // - Play the taunt animation to send to the player this enemy is a leader
        if (_enemyModel != null)
        {
            _enemyModel.GetAnimationUtil().CrossFade(_selectedEnemyTauntAnim);
        }
    }

    /// <summary>
    /// Turns off the potion, options and fight controls, but leaves the store, GGN, more-games and
    /// quit buttons enabled.
    /// </summary>
    public void DisableAllButtonsExceptStore()
    {

        _buttonHpPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonHpPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonHpPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonAttackPowerPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonAttackPowerPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonAttackPowerPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonStaminaPotion.Button.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonStaminaPotion.ButtonEmpty.GetComponent<UIButton>().controlIsEnabled = false;
        _buttonStaminaPotion.ButtonText.GetComponent<UIButton>().controlIsEnabled = false;
        _optionsButton.GetComponent<UIButton>().controlIsEnabled = false;
        _selectCombatButton.GetComponent<UIButton>().controlIsEnabled = false;
    }
}
