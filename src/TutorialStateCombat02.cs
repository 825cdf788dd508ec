/*
 * Runs the dodge tutorial with the same flag-per-step chain as the block tutorial: each processor
 * clears its own flag and sets the next. Update handles the timed and tap steps, and subscribed
 * controller events handle the rest. The player must dodge left on the first paused enemy attack
 * and right on the second. Then the enemy's attack overshoot opens a one-second pause before a
 * first player attack. A final tap restores block, both dodges, gestures and attack queuing.
 * Exiting clears every flag, removes every handler and destroys any remaining screen.
 */
using UnityEngine;

public class TutorialStateCombat02 : TutorialManager.TutorialState {

	/// <summary>
	/// Step flags in tutorial order; at most one is true, since every transition clears one and
	/// sets the next.
	/// </summary>
	private bool _waitTapAfterCombatIntroduction;
	private bool _waitEnemyFirstAttack;
	private bool _waitDodgeEnemyFirstAttack;
	private bool _waitEnemySecondAttack;
	private bool _waitDodgeEnemySecondAttack;
	private bool _waitEnemyVulnerableDodge;
	private bool _waitTimeBeforePlayerFirstAttack;
	private bool _waitPlayerFirstAttack;
	private bool _waitEnemyBlockOrIdle;
	private bool _waitTapAfterEnemyBlockOrIdle;
	
	/// <summary>
	/// Countdown in real seconds before a tap may dismiss the intro or final screen.
	/// </summary>
	private float _tapToContinueTimer;
	private float _beforePlayerAttackWaitTimer;

	/// <summary>
	/// Screen for the current step, or null between steps.
	/// </summary>
	private Object _currentTutorialScreen;

	private float _afterGameIntroductionTapIgnoreTime = 1.0f;
	private float _afterEnemyBlockTapIgnoreTime = 1.0f;
	private float _beforePlayerAttackWaitTime = 1.0f;
	/// <summary>
	/// Damage forced onto enemy hits during the attack window.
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
	/// The checks run in a different order than in the block tutorial, which has no effect because
	/// the flags are exclusive.
	/// </summary>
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
	public void EnemyStartAttackExecution()
	{
		// Only the two attack-wait steps react; each pauses combat and opens one dodge direction.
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
	/// Both direction and pressed are passed on, because the first step checks the direction and
	/// the second checks only pressed.
	/// </summary>
	public void PlayerHandleDodge(CombatEnums.DodgeDirection direction, bool pressed)
	{
		if(_waitDodgeEnemyFirstAttack)
		{
			ProcessWaitDodgeEnemyFirstAttack(direction, pressed);
		}
		else if(_waitDodgeEnemySecondAttack)
		{
			ProcessWaitDodgeEnemySecondAttack(direction, pressed);
		}
	}
	
	/// <summary>
	/// Subscribed to the enemy's attack-overshoot event. Unlike the block tutorial's vulnerable
	/// event, there is no normalized-time threshold: the first overshoot in this step pauses at
	/// once.
	/// </summary>
	public void EnemyAttackOvershoot()
	{
		if(_waitEnemyVulnerableDodge)
		{
			ProcessWaitEnemyVulnerableDodge();
		}
	}
	
	/// <summary>
	/// The direction argument is never read; any gesture starts the player's attack.
	/// </summary>
	public void PlayerHandleGesture(CombatEnums.Direction direction)
	{
		if(_waitPlayerFirstAttack)
		{
			ProcessWaitPlayerFirstAttack();
		}
	}
	
	/// <summary>
	/// Block idle and idle loop both close the attack window, and only the first of them has any
	/// effect.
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
	/// A hit of, say, 25 becomes 1.0 while the attack window is open; otherwise it is left as is.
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
		// Every player action starts disabled. Unlike the block tutorial, the block button's first
		// flag is true here, while both dodge buttons get false, false.
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;

		_owner.PlayerControllerWrapper.CanHandleBlock = false;
		_owner.PlayerControllerWrapper.CanHandleDodge = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_owner.PlayerControllerWrapper.CanHandlePotion = false;
		
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, false, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, false, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(false, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);

		_owner.InputControllerWrapper.CanPause = false;
		
		_owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;
		// Dodge and overshoot events replace the block and vulnerable-block events. Each has a
		// matching removal in FinishTutorial.
		_owner.PlayerControllerWrapper.EventHandleDodge += PlayerHandleDodge;
		_owner.EnemyControllerWrapper.EventStartAttackOvershoot += EnemyAttackOvershoot;
		_owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle += EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints += EnemyReceiveDamage;
		
		_tapToContinueTimer = _afterGameIntroductionTapIgnoreTime;
		
		// Combat2 indices 0 to 4 map to the intro, left dodge, right dodge, attack prompt and
		// final screens. The TutorialUI indexer loads a screen from its id when its _UI entry is
		// null.
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat2[0]);
		
		TutorialManager.TutorialIsOver = false;
		
		_waitTapAfterCombatIntroduction = true;
	}
	
	private void FinishTutorial()
	{
		// Reset so that nothing queued for this state acts after exit.
		_waitTapAfterCombatIntroduction = false;
		_waitEnemyFirstAttack = false;
		_waitDodgeEnemyFirstAttack = false;
		_waitEnemySecondAttack = false;
		_waitDodgeEnemySecondAttack = false;
		_waitEnemyVulnerableDodge = false;
		_waitTimeBeforePlayerFirstAttack = false;
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = false;
		
		_owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleDodge -= PlayerHandleDodge;
		_owner.EnemyControllerWrapper.EventStartAttackOvershoot -= EnemyAttackOvershoot;
		_owner.PlayerControllerWrapper.EventHandleGesture -= PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle -= EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;
		_owner.EnemyControllerWrapper.EventReduceHitPoints -= EnemyReceiveDamage;
		
		_tapToContinueTimer = 0.0f;
		_beforePlayerAttackWaitTimer = 0.0f;

		// Present only when exiting before the final tap.
		if(_currentTutorialScreen != null)
		{
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	/* PROCESSORS */
	private void ProcessWaitTapAfterCombatIntroduction()
	{
		// Converts scaled deltaTime to real time: at timeScale 0.25, a 20 ms frame gives deltaTime
		// 0.005, and 0.02 is subtracted. While timeScale is 0 the countdown stops.
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		// Requires both the ignore time to have elapsed and a key or mouse button to be held.
		if(_tapToContinueTimer <= 0 && Input.anyKey)
		{
			// Releasing the enemy from idle lets its first attack trigger the next step.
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
		
		// Dodge is enabled with the filter set to Left; the left button's state is then set with
		// both flags true.
		_owner.PlayerControllerWrapper.CanHandleDodge = true;
		_owner.PlayerControllerWrapper.DodgeDirectionFilter = CombatEnums.DodgeDirection.Left;
		
		_waitEnemyFirstAttack = false;
		_waitDodgeEnemyFirstAttack = true;
		
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
		
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat2[1]);
		FlurryManager.Instance.StartTutorialCombat2Step1();
	}
	
	private void ProcessWaitDodgeEnemyFirstAttack(CombatEnums.DodgeDirection direction, bool pressed)
	{
		// Only a left press advances; a right press or a release leaves the fight paused.
		if(pressed && direction == CombatEnums.DodgeDirection.Left)
		{
			_owner.ResumeCombat();
			_owner.PlayerControllerWrapper.CanHandleDodge = false;
			// Dodge is turned off and the filter cleared to None before the second attack sets
			// Right.
			_owner.PlayerControllerWrapper.DodgeDirectionFilter = CombatEnums.DodgeDirection.None;
			
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_waitDodgeEnemyFirstAttack = false;
			_waitEnemySecondAttack = true;
			FlurryManager.Instance.EndTutorialCombat2Step1();
		}
	}
	
	private void ProcessWaitEnemySecondAttack()
	{
		_owner.PauseCombat();
		
		_owner.PlayerControllerWrapper.CanHandleDodge = true;
		// Same as the first attack, but on the right side with screen index 2.
		_owner.PlayerControllerWrapper.DodgeDirectionFilter = CombatEnums.DodgeDirection.Right;
		
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);

		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat2[2]);

		_waitEnemySecondAttack = false;
		_waitDodgeEnemySecondAttack = true;
		FlurryManager.Instance.StartTutorialCombat2Step2();
	}
	
	private void ProcessWaitDodgeEnemySecondAttack(CombatEnums.DodgeDirection direction, bool pressed)
	{
		// Unlike the first dodge, the direction is not compared here; any press advances.
		if(pressed)
		{
			_owner.ResumeCombat();
			_owner.PlayerControllerWrapper.CanHandleDodge = false;
			_owner.PlayerControllerWrapper.DodgeDirectionFilter = CombatEnums.DodgeDirection.None;
			
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_waitDodgeEnemySecondAttack = false;
			_waitEnemyVulnerableDodge = true;
			FlurryManager.Instance.EndTutorialCombat2Step2();
		}
	}
	
	private void ProcessWaitEnemyVulnerableDodge()
	{
		// Pauses immediately and starts a one-second wait during which gestures stay disabled.
		_owner.PauseCombat();
		
		_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat2[3]);
		
		_waitEnemyVulnerableDodge = false;
		_waitTimeBeforePlayerFirstAttack = true;
		FlurryManager.Instance.StartTutorialCombat2Step3();
		FlurryManager.Instance.StartTutorialCombat2Step3AttackWindow();
	}
	
	private void ProcessWaitTimeBeforePlayerFirstAttack()
	{
		if(Time.timeScale > 0.0f)
		{
			// Same unscaled countdown as the tap timer: at timeScale 0.5, a 16 ms frame removes
			// 0.016 of the 1.0 seconds.
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}
		if(_beforePlayerAttackWaitTimer <= 0.0f)
		{
			// When the wait ends, only gestures are enabled; attack queuing opens on the first
			// gesture.
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			
			_waitTimeBeforePlayerFirstAttack = false;
			_waitPlayerFirstAttack = true;
		}
	}
	
	private void ProcessWaitPlayerFirstAttack()
	{
		_owner.ResumeCombat();
		
		_owner.PlayerControllerWrapper.CanQueueAttack = true;
		// Keeps the enemy in idle so it cannot attack during the player's attack window.
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;

		Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = true;
		FlurryManager.Instance.EndTutorialCombat2Step3();
	}
	
	private void ProcessWaitEnemyBlockOrIdle()
	{
		_owner.PauseCombat();
		
		// Freezes combat at the enemy's block or idle and rearms the one-second tap-ignore timer
		// before the final screen.
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_tapToContinueTimer = _afterEnemyBlockTapIgnoreTime;
		
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat2[4]);

		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = true;
		FlurryManager.Instance.EndTutorialCombat2Step3AttackWindow();
	}
	
	private void ProcessWaitTapAfterEnemyBlockOrIdle()
	{
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		if(_tapToContinueTimer <= 0 && Input.anyKey)
		{
			_owner.ResumeCombat();
			
			// Restores full combat: the enemy can attack, and gestures, block, dodge and attack
			// queuing are on, with the block and both dodge buttons set to true, true. Special
			// attack and potion stay disabled from InitTutorial.
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanHandleDodge = true;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
			
			_owner.InputControllerWrapper.CanPause = true;
			
			// After this no flag is set, so every handler and Update do nothing until the state
			// exits.
			TutorialManager.TutorialIsOver = true;
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_waitTapAfterEnemyBlockOrIdle = false;
			FlurryManager.Instance.EndTutorialCombat2Steps();
		}
	}
}
