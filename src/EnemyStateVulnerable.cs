/*
 * Runs the window in which the enemy takes real damage. SetVulnerableCause must record the cause
 * before the state is entered, because OnEnterState reads it and OnExitState resets it to None.
 * OnEnterState sets the window length and the first phase flag. Update then calls one Process
 * method per set flag; each plays or loops its clip, counts a timer, and switches flags or leaves
 * for idle or block. Attacked and PlayerStartedAttack decide between full and scratch damage, and
 * SetDamageTexture paints blood decals as hit points fall.
 */
using System;
using UnityEngine;

public class EnemyStateVulnerable : EnemyController.EnemyState
{
    private EnemyFightStyleData.EnemyStateVulnerableData _vulnerableStateData = null;
    private EnemyData.EnemyStageVariationData _stageVariationData = null;
    private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData = null;
	/// <summary>
	/// A value of 1.0 or more selects the perfect window length for the None and Block causes.
	/// </summary>
	private float _avoidancePercent = 0.0f;

	/// <summary>
	/// This is the main window countdown. PlayerStartedAttack treats any value of zero or more as
	/// the window still being open.
	/// </summary>
	private float _vulnerableTimer = 0.0f;
	/// <summary>
	/// This is the damage-idle countdown. When it runs out, it forces the main timer to zero.
	/// </summary>
	private float _vulnerableSubTimer = 0.0f;
    private float _vulnerableParrySubTimer = 0.0f;
	private bool _vulnerableDamageAnim = false;
	private bool _vulnerableDamageIdle = false;
	private bool _vulnerableDamageBlock = false;
	private bool _vulnerableDamageParry = false;
    private bool _vulnerableDamageParryIdle = false;

	private CombatEnums.VulnerableCause _vulnerableCause = CombatEnums.VulnerableCause.None;

    private bool _vulnerableSpecialAttackFirstDamageFlag = false;
    private bool _vulnerableSpecialAttackWaitingEnd = false;
    private bool _vulnerableSpecialAttack = false;
    private bool _vulnerableSpecialAttackDamage = false;
    private bool _vulnerableSpecialAttackStun = false;
    private CombatEnums.SpecialAttackType _specialAttackType = CombatEnums.SpecialAttackType.None;

	private bool _vulnerableIgnoreSubTimer = false;
	/// <summary>
	/// This flag marks an attack expected to land. Attacked clears it and deals full damage only if
	/// it was set.
	/// </summary>
	private bool _vulnerableAttackInProgress = false;
    /// <summary>
    /// This is set when the player swings after the window closed. The timer path then leaves for
    /// block instead of idle.
    /// </summary>
    private bool _vulnerableAttackAfterWindow = false;
    private AnimationClip _vulnerableDamageAnimClip = null;
	private float _vulnerableDamageAnimTime = 0.0f;
	
	/// <summary>
	/// Holds one flag per decal level in SetDamageTexture, indices 0 to 14, so each level's texture
	/// is set at most once until ReEvalDamageTexture clears the flags.
	/// </summary>
	bool[] _damageLevel;

    public EnemyStateVulnerable()
        : base()
    {
        _damageLevel = new bool[15];
        for (int index = 0; index < _damageLevel.Length; ++index)
        {
            _damageLevel[index] = false;
        }
    }

	public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
	{
		base.Init (owner, fsm);
		
		// Set up visual damage
		
		if (_owner.EnemyDataWrapper != null)
		{
	        // The data is cached only for SetDamageTexture, then dropped so OnEnterState loads it
	        // again. With violence enabled and full hit points, this applies the three
	        // BloodTexture0 levels.
	        _vulnerableStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable;
			SetDamageTexture();
			_vulnerableStateData = null;
		}
	}
	
    public override void OnEnterState()
    {
        _vulnerableStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable;
        _stageVariationData = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage];
        _crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;

		// None and Block share a length chosen by avoidance: 1.0 uses VulnerablePerfectTime, while
		// 0.8 uses VulnerableNotPerfectTime.
		if ((CombatEnums.VulnerableCause.None == _vulnerableCause) || (CombatEnums.VulnerableCause.Block == _vulnerableCause)) 
		{
			if (_avoidancePercent >= 1.0f)
			{
				_vulnerableTimer = _stageVariationData.VulnerablePerfectTime;
			}
			else
			{
				_vulnerableTimer = _stageVariationData.VulnerableNotPerfectTime;
			}
		}
		
		if (CombatEnums.VulnerableCause.None == _vulnerableCause)
		{
			// For None, no clip or phase starts here. The state waits for Attacked, and that first
			// hit always deals full damage.
			_vulnerableAttackInProgress = true;
		}
		
		if (CombatEnums.VulnerableCause.Block == _vulnerableCause)
		{
			_owner.AnimationWrapper.CrossFade(_vulnerableStateData.AnimDamageBlock, _vulnerableStateData.DamageBlockAnimTime, _crossFadeData.AttackToVulnerableBlock);
			_vulnerableDamageBlock = true;
		}
		
		if (CombatEnums.VulnerableCause.Parry == _vulnerableCause)
		{
			// Parry starts no clip; ProcessVulnerableParry waits for the current clip to end. The
			// main timer is not counted during the parry phases, so it stays at
			// VulnerableParryTime and PlayerStartedAttack keeps seeing the window open.
			_vulnerableTimer = _stageVariationData.VulnerableParryTime;
			_vulnerableDamageParry = true;
		}

        if (CombatEnums.VulnerableCause.SpecialAttack == _vulnerableCause)
        {
            // The first hit is routed to ProcessVulnerableSpecialAttack. The exit timers stay
            // frozen until PlayerFinishedSpecialAttack.
            _vulnerableAttackInProgress = true;
            _vulnerableSpecialAttackWaitingEnd = true;
            _vulnerableSpecialAttackFirstDamageFlag = true;
        }
    }

    public override void OnExitState()
    {
        _vulnerableStateData = null;
        _stageVariationData = null;
        _crossFadeData = null;

		// Resetting these means a later entry without a new SetVulnerableCause call behaves as
		// cause None.
		_vulnerableCause = CombatEnums.VulnerableCause.None;
		_avoidancePercent = 0.0f;
        _specialAttackType = CombatEnums.SpecialAttackType.None;

		_vulnerableTimer = 0.0f;
		_vulnerableSubTimer = 0.0f;
        _vulnerableParrySubTimer = 0.0f;
		_vulnerableDamageAnim = false;
		_vulnerableDamageIdle = false;
		_vulnerableDamageBlock = false;
		_vulnerableDamageParry = false;
        _vulnerableDamageParryIdle = false;
		_vulnerableIgnoreSubTimer = false;
		_vulnerableAttackInProgress = false;
        _vulnerableAttackAfterWindow = false;
        _vulnerableDamageAnimClip = null;
		_vulnerableDamageAnimTime = 0.0f;
        _vulnerableSpecialAttackFirstDamageFlag = false;
        _vulnerableSpecialAttackWaitingEnd = false;
        _vulnerableSpecialAttack = false;
        _vulnerableSpecialAttackDamage = false;
        _vulnerableSpecialAttackStun = false;

    }

    public override void Update()
    {
		// Flags are checked in this fixed order. A phase switched on by an earlier method, such as
		// damage idle after the block reaction, runs in the same frame; one switched on by a later
		// method waits a frame.
		if (_vulnerableDamageBlock)
		{
			ProcessVulnerableBlock();
		}

        if (_vulnerableDamageParryIdle)
        {
            ProcessVulnerableParryIdle();
        }
		
		if (_vulnerableDamageParry)
		{
			ProcessVulnerableParry();
		}

        if (_vulnerableSpecialAttack)
        {
            ProcessVulnerableSpecialAttack();
        }

        if (_vulnerableSpecialAttackDamage)
        {
            ProcessVulnerableSpecialAttackDamage();
        }

        if (_vulnerableSpecialAttackStun)
        {
            ProcessVulnerableSpecialAttackStun();
        }

        if (_vulnerableDamageIdle)
        {
            ProcessVulnerableIdle();
        }
		
		if (_vulnerableDamageAnim)
		{
			ProcessVulnerableDamageAnim();
		}

		// The main timer runs only during the hit clip and damage idle, and only once per frame.
		if (_vulnerableDamageAnim || _vulnerableDamageIdle)
		{
			ProcessVulnerableTimer();
		}
	}
	
	/// <summary>
	/// While the blocked-hit clip plays, this reports its normalized progress. When the clip ends,
	/// it reports 1.0, loops damage idle and starts the VulnerableBlockSubTime countdown.
	/// </summary>
	public void ProcessVulnerableBlock()
	{
		if (!_owner.AnimationWrapper.IsPlaying())
		{
			_owner.AnimationWrapper.Play(_vulnerableStateData.AnimDamageIdle, _vulnerableStateData.DamageIdleAnimTime);

            _vulnerableSubTimer = _vulnerableStateData.VulnerableBlockSubTime;
            _vulnerableDamageIdle = true;
            _vulnerableDamageBlock = false;
							
			_owner.RaiseEventVulnerableBlock(1.0f);
		}
		else if (_owner.AnimationWrapper.GetNormalizedTime(_vulnerableStateData.AnimDamageBlock) > 0.0f)
		{
			_owner.RaiseEventVulnerableBlock(_owner.AnimationWrapper.GetNormalizedTime(_vulnerableStateData.AnimDamageBlock));
        }				
	}

    /// <summary>
    /// Returns to idle when the parry sub-timer reaches zero. A hit in between clears this phase
    /// through Attacked.
    /// </summary>
    public void ProcessVulnerableParryIdle()
    {
        if (!_owner.AnimationWrapper.IsPlaying())
        {
            _owner.AnimationWrapper.Play(_vulnerableStateData.AnimDamageParryIdle, _vulnerableStateData.DamageParryIdleAnimTime);
        }

        _vulnerableParrySubTimer -= _owner.CombatTimeWrapper.RealDeltaTime;

        if (_vulnerableParrySubTimer <= 0.0f)
        {
            _vulnerableParrySubTimer = 0.0f;
            _vulnerableDamageParryIdle = false;
            _fsm.SetNextState(_owner.StateIdle);
        }
    }

	/// <summary>
	/// This follows whichever clip is current, since the parry entry starts none; the null check
	/// skips the event when nothing is current. When the clip stops, it moves to the looping parry
	/// idle.
	/// </summary>
	public void ProcessVulnerableParry()
	{
		if (!_owner.AnimationWrapper.IsPlaying())
		{
			_owner.AnimationWrapper.Play(_vulnerableStateData.AnimDamageParryIdle, _vulnerableStateData.DamageParryIdleAnimTime);
							
            _vulnerableParrySubTimer = _vulnerableStateData.VulnerableParrySubTime;

			_vulnerableDamageParry = false;
            _vulnerableDamageParryIdle = true;

			_owner.RaiseEventVulnerableParry(1.0f);
		}
		else if (_owner.AnimationWrapper.GetCurrentAnim() != null && _owner.AnimationWrapper.GetNormalizedTime(_owner.AnimationWrapper.GetCurrentAnim()) > 0.0f)
		{
            _owner.RaiseEventVulnerableParry(_owner.AnimationWrapper.GetNormalizedTime(_owner.AnimationWrapper.GetCurrentAnim()));
        }
	}

    /// <summary>
    /// The timer is reassigned each frame, so it only counts once a later phase takes over. Damage
    /// waits for the hit clip to end. Stun and StunAndDamage start the cross-fade so it finishes
    /// with the hit clip; e.g. a 1.0 clip with a 0.2 fade starts past 0.8. A None type matches no
    /// case and leaves this phase running.
    /// </summary>
    public void ProcessVulnerableSpecialAttack()
    {
        switch (_specialAttackType)
        {
            case CombatEnums.SpecialAttackType.Damage:
                _vulnerableTimer = _stageVariationData.VulnerableSpecialAttackDamageTime;

                if (!_owner.AnimationWrapper.IsPlaying())
                {
                    _owner.AnimationWrapper.Play(_vulnerableStateData.AnimDamageIdle, _vulnerableStateData.DamageIdleAnimTime);
                    _vulnerableSpecialAttack = false;
                    _vulnerableSpecialAttackDamage = true;
                }
                break;
            case CombatEnums.SpecialAttackType.Stun:
                _vulnerableTimer = _stageVariationData.VulnerableSpecialAttackStunTime;

                if (_owner.AnimationWrapper.GetCurrentTime(_vulnerableDamageAnimClip, _vulnerableDamageAnimTime) > _vulnerableDamageAnimTime - _crossFadeData.VulnerableDamageToStun ||
                    !_owner.AnimationWrapper.IsPlaying())
                {
                    _owner.AnimationWrapper.CrossFade(_vulnerableStateData.AnimDamageParryIdle, _vulnerableStateData.DamageParryIdleAnimTime, _crossFadeData.VulnerableDamageToStun);
                    _vulnerableSpecialAttack = false;
                    _vulnerableSpecialAttackStun = true;
                }
                break;
            case CombatEnums.SpecialAttackType.StunAndDamage:
                _vulnerableTimer = _stageVariationData.VulnerableSpecialAttackStunAndDamageTime;

                if (_owner.AnimationWrapper.GetCurrentTime(_vulnerableDamageAnimClip, _vulnerableDamageAnimTime) > _vulnerableDamageAnimTime - _crossFadeData.VulnerableDamageToStun ||
                    !_owner.AnimationWrapper.IsPlaying())
                {
                    _owner.AnimationWrapper.CrossFade(_vulnerableStateData.AnimDamageParryIdle, _vulnerableStateData.DamageParryIdleAnimTime, _crossFadeData.VulnerableDamageToStun);
                    _vulnerableSpecialAttack = false;
                    _vulnerableSpecialAttackStun = true;
                }
                break;
        }
    }

    /// <summary>
    /// The countdown stays frozen until PlayerFinishedSpecialAttack, then leads to idle when it
    /// runs out.
    /// </summary>
    public void ProcessVulnerableSpecialAttackDamage()
    {
        if (!_owner.AnimationWrapper.IsPlaying())
        {
            _owner.AnimationWrapper.Play(_vulnerableStateData.AnimDamageIdle, _vulnerableStateData.DamageIdleAnimTime);
        }

        if (!_vulnerableSpecialAttackWaitingEnd)
        {
            _vulnerableTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
            if (_vulnerableTimer <= 0.0f)
            {
                _fsm.SetNextState(_owner.StateIdle);
            }
        }
    }

    /// <summary>
    /// The stun-loop event is raised on each restart. Leaving for idle needs three things: the
    /// special attack has ended, the timer has run out, and the owner allows it.
    /// </summary>
    public void ProcessVulnerableSpecialAttackStun()
    {
        if (!_owner.AnimationWrapper.IsPlaying())
        {
            _owner.AnimationWrapper.Play(_vulnerableStateData.AnimDamageParryIdle, _vulnerableStateData.DamageParryIdleAnimTime);
            _owner.RaiseEventVulnerableSpecialStunLoop();
        }

        if (!_vulnerableSpecialAttackWaitingEnd)
        {
            _vulnerableTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
            if (_vulnerableTimer <= 0.0f && _owner.CanExitSpecialAttackStunIdle)
            {
                _fsm.SetNextState(_owner.StateIdle);
            }
        }
    }
	
	/// <summary>
	/// PlayerStartedAttack can freeze the sub-timer. When the sub-timer expires, zeroing the main
	/// timer lets ProcessVulnerableTimer, which runs later in the same Update, end the window that
	/// frame unless an attack is in progress.
	/// </summary>
	public void ProcessVulnerableIdle()
	{
		if (!_owner.AnimationWrapper.IsPlaying())
		{
			_owner.AnimationWrapper.Play(_vulnerableStateData.AnimDamageIdle, _vulnerableStateData.DamageIdleAnimTime);
		}
		
		if (!_vulnerableIgnoreSubTimer)
		{
			_vulnerableSubTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		
			if (_vulnerableSubTimer <= 0.0f)
			{
				_vulnerableTimer = 0.0f;
			}
        }
	}
	
    /// <summary>
    /// Each landed hit gets a fresh idle period with an unfrozen sub-timer.
    /// </summary>
    public void ProcessVulnerableDamageAnim()
	{
		if (!_owner.AnimationWrapper.IsPlaying())
		{
            _vulnerableSubTimer = _vulnerableStateData.VulnerableSubTime;

            _owner.AnimationWrapper.Play(_vulnerableStateData.AnimDamageIdle, _vulnerableStateData.DamageIdleAnimTime);
			
			_vulnerableDamageAnim = false;
			_vulnerableIgnoreSubTimer = false;
			_vulnerableDamageIdle = true;
        }
    }
	
	/// <summary>
	/// Once the window is out and no attack is on the way, the state leaves for idle from damage
	/// idle. After a late swing it leaves for block instead, either from damage idle or once the
	/// hit clip passes VulnerableDamageCancelTime; e.g. with a cancel time of 0.3, the hit clip is
	/// cut after 0.3 of it has played.
	/// </summary>
	public void ProcessVulnerableTimer()
	{
		_vulnerableTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		
		if (_vulnerableTimer <= 0.0f)
		{
			if (!_vulnerableAttackInProgress)
			{
                if (_vulnerableAttackAfterWindow)
                {
                    if (_vulnerableDamageIdle ||
                        (_vulnerableDamageAnim && _owner.AnimationWrapper.GetCurrentTime(_vulnerableDamageAnimClip, _vulnerableDamageAnimTime) > _crossFadeData.VulnerableDamageCancelTime))
                    {
                        _fsm.SetNextState(_owner.StateBlock);
                    }
                }
                else
                {
                    if (_vulnerableDamageIdle)
                    {
                        _fsm.SetNextState(_owner.StateIdle);
                    }
                }
            }
		}
	}
	
	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// Every hit consumes the flag. That allows one full-damage hit per PlayerStartedAttack, or
		// one from entry for the None and SpecialAttack causes.
		bool wasAttackInProgress = _vulnerableAttackInProgress;
		
        _vulnerableAttackInProgress = false;
		
		if (wasAttackInProgress)
		{
			if ((CombatEnums.VulnerableCause.None == _vulnerableCause) || // this is the slow blow window case
				(CombatEnums.VulnerableCause.Block == _vulnerableCause) ||
				(CombatEnums.VulnerableCause.Parry == _vulnerableCause) ||
                (CombatEnums.VulnerableCause.SpecialAttack == _vulnerableCause))
			{
                // Only the first special-attack hit goes to the special phase; later hits play a
                // normal reaction. The other phase flags are cleared so the hit replaces whatever
                // phase was running.
                if (_vulnerableSpecialAttackFirstDamageFlag)
                {
                    _vulnerableDamageAnim = false;
                    _vulnerableSpecialAttack = true;
                }
                else
                {
                    _vulnerableDamageAnim = true;
                    _vulnerableSpecialAttack = false;
                }

                _vulnerableSpecialAttackFirstDamageFlag = false;
                _vulnerableSpecialAttackDamage = false;
                _vulnerableSpecialAttackStun = false;
                _vulnerableDamageIdle = false;
                _vulnerableDamageBlock = false;
                _vulnerableDamageParry = false;
                _vulnerableDamageParryIdle = false;
				
				// The clip length is kept because the later phases compare the clip's current time
				// with it.
				_vulnerableDamageAnimClip = GetDamageAnim(playerAttack.Direction, playerAttack.Type);
				
				if (CombatEnums.AttackType.Weak == playerAttack.Type)
				{
					_vulnerableDamageAnimTime = _vulnerableStateData.DamageWeakAnimTime;
					_owner.SoundController.OnDamageWeak();
				}
				else
				{
					_vulnerableDamageAnimTime = _vulnerableStateData.DamageStrongAnimTime;
					_owner.SoundController.OnDamageStrong();
				}
					
                _owner.AnimationWrapper.Stop(_vulnerableDamageAnimClip);
                _owner.AnimationWrapper.CrossFade(_vulnerableDamageAnimClip, _vulnerableDamageAnimTime, _crossFadeData.VulnerableDamageTime);

                // Hit points drop before SetDamageTexture so the decals match the new value.
                _owner.ReduceHitPoints(playerAttack.AttackPower, playerAttack.Type);

				SetDamageTexture();
				
                return CombatEnums.AttackedResult.Damage;
            }
        }
		
		// A hit with no attack in progress, or with an unlisted cause, falls through to scratch
		// damage.
		Debug.LogWarning("EnemyStateVulnerable: Check cross fade times - scratch damage should not be possible in this state");
		
        _owner.ReduceHitPoints(playerAttack.AttackPowerScratch, playerAttack.Type);
		return CombatEnums.AttackedResult.Scratch;
	}
	
	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
        // Starting an attack inside the window marks it in progress and freezes the damage-idle
        // sub-timer until the next hit clip ends.
        if (_vulnerableTimer >= 0.0f)
        {
            _vulnerableAttackInProgress = true;
            _vulnerableIgnoreSubTimer = true;

            // doesn't matter - we only do something in the case where we toggle the state
            return CombatEnums.AttackedResult.None;
        }
        
		// A strong late swing is reported as Scratch and a weak one as None.
		_vulnerableAttackAfterWindow = true;
        
        if (CombatEnums.AttackType.Strong == playerAttack.Type)
        {
            return CombatEnums.AttackedResult.Scratch;
        }

        return CombatEnums.AttackedResult.None;
    }

    public override void PlayerFinishedSpecialAttack()
    {
        // This lets the special-attack damage and stun phases start counting their exit timer.
        _vulnerableSpecialAttackWaitingEnd = false;
    }

    /// <summary>
    /// The special attack type is left unchanged.
    /// </summary>
    public void SetVulnerableCause(CombatEnums.VulnerableCause vulnerableCause, float avoidancePercent)
	{
		_vulnerableCause = vulnerableCause;
		_avoidancePercent = avoidancePercent;
	}

    /// <summary>
    /// The avoidance percent is left unchanged.
    /// </summary>
    public void SetVulnerableCause(CombatEnums.VulnerableCause vulnerableCause, CombatEnums.SpecialAttackType specialAttackType)
    {
        _vulnerableCause = vulnerableCause;
        _specialAttackType = specialAttackType;
    }

    /// <summary>
    /// Side directions are mirrored: attacks from the left side use the Right clips, and attacks
    /// from the right side use the Left clips. Any direction without a case returns null.
    /// </summary>
    AnimationClip GetDamageAnim(CombatEnums.Direction attackDir, CombatEnums.AttackType attackType)
	{
		AnimationClip animClip = null;
		
        if (CombatEnums.AttackType.Weak == attackType)
        {
			switch (attackDir)
			{
				case CombatEnums.Direction.DownLeft:
				case CombatEnums.Direction.Left:
                case CombatEnums.Direction.UpLeft:
					animClip = _vulnerableStateData.AnimDamageWeakRight;
					break;
				case CombatEnums.Direction.Up:
					animClip = _vulnerableStateData.AnimDamageWeakUp;
					break;
				case CombatEnums.Direction.Down:
					animClip = _vulnerableStateData.AnimDamageWeakDown;
					break;
				case CombatEnums.Direction.UpRight:
				case CombatEnums.Direction.Right:
				case CombatEnums.Direction.DownRight:
					animClip = _vulnerableStateData.AnimDamageWeakLeft;
					break;
			}
        }
        else
        {
            switch (attackDir)
            {
                case CombatEnums.Direction.DownLeft:
                case CombatEnums.Direction.Left:
                case CombatEnums.Direction.UpLeft:
                    animClip = _vulnerableStateData.AnimDamageStrongRight;
                    break;
                case CombatEnums.Direction.Up:
                    animClip = _vulnerableStateData.AnimDamageStrongUp;
                    break;
                case CombatEnums.Direction.Down:
                    animClip = _vulnerableStateData.AnimDamageStrongDown;
                    break;
                case CombatEnums.Direction.UpRight:
                case CombatEnums.Direction.Right:
                case CombatEnums.Direction.DownRight:
                    animClip = _vulnerableStateData.AnimDamageStrongLeft;
                    break;
            }
        }
		
		return animClip;
    }
	
	/// <summary>
	/// This does not clear the level flags, so SetDamageTexture will not reapply levels already
	/// marked. ReEvalDamageTexture clears them.
	/// </summary>
	public void ClearDamageTexture()
	{
		// make sure state data is cached correctly
		
		if (_vulnerableStateData == null)
		{
			_vulnerableStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable;
		}
		
		// The model needs a child named body whose renderer has at least two materials.
		Transform modelTransform = _owner.EnemyModelSpawner.ModelInstance.transform.Find("body");
		
		modelTransform.renderer.materials[0].SetTexture("_DecalTex", _vulnerableStateData.BloodTexture0);
		modelTransform.renderer.materials[1].SetTexture("_DecalTex", _vulnerableStateData.BloodTexture0);

        Transform modelHead = null;

        if (_owner.EnemyModelSpawner.ModelHeadInstance != null)
        {
            modelHead = _owner.EnemyModelSpawner.ModelHeadInstance.transform;
            modelHead.renderer.materials[0].SetTexture("_DecalTex", _vulnerableStateData.BloodTexture0);
		}		
	}

    /// <summary>
    /// Reapplies every level whose threshold the current hit points meet.
    /// </summary>
    public void ReEvalDamageTexture()
    {
        for (int index = 0; index < _damageLevel.Length; ++index)
        {
            _damageLevel[index] = false;
        }
		
		SetDamageTexture();
    }

	/// <summary>
	/// Tiers of three target body material 1, body material 0 and the head, at falling fractions of
	/// max hit points. Within one call, lower levels overwrite higher ones. For example, at 62 of
	/// 100, levels 0 to 7 apply: material 1 ends with BloodTexture1, material 0 with BloodTexture2,
	/// and the head with BloodTexture2.
	/// </summary>
	public void SetDamageTexture()
	{
		// make sure state data is cached correctly
		
		if (_vulnerableStateData == null)
		{
			_vulnerableStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable;
		}
		
		Transform modelTransform = _owner.EnemyModelSpawner.ModelInstance.transform.Find("body");

        Transform modelHead = null;

        if (_owner.EnemyModelSpawner.ModelHeadInstance != null)
        {
            modelHead = _owner.EnemyModelSpawner.ModelHeadInstance.transform;
        }
		
		DamageLevel(0, 1.0f, 1, modelTransform, _vulnerableStateData.BloodTexture0);
        DamageLevel(1, 1.0f, 0, modelTransform, _vulnerableStateData.BloodTexture0);
        DamageLevel(2, 1.0f, 0, modelHead,      _vulnerableStateData.BloodTexture0);

        DamageLevel(3,  0.9f, 1, modelTransform, _vulnerableStateData.BloodTexture1);
        DamageLevel(4,  0.85f, 0, modelTransform, _vulnerableStateData.BloodTexture1);
        DamageLevel(5,  0.8f, 0, modelHead,      _vulnerableStateData.BloodTexture2);

        DamageLevel(6,  0.7f, 1, modelTransform, _vulnerableStateData.BloodTexture1);
        DamageLevel(7,  0.65f, 0, modelTransform, _vulnerableStateData.BloodTexture2);
        DamageLevel(8,  0.6f, 0, modelHead,      _vulnerableStateData.BloodTexture3);

        DamageLevel(9,  0.5f, 1, modelTransform, _vulnerableStateData.BloodTexture2);
        DamageLevel(10, 0.45f, 0, modelTransform, _vulnerableStateData.BloodTexture2);
        DamageLevel(11, 0.4f, 0, modelHead,      _vulnerableStateData.BloodTexture3);

        DamageLevel(12, 0.3f, 1, modelTransform, _vulnerableStateData.BloodTexture3);
        DamageLevel(13, 0.25f, 0, modelTransform, _vulnerableStateData.BloodTexture3);
        DamageLevel(14, 0.2f, 0, modelHead,      _vulnerableStateData.BloodTexture3);
    }

    /// <summary>
    /// The fraction becomes a threshold of max hit points, and the texture is set once current hit
    /// points are at or below it. With violence off or no model, the level stays unmarked so it can
    /// apply later.
    /// </summary>
    void DamageLevel(int levelIndex, float dmgHp, int materialIndex, Transform model, Texture2D tex)
    {
        if (SettingsManager.Instance.ViolenceEnabled && model != null)
        {
            dmgHp *= _owner.EnemyDataWrapper.EnemyStats.HitPoints;
            if (_owner.CurrentHitPoints <= dmgHp && !_damageLevel[levelIndex])
            {
                _damageLevel[levelIndex] = true;

                model.renderer.materials[materialIndex].SetTexture("_DecalTex", tex);
            }
        }
    }
}
