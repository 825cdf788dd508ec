/*
 * Runs an enemy's attack combo as one state of the enemy FSM, advancing per frame through boolean
 * step flags. OnEnterState picks a combo for the current stage, and Update then moves through
 * stance in, then preparation, execution, overshoot and blend for each attack in the combo, and
 * finally stance out back to idle. Execution reports each blow to the player controller and reacts
 * to the hit, dodge or block result. Parry windows armed at preparation let PlayerStartedAttack
 * slow time and, on a matching swipe angle, break into a parry animation that either leads to the
 * next attack or hands over to the vulnerable state. Slowdowns change Time.timeScale and the
 * animation time scale, are timed in real seconds, and are undone in OnExitState.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyStateAttack : EnemyController.EnemyState
{
	// Serialized references. //////////////////
	private EnemyFightStyleData.EnemyStateAttackData _attackStateData;
	private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;
	// Private members. ////////////////////////
	// Attack.
	private float _attackDifficulty;
	/// <summary>
	/// Index into _comboData.ComboAttacks; it equals Length - 1 on the last attack of the combo,
	/// which several branches test.
	/// </summary>
	private int _currentAttack;
	private EnemyData.EnemyStatsData _statsData;
	private EnemyStageData _stageData;
	private EnemyComboData _comboData;
	private EnemyAttackInterpolatorData _attackIterpolatorData;
	// Stance steps.
	private bool _attackStanceIn;
	private bool _attackStanceOut;
	// Attack steps.
	private bool _attackStart;
	private bool _attackPreparation;
	private bool _attackExecution;
	private bool _attackOvershoot;
	private bool _attackBlend;
	private bool _appliedAttackDamage;
	/// <summary>
	/// These two survive OnExitState, so GetRandomCombo can avoid repeating a combo across separate
	/// visits to this state within the same stage.
	/// </summary>
	private int _lastUsedStage = -1;
	private int _lastUsedCombo = -1;
	/// <summary>
	/// Counts blows the player avoided in this combo; divided by the combo length it becomes
	/// _playerAvoidancePercentage, which is passed to the vulnerable state.
	/// </summary>
	private float _playerAvoidanceCounter;
	private float _playerAvoidancePercentage;
	// Damage texture.
	private bool _weaponBloodRight;
	private bool _weaponBloodLeft;
	// Slowdown.
	private bool _attackDodgeSlowdownAll;
	private bool _attackDodgeSlowdownEnemy;
	private float _attackDodgeSlowdownAllTimer;
	private float _attackDodgeSlowdownEnemyTimer;
	// Parry.
	private bool _attackVulnerableDodge;
	private bool _attackMiddleParry;
	private bool _attackLastParry;
	private float _parryWindowStartTimer;
	private float _parryWindowDurationTimer;
	/// <summary>
	/// A parry window has two phases, a delay before it opens and then an open period, each with
	/// its own timer.
	/// </summary>
	private bool _parryWindowBeforeOpen;
	private bool _parryWindowOpen;
	private bool _parrySlowdown;
	private float _parrySlowdownTimer;
	private bool _parrySuccess;

	public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
	{
		base.Init(owner, fsm);

		// Only the right-hand decal is reset here; the reference is cleared again afterwards so
		// that OnEnterState loads it fresh.
		if (_owner.EnemyDataWrapper != null)
		{
			_attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
			_owner.EnemyModelSpawner.ModelRightHandInstance.renderer.material.SetTexture("_DecalTex", _attackStateData.BloodTexture0);
			
			_attackStateData = null;
		}
	}

	public override void OnEnterState()
	{
		_attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
		_crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;
		// Stage variation is indexed by CurrentStage, so both difficulty and stage data must exist
		// for that index.
		_attackDifficulty = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].Difficulty;
		_currentAttack = 0;
		_statsData = _owner.EnemyDataWrapper.EnemyStats;
		_stageData = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].EnemyStage;
		_comboData = GetRandomCombo();
		// Raised after the random pick but before the first attack entry is read, so if a handler
		// calls OverrideSelectedCombo here, that combo's first attack is the one used.
		_owner.RaiseEventSelectNextCombo();
		_attackIterpolatorData = _comboData.ComboAttacks[_currentAttack];
		_attackStanceIn = true;
		// The crossfade length into the stance-in clip depends on which state came before; other
		// states start it with no crossfade.
		if (_fsm.PreviousState == _owner.StateIdle)
		{
			_owner.AnimationWrapper.CrossFade(_attackStateData.AnimAttackStanceIn, _attackStateData.AttackStanceInTime, _crossFadeData.IdleToAttackTime);
		}
		else if (_fsm.PreviousState == _owner.StateBlock)
		{
			_owner.AnimationWrapper.CrossFade(_attackStateData.AnimAttackStanceIn, _attackStateData.AttackStanceInTime, _crossFadeData.BlockToAttackTime);
		}
		else 
		{
			_owner.AnimationWrapper.Play(_attackStateData.AnimAttackStanceIn, _attackStateData.AttackStanceInTime);
		}
	}

	public override void OnExitState()
	{
		_attackStateData = null;
		_crossFadeData = null;
		_attackDifficulty = 0;
		_currentAttack = 0;
		_statsData = null;
		_stageData = null;
		_comboData = null;
		_attackIterpolatorData = null;
		_attackStanceIn = false;
		_attackStanceOut = false;
		_attackStart = false;
		_attackPreparation = false;
		_attackExecution = false;
		_attackOvershoot = false;
		_attackBlend = false;
		_appliedAttackDamage = false;
		_playerAvoidanceCounter = 0;
		_playerAvoidancePercentage = 0;
		// Restores global time in case the state is left during a dodge or parry slowdown.
		Time.timeScale = 1; //Just in case.
		_owner.AnimationWrapper.TimeScale = 1;
		_attackDodgeSlowdownAll = false;
		_attackDodgeSlowdownEnemy = false;
		_attackDodgeSlowdownAllTimer = 0f;
		_attackDodgeSlowdownEnemyTimer = 0f;		
		_attackVulnerableDodge = false;
		// Also restores Time.timeScale and clears every parry flag and timer.
		ResetParry();
		_owner.RightWeaponTrail.DisableEffect();
		_owner.LeftWeaponTrail.DisableEffect();
	}
	
	public override bool IsEnemyLastAttack()
	{
		// Depends on _comboData, so it is only meaningful while the state is active.
		return _currentAttack == _comboData.ComboAttacks.Length - 1;
	}

	// Random combo.
	private EnemyComboData GetRandomCombo()
	{
		// On zero combos an error is logged but execution continues, so the later indexing has
		// nothing to pick from.
		if (_stageData.StageCombos.Length == 0)
		{
			Debug.LogError("EnemyStateAttack.GetRandomCombo(): Stage[" + _owner.CurrentStage + "] has zero combos.");
		}

		int selectedCombo = -1;

		// Reset if this is a new stage.
		if (_lastUsedStage != _owner.CurrentStage)
		{
			// A stage change forgets the last combo, so any combo of the new stage can be chosen.
			_lastUsedCombo = -1;
			_lastUsedStage = _owner.CurrentStage;
		}
		
		// Just one combo. 
		if (_stageData.StageCombos.Length == 1)
		{
			// With a single combo there is nothing to alternate with, so it is returned even if it
			// was the last one used.
			_lastUsedCombo = 0;
			return _stageData.StageCombos[0];
		}

		// Get the lists of all our combos sorted.
		List<int> commonCheck = new List<int>();
		// The last used combo is left out of every bucket, and each remaining combo goes to the
		// bucket of its ComboType.
		List<int> uncommonCheck = new List<int>();
		List<int> rareCheck = new List<int>();
		for (int i = 0; i < _stageData.StageCombos.Length; i++)
		{
			if (i != _lastUsedCombo)
			{
				if (_stageData.StageCombos[i].ComboType == CombatEnums.EnemyComboType.Common)
				{
					commonCheck.Add(i);
				}
				
				if (_stageData.StageCombos[i].ComboType == CombatEnums.EnemyComboType.Uncommon)
				{
					uncommonCheck.Add(i);
				}

				if (_stageData.StageCombos[i].ComboType == CombatEnums.EnemyComboType.Rare)
				{
					rareCheck.Add(i);
				}
			}
		}

		// A bucket with no candidates contributes zero weight, so its probability cannot be
		// rolled.
		float commonCheckP = 0f;
		if (commonCheck.Count > 0)
		{
			commonCheckP = _stageData.CommonComboProbability;
		}

		float uncommonCheckP = 0f;
		if (uncommonCheck.Count > 0)
		{
			uncommonCheckP = _stageData.UncommonComboProbability;
		}

		float rareCheckP = 0f;
		if (rareCheck.Count > 0)
		{
			rareCheckP = _stageData.RareComboProbability;
		}

		// Example: weights 0.6, 0.3, 0.1 with the only rare combo just used gives 0 for rare and a
		// total of 0.9, so common wins about two thirds of the time.
		float totalProbability = commonCheckP + uncommonCheckP + rareCheckP;

		if (totalProbability > 0f)
		{
			// Random.value lies in [0, 1], so random lies in [0, total]; thresholds are
			// cumulative, and Random.Range with ints excludes its upper bound, so the index stays
			// within the list.
			float random = Random.value * totalProbability;
			if (random <= commonCheckP)
			{
				selectedCombo = commonCheck[Random.Range(0, commonCheck.Count)];
			}
			else if (random <= (commonCheckP + uncommonCheckP))
			{
				selectedCombo = uncommonCheck[Random.Range(0, uncommonCheck.Count)];
			}
			else if (random <= (commonCheckP + uncommonCheckP + rareCheckP))
			{
				selectedCombo = rareCheck[Random.Range(0, rareCheck.Count)];
			}
		}
		else
		{
			// If no bucket has weight, for example when all probabilities are zero, the first
			// combo is used.
			Debug.LogWarning("Check the enemy stage[" + _owner.CurrentStage + "] combo probabilities.");
			_lastUsedCombo = 0;
			return _stageData.StageCombos[0];
		}
		
		_lastUsedCombo = selectedCombo;

		return _stageData.StageCombos[selectedCombo];
	}
	
	public void OverrideSelectedCombo(int comboIndex)
	{
		// Only the upper bound is checked. Only _comboData and _lastUsedCombo change; an attack
		// entry already read from the previous combo stays as it is.
		if (_stageData.StageCombos.Length > comboIndex)
		{
			_lastUsedCombo = comboIndex;
			_comboData = _stageData.StageCombos[comboIndex];
		}
		else
		{
			Debug.LogWarning("Check combo override index.");
		}
	}

	public override void Update()
	{
		// Flags are tested in a fixed order, so a step that sets a later flag lets that step run
		// in the same frame, for example stance in leads to attack start, which leads to
		// preparation.
		if (_attackStanceIn)
		{
			ProcessAttackStanceIn();
		}

		if (_attackDodgeSlowdownEnemy)
		{
			ProcessDodgeSlowdownEnemy();
		}

		if (_attackDodgeSlowdownAll)
		{
			ProcessDodgeSlowdownAll();
		}

		// The open window is tested before the pending one, so a window that opens this frame
		// starts its countdown on the next frame.
		if (_parryWindowOpen)
		{
			ProcessParryWindowOpen();
		}

		if (_parryWindowBeforeOpen)
		{
			ProcessParryWindowBeforeOpen();
		}

		// Parry slowdown runs before the attack steps; when a successful parry ends it clears
		// those flags, so they are skipped this frame and middle parry, tested later, runs at
		// once.
		if (_parrySlowdown)
		{
			ProcessParrySlowdown();
		}

		if (_attackStart)
		{
			ProcessAttackStart();
		}

		if (_attackPreparation)
		{
			ProcessAttackPreparation();
		}

		if (_attackExecution)
		{
			ProcessAttackExecution();
		}

		if (_attackOvershoot)
		{
			ProcessAttackOvershoot();
		}

		if (_attackBlend)
		{
			ProcessAttackBlend();
		}

		if (_attackMiddleParry)
		{
			ProcessAttackMiddleParry();
		}

		if (_attackLastParry)
		{
			ProcessAttackLastParry();
		}

		if (_attackStanceOut)
		{
			ProcessAttackStanceOut();
		}
	}

	public void ProcessAttackStanceIn()
	{
		// Example: a 1.0 s stance-in and a 0.3 s crossfade into the attack give 0.7 s; coming from
		// idle with a 0.8 s crossfade, the start is raised to 0.8 s.
		float attackStartTime = _attackStateData.AttackStanceInTime - _crossFadeData.AttackStanceInToAttackTime;
		float crossFadeTime = 0f;
		if (_fsm.PreviousState == _owner.StateIdle)
		{
			crossFadeTime = _crossFadeData.IdleToAttackTime;
		}
		else if (_fsm.PreviousState == _owner.StateBlock)
		{
			crossFadeTime = _crossFadeData.BlockToAttackTime;
		}
		// If the time remaining in the current animation is smaller than the crossfade time
		// we have to force the next animation to start so that it's completed by the time
		// the crossfade ends.
		if (attackStartTime < crossFadeTime)
		{
			attackStartTime = crossFadeTime;
		}
		// Normalized time times clip length gives elapsed seconds; the step also ends if the
		// animation has stopped.
		if (!_owner.AnimationWrapper.IsPlaying() || 
			_owner.AnimationWrapper.GetNormalizedTime(_attackStateData.AnimAttackStanceIn) * _attackStateData.AttackStanceInTime > attackStartTime)
		{
			_attackStanceIn = false;
			_attackStart = true;
		}
	}

	public void ProcessAttackStart()
	{
		float crossFadeTime = _crossFadeData.AttackStanceInToAttackTime;
		// The preparation clip is crossfaded over the stance-to-attack time so that it overlaps
		// the end of the stance.
		_owner.AnimationWrapper.CrossFade(_attackIterpolatorData.GetAnimPreparation(), _attackIterpolatorData.GetPreparationTime(_attackDifficulty), crossFadeTime);
		AnimateCamera(_attackIterpolatorData.GetAttackDir());
		// If both hands enable parry effects, the left spawner is assigned last and wins.
		if (_attackIterpolatorData.GetPlayerCanParry())
		{
			_parryWindowBeforeOpen = true;
			_parryWindowStartTimer = _attackIterpolatorData.GetParryWindowStart(_attackDifficulty);
			if (_attackIterpolatorData.GetEnableRightHandParryFx())
			{
				_owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
			}

			if (_attackIterpolatorData.GetEnableLeftHandParryFx())
			{
				_owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
			}
		}
		// Arming _appliedAttackDamage as false allows one damage check per attack.
		_appliedAttackDamage = false;
		_attackStart = false;
		_attackPreparation = true;
		_owner.RaiseEventStartAttackPreparation();
	}

	public void ProcessAttackPreparation()
	{
		// Normalized time gets bigger than 1 if the animation is looping.
		if (!_owner.AnimationWrapper.IsPlaying() || 
			_owner.AnimationWrapper.GetNormalizedTime(_attackIterpolatorData.GetAnimPreparation()) >= 1)
		{
			// Execution starts with Play, not a crossfade, once preparation finishes.
			_owner.AnimationWrapper.Play(_attackIterpolatorData.GetAnimExecution(), _attackIterpolatorData.GetExecutionTime(_attackDifficulty));
			_appliedAttackDamage = false;
			_attackPreparation = false;
			_attackExecution = true;
			_owner.RaiseEventStartAttackExecution();
			if (_attackIterpolatorData.GetEnableRightTrailFx())
			{
				_owner.RightWeaponTrail.EnableEffect();
			}

			if (_attackIterpolatorData.GetEnableLeftTrailFx())
			{
				_owner.LeftWeaponTrail.EnableEffect();
			}
			
			// Any type other than Strong plays the weak attack sound.
			CombatEnums.AttackType attackType = _attackIterpolatorData.GetAttackType();
			if (attackType == CombatEnums.AttackType.Strong)
			{
				_owner.SoundController.OnStrongAttack();
			}
			else
			{
				_owner.SoundController.OnWeakAttack();
			}
		}
	}

	public void ProcessAttackExecution()
	{
		// A successful parry suppresses damage for this attack.
		if (!_appliedAttackDamage && !_parrySuccess)
		{
			float currentTime = _owner.AnimationWrapper.GetNormalizedTime(_attackIterpolatorData.GetAnimExecution());
			// Converts normalized time to seconds; example: a 0.8 s execution at normalized 0.7 is
			// 0.56 s, which passes a damage time of 0.5 s.
			currentTime *= _attackIterpolatorData.GetExecutionTime(_attackDifficulty);
			if (currentTime > _attackIterpolatorData.GetDamageTimeInExecution(_attackDifficulty))
			{
				EnemyAttack enemyAttack = GetCurrentAttackData();
				CombatEnums.AttackedResult attackedResult = CombatEnums.AttackedResult.None;
				attackedResult = _owner.PlayerController.Attacked(enemyAttack);

				if (attackedResult == CombatEnums.AttackedResult.Hit)
				{
					// Blood is added only for strong hits or when the player is at half health or
					// below.
					if (enemyAttack.AttackType == CombatEnums.AttackType.Strong ||
						_owner.PlayerController.GetHitPointsFactor() <= 0.5f)
					{
						SetDamageTexture();
					}
				}
				
				// ParrySuccess is counted here as well, though a successful parry skips this
				// block; that case is counted in ProcessParrySlowdown.
				if (attackedResult == CombatEnums.AttackedResult.Dodge ||
				    attackedResult == CombatEnums.AttackedResult.Block ||
				    attackedResult == CombatEnums.AttackedResult.ParrySuccess)
				{
					_playerAvoidanceCounter++;
				}
				
				if (_currentAttack == _comboData.ComboAttacks.Length - 1)
				{
					// Last attack in combo.					
					if (attackedResult == CombatEnums.AttackedResult.Dodge)
					{
						// Dodging the final blow slows the whole game and leaves the enemy open to
						// a counter via Attacked.
						_attackDodgeSlowdownAll = true;
						_attackDodgeSlowdownAllTimer = _attackStateData.AttackDodgeSlowdownAllTime;
						Time.timeScale = _attackStateData.AttackDodgeSlowdownRate;
						// Example: a four-attack combo with three avoided gives 0.75.
						_playerAvoidancePercentage = _playerAvoidanceCounter / (float)_comboData.ComboAttacks.Length;
						_attackVulnerableDodge = true;
						_owner.SoundController.OnSlowDown();
					}

					if (attackedResult == CombatEnums.AttackedResult.Block)
					{
						// Blocking the final blow sends the enemy to the vulnerable state with the
						// avoidance ratio.
						_playerAvoidancePercentage = _playerAvoidanceCounter / (float)_comboData.ComboAttacks.Length;
						_owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Block, _playerAvoidancePercentage);
						_fsm.SetNextState(_owner.StateVulnerable);
					}		
				}
				
				// Set whatever the result, so the player is queried only once per attack.
				_appliedAttackDamage = true;
			}
		}
		// Normalized time gets bigger than 1 if the animation is looping.
		if (!_owner.AnimationWrapper.IsPlaying() ||
		    _owner.AnimationWrapper.GetNormalizedTime(_attackIterpolatorData.GetAnimExecution()) >= 1)
		{
			// Overshoot starts when execution ends, whether or not damage was applied, and the
			// weapon trails are switched off.
			_owner.AnimationWrapper.Play(_attackIterpolatorData.GetAnimOvershoot(), _attackIterpolatorData.GetOvershootTime(_attackDifficulty));
			_attackExecution = false;
			_attackOvershoot = true;
			_owner.RaiseEventStartAttackOvershoot();
			_owner.RightWeaponTrail.DisableEffect();
			_owner.LeftWeaponTrail.DisableEffect();
		}
	}

	public void ProcessAttackOvershoot()
	{
		// Normalized time gets bigger than 1 if the animation is looping.
		if (!_owner.AnimationWrapper.IsPlaying() ||
		    _owner.AnimationWrapper.GetNormalizedTime(_attackIterpolatorData.GetAnimOvershoot()) >= 1)	
		{
			// The blend clip is played in full after overshoot; ProcessAttackBlend decides when to
			// leave it.
			_owner.AnimationWrapper.Play(_attackIterpolatorData.GetAnimBlend(), _attackIterpolatorData.GetBlendTime(_attackDifficulty));
			_attackOvershoot = false;
			_attackBlend = true;
			_owner.RaiseEventStartAttackBlend();
		}
	}

	public void ProcessAttackBlend()
	{
		// Example: a blend percentage of 0.2 means the next step starts once the blend clip passes
		// normalized time 0.8.
		float blendPercentage = _crossFadeData.LastAttackBlendPercentage;
		if (_attackIterpolatorData.GetIncreasedMiddleAttackCrossfade() && !IsEnemyLastAttack())
		{
			blendPercentage = _crossFadeData.MiddleAttackBlendPercentage;
		}
		if (!_owner.AnimationWrapper.IsPlaying() ||
			_owner.AnimationWrapper.GetNormalizedTime(_attackIterpolatorData.GetAnimBlend()) > 1 - blendPercentage)
		{
			ResetParry();
			// The time left in the blend clip becomes the crossfade length, so the next clip
			// finishes blending just as the blend clip would end.
			float blendTime = _owner.AnimationWrapper.GetRemainingTime(_attackIterpolatorData.GetAnimBlend(), _attackIterpolatorData.GetBlendTime(_attackDifficulty));
			if (_currentAttack < _comboData.ComboAttacks.Length - 1)
			{	// This is not the last attack in the combo.
				_currentAttack++;
				_attackIterpolatorData = _comboData.ComboAttacks[_currentAttack];
				// The next attack repeats the setup of ProcessAttackStart, but crossfades from the
				// blend clip instead of the stance.
				_owner.AnimationWrapper.CrossFade(_attackIterpolatorData.GetAnimPreparation(), _attackIterpolatorData.GetPreparationTime(_attackDifficulty), blendTime);
				AnimateCamera(_attackIterpolatorData.GetAttackDir());
				if (_attackIterpolatorData.GetPlayerCanParry())
				{
					_parryWindowBeforeOpen = true;
					_parryWindowStartTimer = _attackIterpolatorData.GetParryWindowStart(_attackDifficulty);
					if (_attackIterpolatorData.GetEnableRightHandParryFx())
					{
						_owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
					}
					
					if (_attackIterpolatorData.GetEnableLeftHandParryFx())
					{
						_owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
					}
				}
				_appliedAttackDamage = false;
				_attackBlend = false;
				_attackPreparation = true;
				_owner.RaiseEventStartAttackPreparation();
			}
			else
			{	// This is the last attack in the combo.
				// After the last attack the stance-out clip is crossfaded in, and the state waits
				// for it to end.
				_owner.AnimationWrapper.CrossFade(_attackStateData.AnimAttackStanceOut, _attackStateData.AttackStanceOutTime, blendTime);
				_attackBlend = false;
				_attackStanceOut = true;
			}
		}
	}

	public void ProcessAttackMiddleParry()
	{
		// Only set for attacks that are not the last, so the increment below stays within the
		// combo. Example: a parry percentage of 0.25 starts the next attack at normalized 0.75.
		if (!_owner.AnimationWrapper.IsPlaying() ||
		    _owner.AnimationWrapper.GetNormalizedTime(GetParryAnim()) > 1 - _crossFadeData.AttackParryPercentage)
		{
			ResetParry();
			// Remaining parry clip time is used as the crossfade into the next preparation.
			float blendTime = _owner.AnimationWrapper.GetRemainingTime(GetParryAnim(), GetParryAnimTime());
			// This is not the last attack in the combo.
			
			_currentAttack++;
			_attackIterpolatorData = _comboData.ComboAttacks[_currentAttack];
			_owner.AnimationWrapper.CrossFade(_attackIterpolatorData.GetAnimPreparation(), _attackIterpolatorData.GetPreparationTime(_attackDifficulty), blendTime);
			AnimateCamera(_attackIterpolatorData.GetAttackDir());
			if (_attackIterpolatorData.GetPlayerCanParry())
			{
				_parryWindowBeforeOpen = true;
				_parryWindowStartTimer = _attackIterpolatorData.GetParryWindowStart(_attackDifficulty);
				if (_attackIterpolatorData.GetEnableRightHandParryFx())
				{
					_owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
				}
				
				if (_attackIterpolatorData.GetEnableLeftHandParryFx())
				{
					_owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
				}
			}
			_appliedAttackDamage = false;
			_attackBlend = false;
			_attackPreparation = true;
			_owner.RaiseEventStartAttackPreparation();
		}
	}

	public void ProcessAttackLastParry()
	{
		// One-shot: the flag is cleared at once and the FSM is told to switch to the vulnerable
		// state with the Parry cause.
		_attackLastParry = false;

		_owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Parry, _playerAvoidancePercentage);
		_fsm.SetNextState(_owner.StateVulnerable);
	}

	public void ProcessAttackStanceOut()
	{
		// Stance out ends only when the clip stops playing; PlayerStartedAttack can end it earlier
		// by moving to block.
		if (!_owner.AnimationWrapper.IsPlaying())
		{
			_attackStanceOut = false;
			_fsm.SetNextState(_owner.StateIdle);
		}
	}

	public void ProcessDodgeSlowdownEnemy()
	{
		// Real delta time is used so the countdown is not stretched by the slowed time scale.
		_attackDodgeSlowdownEnemyTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		if (_attackDodgeSlowdownEnemyTimer <= 0)
		{
			_attackDodgeSlowdownEnemy = false;
			_owner.AnimationWrapper.TimeScale = 1;
		}
	}

	public void ProcessDodgeSlowdownAll()
	{
		_attackDodgeSlowdownAllTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		if (_attackDodgeSlowdownAllTimer <= 0)
		{
			_attackDodgeSlowdownAll = false;
			Time.timeScale = 1;
			// Second phase: global time returns to normal, but the enemy animation stays at the
			// slowdown rate for AttackDodgeSlowdownEnemyTime.
			_owner.AnimationWrapper.TimeScale = _attackStateData.AttackDodgeSlowdownRate;
			_attackDodgeSlowdownEnemyTimer = _attackStateData.AttackDodgeSlowdownEnemyTime;
			_attackDodgeSlowdownEnemy = true;
		}
	}

	public void ProcessParryWindowOpen()
	{
		// While this timer is positive, PlayerStartedAttack can trigger a parry.
		_parryWindowDurationTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		if (_parryWindowDurationTimer <= 0)
		{
			_parryWindowOpen = false;
		}
	}

	public void ProcessParryWindowBeforeOpen()
	{
		_parryWindowStartTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		if (_parryWindowStartTimer <= 0)
		{
			// Window length is read from the current attack when it opens.
			_parryWindowDurationTimer = _attackIterpolatorData.GetParryWindowDuration(_attackDifficulty);
			_parryWindowBeforeOpen = false;
			_parryWindowOpen = true;
		}
	}

	public void ProcessParrySlowdown()
	{
		// While the game is paused with a time scale of zero, the slowdown timer does not run.
		if (Time.timeScale > 0)
		{
			if (_parrySlowdownTimer == _attackStateData.AttackParrySlowdownAllTime)
			{   // Hack to avoid some UI blocks.
				_parrySlowdownTimer -= 0.001f;
			}
			else
			{
				// Real time again, so the slowdown lasts AttackParrySlowdownAllTime seconds
				// regardless of the slowed scale.
				_parrySlowdownTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
			}
		}
		if (_parrySlowdownTimer <= 0)
		{
			_parrySlowdown = false;
			Time.timeScale = 1;
			
			// A failed parry only ends the slowdown; a successful one stops the attack steps and
			// plays the parry animation.
			if (_parrySuccess)
			{
				_parrySuccess = false;
				_attackStart = false;
				_attackPreparation = false;
				_attackExecution = false;
				_attackOvershoot = false;
				_attackBlend = false;
				_owner.AnimationWrapper.Play(GetParryAnim(), GetParryAnimTime());
				_owner.PlayerController.StartParry();
				_owner.RightWeaponTrail.DisableEffect();
				_owner.LeftWeaponTrail.DisableEffect();
				_playerAvoidanceCounter++;
				// The last attack leads to vulnerable through ProcessAttackLastParry; otherwise
				// the combo continues through ProcessAttackMiddleParry.
				if (_currentAttack == _comboData.ComboAttacks.Length - 1)
				{
					_attackLastParry = true;
				}
				else
				{
					_attackMiddleParry = true;
				}
			}
		}
	}

	public EnemyAttack GetCurrentAttackData()
	{
		// Builds a new snapshot for PlayerController.Attacked; power adds the owner's
		// AdditionalDamage to the base for the attack type.
		EnemyAttack enemyAttack = new EnemyAttack();
		enemyAttack.AttackType = _attackIterpolatorData.GetAttackType();
		// Any type other than Weak uses the strong stats.
		if (enemyAttack.AttackType == CombatEnums.AttackType.Weak)
		{
			enemyAttack.AttackPower = _statsData.AttackPowerWeak + _owner.AdditionalDamage;
			enemyAttack.StaminaDrain = _statsData.StaminaDrainWeak;
		}
		else
		{
			enemyAttack.AttackPower = _statsData.AttackPowerStrong + _owner.AdditionalDamage;
			enemyAttack.StaminaDrain = _statsData.StaminaDrainStrong;
		}
		enemyAttack.PlayerCanBlock = _attackIterpolatorData.GetPlayerCanBlock();
		enemyAttack.PlayerCanDodge = _attackIterpolatorData.GetPlayerCanDodge();
		enemyAttack.PlayerCanParry = _attackIterpolatorData.GetPlayerCanParry();
		enemyAttack.PlayerCanMiss = _attackIterpolatorData.GetPlayerCanMiss();
		if (_currentAttack == _comboData.ComboAttacks.Length - 1)
		{
			enemyAttack.EnemyLastAttack = true;
		}
		else
		{
			enemyAttack.EnemyLastAttack = false;
		}
		enemyAttack.AttackDir = _attackIterpolatorData.GetAttackDir();
		return enemyAttack;
	}

	// NOTE: All the responses for player attacks are done here.
	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// During preparation, an attack that allows a miss makes the player's blow miss.
		if (_attackPreparation && _attackIterpolatorData.GetPlayerCanMiss())
		{
			return CombatEnums.AttackedResult.Miss;
		}

		if (_attackVulnerableDodge)
		{
			_owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.None, _playerAvoidancePercentage);
			_fsm.SetState(_owner.StateVulnerable); // Entered at once as the slow-blow window (cause None), so this hit lands in full.
			return _owner.StateVulnerable.Attacked(playerAttack);
		}
		else
		{
			// Otherwise the enemy only takes scratch damage.
			_owner.ReduceHitPoints(playerAttack.AttackPowerScratch, playerAttack.Type);
			return CombatEnums.AttackedResult.Scratch;
		}
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		// A parry is possible only in the open window and before this attack has dealt damage;
		// time is slowed for both outcomes.
		if (_parryWindowOpen && !_appliedAttackDamage)
		{
			_parryWindowOpen = false;
			Time.timeScale = _attackStateData.AttackParrySlowdownRate;
			_parrySlowdownTimer = _attackStateData.AttackParrySlowdownAllTime;
			if (CheckParrySuccess(playerAttack))
			{
				_parrySlowdown = true;
				_parrySuccess = true;
				return CombatEnums.AttackedResult.ParrySuccess;
			}
			else
			{
				_parrySlowdown = true;
				return CombatEnums.AttackedResult.ParryFail;
			}
		}
		// Attacking during stance out makes the enemy switch to block.
		if (_attackStanceOut)
		{
			_fsm.SetNextState(_owner.StateBlock);
		}
		
		return CombatEnums.AttackedResult.None;
	}

	public void AnimateCamera(CombatEnums.Direction attackDir)
	{
		// Directions map to camera angles in 45 degree steps with Down at 0; this table is
		// separate from the one in CheckParrySuccess.
		float attackAngle = 0f;
		switch (attackDir)
		{
			case CombatEnums.Direction.Right: attackAngle = 90f; break;
			case CombatEnums.Direction.UpRight: attackAngle = 135f; break;
			case CombatEnums.Direction.Up: attackAngle = 180f; break;
			case CombatEnums.Direction.UpLeft: attackAngle = 225f; break;
			case CombatEnums.Direction.Left: attackAngle = 270f; break;
			case CombatEnums.Direction.DownLeft: attackAngle = 315f; break;
			case CombatEnums.Direction.Down: attackAngle = 0f; break;
			case CombatEnums.Direction.DownRight: attackAngle = 45f; break;
		}
		
		_owner.CombatCamera.ExecuteAttack(attackAngle, attackDir, AttackCameraBehaviour.AttackConfig.ENEMY_ATTACK);
	}
	
	private void ResetParry()
	{
		_attackMiddleParry = false;
		_attackLastParry = false;
		_parryWindowStartTimer = 0f;
		_parryWindowDurationTimer = 0f;
		_parryWindowBeforeOpen = false;
		_parryWindowOpen = false;
		_parrySlowdown = false;
		_parrySlowdownTimer = 0f;
		_parrySuccess = false;
		// Resetting the parry also restores global time.
		Time.timeScale = 1f;
	}
	
	private bool CheckParrySuccess(PlayerAttack playerAttack)
	{
		// Convert to 0 - 360 from -180 - 180
		float playerAngle = playerAttack.Angle;
		// Example: a player angle of 90 becomes 270, and -30 becomes 30.
		if (playerAngle > 0)
		{
			playerAngle = 360 - playerAngle;
		}
		else
		{
			playerAngle = -playerAngle;
		}

		// Tolerance is supplied by the player attack.
		float maxAngleDifference = playerAttack.ParryAngleTolerance;
		float attackAngle = 0;
		CombatEnums.Direction attackDirection = _attackIterpolatorData.GetAttackDir();
		switch (attackDirection)
		{
			case CombatEnums.Direction.Up :
				attackAngle = 180;	
				break;
			case CombatEnums.Direction.UpRight :
				attackAngle = 225;
				break;
			case CombatEnums.Direction.Right :
				attackAngle = 270;
				break;
			case CombatEnums.Direction.DownRight :
				attackAngle = 315;
				break;
			case CombatEnums.Direction.Down :
				attackAngle = 0;
				break;
			case CombatEnums.Direction.DownLeft :
				attackAngle = 45;
				break;
			case CombatEnums.Direction.Left :
				attackAngle = 90;
				break;
			case CombatEnums.Direction.UpLeft :
				attackAngle = 135;
				break;
		}
	
		// The difference is wrapped to the shorter arc; example: attack Down at 0 and player angle
		// 350 give 350, which becomes 10.
		float angleDifference = Mathf.Abs(attackAngle - playerAngle);
		if (angleDifference > 180)
		{
			angleDifference = 360 - angleDifference;
		}
		if (angleDifference <= maxAngleDifference)
		{
			return true;
		}
		
		return false;
		
	}
	
	private AnimationClip GetParryAnim()
	{
		AnimationClip parryClip = null;
		
		// Order of choice: the attack's own parry clip, else the break clip on the last attack,
		// else a clip by attack type and direction.
		if (_attackIterpolatorData.GetAnimParry() != null)
		{
			parryClip = _attackIterpolatorData.GetAnimParry();
		}
		else
		{
			if (_currentAttack == _comboData.ComboAttacks.Length - 1)
			{
				parryClip = _attackStateData.AnimParryBreak;
			}
			else
			{
				if (_attackIterpolatorData.GetAttackType() == CombatEnums.AttackType.Weak)
				{
					switch (_attackIterpolatorData.GetAttackDir())
					{
						case CombatEnums.Direction.Up:
							parryClip = _attackStateData.AnimParryWeakUp;
							break;
						case CombatEnums.Direction.UpRight :
							parryClip = _attackStateData.AnimParryWeakUpRight;	
							break;
						case CombatEnums.Direction.Right :
							parryClip = _attackStateData.AnimParryWeakRight;	
							break;
						case CombatEnums.Direction.DownRight :
							parryClip = _attackStateData.AnimParryWeakDownRight;	
							break;
						case CombatEnums.Direction.Down :
							parryClip = _attackStateData.AnimParryWeakDown;	
							break;
						case CombatEnums.Direction.DownLeft :
							parryClip = _attackStateData.AnimParryWeakDownLeft;	
							break;
						case CombatEnums.Direction.Left :
							parryClip = _attackStateData.AnimParryWeakLeft;	
							break;
						case CombatEnums.Direction.UpLeft :
							parryClip = _attackStateData.AnimParryWeakUpLeft;	
							break;			
					}
				}
				if (_attackIterpolatorData.GetAttackType() == CombatEnums.AttackType.Strong)
				{
					switch (_attackIterpolatorData.GetAttackDir())
					{
						case CombatEnums.Direction.Up:
							parryClip = _attackStateData.AnimParryStrongUp;
							break;
						case CombatEnums.Direction.UpRight :
							parryClip = _attackStateData.AnimParryStrongUpRight;	
							break;
						case CombatEnums.Direction.Right :
							parryClip = _attackStateData.AnimParryStrongRight;	
							break;
						case CombatEnums.Direction.DownRight :
							parryClip = _attackStateData.AnimParryStrongDownRight;	
							break;
						case CombatEnums.Direction.Down :
							parryClip = _attackStateData.AnimParryStrongDown;	
							break;
						case CombatEnums.Direction.DownLeft :
							parryClip = _attackStateData.AnimParryStrongDownLeft;	
							break;
						case CombatEnums.Direction.Left :
							parryClip = _attackStateData.AnimParryStrongLeft;	
							break;
						case CombatEnums.Direction.UpLeft :
							parryClip = _attackStateData.AnimParryStrongUpLeft;	
							break;			
					}
				}
			}
		}
		
		// A null result is logged as an error and still returned.
		if (parryClip == null)
		{
			Debug.LogError("EnemyStateAttack - Missing parry animation.");
		}
		
		return parryClip;
	}
	
	private float GetParryAnimTime()
	{
		// Follows the same order as GetParryAnim, so the clip and its length match.
		if (_attackIterpolatorData.GetAnimParry() != null)
		{
			return _attackIterpolatorData.GetParryTime();
		}
		if (_currentAttack == _comboData.ComboAttacks.Length - 1)
		{
			return _attackStateData.AnimLastParryTime;
		}
		else
		{
			return _attackStateData.AnimMiddleParryTime;
		}
	}

	public void ClearDamageTexture()
	{
		// Clearing sets BloodTexture0 but leaves the blood flags as they are, so
		// ReEvalDamageTexture can put the blood back.
		if (_attackStateData == null)
		{
			_attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
		}

		_owner.EnemyModelSpawner.ModelRightHandInstance.renderer.material.SetTexture("_DecalTex", _attackStateData.BloodTexture0);
		
		// The left hand is touched only for dual-weapon fighters.
		if (_owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.DualWeapon)
		{
			_owner.EnemyModelSpawner.ModelLeftHandInstance.renderer.material.SetTexture("_DecalTex", _attackStateData.BloodTexture0);
		}		
	}

	public void ReEvalDamageTexture()
	{
		// Reapplies blood only on hands already flagged, and only if violence is enabled.
		if (SettingsManager.Instance.ViolenceEnabled)
		{
			if (_attackStateData == null)
			{
				_attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
			}

			if (_weaponBloodRight)
			{
				_owner.EnemyModelSpawner.ModelRightHandInstance.renderer.material.SetTexture("_DecalTex", _attackStateData.BloodTexture1);
			}
			
			if (_weaponBloodLeft && _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.DualWeapon)
			{
				_owner.EnemyModelSpawner.ModelLeftHandInstance.renderer.material.SetTexture("_DecalTex", _attackStateData.BloodTexture1);
			}
		}
	}

	public void SetDamageTexture()
	{
		if (SettingsManager.Instance.ViolenceEnabled)
		{
			if (_attackStateData == null)
			{
				_attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
			}

			// Each hand becomes bloody once, and only if its weapon trail is active for the
			// current attack.
			if (!_weaponBloodRight && _attackIterpolatorData.GetEnableRightTrailFx())
			{
				_weaponBloodRight = true;
				_owner.EnemyModelSpawner.ModelRightHandInstance.renderer.material.SetTexture("_DecalTex", _attackStateData.BloodTexture1);
			}
			
			if (!_weaponBloodLeft && 
				_owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.DualWeapon &&
			    _attackIterpolatorData.GetEnableLeftTrailFx())
			{
				_weaponBloodLeft = true;
				_owner.EnemyModelSpawner.ModelLeftHandInstance.renderer.material.SetTexture("_DecalTex", _attackStateData.BloodTexture1);
			}
		}
	}
}
