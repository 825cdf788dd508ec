using UnityEngine;

/// <summary>
/// Teaches the special attack. The fight runs normally until the special level that stuns is
/// filled, then the enemy is held in idle, the special button is taught, and the stunned enemy is
/// held until the player hits it. Same single-active-flag chain as the other combat tutorials.
/// </summary>
public class TutorialStateCombat04 : TutorialManager.TutorialState {

	private bool _waitTapAfterCombatIntroduction;
	private bool _waitPlayerSpecialAttackLevel;
	private bool _waitEnemyIdle;
	private bool _waitPlayerSpecialAttack;
	private bool _waitEnemySpecialStun;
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
	/// The level taught: the player's first whose special attack stuns (level 1 only deals damage).
	/// </summary>
	private int _stunLevel = 2;
	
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
	public void PlayerSpecialAttackPointsChanged(float currentValue, float maxValue, int level)
	{
		if(_waitPlayerSpecialAttackLevel)
		{
			ProcessWaitPlayerSpecialAttackLevel(level);
		}
	}
	
	/// <summary>
	/// An idle loop while the stun is awaited means the special attack did not stun, so the
	/// counter-hit step is skipped.
	/// </summary>
	public void EnemyIdleLoop()
	{
		if(_waitEnemyIdle)
		{
			ProcessWaitEnemyIdle();
		}
		else if(_waitEnemySpecialStun || _waitEnemyBlockOrIdle)
		{
			ProcessWaitEnemyBlockOrIdle();
		}
	}
	
	public void PlayerSpecialAttack(int level)
	{
		if(_waitPlayerSpecialAttack)
		{
			ProcessWaitPlayerSpecialAttack();
		}
	}
	
	public void EnemyVulnerableSpecialStunLoop()
	{
		if(_waitEnemySpecialStun)
		{
			ProcessWaitEnemySpecialStun();
		}
	}
	
	public void PlayerHandleGesture(CombatEnums.Direction direction)
	{
		if(_waitPlayerFirstAttack)
		{
			ProcessWaitPlayerFirstAttack();
		}
	}
	
	public void EnemyEnterBlockIdle()
	{
		if(_waitEnemyBlockOrIdle)
		{
			ProcessWaitEnemyBlockOrIdle();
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
		
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(false, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);

		_owner.InputControllerWrapper.CanPause = false;
		
		// Every handler added here must be removed in FinishTutorial.
		_owner.PlayerControllerWrapper.EventSpecialAttackPointsChangedHandler += PlayerSpecialAttackPointsChanged;
		_owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;
		_owner.PlayerControllerWrapper.EventSpecialAttack += PlayerSpecialAttack;
		_owner.EnemyControllerWrapper.EventVulnerableSpecialStunLoop += EnemyVulnerableSpecialStunLoop;
		_owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle += EnemyEnterBlockIdle;
		
		_tapToContinueTimer = _afterGameIntroductionTapIgnoreTime;
		
		// Needs the Combat4 set to hold screens at indexes 0 to 3.
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat4[0]);
		
		TutorialManager.TutorialIsOver = false;
		
		_waitTapAfterCombatIntroduction = true;
	}
	
	private void FinishTutorial()
	{
		_waitTapAfterCombatIntroduction = false;
		_waitPlayerSpecialAttackLevel = false;
		_waitEnemyIdle = false;
		_waitPlayerSpecialAttack = false;
		_waitEnemySpecialStun = false;
		_waitTimeBeforePlayerFirstAttack = false;
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = false;
		
		_owner.PlayerControllerWrapper.EventSpecialAttackPointsChangedHandler -= PlayerSpecialAttackPointsChanged;
		_owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;
		_owner.PlayerControllerWrapper.EventSpecialAttack -= PlayerSpecialAttack;
		_owner.EnemyControllerWrapper.EventVulnerableSpecialStunLoop -= EnemyVulnerableSpecialStunLoop;
		_owner.PlayerControllerWrapper.EventHandleGesture -= PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventEnterBlockIdle -= EnemyEnterBlockIdle;
		
		_tapToContinueTimer = 0.0f;
		_beforePlayerAttackWaitTimer = 0.0f;

		if(_currentTutorialScreen != null)
		{
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	/* PROCESSORS */
	/// <summary>
	/// Starts a normal fight. The special button is shown and enabled so its bar fills, but
	/// presses are not handled until the special attack is taught.
	/// </summary>
	private void ProcessWaitTapAfterCombatIntroduction()
	{
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		if(_tapToContinueTimer <= 0 && Input.anyKey)
		{
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanHandleDodge = true;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
			_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, true);
			
			_waitTapAfterCombatIntroduction = false;
			_waitPlayerSpecialAttackLevel = true;
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	/// <summary>
	/// Once the stunning level is ready, the enemy stops attacking and the player's inputs are
	/// locked, so the enemy settles in idle for the next step.
	/// </summary>
	private void ProcessWaitPlayerSpecialAttackLevel(int level)
	{
		if(level >= _stunLevel)
		{
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
			_owner.PlayerControllerWrapper.CanHandleGesture = false;
			_owner.PlayerControllerWrapper.CanHandleBlock = false;
			_owner.PlayerControllerWrapper.CanHandleDodge = false;
			_owner.PlayerControllerWrapper.CanQueueAttack = false;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
			
			_waitPlayerSpecialAttackLevel = false;
			_waitEnemyIdle = true;
		}
	}
	
	private void ProcessWaitEnemyIdle()
	{
		_owner.PauseCombat();
		
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = true;
		
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat4[1]);
		
		_waitEnemyIdle = false;
		_waitPlayerSpecialAttack = true;
	}
	
	/// <summary>
	/// Holds the coming stun open until the player has been asked for the hit.
	/// </summary>
	private void ProcessWaitPlayerSpecialAttack()
	{
		_owner.ResumeCombat();
		
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.EnemyControllerWrapper.CanExitSpecialAttackStunIdle = false;
		
		Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		
		_waitPlayerSpecialAttack = false;
		_waitEnemySpecialStun = true;
	}
	
	private void ProcessWaitEnemySpecialStun()
	{
		_owner.PauseCombat();
		
		_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat4[2]);
		
		_waitEnemySpecialStun = false;
		_waitTimeBeforePlayerFirstAttack = true;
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
	
	/// <summary>
	/// Releases the stun, so a hit that lands only as a scratch still lets the enemy leave it.
	/// </summary>
	private void ProcessWaitPlayerFirstAttack()
	{
		_owner.ResumeCombat();
		
		_owner.PlayerControllerWrapper.CanQueueAttack = true;
		_owner.EnemyControllerWrapper.CanExitSpecialAttackStunIdle = true;

		Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		
		_waitPlayerFirstAttack = false;
		_waitEnemyBlockOrIdle = true;
	}
	
	/// <summary>
	/// Also reached from the stun step when the special attack did not stun.
	/// </summary>
	private void ProcessWaitEnemyBlockOrIdle()
	{
		_owner.PauseCombat();
		
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_tapToContinueTimer = _afterEnemyBlockTapIgnoreTime;
		
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat4[3]);

		_waitEnemySpecialStun = false;
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = true;
	}
	
	/// <summary>
	/// Unlocks everything but potions.
	/// </summary>
	private void ProcessWaitTapAfterEnemyBlockOrIdle()
	{
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		if(_tapToContinueTimer <= 0 && Input.anyKey)
		{
			_owner.ResumeCombat();
			
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_owner.EnemyControllerWrapper.CanExitSpecialAttackStunIdle = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanHandleDodge = true;
			_owner.PlayerControllerWrapper.CanHandleSpecialAttack = true;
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
