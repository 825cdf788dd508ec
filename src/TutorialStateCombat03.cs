using UnityEngine;

/// <summary>
/// Teaches parrying. Same single-active-flag chain as the block and dodge tutorials: the enemy is
/// forced to a parryable combo, each attack is paused at its execution for a parry swipe, and the
/// last attack parried opens the enemy for a counter-hit.
/// </summary>
public class TutorialStateCombat03 : TutorialManager.TutorialState {

	private bool _waitTapAfterCombatIntroduction;
	private bool _waitEnemyAttack;
	private bool _waitParryEnemyAttack;
	private bool _waitEnemyVulnerableParry;
	private bool _waitTimeBeforePlayerFirstAttack;
	private bool _waitPlayerFirstAttack;
	private bool _waitEnemyBlockOrIdle;
	private bool _waitTapAfterEnemyBlockOrIdle;
	
	private float _tapToContinueTimer;
	private float _beforePlayerAttackWaitTimer;

	private Object _currentTutorialScreen;

	private float _afterGameIntroductionTapIgnoreTime = 1.0f;
	private float _afterEnemyBlockTapIgnoreTime = 1.0f;
	private float _beforePlayerAttackWaitTime = 1.0f;
	/// <summary>
	/// Index, in the enemy's current stage combos, of a combo whose attacks can all be parried. Its
	/// parry window must already be open when execution starts, because the swipe is asked for there.
	/// </summary>
	private int _parryComboIndex = 0;
	/// <summary>
	/// Damage the enemy takes in place of the real amount while the counter-hit is being taught.
	/// </summary>
	private float _enemyFixedDamageAmount = 1.0f;
	
	public override void OnEnterState()
	{
		InitTutorial();
	}
	
	public override void OnExitState()
	{
		FinishTutorial();
	}
	
	public override void Update()
	{
		if(_waitTapAfterCombatIntroduction)
		{
			ProcessWaitTapAfterCombatIntroduction();
		}
		else if(_waitTimeBeforePlayerFirstAttack)
		{
			ProcessWaitTimeBeforePlayerFirstAttack();
		}
		else if(_waitTapAfterEnemyBlockOrIdle)
		{
			ProcessWaitTapAfterEnemyBlockOrIdle();
		}
	}
	
	/* EVENTS */
	/// <summary>
	/// Every combo picked until the parry is learnt is replaced, so a failed try is retried with
	/// the same combo.
	/// </summary>
	public void EnemySelectNextCombo()
	{
		if(_waitEnemyAttack || _waitEnemyVulnerableParry)
		{
			_owner.EnemyControllerWrapper.StateAttack.OverrideSelectedCombo(_parryComboIndex);
		}
	}
	
	/// <summary>
	/// An execution while the vulnerable parry is awaited means the last swipe did not end the
	/// combo (a middle attack, a failed or a missed parry), so the step is asked for again.
	/// </summary>
	public void EnemyStartAttackExecution()
	{
		if(_waitEnemyAttack || _waitEnemyVulnerableParry)
		{
			ProcessWaitEnemyAttack();
		}
	}
	
	/// <summary>
	/// Any gesture direction is accepted as the swipe; the enemy decides whether it parries.
	/// </summary>
	public void PlayerHandleGesture(CombatEnums.Direction direction)
	{
		if(_waitParryEnemyAttack)
		{
			ProcessWaitParryEnemyAttack();
		}
		else if(_waitPlayerFirstAttack)
		{
			ProcessWaitPlayerFirstAttack();
		}
	}
	
	public void EnemyVulnerableParry(float normalizedTime)
	{
		if(_waitEnemyVulnerableParry)
		{
			ProcessWaitEnemyVulnerableParry(normalizedTime);
		}
	}
	
	public void EnemyEnterBlockIdle()
	{
		if(_waitEnemyBlockOrIdle)
		{
			ProcessWaitEnemyBlockOrIdle();
		}
	}
	
	public void EnemyIdleLoop()
	{
		if(_waitEnemyBlockOrIdle)
		{
			ProcessWaitEnemyBlockOrIdle();
		}
	}
	
	public void EnemyReceiveDamage(ref float amount)
	{
		if(_waitEnemyBlockOrIdle)
		{
			amount = _enemyFixedDamageAmount;
		}
	}

	/* INTROES */
	private void InitTutorial()
	{
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;

		_owner.PlayerControllerWrapper.CanHandleBlock = false;
		_owner.PlayerControllerWrapper.CanHandleDodge = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_owner.PlayerControllerWrapper.CanHandlePotion = false;
		
		// Block and dodge are already known, so their buttons are shown in the off state.
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(false, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);

		_owner.InputControllerWrapper.CanPause = false;
		
		// Every handler added here must be removed in FinishTutorial.
		_owner.EnemyControllerWrapper.EventSelectNextCombo += EnemySelectNextCombo;
		_owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventVulnerableParry += EnemyVulnerableParry;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle += EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints += EnemyReceiveDamage;
		
		_tapToContinueTimer = _afterGameIntroductionTapIgnoreTime;
		
		// Needs the Combat3 set to hold screens at indexes 0 to 3.
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat3[0]);
		
		TutorialManager.TutorialIsOver = false;
		
		_waitTapAfterCombatIntroduction = true;
	}
	
	private void FinishTutorial()
	{
		_waitTapAfterCombatIntroduction = false;
		_waitEnemyAttack = false;
		_waitParryEnemyAttack = false;
		_waitEnemyVulnerableParry = false;
		_waitTimeBeforePlayerFirstAttack = false;
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = false;
		
		_owner.EnemyControllerWrapper.EventSelectNextCombo -= EnemySelectNextCombo;
		_owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleGesture -= PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventVulnerableParry -= EnemyVulnerableParry;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle -= EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints -= EnemyReceiveDamage;
		
		_tapToContinueTimer = 0.0f;
		_beforePlayerAttackWaitTimer = 0.0f;

		if(_currentTutorialScreen != null)
		{
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	/* PROCESSORS */
	private void ProcessWaitTapAfterCombatIntroduction()
	{
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		if(_tapToContinueTimer <= 0 && Input.anyKey)
		{
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			
			_waitTapAfterCombatIntroduction = false;
			_waitEnemyAttack = true;
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	/// <summary>
	/// Freezes the attack at its execution, inside the parry window, and allows one swipe.
	/// </summary>
	private void ProcessWaitEnemyAttack()
	{
		_owner.PauseCombat();
		
		_owner.PlayerControllerWrapper.CanHandleGesture = true;
		
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat3[1]);
		
		_waitEnemyAttack = false;
		_waitEnemyVulnerableParry = false;
		_waitParryEnemyAttack = true;
	}
	
	private void ProcessWaitParryEnemyAttack()
	{
		_owner.ResumeCombat();
		
		// Set inside the gesture event, so this very swipe is queued as the parry attack. No
		// further swipes are heard until the parry resolves.
		_owner.PlayerControllerWrapper.CanQueueAttack = true;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		
		Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		
		_waitParryEnemyAttack = false;
		_waitEnemyVulnerableParry = true;
	}
	
	private void ProcessWaitEnemyVulnerableParry(float normalizedTime)
	{
		// As in the block tutorial, waits until the parried reaction is just over 10% played.
		if(normalizedTime > 0.1f)
		{
			_owner.PauseCombat();
			
			_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
			_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat3[2]);
			
			_waitEnemyVulnerableParry = false;
			_waitTimeBeforePlayerFirstAttack = true;
		}
	}
	
	private void ProcessWaitTimeBeforePlayerFirstAttack()
	{
		if(Time.timeScale > 0.0f)
		{
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}
		if(_beforePlayerAttackWaitTimer <= 0.0f)
		{
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			
			_waitTimeBeforePlayerFirstAttack = false;
			_waitPlayerFirstAttack = true;
		}
	}
	
	private void ProcessWaitPlayerFirstAttack()
	{
		_owner.ResumeCombat();
		
		_owner.PlayerControllerWrapper.CanQueueAttack = true;
		// Stops the enemy from attacking so the player's hits resolve against a block or idle.
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;

		Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = true;
	}
	
	/// <summary>
	/// Both the block-idle and the idle-loop event can call this; clearing the flag means only the
	/// first one runs it.
	/// </summary>
	private void ProcessWaitEnemyBlockOrIdle()
	{
		_owner.PauseCombat();
		
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_tapToContinueTimer = _afterEnemyBlockTapIgnoreTime;
		
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat3[3]);

		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = true;
	}
	
	private void ProcessWaitTapAfterEnemyBlockOrIdle()
	{
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		// Unlocks block, both dodges, gestures and the attack queue. Special attacks and potions
		// stay disabled.
		if(_tapToContinueTimer <= 0 && Input.anyKey)
		{
			_owner.ResumeCombat();
			
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanHandleDodge = true;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
			
			_owner.InputControllerWrapper.CanPause = true;
			
			TutorialManager.TutorialIsOver = true;
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_waitTapAfterEnemyBlockOrIdle = false;
		}
	}
}
