using System;
using UnityEngine;

/// <summary>
/// The AI opponent on the enemy prefab. Init builds the model and the state machine; the first
/// Update (and the first one after Restart) starts stage 0, so the HUD has subscribed by then.
/// Player moves are forwarded to the current state; hit points drive the stage changes and death.
/// </summary>
public class EnemyController : MonoBehaviour
{
	#region Nested Types

	public delegate void ReduceHitPointsHandler(ref float amount);

	/// <summary>
	/// Base of the enemy states; the defaults ignore the player's moves.
	/// </summary>
	public abstract class EnemyState : Fsm<EnemyController>.StateBase
	{
		public virtual CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
		{
			return CombatEnums.AttackedResult.None;
		}

		public virtual CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
		{
			return CombatEnums.AttackedResult.None;
		}

		public virtual void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType)
		{
		}

		public virtual void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack)
		{
		}

		public virtual void PlayerFinishedSpecialAttack()
		{
		}

		public virtual void PlayerFinishedStageTransition()
		{
		}

		public virtual bool IsEnemyLastAttack()
		{
			return false;
		}
	}

	#endregion

	#region Events

	public Action<float, float, CombatEnums.AttackType> EventHitPointsChanged = null;
	public Action<int, EnemyData.EnemyStageVariationData> EventStageChanged = null;
	public ReduceHitPointsHandler EventReduceHitPoints = null;
	public Action EventSelectNextCombo = null;
	public Action EventStartAttackPreparation = null;
	public Action EventStartAttackExecution = null;
	public Action EventStartAttackOvershoot = null;
	public Action EventStartAttackBlend = null;
	public Action EventIdleLoop = null;
	public Action EventEnterBlockIdle = null;
	public Action<float> EventVulnerableBlock = null;
	public Action<float> EventVulnerableParry = null;
	public Action EventVulnerableSpecialStunLoop = null;

	#endregion

	#region Private Attributes

	private PlayerController _playerController = null;
	private ICombatCamera _combatCamera = null;
	private EnemyData _enemyData = null;
	private CombatTime _combatTime = null;

	private ModelSpawner _modelSpawner = null;
	private AnimationUtil _animationUtil = null;
	private EnemySoundController _soundController = null;
	private GeneralEffectsController _effectsController = null;
	private Transform _rightHandNode = null;
	private Transform _leftHandNode = null;
	private WeaponTrail _rightWeaponTrail = null;
	private WeaponTrail _leftWeaponTrail = null;
	private GameObject _goreHeadLostNode = null;
	private GameObject _goreHeadBreakNode = null;

	private Fsm<EnemyController> _fsm = null;
	private EnemyStateIdle _stateIdle = null;
	private EnemyStateAttack _stateAttack = null;
	private EnemyStateBlock _stateBlock = null;
	private EnemyStateVulnerable _stateVulnerable = null;
	private EnemyStateSpecialAttack _stateSpecialAttack = null;
	private EnemyStateStageTransition _stateStageTransition = null;
	private EnemyStateDead _stateDead = null;
	private EnemyStateVictory _stateVictory = null;

	private float _currentHitPoints = 0f;
	private int _currentStage = 0;
	private float _additionalDamage = 0f;
	private bool _started = false;
	private bool _paused = false;
	private bool _canAnimate = true;
	private bool _canUpdate = true;
	private bool _canExitIdleToAttack = true;
	private bool _canExitSpecialAttackStunIdle = true;
	private bool _violenceEnabled = false;
	private bool _headLost = false;

	#endregion

	#region Properties

	public EnemyData EnemyDataWrapper { get { return _enemyData; } }
	public PlayerController PlayerController { get { return _playerController; } }
	public ICombatCamera CombatCamera { get { return _combatCamera; } }
	public CombatTime CombatTimeWrapper { get { return _combatTime; } }
	public ModelSpawner EnemyModelSpawner { get { return _modelSpawner; } }
	public AnimationUtil AnimationWrapper { get { return _animationUtil; } }
	public EnemySoundController SoundController { get { return _soundController; } }
	public GeneralEffectsController EffectsController { get { return _effectsController; } }
	public Transform EnemyRightParrySpawner { get { return _rightHandNode; } }
	public Transform EnemyLeftParrySpawner { get { return _leftHandNode; } }
	public WeaponTrail RightWeaponTrail { get { return _rightWeaponTrail; } }
	public WeaponTrail LeftWeaponTrail { get { return _leftWeaponTrail; } }

	public EnemyStateIdle StateIdle { get { return _stateIdle; } }
	public EnemyStateAttack StateAttack { get { return _stateAttack; } }
	public EnemyStateBlock StateBlock { get { return _stateBlock; } }
	public EnemyStateVulnerable StateVulnerable { get { return _stateVulnerable; } }

	public float CurrentHitPoints { get { return _currentHitPoints; } }
	public int CurrentStage { get { return _currentStage; } }

	/// <summary>
	/// Added to the power of every enemy attack; nothing raises it yet, so it stays 0.
	/// </summary>
	public float AdditionalDamage { get { return _additionalDamage; } }

	/// <summary>
	/// Tutorial freeze of the model's animation.
	/// </summary>
	public bool CanAnimate
	{
		get { return _canAnimate; }
		set
		{
			_canAnimate = value;
			if (_canAnimate)
			{
				_animationUtil.Resume();
			}
			else
			{
				_animationUtil.Pause();
			}
		}
	}

	/// <summary>
	/// Tutorial freeze of the state machine.
	/// </summary>
	public bool CanUpdate
	{
		get { return _canUpdate; }
		set { _canUpdate = value; }
	}

	/// <summary>
	/// Tutorial gate: idle waits here after its timer ran out.
	/// </summary>
	public bool CanExitIdleToAttack
	{
		get { return _canExitIdleToAttack; }
		set { _canExitIdleToAttack = value; }
	}

	public bool CanExitSpecialAttackStunIdle
	{
		get { return _canExitSpecialAttackStunIdle; }
		set { _canExitSpecialAttackStunIdle = value; }
	}

	private EnemyState CurrentState
	{
		get { return (EnemyState)_fsm.CurrentState; }
	}

	#endregion

	#region Init

	/// <summary>
	/// Called once by CombatController before the player's Init. Raises no event: the HUD
	/// subscribes after this returns.
	/// </summary>
	public void Init(PlayerController player, CombatCameraController combatCamera, EnemyData enemyData, CombatTime combatTime)
	{
		_playerController = player;
		_combatCamera = combatCamera;
		_enemyData = enemyData;
		_combatTime = combatTime;

		transform.localPosition = enemyData.EnemyTransform.Position;
		transform.localEulerAngles = enemyData.EnemyTransform.EulerAngles;

		_modelSpawner = gameObject.AddComponent<ModelSpawner>();
		_modelSpawner.InitEnemy(enemyData.EnemyVisual);
		_animationUtil = _modelSpawner.GetAnimationUtil();

		// The prefab's sound controller holds the attack, damage and shield banks; the fight
		// style adds the voice and ambience banks.
		_soundController = GetComponent<EnemySoundController>();
		EnemyFightStyleData.EnemySoundsData sounds = enemyData.EnemyFightStyle.EnemySounds;
		_soundController.SetVoiceOverBank(sounds.VoiceOverSoundBank);
		_soundController.SetScreamsBank(sounds.ScreamsSoundBank);
		_soundController.SetEffectsBank(sounds.EffectsSoundBank);
		_soundController.SetCombatBank(sounds.CombatSoundBank);

		_effectsController = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();

		_rightHandNode = _modelSpawner.GetRightHandNode().transform;
		_leftHandNode = _modelSpawner.GetLeftHandNode().transform;
		_rightWeaponTrail = FindWeaponTrail(_modelSpawner.ModelRightHandInstance, _rightHandNode);
		_leftWeaponTrail = FindWeaponTrail(_modelSpawner.ModelLeftHandInstance, _leftHandNode);

		// Cached while still active: hidden nodes can no longer be found by name.
		_goreHeadLostNode = _modelSpawner.GetGoreHeadLostNode();
		_goreHeadBreakNode = _modelSpawner.GetGoreHeadBreakNode();
		_violenceEnabled = SettingsManager.Instance.ViolenceEnabled;
		_headLost = false;
		ApplyGore();

		// The states read hit points and the models in their Init.
		_currentHitPoints = enemyData.EnemyStats.HitPoints;
		_currentStage = 0;

		_stateIdle = new EnemyStateIdle();
		_stateAttack = new EnemyStateAttack();
		_stateBlock = new EnemyStateBlock();
		_stateVulnerable = new EnemyStateVulnerable();
		_stateSpecialAttack = new EnemyStateSpecialAttack();
		_stateStageTransition = new EnemyStateStageTransition();
		_stateDead = new EnemyStateDead();
		_stateVictory = new EnemyStateVictory();

		Fsm<EnemyController>.StateBase[] states = new Fsm<EnemyController>.StateBase[]
		{
			_stateIdle, _stateAttack, _stateBlock, _stateVulnerable,
			_stateSpecialAttack, _stateStageTransition, _stateDead, _stateVictory
		};
		_fsm = new Fsm<EnemyController>(this, states, _stateIdle);

		player.EventLost += PlayerLost;
	}

	private WeaponTrail FindWeaponTrail(GameObject hand, Transform handNode)
	{
		WeaponTrail[] trails = (hand != null) ? hand.GetComponentsInChildren<WeaponTrail>(true) : new WeaponTrail[0];
		WeaponTrail trail;
		if (trails.Length > 0)
		{
			trail = trails[0];
		}
		else
		{
			// A hand without a trail (shield, empty hand) gets an empty one, so the attack state
			// can switch both hands alike.
			GameObject trailObject = new GameObject("WeaponTrail");
			trailObject.transform.parent = handNode;
			trail = trailObject.AddComponent<WeaponTrail>();
		}
		trail.DisableEffect();
		return trail;
	}

	#endregion

	#region Unity

	private void Update()
	{
		if (_fsm == null)
		{
			return;
		}

		UpdateViolence();

		if (!_canUpdate || _paused)
		{
			return;
		}

		if (!_started)
		{
			StartFirstStage();
		}

		_fsm.Update();
	}

	/// <summary>
	/// Full bar, stage 0 and its transition, as after every stage change.
	/// </summary>
	private void StartFirstStage()
	{
		_started = true;

		float maxHitPoints = _enemyData.EnemyStats.HitPoints;
		if (EventHitPointsChanged != null)
		{
			EventHitPointsChanged(_currentHitPoints, maxHitPoints, CombatEnums.AttackType.NoAttack);
		}

		if (EventStageChanged != null)
		{
			EventStageChanged(_currentStage, _enemyData.EnemyStageVariation[_currentStage]);
		}

		_fsm.SetState(_stateStageTransition);
	}

	/// <summary>
	/// The option can change in the pause menu; decals and gore follow it.
	/// </summary>
	private void UpdateViolence()
	{
		bool violenceEnabled = SettingsManager.Instance.ViolenceEnabled;
		if (violenceEnabled == _violenceEnabled)
		{
			return;
		}

		_violenceEnabled = violenceEnabled;
		if (_violenceEnabled)
		{
			_stateAttack.ReEvalDamageTexture();
			_stateVulnerable.ReEvalDamageTexture();
		}
		else
		{
			_stateAttack.ClearDamageTexture();
			_stateVulnerable.ClearDamageTexture();
		}
		ApplyGore();
	}

	#endregion

	#region Combat Control

	public void Pause()
	{
		_paused = true;
		_animationUtil.Pause();
	}

	public void Resume()
	{
		_paused = false;
		if (_canAnimate)
		{
			_animationUtil.Resume();
		}
	}

	/// <summary>
	/// Skipping a stage cutscene: the transition's normal exit never comes.
	/// </summary>
	public void ForceIdle()
	{
		_fsm.SetState(_stateIdle);
	}

	/// <summary>
	/// Same fight again with the same enemy: full health, stage 0, no blood, props back in hand;
	/// the next Update starts stage 0 as at the beginning.
	/// </summary>
	public void Restart()
	{
		_currentHitPoints = _enemyData.EnemyStats.HitPoints;
		_currentStage = 0;
		_additionalDamage = 0f;

		_paused = false;
		_canAnimate = true;
		_canUpdate = true;
		_canExitIdleToAttack = true;
		_canExitSpecialAttackStunIdle = true;
		_animationUtil.Resume();
		_animationUtil.TimeScale = 1f;

		_fsm.SetState(_stateIdle);

		_rightWeaponTrail.DisableEffect();
		_leftWeaponTrail.DisableEffect();
		_stateAttack.ClearDamageTexture();
		_stateVulnerable.ClearDamageTexture();
		_stateVulnerable.ReEvalDamageTexture();

		AttachProp(_modelSpawner.ModelRightHandInstance, _rightHandNode.gameObject);
		AttachProp(_modelSpawner.ModelLeftHandInstance, _leftHandNode.gameObject);
		_headLost = false;
		ApplyGore();

		_started = false;
	}

	private void PlayerLost(PlayerLostStageData lostStageData)
	{
		_fsm.SetState(_stateVictory);
	}

	#endregion

	#region Player Moves

	public CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		return CurrentState.Attacked(playerAttack);
	}

	public CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		return CurrentState.PlayerStartedAttack(playerAttack);
	}

	public void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType)
	{
		_fsm.SetState(_stateSpecialAttack);
		CurrentState.PlayerStartedSpecialAttack(specialAttackType);
	}

	public void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack)
	{
		CurrentState.PlayerSpecialAttackApplyDamage(playerAttack);
	}

	public void PlayerFinishedSpecialAttack()
	{
		CurrentState.PlayerFinishedSpecialAttack();
	}

	public void PlayerFinishedStageTransition()
	{
		CurrentState.PlayerFinishedStageTransition();
	}

	public bool IsEnemyLastAttack()
	{
		return CurrentState.IsEnemyLastAttack();
	}

	public bool IsEnemyAlive()
	{
		return _currentHitPoints > 0f;
	}

	public int TotalStageVariations()
	{
		return _enemyData.EnemyStageVariation.Length;
	}

	#endregion

	#region Hit Points

	/// <summary>
	/// Handlers of EventReduceHitPoints may change the amount first (tutorials). At 0 the enemy
	/// dies; otherwise, once the share of hit points lost reaches the next stage's
	/// HitPointsLostPercentage (a fraction, 0.5 = half), the stage goes up before the transition
	/// state is entered, since that state reads the new stage.
	/// </summary>
	public void ReduceHitPoints(float amount, CombatEnums.AttackType attackType)
	{
		if (EventReduceHitPoints != null)
		{
			EventReduceHitPoints(ref amount);
		}

		float maxHitPoints = _enemyData.EnemyStats.HitPoints;
		_currentHitPoints = Mathf.Max(0f, _currentHitPoints - amount);

		if (EventHitPointsChanged != null)
		{
			EventHitPointsChanged(_currentHitPoints, maxHitPoints, attackType);
		}

		if (_currentHitPoints <= 0f)
		{
			_fsm.SetState(_stateDead);
			return;
		}

		float lostShare = 1f - _currentHitPoints / maxHitPoints;
		int stage = _currentStage;
		while (stage + 1 < _enemyData.EnemyStageVariation.Length &&
		       lostShare >= _enemyData.EnemyStageVariation[stage + 1].HitPointsLostPercentage)
		{
			stage++;
		}

		if (stage != _currentStage)
		{
			_currentStage = stage;
			if (EventStageChanged != null)
			{
				EventStageChanged(_currentStage, _enemyData.EnemyStageVariation[_currentStage]);
			}
			_fsm.SetState(_stateStageTransition);
		}
	}

	#endregion

	#region Gore And Props

	/// <summary>
	/// Animation event of the finishing move: off with the head, with violence on.
	/// </summary>
	public void LoseHead()
	{
		_headLost = true;
		ApplyGore();
		if (_violenceEnabled)
		{
			EmitBlood(_modelSpawner.GetNeckBloodNode());
		}
	}

	/// <summary>
	/// Animation event: the blood emitters under the named body node fire, with violence on.
	/// </summary>
	public void BloodSpill(string bodyPart)
	{
		if (_violenceEnabled)
		{
			EmitBlood(_modelSpawner.GetNode(bodyPart));
		}
	}

	/// <summary>
	/// Animation event: the hand prop of that side moves to the named floor node (a dropped
	/// weapon or shield). Restart puts it back in the hand.
	/// </summary>
	public void ChangeNode(string nodeName)
	{
		GameObject node = _modelSpawner.GetNode(nodeName);
		if (node == _modelSpawner.GetLeftHandFloorNode())
		{
			AttachProp(_modelSpawner.ModelLeftHandInstance, node);
		}
		else if (node == _modelSpawner.GetRightHandFloorNode())
		{
			AttachProp(_modelSpawner.ModelRightHandInstance, node);
		}
	}

	private void AttachProp(GameObject prop, GameObject node)
	{
		if (prop != null)
		{
			prop.transform.parent = node.transform;
			prop.transform.localPosition = Vector3.zero;
			prop.transform.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Gore shows only for a lost head with violence on; the helmet hides while it shows.
	/// </summary>
	private void ApplyGore()
	{
		bool showGore = _headLost && _violenceEnabled;
		if (_modelSpawner.ModelHeadInstance != null)
		{
			_modelSpawner.ModelHeadInstance.SetActiveRecursively(!showGore);
		}
		if (_goreHeadLostNode != null)
		{
			_goreHeadLostNode.SetActiveRecursively(showGore);
		}
		if (_goreHeadBreakNode != null)
		{
			_goreHeadBreakNode.SetActiveRecursively(showGore);
		}
	}

	private void EmitBlood(GameObject node)
	{
		if (node == null)
		{
			return;
		}
		foreach (ParticleEmitter emitter in node.GetComponentsInChildren<ParticleEmitter>())
		{
			emitter.Emit();
		}
	}

	#endregion

	#region Tutorial Hooks

	public void RaiseEventSelectNextCombo()
	{
		if (EventSelectNextCombo != null) EventSelectNextCombo();
	}

	public void RaiseEventStartAttackPreparation()
	{
		if (EventStartAttackPreparation != null) EventStartAttackPreparation();
	}

	public void RaiseEventStartAttackExecution()
	{
		if (EventStartAttackExecution != null) EventStartAttackExecution();
	}

	public void RaiseEventStartAttackOvershoot()
	{
		if (EventStartAttackOvershoot != null) EventStartAttackOvershoot();
	}

	public void RaiseEventStartAttackBlend()
	{
		if (EventStartAttackBlend != null) EventStartAttackBlend();
	}

	public void RaiseEventIdleLoop()
	{
		if (EventIdleLoop != null) EventIdleLoop();
	}

	public void RaiseEventEnterBlockIdle()
	{
		if (EventEnterBlockIdle != null) EventEnterBlockIdle();
	}

	public void RaiseEventVulnerableBlock(float normalizedTime)
	{
		if (EventVulnerableBlock != null) EventVulnerableBlock(normalizedTime);
	}

	public void RaiseEventVulnerableParry(float normalizedTime)
	{
		if (EventVulnerableParry != null) EventVulnerableParry(normalizedTime);
	}

	public void RaiseEventVulnerableSpecialStunLoop()
	{
		if (EventVulnerableSpecialStunLoop != null) EventVulnerableSpecialStunLoop();
	}

	#endregion
}
