using UnityEngine;

/// <summary>
/// Teaches potions. The fight runs normally until the player's health drops to a threshold, then
/// the enemy is held in idle and the potion menu and the health potion are taught with free
/// potions. Same single-active-flag chain as the other combat tutorials.
/// </summary>
public class TutorialStateCombat06 : TutorialManager.TutorialState {

	private bool _waitTapAfterCombatIntroduction;
	private bool _waitPlayerLowHealth;
	private bool _waitEnemyIdle;
	private bool _waitPlayerPotionMenu;
	private bool _waitPlayerHealthPotion;
	private bool _waitTapAfterHealthPotion;
	
	private float _tapToContinueTimer;

	private Object _currentTutorialScreen;

	private float _afterGameIntroductionTapIgnoreTime = 1.0f;
	private float _afterHealthPotionTapIgnoreTime = 1.0f;
	/// <summary>
	/// Share of the maximum hit points at or below which the potions are taught.
	/// </summary>
	private float _lowHealthFactor = 0.5f;
	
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
		else if(_waitTapAfterHealthPotion)
		{
			ProcessWaitTapAfterHealthPotion();
		}
	}
	
	/* EVENTS */
	public void PlayerHitPointsChanged(float currentHitPoints, float maxHitPoints, CombatEnums.AttackType attackType)
	{
		if(_waitPlayerLowHealth)
		{
			ProcessWaitPlayerLowHealth(currentHitPoints, maxHitPoints);
		}
	}
	
	public void EnemyIdleLoop()
	{
		if(_waitEnemyIdle)
		{
			ProcessWaitEnemyIdle();
		}
	}
	
	public void PotionMenuShow()
	{
		if(_waitPlayerPotionMenu)
		{
			ProcessWaitPlayerPotionMenu();
		}
	}
	
	/// <summary>
	/// The menu closed before a potion was drunk, so opening it is asked for again.
	/// </summary>
	public void PotionMenuHide()
	{
		if(_waitPlayerHealthPotion)
		{
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat6[1]);
			
			_waitPlayerHealthPotion = false;
			_waitPlayerPotionMenu = true;
		}
	}
	
	/// <summary>
	/// Also accepted after the menu has closed again, since the closing can come before the drink.
	/// </summary>
	public void PlayerHealthPotion()
	{
		if(_waitPlayerHealthPotion || _waitPlayerPotionMenu)
		{
			ProcessWaitPlayerHealthPotion();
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
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);

		_owner.InputControllerWrapper.CanPause = false;
		
		// Every handler added here must be removed in FinishTutorial.
		_owner.PlayerControllerWrapper.EventHitPointsChanged += PlayerHitPointsChanged;
		_owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;
		_owner.GuiControllerWrapper.EventPotionMenuShow += PotionMenuShow;
		_owner.GuiControllerWrapper.EventPotionMenuHide += PotionMenuHide;
		_owner.PlayerControllerWrapper.EventHealthPotion += PlayerHealthPotion;
		
		_tapToContinueTimer = _afterGameIntroductionTapIgnoreTime;
		
		// Needs the Combat6 set to hold screens at indexes 0 to 3.
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat6[0]);
		
		TutorialManager.TutorialIsOver = false;
		
		_waitTapAfterCombatIntroduction = true;
	}
	
	/// <summary>
	/// Also turns free potions off, in case the tutorial ends while they are on.
	/// </summary>
	private void FinishTutorial()
	{
		_waitTapAfterCombatIntroduction = false;
		_waitPlayerLowHealth = false;
		_waitEnemyIdle = false;
		_waitPlayerPotionMenu = false;
		_waitPlayerHealthPotion = false;
		_waitTapAfterHealthPotion = false;
		
		_owner.PlayerControllerWrapper.EventHitPointsChanged -= PlayerHitPointsChanged;
		_owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;
		_owner.GuiControllerWrapper.EventPotionMenuShow -= PotionMenuShow;
		_owner.GuiControllerWrapper.EventPotionMenuHide -= PotionMenuHide;
		_owner.PlayerControllerWrapper.EventHealthPotion -= PlayerHealthPotion;
		
		_owner.PlayerControllerWrapper.PotionSystemWrapper.TutorialOn = false;
		
		_tapToContinueTimer = 0.0f;

		if(_currentTutorialScreen != null)
		{
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	/* PROCESSORS */
	/// <summary>
	/// Starts a normal fight with everything but potions.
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
			_owner.PlayerControllerWrapper.CanHandleSpecialAttack = true;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
			_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, true);
			
			_waitTapAfterCombatIntroduction = false;
			_waitPlayerLowHealth = true;
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}
	
	/// <summary>
	/// The enemy stops attacking and the player's inputs are locked, so the enemy settles in idle
	/// for the next step.
	/// </summary>
	private void ProcessWaitPlayerLowHealth(float currentHitPoints, float maxHitPoints)
	{
		if(currentHitPoints <= maxHitPoints * _lowHealthFactor)
		{
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
			_owner.PlayerControllerWrapper.CanHandleGesture = false;
			_owner.PlayerControllerWrapper.CanHandleBlock = false;
			_owner.PlayerControllerWrapper.CanHandleDodge = false;
			_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
			_owner.PlayerControllerWrapper.CanQueueAttack = false;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
			_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, false);
			
			_waitPlayerLowHealth = false;
			_waitEnemyIdle = true;
		}
	}
	
	/// <summary>
	/// Potions are free and ignore their cooldown while the tutorial potion is taught.
	/// </summary>
	private void ProcessWaitEnemyIdle()
	{
		_owner.PauseCombat();
		
		_owner.PlayerControllerWrapper.PotionSystemWrapper.TutorialOn = true;
		_owner.PlayerControllerWrapper.CanHandlePotion = true;
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, true);
		
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat6[1]);
		
		_waitEnemyIdle = false;
		_waitPlayerPotionMenu = true;
	}
	
	private void ProcessWaitPlayerPotionMenu()
	{
		Destroy(_currentTutorialScreen);
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat6[2]);
		
		_waitPlayerPotionMenu = false;
		_waitPlayerHealthPotion = true;
	}
	
	/// <summary>
	/// Free potions stay on until the last tap, in case the drink is applied after this event.
	/// Potions are locked meanwhile, so no more free ones can be drunk.
	/// </summary>
	private void ProcessWaitPlayerHealthPotion()
	{
		_owner.PlayerControllerWrapper.CanHandlePotion = false;
		
		_tapToContinueTimer = _afterHealthPotionTapIgnoreTime;
		
		Destroy(_currentTutorialScreen);
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Combat6[3]);
		
		_waitPlayerPotionMenu = false;
		_waitPlayerHealthPotion = false;
		_waitTapAfterHealthPotion = true;
	}
	
	/// <summary>
	/// Unlocks everything, potions included.
	/// </summary>
	private void ProcessWaitTapAfterHealthPotion()
	{
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		if(_tapToContinueTimer <= 0 && Input.anyKey)
		{
			_owner.ResumeCombat();
			
			_owner.PlayerControllerWrapper.PotionSystemWrapper.TutorialOn = false;
			
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanHandleDodge = true;
			_owner.PlayerControllerWrapper.CanHandleSpecialAttack = true;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			_owner.PlayerControllerWrapper.CanHandlePotion = true;
			
			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
			_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, true);
			
			_owner.InputControllerWrapper.CanPause = true;
			
			TutorialManager.TutorialIsOver = true;
			
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			
			_waitTapAfterHealthPotion = false;
		}
	}
}
