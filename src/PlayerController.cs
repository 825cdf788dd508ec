using System;
using UnityEngine;

/// <summary>
/// The player fighter. Owns the state machine over the PlayerState* classes, turns input into state
/// changes, resolves enemy hits, and keeps hit points, stamina, special points and potions. Every
/// Event* member is a plain delegate field, because the states raise them from outside.
/// Init must run before the first Update; nothing is raised to the HUD during Init, since the HUD
/// handlers are attached after it.
/// </summary>
public class PlayerController : MonoBehaviour, IPlayerInput
{
	/// <summary>
	/// Base of the player states; each virtual is a no-op (or false/true) unless a state overrides it.
	/// </summary>
	public abstract class State : Fsm<PlayerController>.StateBase
	{
		public virtual void ForceIdleAnim()
		{
		}

		public virtual void SetStageIndex(int stageIndex)
		{
		}

		public virtual void Attack(ref Gesture.GestureData data)
		{
		}

		public virtual bool CanOverride()
		{
			return true;
		}

		public virtual bool CanQueueAttack()
		{
			return true;
		}

		public virtual void StartParry()
		{
		}

		public virtual void Damage(EnemyAttack enemyAttack)
		{
		}

		public virtual bool IsBlockActive()
		{
			return false;
		}

		public virtual void Block(bool pressed)
		{
		}

		public virtual bool IsDodgeActive(CombatEnums.Direction attackDirection)
		{
			return false;
		}

		public virtual void Dodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed)
		{
		}

		public virtual void InterruptDodge()
		{
		}

		public virtual void SpecialAttackLevel(int specialLevel)
		{
		}
	}

	public delegate void ReduceHitPointsHandler(ref float amount);

	#region Events
	public Action<float, float, CombatEnums.AttackType> EventHitPointsChanged;
	public ReduceHitPointsHandler EventReduceHitPoints;
	public Action<PlayerVictoryStageData> EventVictory;
	public Action<PlayerLostStageData> EventLost;
	public Action<float> EventPrepareStageEnd;

	public Action<float, float> EventStaminaChangedHandler;
	public Action<bool> EventOutOfStamina;
	public Action<float, float, int> EventSpecialAttackPointsChangedHandler;
	public Action<int> EventSpecialAttack;
	public Action<int, bool> EventSpecialAttackResult;

	public Action<bool> EventEnableButtons;
	public Action<CombatEnums.DodgeDirection, bool> EventEnableDodge;
	public Action<bool> EventEnableBlock;
	public Action<bool> EventEnableSpecialAttack;
	public Action<bool> EventEnableMenuPotion;
	public Action<bool, PlayerPotionSystem.PotionTypes> EventEnablePotion;
	public Action<CombatEnums.DodgeDirection, bool> EventSetDodgeVisible;
	public Action<bool> EventSetBlockVisible;
	public Action<bool> EventSetSpecialAttackVisible;
	public Action<bool> EventSetPotionMenuVisible;
	public Action<bool, PlayerPotionSystem.PotionTypes> EventSetPotionVisible;

	public Action<CombatEnums.DodgeDirection, bool> EventDodgePressed;
	public Action<bool> EventBlockPressed;
	public Action EventBlockDamage;

	public Action EventHandlePotionMenu;
	public Action<bool> SetMenuPotionHandled;
	public Action<float, float, int, bool> EventHandleHealthPotion;
	public Action<float, float, int, bool> EventHandleAttackPowerPotion;
	public Action<float, float, int, bool> EventHandleStaminaPotion;
	public Action<bool> EventActiveHealthPotion;
	public Action<bool> EventActiveAttackPowerPotion;
	public Action<bool> EventActiveStaminaPotion;
	public Action EventDisableBuffIcons;
	public Action EventCancelPotionMenuDown;
	public Action<bool> EventBuffStaminaBar;
	public Action EventHealthPotion;
	public Action EventAttackPowerPotion;
	public Action EventStaminaPotion;
	public Action EventFullHealthWarning;

	public Action EventRegularBlockSuccessful;
	public Action EventRegularBlockFailed;
	public Action EventLastAttackBlockSuccessful;
	public Action EventLastAttackBlockFailed;
	public Action EventRegularDodgeSuccessful;
	public Action EventRegularDodgeFailed;
	public Action EventLastAttackDodgeSuccessful;
	public Action EventLastAttackDodgeFailed;
	public Action EventRegularParrySuccessful;
	public Action EventRegularParryFailed;
	public Action EventLastAttackParrySuccessful;
	public Action EventLastAttackParryFailed;
	public Action EventScratch;
	public Action EventAttackMissed;
	public Action EventAttackBlocked;
	public Action<float, bool> EventRegularAttack;
	public Action<int, int> EventLastAttack;

	public Action<CombatEnums.Direction> EventHandleGesture;
	public Action<bool> EventHandleBlock;
	public Action<CombatEnums.DodgeDirection, bool> EventHandleDodge;
	public Action EventStartAttackPreparation;
	public Action EventStartAttackExecution;
	public Action EventStartAttackOvershoot;
	public Action EventStartAttackBlend;
	#endregion

	public PlayerCombatData _playerCombatData;

	#region Members
	private Fsm<PlayerController> _fsm;
	private PlayerStateIdle _stateIdle;
	private PlayerStateAttack _stateAttack;
	private PlayerStateBlock _stateBlock;
	private PlayerStateDamage _stateDamage;
	private PlayerStateDead _stateDead;
	private PlayerStateDodge _stateDodge;
	private PlayerStateSpecialAttack _stateSpecialAttack;
	private PlayerStateStageTransition _stateStageTransition;
	private PlayerStateVictory _stateVictory;

	private PlayerProfile _playerProfile;
	private PlayerConfig _playerConfig;
	private EnemyController _enemyController;
	private ICombatCamera _combatCamera;
	private CombatTime _combatTime;
	private ModelSpawner _modelSpawner;
	private AnimationUtil _animationUtil;
	private Transform _modelBody;
	private Transform _modelHead;
	private GameObject _modelSword;
	private PlayerSoundController _soundController;
	private GeneralEffectsController _effectsController;
	private PlayerStatistics _statistics;
	private PlayerPotionSystem _potionSystem;
	private CombatEnums.PlayerScreenPosition _playerScreenPosition;

	private bool _paused;
	private bool _canAnimate = true;
	private bool _canUpdate = true;
	private bool _canHandleBlock = true;
	private bool _canHandleDodge = true;
	private bool _canHandleGesture = true;
	private bool _canHandleSpecialAttack = true;
	private bool _canHandlePotion = true;
	private bool _canQueueAttack = true;
	private CombatEnums.DodgeDirection _dodgeDirectionFilter = CombatEnums.DodgeDirection.None;

	// One queued swipe; a newer one replaces it.
	private bool _hasQueuedGesture;
	private Gesture.GestureData _queuedGesture;

	// Stage changes and the enemy's death can arrive while a state is updating (a hit resolved
	// inside PlayerStateAttack.Update); they are then applied once that update is over.
	private bool _inFsmUpdate;
	private int _pendingStage = -1;
	private bool _pendingVictory;
	private bool _startPotionsPending;

	private float _specialAttackPoints;
	private int _specialAttackLevel;

	private bool _outOfStamina;
	private float _additionalDamage;
	private float _staminaBuffFactor;
	private bool _violenceEnabled;
	#endregion

	#region Properties
	public PlayerStateIdle StateIdle
	{
		get { return _stateIdle; }
	}

	public PlayerStateAttack StateAttack
	{
		get { return _stateAttack; }
	}

	public PlayerStateBlock StateBlock
	{
		get { return _stateBlock; }
	}

	public PlayerStateDamage StateDamage
	{
		get { return _stateDamage; }
	}

	public PlayerStateDead StateDead
	{
		get { return _stateDead; }
	}

	public PlayerStateDodge StateDodge
	{
		get { return _stateDodge; }
	}

	public PlayerStateSpecialAttack StateSpecialAttack
	{
		get { return _stateSpecialAttack; }
	}

	public PlayerStateStageTransition StateStageTransition
	{
		get { return _stateStageTransition; }
	}

	public PlayerStateVictory StateVictory
	{
		get { return _stateVictory; }
	}

	public PlayerCombatData PlayerCombatData
	{
		get { return _playerCombatData; }
	}

	public PlayerConfig PlayerConfig
	{
		get { return _playerConfig; }
	}

	public EnemyController EnemyController
	{
		get { return _enemyController; }
	}

	public ICombatCamera CombatCamera
	{
		get { return _combatCamera; }
	}

	public CombatTime CombatTimeWrapper
	{
		get { return _combatTime; }
	}

	public ModelSpawner ModelSpawner
	{
		get { return _modelSpawner; }
	}

	public AnimationUtil AnimationUtil
	{
		get { return _animationUtil; }
	}

	public Transform ModelBody
	{
		get { return _modelBody; }
	}

	/// <summary>
	/// Null when no helmet is worn.
	/// </summary>
	public Transform ModelHead
	{
		get { return _modelHead; }
	}

	public GameObject ModelSword
	{
		get { return _modelSword; }
	}

	public PlayerSoundController SoundController
	{
		get { return _soundController; }
	}

	public GeneralEffectsController EffectsController
	{
		get { return _effectsController; }
	}

	public PlayerStatistics Statistics
	{
		get { return _statistics; }
	}

	public PlayerPotionSystem PotionSystemWrapper
	{
		get { return _potionSystem; }
	}

	public CombatEnums.PlayerScreenPosition PlayerScreenPosition
	{
		get { return _playerScreenPosition; }
		set { _playerScreenPosition = value; }
	}

	/// <summary>
	/// Attack-power potion bonus added to every hit while its buff lasts; 0 otherwise.
	/// </summary>
	public float AdditionalDamage
	{
		get { return _additionalDamage; }
	}

	/// <summary>
	/// Clamped to [0, points of the last special level]. The level is the number of level
	/// thresholds (SpecialLevel[i].TotalPoints, cumulative) reached; a change is sent to the HUD.
	/// </summary>
	public float SpecialAttackPoints
	{
		get { return _specialAttackPoints; }
		set
		{
			PlayerCombatData.SpecialAttackType[] levels = _playerCombatData.SpecialAttack.SpecialLevel;
			_specialAttackPoints = Mathf.Clamp(value, 0.0f, levels[levels.Length - 1].TotalPoints);

			int level = 0;
			while (level < levels.Length && _specialAttackPoints >= levels[level].TotalPoints)
			{
				level++;
			}
			if (level > _specialAttackLevel)
			{
				_soundController.OnSpecialAttackLvlUp();
			}
			_specialAttackLevel = level;

			// The bar shows the progress inside the level being filled; a full meter shows the last level full.
			int barIndex = Mathf.Min(level, levels.Length - 1);
			float levelStart = barIndex > 0 ? levels[barIndex - 1].TotalPoints : 0.0f;
			float levelSpan = levels[barIndex].TotalPoints - levelStart;
			if (EventSpecialAttackPointsChangedHandler != null)
			{
				EventSpecialAttackPointsChangedHandler(_specialAttackPoints - levelStart, levelSpan, level);
			}
		}
	}

	public bool CanAnimate
	{
		get { return _canAnimate; }
		set
		{
			_canAnimate = value;
			if (!_canAnimate)
			{
				_animationUtil.Pause();
			}
			else if (!_paused)
			{
				_animationUtil.Resume();
			}
		}
	}

	public bool CanUpdate
	{
		get { return _canUpdate; }
		set { _canUpdate = value; }
	}

	public bool CanHandleBlock
	{
		get { return _canHandleBlock; }
		set { _canHandleBlock = value; }
	}

	public bool CanHandleDodge
	{
		get { return _canHandleDodge; }
		set { _canHandleDodge = value; }
	}

	public bool CanHandleGesture
	{
		get { return _canHandleGesture; }
		set { _canHandleGesture = value; }
	}

	public bool CanHandleSpecialAttack
	{
		get { return _canHandleSpecialAttack; }
		set { _canHandleSpecialAttack = value; }
	}

	public bool CanHandlePotion
	{
		get { return _canHandlePotion; }
		set { _canHandlePotion = value; }
	}

	/// <summary>
	/// While false, swipes are still reported through EventHandleGesture but start no attack.
	/// </summary>
	public bool CanQueueAttack
	{
		get { return _canQueueAttack; }
		set { _canQueueAttack = value; }
	}

	/// <summary>
	/// Only dodges to this side are handled; None lets both through.
	/// </summary>
	public CombatEnums.DodgeDirection DodgeDirectionFilter
	{
		get { return _dodgeDirectionFilter; }
		set { _dodgeDirectionFilter = value; }
	}

	private State CurrentState
	{
		get { return (State)_fsm.CurrentState; }
	}
	#endregion

	#region Init
	/// <summary>
	/// Loads the model and data before the states are built, since PlayerStateVictory.Init reads
	/// the combat data. The fight itself starts when the enemy reports stage 0.
	/// </summary>
	public void Init(EnemyController enemy, CombatCameraController combatCamera, PlayerProfile profile, CombatTime combatTime)
	{
		_enemyController = enemy;
		_combatCamera = combatCamera;
		_combatTime = combatTime;
		_playerProfile = profile;
		_playerConfig = profile.PlayerConfig;

		_modelSpawner = GetComponent<ModelSpawner>();
		if (_modelSpawner == null)
		{
			_modelSpawner = gameObject.AddComponent<ModelSpawner>();
		}
		_modelSpawner.InitPlayer(_playerConfig.Visual);
		_animationUtil = _modelSpawner.GetAnimationUtil();
		_modelBody = _modelSpawner.ModelInstance.transform.Find("body");
		if (_modelSpawner.ModelHeadInstance != null)
		{
			_modelHead = _modelSpawner.ModelHeadInstance.transform;
		}
		_modelSword = _modelSpawner.ModelRightHandInstance;

		_soundController = GetComponentInChildren<PlayerSoundController>();
		_effectsController = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();

		_statistics = new PlayerStatistics();
		_statistics.Init(_playerCombatData.XpSystem, combatTime, _playerConfig.Stats.BaseHp, enemy.EnemyDataWrapper.EnemyStats.HitPoints);
		_statistics.Reset();

		_potionSystem = new PlayerPotionSystem();
		_potionSystem.SetUpPotionSystem(profile);
		_startPotionsPending = true;

		_stateIdle = new PlayerStateIdle();
		_stateAttack = new PlayerStateAttack();
		_stateBlock = new PlayerStateBlock();
		_stateDamage = new PlayerStateDamage();
		_stateDead = new PlayerStateDead();
		_stateDodge = new PlayerStateDodge();
		_stateSpecialAttack = new PlayerStateSpecialAttack();
		_stateStageTransition = new PlayerStateStageTransition();
		_stateVictory = new PlayerStateVictory();
		_stateStageTransition.SetPausePotionsEvent(_potionSystem.SetPausePotions);

		Fsm<PlayerController>.StateBase[] states = new Fsm<PlayerController>.StateBase[]
		{
			_stateIdle, _stateAttack, _stateBlock, _stateDamage, _stateDead,
			_stateDodge, _stateSpecialAttack, _stateStageTransition, _stateVictory
		};
		_fsm = new Fsm<PlayerController>(this, states, _stateIdle);

		_violenceEnabled = SettingsManager.Instance.ViolenceEnabled;

		_enemyController.EventHitPointsChanged += EnemyHitPointsChanged;
		_enemyController.EventStageChanged += EnemyStageChanged;
	}
	#endregion

	#region Update
	private void Update()
	{
		if (_fsm == null || _paused || !_canUpdate)
		{
			return;
		}

		if (_startPotionsPending)
		{
			UseStartPotions();
		}

		// Battle time leaves out stage cutscenes and the end of the fight.
		if (!IsFightOver() && _fsm.CurrentState != _stateStageTransition)
		{
			_statistics.Update();
		}
		UpdatePotions();
		UpdateStamina();

		_inFsmUpdate = true;
		_fsm.Update();
		_inFsmUpdate = false;

		ApplyPendingChanges();
		DispatchQueuedAttack();
		UpdateViolence();
	}

	/// <summary>
	/// Potions drunk on the enemy selection screen take effect as the fight begins; their stock was
	/// already taken there.
	/// </summary>
	private void UseStartPotions()
	{
		_startPotionsPending = false;
		if (_potionSystem.AttackPowerPotionStartUsed)
		{
			UseAttackPowerPotion(true);
		}
		if (_potionSystem.StaminaPotionStartUsed)
		{
			UseStaminaPotion(true);
		}
		_potionSystem.Reset();
	}

	private void ApplyPendingChanges()
	{
		if (_pendingVictory)
		{
			_pendingVictory = false;
			_pendingStage = -1;
			EnterVictory();
		}
		else if (_pendingStage >= 0)
		{
			int stage = _pendingStage;
			_pendingStage = -1;
			EnterStageTransition(stage);
		}
	}

	/// <summary>
	/// The queued swipe starts (or chains) an attack once the current state lets itself be cut.
	/// SetState before Attack: entering the attack state clears the clip data that Attack fills;
	/// when already attacking it only drops a pending switch to idle.
	/// </summary>
	private void DispatchQueuedAttack()
	{
		if (!_hasQueuedGesture || !CanStartAction())
		{
			return;
		}

		_hasQueuedGesture = false;
		Gesture.GestureData gesture = _queuedGesture;
		_fsm.SetState(_stateAttack);
		_stateAttack.Attack(ref gesture);
	}

	private void UpdateViolence()
	{
		bool violenceEnabled = SettingsManager.Instance.ViolenceEnabled;
		if (violenceEnabled != _violenceEnabled)
		{
			_violenceEnabled = violenceEnabled;
			if (violenceEnabled)
			{
				_stateAttack.ReEvalDamageTexture();
				_stateDamage.ReEvalDamageTexture();
			}
			else
			{
				ClearDamageTextures();
			}
		}
	}

	private void ClearDamageTextures()
	{
		_stateAttack.ClearDamageTexture();
		if (_modelHead != null)
		{
			_stateDamage.ClearDamageTexture();
		}
	}
	#endregion

	#region State Helpers
	private bool IsFightOver()
	{
		return _fsm.CurrentState == _stateDead || _fsm.CurrentState == _stateVictory;
	}

	/// <summary>
	/// Attack, block, dodge and special attack may start only outside the scripted states and when
	/// the current state allows itself to be cut short.
	/// </summary>
	private bool CanStartAction()
	{
		if (IsFightOver() || _fsm.CurrentState == _stateStageTransition || _fsm.CurrentState == _stateSpecialAttack)
		{
			return false;
		}
		return CurrentState.CanOverride();
	}

	private void EnemyStageChanged(int stage, EnemyData.EnemyStageVariationData stageData)
	{
		if (_inFsmUpdate)
		{
			_pendingStage = stage;
		}
		else
		{
			EnterStageTransition(stage);
		}
	}

	private void EnemyHitPointsChanged(float currentHitPoints, float maxHitPoints, CombatEnums.AttackType attackType)
	{
		if (currentHitPoints > 0.0f || IsFightOver())
		{
			return;
		}
		if (_inFsmUpdate)
		{
			_pendingVictory = true;
		}
		else
		{
			EnterVictory();
		}
	}

	/// <summary>
	/// SetStageIndex reads data loaded on entry, so the state is entered first.
	/// </summary>
	private void EnterStageTransition(int stage)
	{
		if (IsFightOver())
		{
			return;
		}
		ResetAttackQueue();
		_fsm.SetState(_stateStageTransition);
		_stateStageTransition.SetStageIndex(stage);
	}

	/// <summary>
	/// Entering resets the victory slow-down, so the camera transition starts after entry.
	/// </summary>
	private void EnterVictory()
	{
		ResetAttackQueue();
		_fsm.SetState(_stateVictory);
		_stateVictory.StartCameraTransition();
	}

	public void ResetAttackQueue()
	{
		_hasQueuedGesture = false;
	}

	public void ForceIdle()
	{
		_pendingStage = -1;
		ResetAttackQueue();
		_fsm.SetState(_stateIdle);
		CurrentState.ForceIdleAnim();
	}

	public void StartParry()
	{
		CurrentState.StartParry();
	}

	public void RaiseEventStartAttackPreparation()
	{
		if (EventStartAttackPreparation != null)
		{
			EventStartAttackPreparation();
		}
	}

	public void RaiseEventStartAttackExecution()
	{
		if (EventStartAttackExecution != null)
		{
			EventStartAttackExecution();
		}
	}

	public void RaiseEventStartAttackOvershoot()
	{
		if (EventStartAttackOvershoot != null)
		{
			EventStartAttackOvershoot();
		}
	}

	public void RaiseEventStartAttackBlend()
	{
		if (EventStartAttackBlend != null)
		{
			EventStartAttackBlend();
		}
	}
	#endregion

	#region Input
	/// <summary>
	/// The tutorial hears the swipe before the queue rule is checked, so it can allow this very
	/// swipe to attack.
	/// </summary>
	public void HandleGesture(Gesture.GestureData data)
	{
		if (!_canHandleGesture)
		{
			return;
		}
		if (EventHandleGesture != null)
		{
			EventHandleGesture(data.direction);
		}
		if (!_canQueueAttack || IsFightOver() || _fsm.CurrentState == _stateStageTransition || _fsm.CurrentState == _stateSpecialAttack)
		{
			return;
		}
		if (CurrentState.CanQueueAttack())
		{
			_queuedGesture = data;
			_hasQueuedGesture = true;
		}
	}

	/// <summary>
	/// InputController sends a held block every frame; not gated by CanUpdate, so a tutorial can wait
	/// for the press while the fight is frozen.
	/// </summary>
	public void HandleBlock(bool pressed)
	{
		if (!_canHandleBlock)
		{
			return;
		}
		if (EventHandleBlock != null)
		{
			EventHandleBlock(pressed);
		}
		if (pressed)
		{
			if (_outOfStamina)
			{
				return;
			}
			if (_fsm.CurrentState != _stateBlock)
			{
				if (!CanStartAction())
				{
					return;
				}
				ResetAttackQueue();
				_fsm.SetState(_stateBlock);
			}
			_stateBlock.Block(true);
		}
		else if (_fsm.CurrentState == _stateBlock)
		{
			_stateBlock.Block(false);
		}
	}

	/// <summary>
	/// The direction filter applies before the tutorial hears the press.
	/// </summary>
	public void HandleDodge(CombatEnums.DodgeDirection direction, bool pressed)
	{
		if (!_canHandleDodge)
		{
			return;
		}
		if (_dodgeDirectionFilter != CombatEnums.DodgeDirection.None && direction != _dodgeDirectionFilter)
		{
			return;
		}
		if (EventHandleDodge != null)
		{
			EventHandleDodge(direction, pressed);
		}
		if (pressed && _fsm.CurrentState != _stateDodge)
		{
			if (!CanStartAction())
			{
				return;
			}
			ResetAttackQueue();
			_fsm.SetState(_stateDodge);
		}
		if (_fsm.CurrentState == _stateDodge)
		{
			_stateDodge.Dodge(direction, pressed);
		}
	}

	/// <summary>
	/// Spends the whole meter on an attack of the level reached.
	/// </summary>
	public void HandleSpecialAttack()
	{
		if (!_canHandleSpecialAttack || _specialAttackLevel < 1 || !CanStartAction())
		{
			return;
		}

		// The meter is emptied first: the HUD ignores bar changes once the state has disabled the buttons.
		int level = _specialAttackLevel;
		SpecialAttackPoints = 0.0f;
		ResetAttackQueue();
		_fsm.SetState(_stateSpecialAttack);
		_stateSpecialAttack.SpecialAttackLevel(level);

		if (EventSpecialAttack != null)
		{
			EventSpecialAttack(level);
		}
	}

	public void HandlePotionMenu()
	{
		if (_canHandlePotion && EventHandlePotionMenu != null)
		{
			EventHandlePotionMenu();
		}
	}

	public void MenuPotionHandled(bool handled)
	{
		if (SetMenuPotionHandled != null)
		{
			SetMenuPotionHandled(handled);
		}
	}
	#endregion

	#region Potions
	/// <summary>
	/// Heals HitPointsFactor of the maximum, capped at the maximum; at full health only warns.
	/// </summary>
	public void UseHealthPotion()
	{
		if (!_canHandlePotion || IsFightOver())
		{
			return;
		}
		if (_playerConfig.Stats.Hp >= _playerConfig.Stats.BaseHp)
		{
			if (EventFullHealthWarning != null)
			{
				EventFullHealthWarning();
			}
			return;
		}

		float benefit = _potionSystem.UsePotion(PlayerPotionSystem.PotionTypes.Health);
		if (benefit <= 0.0f)
		{
			return;
		}

		_playerConfig.Stats.Hp = Mathf.Min(_playerConfig.Stats.BaseHp, _playerConfig.Stats.Hp + _playerConfig.Stats.BaseHp * benefit);
		RaiseHitPointsChanged(CombatEnums.AttackType.Weak);
		if (EventHealthPotion != null)
		{
			EventHealthPotion();
		}
		PotionUsed(PlayerPotionSystem.PotionTypes.Health, true);
	}

	/// <summary>
	/// Adds the potion's Attack to every hit until its cooldown has run out. startUsed: drunk before
	/// the fight, so no stock is taken and the potion menu is not involved.
	/// </summary>
	public void UseAttackPowerPotion(bool startUsed)
	{
		if ((!startUsed && !_canHandlePotion) || IsFightOver())
		{
			return;
		}

		float benefit = _potionSystem.UsePotion(PlayerPotionSystem.PotionTypes.AttackPowerBuff, startUsed);
		if (benefit <= 0.0f)
		{
			return;
		}

		_additionalDamage = benefit;
		if (EventAttackPowerPotion != null)
		{
			EventAttackPowerPotion();
		}
		PotionUsed(PlayerPotionSystem.PotionTypes.AttackPowerBuff, !startUsed);
	}

	/// <summary>
	/// Until its cooldown has run out, blocked hits drain StaminaFactor less stamina (0.25 = a quarter less).
	/// </summary>
	public void UseStaminaPotion(bool startUsed)
	{
		if ((!startUsed && !_canHandlePotion) || IsFightOver())
		{
			return;
		}

		float benefit = _potionSystem.UsePotion(PlayerPotionSystem.PotionTypes.StaminaBuff, startUsed);
		if (benefit <= 0.0f)
		{
			return;
		}

		_staminaBuffFactor = benefit;
		if (EventStaminaPotion != null)
		{
			EventStaminaPotion();
		}
		if (EventBuffStaminaBar != null)
		{
			EventBuffStaminaBar(true);
		}
		PotionUsed(PlayerPotionSystem.PotionTypes.StaminaBuff, !startUsed);
	}

	private void PotionUsed(PlayerPotionSystem.PotionTypes type, bool fromMenu)
	{
		_soundController.OnPotion();
		RaisePotionState(type, true);
		RaiseActivePotion(type, false);
		if (fromMenu && EventCancelPotionMenuDown != null)
		{
			EventCancelPotionMenuDown();
		}
	}

	/// <summary>
	/// Stock bought in the pause store is already in the shared inventory items; only the HUD is
	/// told.
	/// </summary>
	public void UpdateInventory(ItemPotion potion)
	{
		RaisePotionState(potion.Type, false);
		if (PotionReady(potion.Type))
		{
			RaiseActivePotion(potion.Type, true);
		}
	}

	/// <summary>
	/// Cooldowns run on raw frame time; a potion whose cooldown completes is offered again, and a
	/// buff ends with its cooldown.
	/// </summary>
	private void UpdatePotions()
	{
		_potionSystem.UpdatePotionTimmers();

		RaisePotionState(PlayerPotionSystem.PotionTypes.Health, false);
		RaisePotionState(PlayerPotionSystem.PotionTypes.AttackPowerBuff, false);
		RaisePotionState(PlayerPotionSystem.PotionTypes.StaminaBuff, false);

		if (!_potionSystem.HealthPotionReseted && _potionSystem.HealthPotionCurrentTimmer >= _potionSystem.HealthMaxTimmer)
		{
			_potionSystem.HealthPotionReseted = true;
			RaiseActivePotion(PlayerPotionSystem.PotionTypes.Health, _potionSystem.HealthPotionQuantity > 0);
		}
		if (!_potionSystem.AttackPowerPotionReseted && _potionSystem.AttackPowerPotionCurrentTimmer >= _potionSystem.AttackPowerMaxTimmer)
		{
			_potionSystem.AttackPowerPotionReseted = true;
			_additionalDamage = 0.0f;
			RaiseActivePotion(PlayerPotionSystem.PotionTypes.AttackPowerBuff, _potionSystem.AttackPowerPotionQuantity > 0);
		}
		if (!_potionSystem.StaminaPotionReseted && _potionSystem.StaminaPotionCurrentTimmer >= _potionSystem.StaminaMaxTimmer)
		{
			_potionSystem.StaminaPotionReseted = true;
			if (_staminaBuffFactor > 0.0f)
			{
				_staminaBuffFactor = 0.0f;
				if (EventBuffStaminaBar != null)
				{
					EventBuffStaminaBar(false);
				}
			}
			RaiseActivePotion(PlayerPotionSystem.PotionTypes.StaminaBuff, _potionSystem.StaminaPotionQuantity > 0);
		}
	}

	private bool PotionReady(PlayerPotionSystem.PotionTypes type)
	{
		switch (type)
		{
			case PlayerPotionSystem.PotionTypes.Health:
				return _potionSystem.HealthPotionQuantity > 0 && _potionSystem.HealthPotionCurrentTimmer >= _potionSystem.HealthMaxTimmer;
			case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
				return _potionSystem.AttackPowerPotionQuantity > 0 && _potionSystem.AttackPowerPotionCurrentTimmer >= _potionSystem.AttackPowerMaxTimmer;
			case PlayerPotionSystem.PotionTypes.StaminaBuff:
				return _potionSystem.StaminaPotionQuantity > 0 && _potionSystem.StaminaPotionCurrentTimmer >= _potionSystem.StaminaMaxTimmer;
		}
		return false;
	}

	private void RaisePotionState(PlayerPotionSystem.PotionTypes type, bool used)
	{
		switch (type)
		{
			case PlayerPotionSystem.PotionTypes.Health:
				if (EventHandleHealthPotion != null)
				{
					EventHandleHealthPotion(_potionSystem.HealthPotionCurrentTimmer, _potionSystem.HealthMaxTimmer, _potionSystem.HealthPotionQuantity, used);
				}
				break;
			case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
				if (EventHandleAttackPowerPotion != null)
				{
					EventHandleAttackPowerPotion(_potionSystem.AttackPowerPotionCurrentTimmer, _potionSystem.AttackPowerMaxTimmer, _potionSystem.AttackPowerPotionQuantity, used);
				}
				break;
			case PlayerPotionSystem.PotionTypes.StaminaBuff:
				if (EventHandleStaminaPotion != null)
				{
					EventHandleStaminaPotion(_potionSystem.StaminaPotionCurrentTimmer, _potionSystem.StaminaMaxTimmer, _potionSystem.StaminaPotionQuantity, used);
				}
				break;
		}
	}

	private void RaiseActivePotion(PlayerPotionSystem.PotionTypes type, bool active)
	{
		Action<bool> handler = null;
		switch (type)
		{
			case PlayerPotionSystem.PotionTypes.Health: handler = EventActiveHealthPotion; break;
			case PlayerPotionSystem.PotionTypes.AttackPowerBuff: handler = EventActiveAttackPowerPotion; break;
			case PlayerPotionSystem.PotionTypes.StaminaBuff: handler = EventActiveStaminaPotion; break;
		}
		if (handler != null)
		{
			handler(active);
		}
	}
	#endregion

	#region Stamina
	/// <summary>
	/// Stamina refills by StaminaRegenFactor of the maximum per second outside the block state.
	/// Once drained, blocking stays off until it is back to StaminaMinFactor of the maximum.
	/// </summary>
	private void UpdateStamina()
	{
		PlayerCombatData.BlockData blockData = _playerCombatData.Block;
		float baseStamina = _playerConfig.Stats.BaseStamina;

		if (_fsm.CurrentState != _stateBlock && _playerConfig.Stats.Stamina < baseStamina)
		{
			_playerConfig.Stats.Stamina = Mathf.Min(baseStamina, _playerConfig.Stats.Stamina + baseStamina * blockData.StaminaRegenFactor * _combatTime.DeltaTime);
			RaiseStaminaChanged();
		}

		if (_outOfStamina && _playerConfig.Stats.Stamina >= baseStamina * blockData.StaminaMinFactor)
		{
			_outOfStamina = false;
			if (EventOutOfStamina != null)
			{
				EventOutOfStamina(false);
			}
		}
	}

	private void StaminaOut()
	{
		_playerConfig.Stats.Stamina = 0.0f;
		RaiseStaminaChanged();
		if (!_outOfStamina)
		{
			_outOfStamina = true;
			_soundController.OnStaminaOut();
			if (EventOutOfStamina != null)
			{
				EventOutOfStamina(true);
			}
		}
	}

	private void RaiseStaminaChanged()
	{
		if (EventStaminaChangedHandler != null)
		{
			EventStaminaChangedHandler(_playerConfig.Stats.Stamina, _playerConfig.Stats.BaseStamina);
		}
	}
	#endregion

	#region Damage
	/// <summary>
	/// Resolves an enemy hit: an active dodge covering its direction evades it, an active block with
	/// enough stamina stops it, anything else lands. Only Hit, Dodge and Block are returned.
	/// </summary>
	public CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack)
	{
		if (IsFightOver())
		{
			return CombatEnums.AttackedResult.Hit;
		}

		PlayerSpecialAttackPointsData points = _playerCombatData.SpecialAttack.Points;
		State current = CurrentState;

		if (enemyAttack.PlayerCanDodge && current.IsDodgeActive(enemyAttack.AttackDir))
		{
			Raise(enemyAttack.EnemyLastAttack ? EventLastAttackDodgeSuccessful : EventRegularDodgeSuccessful);
			_statistics.BreakPerformed(true);
			SpecialAttackPoints += points.PlayerSuccessfulDodge;
			return CombatEnums.AttackedResult.Dodge;
		}

		if (enemyAttack.PlayerCanBlock && current.IsBlockActive())
		{
			float drain = enemyAttack.StaminaDrain * Mathf.Clamp01(1.0f - _staminaBuffFactor);
			if (_playerConfig.Stats.Stamina >= drain)
			{
				_playerConfig.Stats.Stamina -= drain;
				RaiseStaminaChanged();
				current.Damage(enemyAttack);
				Raise(enemyAttack.EnemyLastAttack ? EventLastAttackBlockSuccessful : EventRegularBlockSuccessful);
				_statistics.BreakPerformed(true);
				SpecialAttackPoints += points.PlayerSuccessfulBlock;
				if (_playerConfig.Stats.Stamina <= 0.0f)
				{
					StaminaOut();
				}
				return CombatEnums.AttackedResult.Block;
			}
			StaminaOut();
		}

		if (current == _stateDodge)
		{
			Raise(enemyAttack.EnemyLastAttack ? EventLastAttackDodgeFailed : EventRegularDodgeFailed);
			_statistics.BreakPerformed(false);
			SpecialAttackPoints += points.PlayerDodgeBreak;
		}
		else if (current == _stateBlock)
		{
			Raise(enemyAttack.EnemyLastAttack ? EventLastAttackBlockFailed : EventRegularBlockFailed);
			_statistics.BreakPerformed(false);
			SpecialAttackPoints += points.PlayerBlockBreak;
		}

		TakeHit(enemyAttack);
		return CombatEnums.AttackedResult.Hit;
	}

	/// <summary>
	/// The damage state plays the reaction, and needs its data loaded on entry before Damage.
	/// </summary>
	private void TakeHit(EnemyAttack enemyAttack)
	{
		float damage = enemyAttack.AttackPower;
		if (EventReduceHitPoints != null)
		{
			EventReduceHitPoints(ref damage);
		}

		_playerConfig.Stats.Hp = Mathf.Max(0.0f, _playerConfig.Stats.Hp - damage);
		_statistics.DamageTaken(damage);
		RaiseHitPointsChanged(enemyAttack.AttackType);

		PlayerSpecialAttackPointsData points = _playerCombatData.SpecialAttack.Points;
		SpecialAttackPoints += enemyAttack.AttackType == CombatEnums.AttackType.Strong ? points.EnemyStrongAttack : points.EnemyWeakAttack;

		ResetAttackQueue();
		if (_playerConfig.Stats.Hp <= 0.0f)
		{
			_fsm.SetState(_stateDead);
		}
		else
		{
			_fsm.SetState(_stateDamage);
			_stateDamage.Damage(enemyAttack);
		}
	}

	public float GetHitPointsFactor()
	{
		return _playerConfig.Stats.Hp / _playerConfig.Stats.BaseHp;
	}

	private void RaiseHitPointsChanged(CombatEnums.AttackType attackType)
	{
		if (EventHitPointsChanged != null)
		{
			EventHitPointsChanged(_playerConfig.Stats.Hp, _playerConfig.Stats.BaseHp, attackType);
		}
	}

	private static void Raise(Action handler)
	{
		if (handler != null)
		{
			handler();
		}
	}
	#endregion

	#region HUD Buttons
	public void SetBlockButtonState(bool visible, bool enabled)
	{
		if (EventSetBlockVisible != null)
		{
			EventSetBlockVisible(visible);
		}
		if (EventEnableBlock != null)
		{
			EventEnableBlock(enabled);
		}
	}

	public void SetDodgeButtonState(CombatEnums.DodgeDirection direction, bool visible, bool enabled)
	{
		if (EventSetDodgeVisible != null)
		{
			EventSetDodgeVisible(direction, visible);
		}
		if (EventEnableDodge != null)
		{
			EventEnableDodge(direction, enabled);
		}
	}

	public void SetSpecialAttackButtonState(bool visible, bool enabled)
	{
		if (EventSetSpecialAttackVisible != null)
		{
			EventSetSpecialAttackVisible(visible);
		}
		if (EventEnableSpecialAttack != null)
		{
			EventEnableSpecialAttack(enabled);
		}
	}

	public void SetPotionMenuButtonState(bool visible, bool enabled)
	{
		if (EventSetPotionMenuVisible != null)
		{
			EventSetPotionMenuVisible(visible);
		}
		if (EventEnableMenuPotion != null)
		{
			EventEnableMenuPotion(enabled);
		}
	}
	#endregion

	#region Model Nodes
	/// <summary>
	/// Animation event naming a model node: the left/right item floor node (pos_L_item / pos_R_item)
	/// takes that hand's item, as the enemy does. Restart puts the items back in the hands.
	/// </summary>
	public void ChangeNode(string nodeName)
	{
		GameObject node = _modelSpawner.GetNode(nodeName);
		if (node == null)
		{
			return;
		}
		if (node == _modelSpawner.GetLeftHandFloorNode())
		{
			MoveToNode(_modelSpawner.ModelLeftHandInstance, node);
		}
		else if (node == _modelSpawner.GetRightHandFloorNode())
		{
			MoveToNode(_modelSpawner.ModelRightHandInstance, node);
		}
	}

	private static void MoveToNode(GameObject item, GameObject node)
	{
		if (item == null || node == null)
		{
			return;
		}
		item.transform.parent = node.transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localRotation = Quaternion.identity;
	}
	#endregion

	#region Pause / Restart
	/// <summary>
	/// Potion cooldowns run on raw frame time, so they are paused here too.
	/// </summary>
	public void Pause()
	{
		_paused = true;
		_animationUtil.Pause();
		_potionSystem.SetPausePotions(true);
	}

	/// <summary>
	/// Potions stay paused while a stage transition runs; that state releases them when it ends.
	/// </summary>
	public void Resume()
	{
		_paused = false;
		if (_canAnimate)
		{
			_animationUtil.Resume();
		}
		_potionSystem.SetPausePotions(_fsm.CurrentState == _stateStageTransition);
	}

	/// <summary>
	/// Back to the state at the start of the fight, with the health the fight began with. The
	/// fight starts again when the enemy reports stage 0.
	/// </summary>
	public void Restart()
	{
		Time.timeScale = 1.0f;
		_paused = false;
		_canUpdate = true;
		_canAnimate = true;
		_canHandleBlock = true;
		_canHandleDodge = true;
		_canHandleGesture = true;
		_canHandleSpecialAttack = true;
		_canHandlePotion = true;
		_canQueueAttack = true;
		_dodgeDirectionFilter = CombatEnums.DodgeDirection.None;

		_pendingStage = -1;
		_pendingVictory = false;
		ResetAttackQueue();
		_fsm.SetState(_stateIdle);
		_animationUtil.Resume();

		_playerConfig.Stats.Hp = _playerConfig.Stats.StartingHp;
		_playerConfig.Stats.Stamina = _playerConfig.Stats.BaseStamina;
		_playerConfig.Stats.AttackPower = _playerConfig.Stats.BaseAttackPower;
		_outOfStamina = false;

		_additionalDamage = 0.0f;
		_staminaBuffFactor = 0.0f;
		Raise(EventDisableBuffIcons);
		if (EventBuffStaminaBar != null)
		{
			EventBuffStaminaBar(false);
		}

		_potionSystem.Reset();
		_potionSystem.SetUpPotionSystem(_playerProfile);
		_potionSystem.SetPausePotions(true);
		_potionSystem.HealthPotionReseted = false;
		_potionSystem.AttackPowerPotionReseted = false;
		_potionSystem.StaminaPotionReseted = false;

		_statistics.Reset();

		MoveToNode(_modelSpawner.ModelLeftHandInstance, _modelSpawner.GetLeftHandNode());
		MoveToNode(_modelSpawner.ModelRightHandInstance, _modelSpawner.GetRightHandNode());
		ClearDamageTextures();
		if (_modelHead != null)
		{
			_stateDamage.ReEvalDamageTexture();
		}

		SpecialAttackPoints = 0.0f;
		RaiseHitPointsChanged(CombatEnums.AttackType.Weak);
		RaiseStaminaChanged();
	}
	#endregion
}
