/*
 * Player state that runs a chain of sword attacks, one per gesture passed to Attack. Attack
 * records the direction, matches the history against configured sequences to decide whether this
 * hit ends a combo, warns the enemy and loads the clips and timings. Each Update steps the clip
 * stages and resolves the hit partway through Execution. It dispatches the result to events,
 * effects, sound, camera and points and times the slow motion after a last attack. Once no clip
 * runs, it counts the link timeout that ends the chain and returns to idle. CanOverride and
 * CanQueueAttack report when the next input is accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PlayerStateAttack : PlayerController.State
{
    /// <summary>
    /// Taken from the owner in OnEnterState; the sword texture methods fetch it themselves when
    /// called before that.
    /// </summary>
    private PlayerCombatData.AttackData _attackData;

    #region Animation Members and Methods
    /// <summary>
    /// None, Start and Finished mean no attack clip is running; UpdateAttackAnim advances it one
    /// stage at a time.
    /// </summary>
    private CombatEnums.AnimStages _attackState;

    /// <summary>
    /// Both arrays are indexed by (int)AnimStages and rewritten for every attack, clips by
    /// SetAttackAnim and lengths by CopyAttackData.
    /// </summary>
    private AnimationClip[] _attackAnims;
    private float[] _attackAnimLenghts;

    /// <summary>
    /// Only first and regular attacks replace the blocked and parried clips and lengths, so during
    /// a last attack they still hold an earlier hit's values.
    /// </summary>
    private AnimationClip _attackBlockedAnim;
    private float _attackBlockedAnimLenght;
    /// <summary>
    /// Set when the enemy blocks; Update then skips the link timer and waits for the block clip to
    /// end before going idle, and CanQueueAttack refuses new attacks.
    /// </summary>
    private bool _attackBlocked;

    private AnimationClip _attackParriedAnim;
    private float _attackParriedAnimLenght;

    /// <summary>
    /// Attacks since the chain began; a value of 1 selects the FirstAttack set and the first-attack
    /// camera.
    /// </summary>
    private int _attackCounter;
    /// <summary>
    /// Time accumulated while no attack clip runs; cleared only on entering the state and when the
    /// link timeout fires.
    /// </summary>
    private float _attackLinkCurTime;

    // Save current gesture data
    private Gesture.GestureData _gestureData;
    // Collect up to X last gestures
    private List<CombatEnums.Direction> _gestureHistory;
    // Size of last weak/strong attack (0 means no one was performed)
    private int _lastAttackSize;
    #endregion

    #region Attack Override Members
    // Override to next attack on Blend 
    private float _overrideTime;
    /// <summary>
    /// Time the current attack has spent in Overshoot and Blend; CanOverride compares it with
    /// _overrideTime.
    /// </summary>
    private float _overrideCurTime;
    /// <summary>
    /// True for first and regular attacks, false for last attacks and after a parry.
    /// </summary>
    private bool _isOverrideTimeEnabled;
    /// <summary>
    /// Set when the link timeout first expires; a second expiry without a new attack moves to idle,
    /// and for non-last attacks CanOverride returns true while it is set.
    /// </summary>
    private bool _timeOut;
    #endregion

    #region Apply Damage Members
    private float _applyDamageTime;
    private float _applyDamageCurTime;
    /// <summary>
    /// Raised by Attack and lowered as soon as the hit resolves, so each attack reaches the enemy
    /// once.
    /// </summary>
    private bool _applydamage;
    #endregion

    #region Last Attack Slow Down Members
    /// <summary>
    /// Slow motion after a last attack lasts _slowDownTime, counted in _slowDownCurtime with
    /// CombatTimeWrapper.RealDeltaTime.
    /// </summary>
    private float _slowDownCurtime;
    private float _slowDownTime;
    private bool _slowDownLastAttack;
    #endregion

    #region Attack Celebration

    private bool _scratch;
    /// <summary>
    /// Result of this hit's critical roll, passed to EventRegularAttack.
    /// </summary>
    private bool _critical;

    #endregion

	/// <summary>
	/// Set by the first landed last attack and not cleared by OnEnterState or ClearDamageTexture,
	/// so ReEvalDamageTexture can reapply blood later.
	/// </summary>
	private bool _weaponBlood;

	/// <summary>
	/// The history list is created once and reused; OnEnterState clears it for each new chain.
	/// </summary>
	public PlayerStateAttack() 
	{
		_gestureHistory = new List<CombatEnums.Direction>();
		_weaponBlood = false;
	}

    /// <summary>
    /// Starts a fresh chain: counters, timers and flags return to zero before the first Attack
    /// call.
    /// </summary>
    public override void OnEnterState()
    {
        _attackData = _owner.PlayerCombatData.Attack;

        _lastAttackSize = 0;
        _attackCounter = 0;
        _attackLinkCurTime = 0.0f;
        _gestureHistory.Clear();

        _overrideCurTime = 0.0f;
        _overrideTime = 0.0f;
        _overrideCurTime = 0.0f;

        _applyDamageTime = 0.0f;
        _applyDamageCurTime = 0.0f;

        _slowDownCurtime = 0.0f;
        _slowDownTime = 0.0f;
        _slowDownLastAttack = false;

        _applydamage = false;
        _timeOut = false;
        _attackBlocked = false;

        // Backup all attack animations
        // Sized 5 so the arrays can be indexed by the AnimStages stage values.
        _attackAnims = new AnimationClip[5];
        _attackAnimLenghts = new float[5];
        _attackState = CombatEnums.AnimStages.None;
    }

    /// <summary>
    /// Leaving mid slow-down would otherwise keep the game at the last attack's reduced time scale.
    /// </summary>
    public override void OnExitState()
    {
        // Restore time
        Time.timeScale = 1.0f;
        _attackState = CombatEnums.AnimStages.None;
    }

    /// <summary>
    /// UpdateAttackAnim runs first so the checks below see this frame's stage change.
    /// </summary>
    public override void Update()
    {
        UpdateAttackAnim();

        if (IsAttackAnimRunning())
        {
            // The hit resolves only during Execution, once _applyDamageTime has been counted with
            // RealDeltaTime.
            if (_applydamage && _attackState == CombatEnums.AnimStages.Execution)
            {
                if (_applyDamageCurTime < _applyDamageTime)
                {
                    _applyDamageCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                }
                else
                {
                    // Cleared first so the hit is resolved only once per attack.
                    _applydamage = false;

                    float realDamage = _owner.PlayerConfig.Stats.AttackPower;
                    // Scratch damage is attack power times ScratchAttackPowerFactor but never
                    // below 1; power 10 with factor 0.05 gives 0.5, raised to 1.
                    float scratchDamage = Mathf.Max(_owner.PlayerConfig.Stats.AttackPower * _attackData.ScratchAttackPowerFactor, 1.0f);

                    _critical = false;
                    float slowDownFactor = 1.0f;
                    CombatEnums.AttackType attackType = CombatEnums.AttackType.Weak;

                    // Last Attack
                    if (_lastAttackSize != 0)
                    {
                        // A size other than 3, 4 or 5 leaves damage unscaled and the time scale at
                        // 1.
                        switch (_lastAttackSize)
                        {
                            case 3: realDamage *= _attackData.LastAttack3Hits.BonusDamageFactor; slowDownFactor = _attackData.LastAttack3Hits.SlowDownFactor; break; // 3 Hits
                            case 4: realDamage *= _attackData.LastAttack4Hits.BonusDamageFactor; slowDownFactor = _attackData.LastAttack4Hits.SlowDownFactor; break; // 4 Hits
                            case 5: realDamage *= _attackData.LastAttack5Hits.BonusDamageFactor; slowDownFactor = _attackData.LastAttack5Hits.SlowDownFactor; break; // 5 Hits
                        }
                        // Slow motion starts as soon as the hit resolves, whatever the enemy's
                        // response.
                        Time.timeScale = slowDownFactor;
                        _slowDownLastAttack = true;
                        attackType = CombatEnums.AttackType.Strong;
                        _owner.SoundController.OnSlowDown();

                        //inform the statistics that an special attack has been performed
                        _owner.Statistics.LastAttackPerformed(_lastAttackSize);
                    }
                    // Regular attack
                    else
                    {
                        // Check for critical attack
                        float hit = UnityEngine.Random.Range(0.0f, 1.0f);
                        // A chance factor of 0.2 makes roughly one roll in five critical.
                        if (hit <= _owner.PlayerConfig.Stats.CriticalAttackChanceFactor)
                        {
                            realDamage *= _attackData.CriticalAttackPowerFactor;
                            _critical = true;
                            attackType = CombatEnums.AttackType.Strong;
                        }
                    }

                    // Additional damage is added after the multipliers, so it is never scaled:
                    // power 10, critical factor 2 and additional 3 give 23.
                    realDamage += _owner.AdditionalDamage;
                    scratchDamage += _owner.AdditionalDamage;
                    PlayerAttack attack = new PlayerAttack(realDamage, scratchDamage, attackType, _gestureData.direction, _gestureData.angle, _attackData.ParryAngleTolerance);

                    CombatEnums.AttackedResult result = _owner.EnemyController.Attacked(attack);

                    // Cleared before dispatch so only a Block result leaves it set.
                    _attackBlocked = false;

                    switch (result)
                    {
                        case CombatEnums.AttackedResult.Damage:
                            _owner.Statistics.DamageDealt(realDamage);
                            // A landed last attack also bloodies the sword through
                            // SetDamageTexture.
                            if (_lastAttackSize != 0)
                            {
                                if (_owner.EventLastAttack != null)
                                {
                                    _owner.EventLastAttack(_lastAttackSize, _attackCounter);
                                }
                                _owner.EffectsController.LastAttack(_gestureData.angle, _gestureData.direction);
                                _owner.SoundController.OnLastAttack();
                                SetDamageTexture();
                            }
                            else
                            {
                                if (_owner.EventRegularAttack != null)
                                {
                                    _owner.EventRegularAttack(_attackCounter, _critical);
                                }
                                if (_critical)
                                {
                                    _owner.EffectsController.CriticalAttack(_gestureData.angle, _gestureData.direction);
                                    _owner.SoundController.OnCriticalAttack();
                                }
                                else
                                {
                                    _owner.EffectsController.Attack(_gestureData.angle, _gestureData.direction);
                                    _owner.SoundController.OnAttack();
                                }
                            }
                            if (_attackCounter == 1)
                            {
                                _owner.CombatCamera.ExecuteAttack(_gestureData.angle, _gestureData.direction, AttackCameraBehaviour.AttackConfig.FIRST_ATTACK);
                            }
                            else
                            {
                                _owner.CombatCamera.ExecuteAttack(_gestureData.angle, _gestureData.direction, AttackCameraBehaviour.AttackConfig.REGULAR_ATTACK);
                            }
                            _owner.SpecialAttackPoints += _owner.PlayerCombatData.SpecialAttack.Points.PlayerSuccessfulAttack;
                            break;
                        // A scratch breaks the combo: the history and the owner's attack queue are
                        // reset.
                        case CombatEnums.AttackedResult.Scratch:
                            if (_owner.EventScratch != null)
                            {
                                _owner.EventScratch();
                            }
                            _owner.Statistics.DamageDealt(scratchDamage);
                            _owner.EffectsController.Scratch(_gestureData.angle, _gestureData.direction);
                            _owner.SoundController.OnScratch();
                            _gestureHistory.Clear();
                            _owner.SpecialAttackPoints += _owner.PlayerCombatData.SpecialAttack.Points.PlayerScratchAttack;

                            //Restart attack queue
                            _owner.ResetAttackQueue();
                            break;
                        case CombatEnums.AttackedResult.Block:
                            if (_owner.EventAttackBlocked != null)
                            {
                                _owner.EventAttackBlocked();
                            }
                            _owner.EffectsController.SparkOnEnemy(_gestureData.angle, _gestureData.direction);
                            _owner.SoundController.OnBlock();
                            _attackBlocked = true;
                            // The block clip fades in over 1% of its length. Forcing Finished
                            // halts the stage machine, and with _attackBlocked set Update waits
                            // for the clip to end, then goes idle.
                            _owner.AnimationUtil.CrossFade(_attackBlockedAnim, _attackBlockedAnimLenght, _attackBlockedAnimLenght * 0.01f);
                            _attackState = CombatEnums.AnimStages.Finished;
                            _owner.ResetAttackQueue();
                            _owner.CombatCamera.ExecuteDamage(DamageCameraBehaiour.DamageConfig.ENEMY_BLOCK);
                            _gestureHistory.Clear();
                            break;
                        // A miss also breaks the combo but lets the current clips finish.
                        case CombatEnums.AttackedResult.Miss:
                            if (_owner.EventAttackMissed != null)
                            {
                                _owner.EventAttackMissed();
                            }
                            _gestureHistory.Clear();
                            _owner.SoundController.OnMiss();
                            _owner.ResetAttackQueue();
                            break;
                        default:
                            break;
                    }
                }
            }
            if (_slowDownLastAttack)
            {
                // The first pass only moves the timer off zero, so RealDeltaTime accumulates from
                // the next frame; Attack resets it to zero.
                if (_slowDownCurtime == 0.0f)
                {
                    _slowDownCurtime += 0.0001f;
                }
                else if (_slowDownCurtime < _slowDownTime)
                {
                    _slowDownCurtime += _owner.CombatTimeWrapper.RealDeltaTime;
                }
                else
                {
                    // Once slow motion ends, normal speed returns and the next attack starts a new
                    // chain with the FirstAttack set.
                    Time.timeScale = 1.0f;
                    _slowDownLastAttack = false;
                    _lastAttackSize = 0;
                    _gestureHistory.Clear();
                    _attackCounter = 0;
                }
            }
            if (_isOverrideTimeEnabled)
            {
                // The override timer advances only in Overshoot and Blend and stops once it passes
                // _overrideTime.
                if (_attackState == CombatEnums.AnimStages.Overshoot || _attackState == CombatEnums.AnimStages.Blend)
                {
                    if (_overrideCurTime <= _overrideTime)
                    {
                        _overrideCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                    }
                }
            }
        }
        else if (!_attackBlocked)
        {
            // With no clip running and no block, time accumulates towards the link timeout.
            _attackLinkCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
            // The first expiry plays the stance-out clip and restarts the timer; a second full
            // timeout without a new Attack goes idle. With AttackLinkTimeOut 0.5 and the timer
            // starting at zero, idle follows 1 s later.
            if (_attackLinkCurTime >= _attackData.AttackLinkTimeOut)
            {
                if (!_timeOut)
                {
                    _timeOut = true;
                    _gestureHistory.Clear();
                    _attackState = CombatEnums.AnimStages.None;
                    _owner.AnimationUtil.Play(_attackData.AttackStanceOutAnim, _attackData.AttackStanceOutTime);
                    _lastAttackSize = 0;
                    _attackCounter = 0;
                    _attackLinkCurTime = 0.0f;
                    _overrideCurTime = 0.0f;
                    _attackState = CombatEnums.AnimStages.None;
                }
                else
                {
                    _fsm.SetNextState(_owner.StateIdle);
                }
            }
        }
        else if (!_owner.AnimationUtil.IsPlaying())
        {
            // After a block, wait for the block clip to stop, then go idle.
            _fsm.SetNextState(_owner.StateIdle);
        }
    }

    /// <summary>
    /// Starts one attack: resets the per-attack timers, counts the attack and records its
    /// direction.
    /// </summary>
    public override void Attack(ref Gesture.GestureData data)
    {
        _gestureData = data;
        _attackCounter++;
        _applydamage = true;
        _applyDamageCurTime = 0.0f;
        _timeOut = false;
        _overrideCurTime = 0.0f;
        _slowDownCurtime = 0;
        _lastAttackSize = 0;

        _gestureHistory.Add(_gestureData.direction);

        // Sequences are tried in order, and the first one ListSearch finds in the history sets the
        // last-attack size to its direction count. For example, a matched three-direction sequence
        // selects LastAttack3Hits.
        for (int i = 0; i < _attackData.AttackSequences.Length; i++)
        {
            List<CombatEnums.Direction> sequence = new List<CombatEnums.Direction>(_attackData.AttackSequences[i].Directions);

            if (ListSearch<CombatEnums.Direction>.Contains(_gestureHistory, sequence))
            {
                _lastAttackSize = sequence.Count;
                break;
            }
        }

        CombatEnums.AttackType attackType = CombatEnums.AttackType.Weak;
        // Any matched sequence makes the attack Strong, even one whose length has no last-attack
        // set.
        if (_lastAttackSize != 0)
        {
            attackType = CombatEnums.AttackType.Strong;
        }

        // Zero-damage announcement so the enemy can respond at the start; the damage itself is
        // dealt later in Update.
        PlayerAttack attack = new PlayerAttack(0.0f, 0.0f, attackType, _gestureData.direction, _gestureData.angle, _attackData.ParryAngleTolerance);
        CombatEnums.AttackedResult result = _owner.EnemyController.PlayerStartedAttack(attack);

        // A scratch at the start cancels any combo this hit had completed.
        if (result == CombatEnums.AttackedResult.Scratch)
        {
            _gestureHistory.Clear();
            _lastAttackSize = 0;
        }

        // The event raised depends on whether the enemy's current attack is its last attack; a
        // success also grants successful-attack points.
        if (result == CombatEnums.AttackedResult.ParrySuccess)
        {
            //play the regular attack parry successful
            if (!_owner.EnemyController.IsEnemyLastAttack())
            {
                if (_owner.EventRegularParrySuccessful != null)
                {
                    _owner.EventRegularParrySuccessful();
                }
            }
            else //last attack parry successful
            {
                if (_owner.EventLastAttackParrySuccessful != null)
                {
                    _owner.EventLastAttackParrySuccessful();
                }
            }

            _owner.SpecialAttackPoints += _owner.PlayerCombatData.SpecialAttack.Points.PlayerSuccessfulAttack;
        }
        if (result == CombatEnums.AttackedResult.ParryFail)
        {
            //play the regular attack parry fail
            if (!_owner.EnemyController.IsEnemyLastAttack())
            {
                if (_owner.EventRegularParryFailed != null)
                {
                    _owner.EventRegularParryFailed();
                }
            }
            else //last attack parry fail
            {
                if (_owner.EventLastAttackParryFailed != null)
                {
                    _owner.EventLastAttackParryFailed();
                }
            }
        }

        // Stage Start makes the next UpdateAttackAnim begin Preparation.
        SetAttackAnim(_gestureData);
        _attackState = CombatEnums.AnimStages.Start;
    }

    /// <summary>
    /// Allowed only for first and regular attacks, once the override timer reaches _overrideTime or
    /// the link timeout has fired; with AttackOverrideTime 0.1 that is after 0.1 s counted across
    /// Overshoot and Blend.
    /// </summary>
    public override bool CanOverride()
    {
        if (_isOverrideTimeEnabled)
        {
            if (_overrideCurTime >= _overrideTime || _timeOut)
            {
                return true;
            }
        }
        return false;
    }

    private bool IsAttackAnimRunning()
    {
        return !(_attackState == CombatEnums.AnimStages.None || _attackState == CombatEnums.AnimStages.Start || _attackState == CombatEnums.AnimStages.Finished);
    }

    /// <summary>
    /// During a last attack a new attack may queue only in Blend; after a block never; otherwise
    /// always.
    /// </summary>
    public override bool CanQueueAttack()
    {
        if (_lastAttackSize != 0)
        {
            if (_attackState == CombatEnums.AnimStages.Blend)
            {
                return true;
            }
            return false;
        }

        if (_attackBlocked)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Replaces the attack clip with the parried clip and jumps to Blend, so the stage machine
    /// finishes when it stops; override is disabled and the combo dropped.
    /// </summary>
    public override void StartParry()
    {
        _owner.AnimationUtil.Play(_attackParriedAnim, _attackParriedAnimLenght);
        _attackState = CombatEnums.AnimStages.Blend;
        _gestureHistory.Clear();
        _isOverrideTimeEnabled = false;

        // Parry effects and sound run one frame later, after the coroutine's first yield.
        _owner.StartCoroutine(HandleParryGFX());
    }

    private IEnumerator HandleParryGFX()
    {
        yield return null;
        _owner.EffectsController.Parry(_gestureData.angle, _gestureData.direction);
        _owner.SoundController.OnParry();
    }

    /// <summary>
    /// FirstAttack is used for a chain's first hit even if a sequence matched. Otherwise the
    /// last-attack set for sizes 3 to 5 is used, else RegularAttack.
    /// </summary>
    private void SetAttackAnim(Gesture.GestureData data)
    {
        PlayerAttackData.Animations anims = null;
        if (_attackCounter == 1)
        {
            anims = CopyAttackData(data.direction, _attackData.FirstAttack, false);
            _attackBlockedAnim = anims.AnimBlock;
            _attackParriedAnim = anims.AnimParry;
        }
        else
        {
            switch (_lastAttackSize) 
            {
                case 3: anims = CopyAttackData(data.direction, _attackData.LastAttack3Hits, true); break;
                case 4: anims = CopyAttackData(data.direction, _attackData.LastAttack4Hits, true); break;
                case 5: anims = CopyAttackData(data.direction, _attackData.LastAttack5Hits, true); break;
                default:
                    {
                        anims = CopyAttackData(data.direction, _attackData.RegularAttack, false);
                        _attackBlockedAnim = anims.AnimBlock;
                        _attackParriedAnim = anims.AnimParry;
                        break;
                    }
            }
        }
        _attackAnims[(int)CombatEnums.AnimStages.Preparation] = anims.AnimPreparation;
        _attackAnims[(int)CombatEnums.AnimStages.Execution] = anims.AnimExecution;
        _attackAnims[(int)CombatEnums.AnimStages.Overshoot] = anims.AnimOvershoot;
        _attackAnims[(int)CombatEnums.AnimStages.Blend] = anims.AnimBlend;
    }

    /// <summary>
    /// Moves at most one stage per call. Start crossfades into Preparation over half its length,
    /// and later stages Play once AnimationUtil reports the previous clip stopped. Each transition
    /// raises the matching owner event.
    /// </summary>
    private void UpdateAttackAnim()
    {
        int index = 0;

        switch (_attackState)
        {
            case CombatEnums.AnimStages.Start:
                _attackState = CombatEnums.AnimStages.Preparation;
                index = (int)_attackState;
                _owner.AnimationUtil.CrossFade(_attackAnims[index], _attackAnimLenghts[index], _attackAnimLenghts[index] * 0.5f);
                _owner.RaiseEventStartAttackPreparation();
                break;
            case CombatEnums.AnimStages.Preparation:
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _attackState = CombatEnums.AnimStages.Execution;
                    index = (int)_attackState;
                    _owner.AnimationUtil.Play(_attackAnims[index], _attackAnimLenghts[index]);
                    _owner.RaiseEventStartAttackExecution();
                }
                
                break;
            case CombatEnums.AnimStages.Execution:
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _attackState = CombatEnums.AnimStages.Overshoot;
                    index = (int)_attackState;
                    _owner.AnimationUtil.Play(_attackAnims[index], _attackAnimLenghts[index]);
                    _owner.RaiseEventStartAttackOvershoot();
                }
                
                break;
            case CombatEnums.AnimStages.Overshoot:
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _attackState = CombatEnums.AnimStages.Blend;
                    index = (int)_attackState;
                    _owner.AnimationUtil.Play(_attackAnims[index], _attackAnimLenghts[index]);
                    _owner.RaiseEventStartAttackBlend();
                }
                
                break;
            case CombatEnums.AnimStages.Blend:
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    // Finished hands control to Update's no-clip branches.
                    _attackState = CombatEnums.AnimStages.Finished;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Besides returning the direction's clip set, it writes the stage lengths, the apply-damage
    /// time and the override or slow-down values into this state. attackData must be a
    /// PlayerLastAttackData when lastAttack is true and a PlayerRegularAttackData otherwise, or the
    /// cast throws InvalidCastException.
    /// </summary>
    public PlayerAttackData.Animations CopyAttackData(CombatEnums.Direction direction, PlayerAttackData attackData, bool lastAttack)
    {
        PlayerAttackData.Animations selectedAnims = null;
        switch (direction)
        {
            case CombatEnums.Direction.Up: selectedAnims = attackData.Up; break;
            case CombatEnums.Direction.UpRight: selectedAnims = attackData.UpRight; break;
            case CombatEnums.Direction.Right: selectedAnims = attackData.Right; break;
            case CombatEnums.Direction.DownRight: selectedAnims = attackData.DownRight; break;
            case CombatEnums.Direction.Down: selectedAnims = attackData.Down; break;
            case CombatEnums.Direction.DownLeft: selectedAnims = attackData.DownLeft; break;
            case CombatEnums.Direction.Left: selectedAnims = attackData.Left; break;
            case CombatEnums.Direction.UpLeft: selectedAnims = attackData.UpLeft; break;
            default: break;
        }
        _attackAnimLenghts[(int)CombatEnums.AnimStages.Preparation] = attackData.PreparationTime;
        _attackAnimLenghts[(int)CombatEnums.AnimStages.Execution] = attackData.ExecutionTime;
        _attackAnimLenghts[(int)CombatEnums.AnimStages.Overshoot] = attackData.OvershootTime;
        _attackAnimLenghts[(int)CombatEnums.AnimStages.Blend] = attackData.BlendTime;
        _applyDamageTime = attackData.ApplyDamageTime;

        if (lastAttack)
        {
            _slowDownTime = ((PlayerLastAttackData)attackData).SlowDownTime;
            _isOverrideTimeEnabled = false;
            _overrideTime = 0.0f;
        }
        else
        {
            _isOverrideTimeEnabled = true;
            _overrideTime = ((PlayerRegularAttackData)attackData).AttackOverrideTime;
            _attackBlockedAnimLenght = ((PlayerRegularAttackData)attackData).BlockTime;
            _attackParriedAnimLenght = ((PlayerRegularAttackData)attackData).ParryTime;
        }

        return selectedAnims;
    }

    /// <summary>
    /// Shows BloodTexture[0] on the sword and leaves _weaponBlood unchanged.
    /// </summary>
    public void ClearDamageTexture()
    {
        if(_attackData == null)
        {
            _attackData = _owner.PlayerCombatData.Attack;
        }
        this._owner.ModelSword.GetComponent<Renderer>().material.SetTexture("_DecalTex", _attackData.BloodTexture[0]);
    }

    /// <summary>
    /// Reapplies BloodTexture[1] only when violence is enabled and the sword was bloodied;
    /// otherwise the texture is left as it is.
    /// </summary>
    public void ReEvalDamageTexture() 
    {
        if (SettingsManager.Instance.ViolenceEnabled && _weaponBlood)
        {
            if(_attackData == null)
            {
                _attackData = _owner.PlayerCombatData.Attack;
            }
            this._owner.ModelSword.GetComponent<Renderer>().material.SetTexture("_DecalTex", _attackData.BloodTexture[1]);
        }    
    }

	/// <summary>
	/// The flag is set even when violence is off, so ReEvalDamageTexture can still show the blood
	/// if violence is enabled later.
	/// </summary>
	public void SetDamageTexture()
	{
		if (!_weaponBlood)
		{
			_weaponBlood = true;
            if (SettingsManager.Instance.ViolenceEnabled)
			{
				if(_attackData == null)
				{
					_attackData = _owner.PlayerCombatData.Attack;
				}
				this._owner.ModelSword.GetComponent<Renderer>().material.SetTexture("_DecalTex", _attackData.BloodTexture[1]);
			}	
		}
	}
}
