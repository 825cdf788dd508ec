/*
 * Runs the character stats screen. Awake hooks up the buttons, the optional offer tag and the
 * purchase helper. Init then takes the player profile, builds the background and the player model,
 * records the starting base stats and fills the labels. Each tap on an up-button spends one
 * buffered point and saves, and purchases add points through BuyResult. Back compares the current
 * base stats with the Init baseline for analytics and raises a navigation event that outside code
 * assigns.
 */
using UnityEngine;
using System;

public class StatsController : MonoBehaviour 
{
    /// <summary>
    /// Caps only the number shown: a buffer of 1200 displays as 999, while the point pips still
    /// follow the real buffer.
    /// </summary>
    private const int _labelStatsPointsMaxValue = 999;
	public GameObject _statsNewOfferTag;
	public GameObject _cursorbutton;
	public Material cursorButtonMaterial;
	public Transform _statsNewOfferAnchor;
	
    #region Public UI Components
    /// <summary>
    /// Inspector-assigned widgets; Awake and the Update*Visual methods use every button and label
    /// without null checks.
    /// </summary>
    [Serializable] public class UIComponents
    {
        public UIProgressBar 	_xpProgressBar;         public UIProgressBar 	XpProgressBar 	{ get { return _xpProgressBar; } }
        public SpriteText   	_lblLevel;              public SpriteText   	LblLevel 		{ get { return _lblLevel; } }
        public SpriteText   	_lblXpAmount;           public SpriteText   	LblXpAmount 	{ get { return _lblXpAmount; } }
        public SpriteText   	_lblTotalHealth;        public SpriteText   	LblTotalHealth 	{ get { return _lblTotalHealth; } }
        public SpriteText   	_lblGearHealth;         public SpriteText   	LblGearHealth 	{ get { return _lblGearHealth; } }
        public SpriteText   	_lblTotalAttack;        public SpriteText   	LblTotalAttack 	{ get { return _lblTotalAttack; } }
        public SpriteText   	_lblGearAttack;         public SpriteText   	LblGearAttack 	{ get { return _lblGearAttack; } }
        public SpriteText   	_lblTotalStamina;       public SpriteText   	LblTotalStamina { get { return _lblTotalStamina; } }
        public SpriteText   	_lblGearStamina;        public SpriteText   	LblGearStamina 	{ get { return _lblGearStamina; } }
        public SpriteText   	_lblCritical;           public SpriteText   	LblCritical 	{ get { return _lblCritical; } }
        public SpriteText   	_lblXpBonus;            public SpriteText   	LblXpBonus 		{ get { return _lblXpBonus; } }
        public SpriteText   	_lblScBonus;            public SpriteText   	LblScBonus 		{ get { return _lblScBonus; } }
        public SpriteText   	_lblStatsPoints;        public SpriteText   	LblStatsPoints 	{ get { return _lblStatsPoints; } }

        public UIButton 		_btnBuyStats;			public UIButton 		BtnBuyStats 	{ get { return _btnBuyStats; } }
        public UIButton 		_btnHealthUp;           public UIButton 		BtnHealthUp 	{ get { return _btnHealthUp; } }
        public UIButton 		_btnAttackUp;           public UIButton 		BtnAttackUp 	{ get { return _btnAttackUp; } }
        public UIButton 		_btnStaminaUp; 	        public UIButton 		BtnStaminaUp 	{ get { return _btnStaminaUp; } }
        public UIButton 		_btnPlayer; 	        public UIButton 		BtnPlayer 		{ get { return _btnPlayer; } }

        public PackedSprite 	_visualHealthUp;    	public PackedSprite 	VisualHealthUp 	{ get { return _visualHealthUp; } }
        public PackedSprite 	_visualAttackUp;    	public PackedSprite 	VisualAttackUp 	{ get { return _visualAttackUp; } }
        public PackedSprite 	_visualStaminaUp;    	public PackedSprite 	VisualStaminaUp { get { return _visualStaminaUp; } }
		
        /// <summary>
        /// All of these have their renderers switched on or off together by
        /// UpdateStatPointsBufferVisual.
        /// </summary>
        public GameObject[] 	_skillPointsAvaliable;  public GameObject[] 	SkillPointsAvaliable { get { return _skillPointsAvaliable; } }
    }
    #endregion
	
    #region Public Popup Specifications
    /// <summary>
    /// Of these popup fields, this class reads only _popupRespec's TomeItem id, in
    /// GoToStoreStatsReset.
    /// </summary>
    [Serializable] public class PopupContent
    {
        public ItemData 						_tomeItem; public ItemData TomeItem { get { return _tomeItem; } }
        public PopupManager.WindowIconType 		_icon; public PopupManager.WindowIconType Icon { get { return _icon; } }
        [TextId] public string 					_title; public string Title { get { return _title; } }
        [TextId] public string 					_description; public string Description { get { return _description; } }
        [TextId] public string 					_btnYes; public string BtnYes { get { return _btnYes; } }
        [TextId] public string 					_btnNo; public string BtnNo { get { return _btnNo; } }
    }
    /// <summary>
    /// Locale keys, resolved with LocaleManager.GetString before they are shown.
    /// </summary>
    [TextId] public string 				_bonusXp;
    [TextId] public string 				_bonusSc;
    [TextId] public string 				_bonusCritical;
    /// <summary>
    /// Stays null when no offer tag prefab is set, and OnOfferTap is then never attached.
    /// </summary>
    private ButtonOffer 		_btnOffer;
    [TextId] public string 				_xpSuffix;
    public PopupContent 		_popupRespec;
    public PopupContent 		_popupSkill;
    /// <summary>
    /// Supplies both the store entry bought by GoToStoreStatsPoints and the points granted in
    /// BuyResult.
    /// </summary>
    public OfferStatPoints 		_additionalStats;
    #endregion

    public Model 				_model;
    private Transform 			_playerSpawnPoint;
    public UIComponents 		_uiComponents;
    private PlayerProfile 		_playerProfile;
    /// <summary>
    /// Chooses Back's exit after combat: the league menu when true, enemy selection otherwise.
    /// </summary>
    private bool 				_tournamentFinished;
    /// <summary>
    /// Set by a press on the player button and cleared by Update once the mouse button is up.
    /// </summary>
    private bool 				_rotatePlayer;
    /// <summary>
    /// Mouse x from the previous frame, used only off mobile to measure drag distance.
    /// </summary>
    private float 				_oldX;

    #region Model Controller Specifications
    /// <summary>
    /// Spawns and poses the player model and paints blood decals that match the share of health
    /// lost.
    /// </summary>
    [Serializable] public class Model
    {
        public GameObject[] _animationPack; 
        public AnimationClip _animation;
        public float _animationTime;

        public Texture2D _bloodTexture0;
        public Texture2D _bloodTexture1;
        public Texture2D _bloodTexture2;
        public Texture2D _bloodTexture3;

        private ModelSpawner _modelSpawner;
        private AnimationUtil _animUtil;
        private GameObject _body;
        private float _baseHp;
        private float _currentHp;

        /// <summary>
        /// The model is parented to the spawn point and its transform reset so that it sits exactly
        /// there. Health is stored before SetDamageTexture because DamageLevel reads it.
        /// </summary>
        public void Init(GameObject owner, PlayerConfig.PlayerVisual visual, Transform spawnPoint, float curHp, float baseHp)
        {
            _modelSpawner = owner.AddComponent<ModelSpawner>();
            _modelSpawner.InitPlayer(visual);
            _body = _modelSpawner.ModelInstance;
            _body.transform.parent = spawnPoint;
            Utils.ResetXform(_body.transform);

            _baseHp = baseHp;
            _currentHp = curHp;
            SetDamageTexture();

            _animUtil = _modelSpawner.GetAnimationUtil();
            _animUtil.Play(_animation, _animationTime,WrapMode.Loop);
        }

        public void Rotate(float angle)
        {
            Vector3 rotation = _body.transform.localEulerAngles;
            rotation.y += angle;
            _body.transform.localEulerAngles = rotation;
        }

        /// <summary>
        /// Calls run from high to low thresholds for each slot, and each later match overwrites the
        /// same slot, so the lowest threshold still at or above current health decides the decal.
        /// With base 100 and current 62, body slot 1 ends on texture 1 (0.7), body slot 0 on
        /// texture 2 (0.65), and the head on texture 2 (0.8, since 0.6 misses). With violence off,
        /// no decal is set.
        /// </summary>
        private void SetDamageTexture()
        {
            if (SettingsManager.Instance.ViolenceEnabled)
            {
                // Find returns null when no child is named body, and DamageLevel then skips that
                // part.
                Transform body = _modelSpawner.ModelInstance.transform.Find("body");
                Transform head = _modelSpawner.ModelHeadInstance.transform;

                DamageLevel(1.0f, 1, body, _bloodTexture0);
                DamageLevel(1.0f, 0, body, _bloodTexture0);
                DamageLevel(1.0f, 0, head, _bloodTexture0);

                DamageLevel(0.9f, 1, body, _bloodTexture1);
                DamageLevel(0.85f, 0, body, _bloodTexture1);
                DamageLevel(0.8f, 0, head, _bloodTexture2);

                DamageLevel(0.7f, 1, body, _bloodTexture1);
                DamageLevel(0.65f, 0, body, _bloodTexture2);
                DamageLevel(0.6f, 0, head, _bloodTexture3);

                DamageLevel(0.5f, 1, body, _bloodTexture2);
                DamageLevel(0.45f, 0, body, _bloodTexture2);
                DamageLevel(0.4f, 0, head, _bloodTexture3);

                DamageLevel(0.3f, 1, body, _bloodTexture3);
                DamageLevel(0.25f, 0, body, _bloodTexture3);
                DamageLevel(0.2f, 0, head, _bloodTexture3);
            }
        }

        /// <summary>
        /// The threshold is a fraction of base health: 0.65 with base 100 applies the texture at 65
        /// health or less.
        /// </summary>
        private void DamageLevel(float dmgHp, int materialIndex, Transform model, Texture2D tex)
        {
            if (model != null)
            {
                Renderer renderer = model.renderer;
                dmgHp *= _baseHp;
                if (_currentHp <= dmgHp)
                    renderer.materials[materialIndex].SetTexture("_DecalTex", tex);
            }
        }
    }
    /// <summary>
    /// Multipliers that turn drag distance and frame time into rotation degrees, for the mouse and
    /// for touch.
    /// </summary>
    private float _speedEditor = 20.0f;
    private float _speedDevice = 25.0f;
    #endregion

    /// <summary>
    /// Runs before Init. The offer tag is created only when a prefab is set, is parented under the
    /// anchor, and must carry a ButtonOffer. BuyResult is subscribed here for purchases started
    /// from this screen.
    /// </summary>
    public void Awake()
    {
        _uiComponents.BtnHealthUp.AddInputDelegate(OnHealthUp);
        _uiComponents.BtnAttackUp.AddInputDelegate(OnAttackUp);
        _uiComponents.BtnStaminaUp.AddInputDelegate(OnStaminaUp);
        _uiComponents.BtnBuyStats.AddInputDelegate(OnBuyStats);
        _uiComponents.BtnPlayer.AddInputDelegate(OnRotatePlayer);
		
		if(_statsNewOfferTag != null){
			GameObject go = Instantiate(_statsNewOfferTag) as GameObject;
			Utils.SetParent(go.transform,_statsNewOfferAnchor);
			_btnOffer = go.GetComponent<ButtonOffer>();
			_btnOffer.HitArea.AddInputDelegate(OnOfferTap);
		}
		
        _buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.PlayerStats);
        _buyHelper.EventBuyProcessCompleted += BuyResult;
    }

    /// <summary>
    /// Must follow Awake and run before any input, because the handlers and labels all read
    /// _playerProfile. Scene objects named PlayerSpawner and BlackScreen must exist, since Find's
    /// result is used directly.
    /// </summary>
    public void Init(PlayerProfile playerProfile, GameObject background, Texture2D environmentMap, bool tournamentFinished)
    {
        _playerProfile = playerProfile;
        _tournamentFinished = tournamentFinished;
		
        GameObject backgroundInstance = Instantiate(background) as GameObject;
        Utils.ResetXform(backgroundInstance.transform);
        Transform playerSpawnPoint = GameObject.Find("PlayerSpawner").transform;
        GameObject.Find("BlackScreen").transform.renderer.enabled = true;

        // Sets the map globally for every shader that reads _EnvTex; a missing map only logs a
        // warning.
        if (environmentMap != null)
            Shader.SetGlobalTexture("_EnvTex", environmentMap);
        else
            Debug.LogWarning("Missing EnvTex at current arena!");

        _model.Init(this.gameObject, _playerProfile.PlayerConfig.Visual, playerSpawnPoint, _playerProfile.PlayerConfig.Stats.Hp, _playerProfile.PlayerConfig.Stats.BaseHp);

        // This baseline lets Back report how many points were spent during this visit.
        _totalHealth = (int)_playerProfile.PlayerConfig.Stats.BaseHp;
        _totalAttack = (int)_playerProfile.PlayerConfig.Stats.BaseAttackPower;
        _totalStamina = (int)_playerProfile.PlayerConfig.Stats.BaseStamina;

        UpdateTotalStatsVisual();
        UpdateGearStatsVisual();
        UpdateXpBarVisual();
        UpdateStatPointsBufferVisual();
    }

    /// <summary>
    /// While the flag is set and the button or touch is held, the model turns, and letting go
    /// clears the flag. Example: a mouse moving from x 300 to 310 in a 0.02 s frame gives
    /// (300-310)*0.02*20 = -4 degrees, and a touch delta of 10 gives 10*0.02*25*-1 = -5, so both
    /// turn the same way for a rightward drag.
    /// </summary>
    public void Update()
    {
		UIManager.UpdateXPeriaButtonCursor(_cursorbutton);
        if (_rotatePlayer)
        {
            if (Input.GetMouseButton(0))
            {
                float angle = 0.0f;
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    angle = Input.GetTouch(0).deltaPosition.x * Time.deltaTime * _speedDevice * -1;
                }                
                else
                {
                    float delta = _oldX - Input.mousePosition.x;
                    angle = delta * Time.deltaTime * _speedEditor;
                    _oldX = Input.mousePosition.x;
                }
                _model.Rotate(angle);
            }
            else
                _rotatePlayer = false;
        }
    }
	
	/// <summary>
	/// Creates the cursor sprite that Update hands to UIManager each frame, and places it on layer
	/// 8.
	/// </summary>
	private void Start(){
		  _cursorbutton = CombatController.CreateSprite("XperiaCursor",cursorButtonMaterial);
		  _cursorbutton.layer = 8;
    }

    /// <summary>
    /// Shows only base stats, truncated to whole numbers; gear bonuses go to their own labels.
    /// </summary>
    private void UpdateTotalStatsVisual()
    {
        int health = (int)_playerProfile.PlayerConfig.Stats.BaseHp;
        int attack = (int)_playerProfile.PlayerConfig.Stats.BaseAttackPower;
        int stamina = (int)_playerProfile.PlayerConfig.Stats.BaseStamina;
        
        _uiComponents.LblTotalHealth.Text  = health.ToString();
        _uiComponents.LblTotalAttack.Text  = attack.ToString();
        _uiComponents.LblTotalStamina.Text = stamina.ToString();
    }

  
    /// <summary>
    /// Each slot must hold an item of the cast type. Gear values are scaled by the profile's
    /// StatsProportion and kept for Back's report. Factors are shown as percentages, so a helmet
    /// XpFactor of 0.15 reads as the localised label followed by +15%.
    /// </summary>
    private void UpdateGearStatsVisual()
    {
        _gearHealth = ((ItemArmor)_playerProfile.GetItemEquipped(ItemEquippable.EquipType.Armor)).HitPoints;
        _gearHealth += ((ItemHelmet)_playerProfile.GetItemEquipped(ItemEquippable.EquipType.Helmet)).HitPoints;							_gearHealth *= _playerProfile.StatsProportion.Hp;
        _gearAttack = ((ItemWeapon)_playerProfile.GetItemEquipped(ItemEquippable.EquipType.Weapon)).Attack;								_gearAttack *= _playerProfile.StatsProportion.AttackPower;
        _gearStamina = ((ItemShield)_playerProfile.GetItemEquipped(ItemEquippable.EquipType.Shield)).Stamina;							_gearStamina *= _playerProfile.StatsProportion.Stamina;
		
        _uiComponents.LblGearHealth.Text = "(+" + _gearHealth.ToString() + ")";
        _uiComponents.LblGearAttack.Text = "(+" + _gearAttack.ToString() + ")";
        _uiComponents.LblGearStamina.Text = "(+" + _gearStamina.ToString() + ")";
		
        float criticalAttack = ((ItemWeapon)_playerProfile.GetItemEquipped(ItemEquippable.EquipType.Weapon)).CriticalAttackChanceFactor;	criticalAttack *= 100.0f;
        float bonusXp = ((ItemHelmet)_playerProfile.GetItemEquipped(ItemEquippable.EquipType.Helmet)).XpFactor;							bonusXp *= 100.0f;
        float bonusSc = ((ItemHelmet)_playerProfile.GetItemEquipped(ItemEquippable.EquipType.Helmet)).SoftCurrencyFactor;				bonusSc *= 100.0f;
        _uiComponents.LblCritical.Text = LocaleManager.GetString(_bonusCritical) + " +" + criticalAttack.ToString() + "%";
        _uiComponents.LblXpBonus.Text = LocaleManager.GetString(_bonusXp) + " +" + bonusXp.ToString() + "%";
        _uiComponents.LblScBonus.Text = LocaleManager.GetString(_bonusSc) + " +" + bonusSc.ToString() + "%";
    }

    private void UpdateStatPointsBufferVisual()
    {
        int statpoints = Mathf.Min(_labelStatsPointsMaxValue, _playerProfile.StatPointsBuffer);
        _uiComponents.LblStatsPoints.Text = statpoints.ToString();

    // The pips show whenever at least one point is buffered, regardless of the 999 display cap.
    bool visible = false;
    if(_playerProfile.StatPointsBuffer >= 1)
        visible = true;

    for(int i=0; i<_uiComponents.SkillPointsAvaliable.Length; i++)
        _uiComponents.SkillPointsAvaliable[i].renderer.enabled = visible;
    }

    /// <summary>
    /// The entry for the current level gives the XP goal. For example, 150 current and 400 required
    /// shows 150/400 plus the localised suffix and sets the bar to 0.375.
    /// </summary>
    private void UpdateXpBarVisual()
    {
        _uiComponents.LblLevel.Text = _playerProfile.CurrentLevel.ToString();

        int currentXp = _playerProfile.CurrentXp;
        int requiredXp = _playerProfile.LevelsInfo.Table[_playerProfile.CurrentLevel].RequiredXP;
        string xp = LocaleManager.GetString(_xpSuffix);
        string xpInfo = currentXp.ToString() + "/" + requiredXp.ToString() + " " + xp;
        _uiComponents.LblXpAmount.Text = xpInfo;

        int xpForCurrentLevel = _playerProfile.LevelsInfo.Table[_playerProfile.CurrentLevel].RequiredXP;
        _uiComponents.XpProgressBar.Value = (float)_playerProfile.CurrentXp / xpForCurrentLevel;
    }
    private void SaveGame()
    {
        // Saving is skipped when no GameManager exists.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.SaveImmediately();
        }
    }
    #region Input Events
    /// <summary>
    /// A tap with points buffered spends one only when AddPointsHP succeeds, yet the labels refresh
    /// and the game saves either way. A press plays animation 1 only when there are points to
    /// spend. Release, tap and move-off return it to animation 0, and because the tap branch runs
    /// first, a tap both spends and resets.
    /// </summary>
    public void OnHealthUp(ref POINTER_INFO inf) 
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && _playerProfile.StatPointsBuffer >= 1)
        {
            if(_playerProfile.AddPointsHP(1))
                _playerProfile.StatPointsBuffer--;

            UpdateTotalStatsVisual();
            UpdateStatPointsBufferVisual();
            SaveGame();
        }
        if (inf.evt == POINTER_INFO.INPUT_EVENT.PRESS && _playerProfile.StatPointsBuffer >= 1)
            _uiComponents.VisualHealthUp.PlayAnim(1);

        if (inf.evt == POINTER_INFO.INPUT_EVENT.RELEASE || inf.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || inf.evt == POINTER_INFO.INPUT_EVENT.TAP || inf.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
            _uiComponents.VisualHealthUp.PlayAnim(0);
    }

    /// <summary>
    /// Same flow as OnHealthUp, spending on attack.
    /// </summary>
    public void OnAttackUp(ref POINTER_INFO inf) 
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && _playerProfile.StatPointsBuffer >= 1)
        {
            if (_playerProfile.AddPointsAttack(1))
                _playerProfile.StatPointsBuffer--;

            UpdateTotalStatsVisual();
            UpdateStatPointsBufferVisual();
            SaveGame();
        }
        if (inf.evt == POINTER_INFO.INPUT_EVENT.PRESS && _playerProfile.StatPointsBuffer >= 1)
            _uiComponents.VisualAttackUp.PlayAnim(1);

        if (inf.evt == POINTER_INFO.INPUT_EVENT.RELEASE || inf.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || inf.evt == POINTER_INFO.INPUT_EVENT.TAP || inf.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
            _uiComponents.VisualAttackUp.PlayAnim(0);
    }

    /// <summary>
    /// Same flow as OnHealthUp, spending on stamina.
    /// </summary>
    public void OnStaminaUp(ref POINTER_INFO inf) 
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && _playerProfile.StatPointsBuffer >= 1)
        {
            if (_playerProfile.AddPointsStamina(1))
                _playerProfile.StatPointsBuffer--;

            UpdateTotalStatsVisual();
            UpdateStatPointsBufferVisual();
            SaveGame();
        }
        if (inf.evt == POINTER_INFO.INPUT_EVENT.PRESS && _playerProfile.StatPointsBuffer >= 1)
            _uiComponents.VisualStaminaUp.PlayAnim(1);

        if (inf.evt == POINTER_INFO.INPUT_EVENT.RELEASE || inf.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || inf.evt == POINTER_INFO.INPUT_EVENT.TAP || inf.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
            _uiComponents.VisualStaminaUp.PlayAnim(0);
    }

    public void OnBuyStats(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
            GoToStoreStatsPoints();
    }

    /// <summary>
    /// Records the press position so that Update's first delta is measured from where the drag
    /// began.
    /// </summary>
    public void OnRotatePlayer(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            _rotatePlayer = true;
            _oldX = Input.mousePosition.x;
        }
    }
	
	/// <summary>
	/// Needs a promo item and an EventGoToItemInStore subscriber; the analytics click is logged
	/// only when the event is raised.
	/// </summary>
	public void OnOfferTap(ref POINTER_INFO inf)
	{
		if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP && _btnOffer.PromoItem != null){
			if(EventGoToItemInStore!=null){
                FlurryManager.Instance.StoreOfferBannerClick("Character Stats",_btnOffer.PromoItem.Name+"; "+_btnOffer.PromoItem.Id);
				EventGoToItemInStore(_btnOffer.PromoItem.Id);
			}
		}	
	}
    #endregion

    /// <summary>
    /// Closes the current window, then starts the purchase; the outcome comes back through
    /// BuyResult.
    /// </summary>
    public void GoToStoreStatsPoints()
    {
      WindowManager.Instance.CloseWindow();
      _buyHelper.BuyItem(_additionalStats.StoreDataInfo, true);
    }
    
    private BuyHelper _buyHelper;
    /// <summary>
    /// Only Success is handled: the bought points join the buffer, the pips update and the game
    /// saves at once.
    /// </summary>
    public void BuyResult(StoreData storeData, BuyHelper.BuyResult result)
    {
      switch(result)
      {
        case BuyHelper.BuyResult.Success:
          _playerProfile.AddPointsStatPoints(_additionalStats.StatPoints);
          UpdateStatPointsBufferVisual();
          GameManager.Instance.SaveImmediately();
          break;
      }
		
    }
	
    /// <summary>
    /// Closes all windows before sending the respec tome's id to the store.
    /// </summary>
    public void GoToStoreStatsReset()
    {
        WindowManager.Instance.CloseAllWindows();
        if (EventGoToItemInStore != null)
        {
            EventGoToItemInStore(_popupRespec.TomeItem.Id);
        }
    }

    public void GoToStore()
    {
        if (EventOnGoToStore != null)
        {
            EventOnGoToStore();
        }
    }

    /// <summary>
    /// Nothing happens without a GameManager. After combat, spent points are the current base stats
    /// minus the Init baseline: base health 120 at Init and 123 now reports +3, sent along with the
    /// sum of all three stats and the gear values. Any other previous state only logs a warning.
    /// </summary>
    public void Back()
    {
        if (GameManager.Instance != null)
        {
            switch (GameManager.Instance.PreviousState)
            {
                case GameManager.State.STORE:
                    if (EventGoToEnemySelection != null)
						EventGoToEnemySelection();
                    break;
                case GameManager.State.COMBAT:
                    FlurryManager.Instance.PlayerLevelUp((int)_playerProfile.PlayerConfig.Stats.BaseHp + (int)_playerProfile.PlayerConfig.Stats.BaseAttackPower + (int)_playerProfile.PlayerConfig.Stats.BaseStamina, (int)_playerProfile.PlayerConfig.Stats.BaseHp - _totalHealth, (int)_playerProfile.PlayerConfig.Stats.BaseAttackPower - _totalAttack, (int)_playerProfile.PlayerConfig.Stats.BaseStamina - _totalStamina);

                    FlurryManager.Instance.GameSkillPoint((int)_playerProfile.PlayerConfig.Stats.BaseHp - _totalHealth, (int)_playerProfile.PlayerConfig.Stats.BaseAttackPower - _totalAttack, (int)_playerProfile.PlayerConfig.Stats.BaseStamina - _totalStamina, _gearHealth, _gearAttack, _gearStamina);

                    if (_tournamentFinished)
                    {
                        if (EventGoToLeagueMenu != null)
                            EventGoToLeagueMenu();						
                    }
					else
					{
						if (EventGoToEnemySelection != null)
							EventGoToEnemySelection();						
					}
                    break;
                default:
                    Debug.LogWarning("Stats Scene reached from a unknow State!");
                    break;
            }
        }
    }

    /// <summary>
    /// Navigation callbacks set by outside code; each is null-checked before it is raised.
    /// </summary>
    public Action EventGoToEnemySelection;
    public Action EventGoToLeagueMenu;
    public Action EventOnGoToStore;
    public Action<String> EventGoToItemInStore;

    private int _totalHealth;
    private int _totalAttack;
    private int _totalStamina;
    /// <summary>
    /// Set by UpdateGearStatsVisual during Init and sent with Back's skill point report.
    /// </summary>
    private int _gearHealth;
    private int _gearAttack;
    private int _gearStamina;
}
