/*
 * Runs the block tutorial as a chain of boolean step flags, at most one of which is set at a time;
 * each step's processor clears its own flag and sets the next. Update drives the steps that wait
 * on real time or a tap, and handlers subscribed to enemy and player controller events drive the
 * rest. Entering disables all player input and shows the intro screen. The player then blocks two
 * paused enemy attacks, waits through a timed pause, makes a first attack and taps to regain
 * control. Exiting unsubscribes every handler and destroys any remaining screen.
 */
using UnityEngine;

public class TutorialStateCombat01 : TutorialManager.TutorialState {

	/// <summary>
	/// Step flags, listed in the order the tutorial walks them.
	/// </summary>
	private bool _waitTapAfterCombatIntroduction;
	private bool _waitEnemyFirstAttack;
	private bool _waitBlockEnemyFirstAttack;
	private bool _waitEnemySecondAttack;
	private bool _waitBlockEnemySecondAttack;
	private bool _waitEnemyVulnerableBlock;
	private bool _waitTimeBeforePlayerFirstAttack;
	private bool _waitPlayerFirstAttack;
	private bool _waitEnemyBlockOrIdle;
	private bool _waitTapAfterEnemyBlockOrIdle;
	
	/// <summary>
	/// Seconds left before a tap is accepted, counted down in unscaled time by both tap-wait
	/// processors.
	/// </summary>
	private float _tapToContinueTimer;
	private float _beforePlayerAttackWaitTimer;

	/// <summary>
	/// Screen shown for the current step, or null between steps. Every Instantiate below follows a
	/// step that destroyed the previous screen, so at most one exists.
	/// </summary>
	private Object _currentTutorialScreen;

	private float _afterGameIntroductionTapIgnoreTime = 1.0f;
	private float _afterEnemyBlockTapIgnoreTime = 1.0f;
	private float _beforePlayerAttackWaitTime = 1.0f;
	/// <summary>
	/// Damage applied to the enemy while the tutorial waits for it to block or go idle, replacing
	/// the hit's own amount.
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

	/// <summary>
	/// Only steps that poll time or input run from here. The else-if chain is enough because at
	/// most one flag is set.
	/// </summary>
	public override void Update()
	{
		if(_waitTapAfterCombatIntroduction)
		{
			ProcessWaitTapAfterCombatIntroduction();
		}
		else if(_waitTapAfterEnemyBlockOrIdle)
		{
			ProcessWaitTapAfterEnemyBlockOrIdle();
		}
		else if(_waitTimeBeforePlayerFirstAttack)
		{
			ProcessWaitTimeBeforePlayerFirstAttack();
		}
	}
	
	/* EVENTS */
	public void EnemyStartAttackExecution()
	{
		// Attacks that start in any other step are ignored; the first and second attacks each open
		// their own paused block screen.
		if(_waitEnemyFirstAttack)
		{
			ProcessWaitEnemyFirstAttack();
		}
		else if(_waitEnemySecondAttack)
		{
			ProcessWaitEnemySecondAttack();
		}
	}

	/// <summary>
	/// A release (pressed false) is passed on but does not advance either block step.
	/// </summary>
	public void PlayerHandleBlock(bool pressed)
	{
		if(_waitBlockEnemyFirstAttack)
		{
			ProcessWaitBlockEnemyFirstAttack(pressed);
		}
		else if(_waitBlockEnemySecondAttack)
		{
			ProcessWaitBlockEnemySecondAttack(pressed);
		}
	}

	public void EnemyVulnerableBlock(float normalizedTime)
	{
		if(_waitEnemyVulnerableBlock)
		{
			ProcessWaitEnemyVulnerableBlock(normalizedTime);
		}
	}

	public void PlayerHandleGesture(CombatEnums.Direction direction)
	{
		if(_waitPlayerFirstAttack)
		{
			ProcessWaitPlayerFirstAttack();
		}
	}

	/// <summary>
	/// Entering block idle and reaching the idle loop both end the attack window. The first event
	/// clears the flag, so whichever comes second does nothing.
	/// </summary>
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
	
	/// <summary>
	/// While waiting for block or idle, a hit of, say, 25 is rewritten to 1.0 through the ref
	/// parameter. At every other step the amount passes through unchanged.
	/// </summary>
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
		// The enemy cannot leave idle and every player action and button is off, so nothing
		// happens until the intro screen is tapped away.
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
		
		_owner.PlayerControllerWrapper.CanHandleBlock = false;
		_owner.PlayerControllerWrapper.CanHandleDodge = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_owner.PlayerControllerWrapper.CanHandlePotion = false;
		
		_owner.PlayerControllerWrapper.SetBlockButtonState(false, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, false, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, false, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(false, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);

		_owner.InputControllerWrapper.CanPause = false;
		
		// Each subscription has a matching removal in FinishTutorial. Adding one without the other
		// would keep the handler firing after the state exits.
		_owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleBlock += PlayerHandleBlock;
		_owner.EnemyControllerWrapper.EventVulnerableBlock += EnemyVulnerableBlock;
		_owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle += EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints += EnemyReceiveDamage;

		_tapToContinueTimer = _afterGameIntroductionTapIgnoreTime;
		
		// Combat1 indices 0 to 4 are the screens in step order. The TutorialUI indexer returns the
		// _UI entry, or loads the asset named by _UIIds at the same index when that entry is null.
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat1[0]);

		TutorialManager.TutorialIsOver = false;

		_waitTapAfterCombatIntroduction = true;
	}
	
	private void FinishTutorial()
	{
		_waitTapAfterCombatIntroduction = false;
		_waitEnemyFirstAttack = false;
		_waitBlockEnemyFirstAttack = false;
		_waitEnemySecondAttack = false;
		_waitBlockEnemySecondAttack = false;
		_waitEnemyVulnerableBlock = false;
		_waitTimeBeforePlayerFirstAttack = false;
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = false;

		_owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleBlock -= PlayerHandleBlock;
		_owner.EnemyControllerWrapper.EventVulnerableBlock -= EnemyVulnerableBlock;
		_owner.PlayerControllerWrapper.EventHandleGesture -= PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle -= EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints -= EnemyReceiveDamage;
		
		_tapToContinueTimer = 0.0f;
		_beforePlayerAttackWaitTimer = 0.0f;

		// A screen is still present only when the state exits before the final tap.
		if(_currentTutorialScreen != null)
		{
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}

	/* PROCESSORS */
	private void ProcessWaitTapAfterCombatIntroduction()
	{
		// Time.deltaTime is scaled, so dividing by timeScale yields real seconds: at timeScale
		// 0.5, a 16 ms frame reports 0.008 and 0.016 is subtracted. At timeScale 0 the timer does
		// not move, which also avoids dividing by zero.
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		// Input.anyKey is true while any key or mouse button is held, so a press held through the
		// ignore time dismisses the screen on the first frame the timer reaches zero.
		if(_tapToContinueTimer <= 0 && Input.anyKey)
		{
			// Letting the enemy leave idle is what produces the first attack event the next step
			// waits for.
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			
			_waitTapAfterCombatIntroduction = false;
			_waitEnemyFirstAttack = true;
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}

	private void ProcessWaitEnemyFirstAttack()
	{
		_owner.PauseCombat();
		
		_owner.PlayerControllerWrapper.CanHandleBlock = true;
		
		_waitEnemyFirstAttack = false;
		_waitBlockEnemyFirstAttack = true;
		
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
		
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat1[1]);
		FlurryManager.Instance.StartTutorialCombat1Step1();
	}

	private void ProcessWaitBlockEnemyFirstAttack(bool pressed)
	{
		// Blocking is disabled again right after resuming, so the player cannot block until the
		// second attack pauses the fight.
		if(pressed)
		{
			_owner.ResumeCombat();
			_owner.PlayerControllerWrapper.CanHandleBlock = false;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_waitBlockEnemyFirstAttack = false;
			_waitEnemySecondAttack = true;
			FlurryManager.Instance.EndTutorialCombat1Step1();
		}
	}

	private void ProcessWaitEnemySecondAttack()
	{
		_owner.PauseCombat();
		
		_owner.PlayerControllerWrapper.CanHandleBlock = true;
		
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
		
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat1[2]);
		
		_waitEnemySecondAttack = false;
		_waitBlockEnemySecondAttack = true;
		FlurryManager.Instance.StartTutorialCombat1Step2();
	}
	
	private void ProcessWaitBlockEnemySecondAttack(bool pressed)
	{
		if(pressed)
		{
			_owner.ResumeCombat();
			_owner.PlayerControllerWrapper.CanHandleBlock = false;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_waitBlockEnemySecondAttack = false;
			_waitEnemyVulnerableBlock = true;
			FlurryManager.Instance.EndTutorialCombat1Step2();
		}
	}

	private void ProcessWaitEnemyVulnerableBlock(float normalizedTime)
	{
		// Pauses only once the vulnerable phase is past 10% of its normalized time; an earlier
		// call, for example at 0.05, leaves the step waiting.
		if(normalizedTime > 0.1f)
		{
			_owner.PauseCombat();
			
			_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
			_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat1[3]);
			
			_waitEnemyVulnerableBlock = false;
			_waitTimeBeforePlayerFirstAttack = true;
			FlurryManager.Instance.StartTutorialCombat1Step3();
			FlurryManager.Instance.StartTutorialCombat1Step3AttackWindow();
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
		// The enemy is again kept from leaving idle, so it cannot attack back during the player's
		// attack window.
		_owner.ResumeCombat();
		
		_owner.PlayerControllerWrapper.CanQueueAttack = true;
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;

		Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;

		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = true;
		FlurryManager.Instance.EndTutorialCombat1Step3();
	}
	
	private void ProcessWaitEnemyBlockOrIdle()
	{
		// Closes the attack window: freezes combat, stops attack queuing and restarts the
		// one-second tap-ignore timer.
		_owner.PauseCombat();
		
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_tapToContinueTimer = _afterEnemyBlockTapIgnoreTime;
		
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat1[4]);
		
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = true;
		FlurryManager.Instance.EndTutorialCombat1Step3AttackWindow();
	}
	
	private void ProcessWaitTapAfterEnemyBlockOrIdle()
	{
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		if(_tapToContinueTimer <= 0 && Input.anyKey)
		{
			// Combat resumes with the enemy free to attack and with gesture, block and attack
			// queuing enabled. Dodge, special attack and potion stay disabled as InitTutorial left
			// them.
			_owner.ResumeCombat();
			
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			
			_owner.InputControllerWrapper.CanPause = true;
			
			// No step flag is set after this, so Update and every handler do nothing until the
			// state exits.
			TutorialManager.TutorialIsOver = true;
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			_waitTapAfterEnemyBlockOrIdle = false;
			FlurryManager.Instance.EndTutorialCombat1Steps();
		}
	}
}
