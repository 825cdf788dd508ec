/*
 * Drives the combat HUD. Other code hands in sprite, bar and text components through the Set
 * methods, then calls the Enable, visibility, press and Handle methods to switch animations,
 * renderers and texts as combat state changes. Enabled and visible flags gate the press feedback,
 * and enabling or releasing a dodge, block or special attack reports that input as handled to the
 * input interface. Enable(false) records which controls were already disabled, so that
 * Enable(true) leaves those disabled. The potion menu runs as a small state machine shared by
 * HandlePotionMenu, SetMenuPotionHandled and Update, which raise show and hide events. The setters
 * must run before any method that uses the components they store.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using CombatEnums;

public class GuiController : MonoBehaviour {

	private const int _potionMax = 99;
	private const string _potionMaxString = "  99+";
	
	// Components
	private GameObject _rootHudNode;

	private PackedSprite _dodgeLeftButton;
	private PackedSprite _dodgeRightButton;
	private PackedSprite _blockButton;
	private PackedSprite _pauseButton;
	
	private SpriteText _skipButton;
	
	private SpecialAttackButtonController _specialAttackButton;

	
	private UIProgressBar _staminaShieldProgressBar;
	private PackedSprite _staminaShieldProgressBarLayer;
	
	// Potion menu
	private GameObject 	_potionMenuPanel;
	private PackedSprite _buttonPotionMenu;
	/// <summary>
	/// Filled by SetPotionButton, where call order decides the role: the first button is health,
	/// the second attack power and the third stamina.
	/// </summary>
	private ArrayList 	_buttonsPotion;

	/// <summary>
	/// False while the potion menu still waits for input handling. HandlePotionMenu does nothing
	/// while this is true, and SetMenuPotionHandled(false) rearms it.
	/// </summary>
	private bool		_menuPotionHandled;

	private PackedSprite	_healthPotionImage;
	private PackedSprite 	_attackPowerPotionImage;
	private PackedSprite 	_staminaPotionImage;
	
	/// <summary>
	/// Remaining buff time below which a buff icon starts bouncing. It is set only through
	/// SetPotionBlinkTime.
	/// </summary>
	private float		_potionBlinkTime;
	
	private UIProgressBar _healthPotionBar;
	private UIProgressBar _attackPowerPotionBar;
	private UIProgressBar _staminaPotionBar;
	
	private Renderer _staminaPotionBarRender;
	private Renderer _healthPotionBarRender;
	private Renderer _attackPowerPotionBarRender;
	
	/// <summary>
	/// Last quantity written to each counter, so UpdatePotionQuantity rewrites a text only when the
	/// count changes. Because these start at 0, a first quantity of 0 leaves the counter text
	/// unchanged.
	/// </summary>
	private int _previousHealthPotionNumber = 0;
	private int _previousAttackPowerPotionNumber = 0;
	private int _previousStaminaPotionNumber = 0;
	
	/// <summary>
	/// SetPotionButton reads components from these objects when the second and third potion buttons
	/// arrive, so they must be assigned before those calls.
	/// </summary>
	public GameObject _objectAttackPowerIcon;
	public GameObject _objectStaminaIcon;
	
	private PackedSprite _attackPowerIconRender;
	private PackedSprite _staminaIconRender;
	private BounceAlpha _attackPowerIconBounce;
	private BounceAlpha _staminaIconBounce;

	private SpriteText _healthQuantity;
	private SpriteText _attackPowerQuantity;
	private SpriteText _staminaQuantity;
	
	/// <summary>
	/// Per-control visibility that SetVisible(true) reapplies after it turns the whole HUD back on.
	/// Restart sets all of these to true.
	/// </summary>
	private bool 		_isVisible = true;
	private bool 		_isBlockVisible = true;
	private bool 		_isDodgeLeftVisible = true;
	private bool 		_isDodgeRightVisible = true;
	private bool 		_isSpecialAttackVisible = true;
	private bool		_isPotionMenuButtonVisible = true;
	private bool		_isHealthPotionVisible = true;
	private bool		_isAttackPowerPotionVisible = true;
	private bool		_isStaminaPotionVisible = true;
	
	/// <summary>
	/// Current enabled state of each control. Enable(true) acts only on controls whose flag is
	/// false.
	/// </summary>
	public bool 		_isBlockEnabled = true;
	public bool 		_isDodgeLeftEnabled = true;
	public bool 		_isDodgeRightEnabled = true;
	public bool 		_isSpecialAttackEnabled = true;
	public bool			_isHealthPotionEnabled = true;
	public bool			_isAttackPowerPotionEnabled = true;
	public bool			_isStaminaPotionEnabled = true;
	public bool			_isPotionMenuEnabled = true;
	
	/// <summary>
	/// Menu state: up means shown, cancelled makes the next HandlePotionMenu call keep the menu up,
	/// and the timer pair below measures the short delay before the menu drops on its own.
	/// </summary>
	private bool		_isMenuPotionUp;
	private bool		_menuDropCancelled;
	
	private bool		_dropTimmerSet;
	private float		_menuDropTimeOut;
	
	private LifeBar	_playerLifeBar;
	private LifeBar	_enemyLifeBar;
	private LifeBar	_staminaBar;
	
	private SpriteText _playerNumber;
	private SpriteText _enemyNumber;
	private SpriteText _staminaNumber;
	
	private UIPanel _cinematicsStripTop;
	private UIPanel _cinematicsStripBottom;
	
	private IInputInterface	_inputInterface;
	
	/// <summary>
	/// While true, Update keeps replaying StaminaOut on the block button whenever it stops
	/// animating.
	/// </summary>
	private bool _staminaOut = false;
	
	/// <summary>
	/// Holds Buttons values for controls that were already disabled when Enable(false) ran.
	/// Enable(true) removes a matching entry instead of enabling that control. Restart clears it.
	/// </summary>
	private ArrayList _prePauseDisabledComponents;
	
	/// <summary>
	/// Raised when the menu starts showing, and after its Hide animation has stopped. Each is
	/// null-checked before it is invoked.
	/// </summary>
	public System.Action EventPotionMenuShow;
	public System.Action EventPotionMenuHide;
	
	/// <summary>
	/// Set when Hide starts. Update raises the hide event once the animation stops, and
	/// HandlePotionMenu raises it early if the menu is reopened first.
	/// </summary>
	private bool _potionMenuHiding;
	
	/// <summary>
	/// Creates the pause list before Restart or Enable can use it.
	/// </summary>
	public void Awake()
	{
		_prePauseDisabledComponents = new ArrayList();
		_previousHealthPotionNumber = 0;
		_previousAttackPowerPotionNumber = 0;
		_previousStaminaPotionNumber = 0;
	}
	
	// Use this for initialization
	private void Start () 
	{
		
	}
	
	/// <summary>
	/// Reports whether the sprite has any current animation at all, not whether that animation is
	/// still running.
	/// </summary>
	private bool IsPlayingAnim (PackedSprite curPackedSprite)
	{
		UVAnimation curAnim = curPackedSprite.GetCurAnim();
		
		if (curAnim != null)
		{
			return true;
		}
		else
		{
			return false;
		}
		
	}
	
	/// <summary>
	/// Makes the same state changes as the timed drop in HandlePotionMenu, and the hide event
	/// follows later from Update. It does nothing when the menu is down.
	/// </summary>
	public void RestartPotionMenu()
	{
		if (_isMenuPotionUp)
		{
			_potionMenuPanel.GetComponent<Animation>().Play("Hide");
			SetMenuPotionButtonVisible(true);
			_menuPotionHandled = true;
			_isMenuPotionUp = false;
			_menuDropCancelled = false;
			
			_potionMenuHiding = true;
		}
	}
	
	/// <summary>
	/// Puts the HUD back in its start-of-fight state. The press releases run while the flags are
	/// unchanged, so each one only acts on a control that is enabled and visible. The pause list is
	/// cleared before Enable(true), so every disabled control gets re-enabled rather than skipped.
	/// </summary>
	public void Restart()
	{
		_prePauseDisabledComponents.Clear();
		
		DodgePressed(DodgeDirection.Left, false);
		DodgePressed(DodgeDirection.Right, false);
		
		BlockStaminaOut(false);
		BlockPressed(false);
		
		RestartPotionMenu();
		
		_isBlockVisible = true;
		_isDodgeLeftVisible = true;
		_isDodgeRightVisible = true;
		_isSpecialAttackVisible = true;
		_isPotionMenuButtonVisible = true;
		_isHealthPotionVisible = true;
		_isAttackPowerPotionVisible = true;
		_isStaminaPotionVisible = true;
		
		_staminaOut = false;

		Enable(true);
		SetVisible(true);
		HideCinematicsStrip();
		
		TogglePause(false);
	}

	public void SetStaminaShieldProgressBar(GameObject bar)
	{
		_staminaShieldProgressBar = bar.GetComponent<UIProgressBar>();
		
		// Expects the first filled layer of the bar to carry a PackedSprite. EnableBlock changes
		// its alpha and BuffStaminaBar changes its animation.
		_staminaShieldProgressBarLayer = _staminaShieldProgressBar.filledLayers[0].GetComponent<PackedSprite>();
	}
	
	public void SetSkipButton(SpriteText text)
	{
		_skipButton = text;
	}
		
	public void SetButton(PackedSprite buttonToSet, Buttons buttonType)
	{
		switch(buttonType)
		{
			case Buttons.Left:
				_dodgeLeftButton = buttonToSet;
				break;
			case Buttons.Right:
				_dodgeRightButton = buttonToSet;
				break;
			case Buttons.Block:
				_blockButton = buttonToSet;
				// The Active call follows BlockInProgress, so the block button ends up in its
				// Active animation. Buttons values other than these four are ignored.
				_blockButton.DoAnim("BlockInProgress");
				_blockButton.DoAnim("Active");
				break;
			case Buttons.Pause:
				_pauseButton = buttonToSet;
				break;
		}
	}
	
	public void SetPotionMenuButton(PackedSprite buttonToSet)
	{
		_buttonPotionMenu = buttonToSet;
	}
	
	public void SetPotionMenuPanel(GameObject panel)
	{
		_potionMenuPanel = panel;
	}
	
	/// <summary>
	/// The role is assigned by arrival order, and a fourth or later button is stored but wired to
	/// nothing. The buff icons start in their "invisible" animation, and their bounce helpers are
	/// pointed at their own SpriteRoot.
	/// </summary>
	public void SetPotionButton(GameObject buttonToSet)
	{
		if (_buttonsPotion == null)
		{
			_buttonsPotion = new ArrayList();
		}
		
		_buttonsPotion.Add(buttonToSet);
		
		if (_buttonsPotion.Count == 1)
		{
			_healthPotionImage 	= buttonToSet.GetComponentInChildren<PackedSprite>();
			
			_healthPotionBar = buttonToSet.GetComponentInChildren<UIProgressBar>();
			_healthPotionBarRender = _healthPotionBar.GetComponent<Renderer>();
			
			_healthQuantity = buttonToSet.GetComponentInChildren<SpriteText>();

		}
		else if (_buttonsPotion.Count == 2)
		{
			_attackPowerPotionImage = buttonToSet.GetComponentInChildren<PackedSprite>();
			
			_attackPowerPotionBar = buttonToSet.GetComponentInChildren<UIProgressBar>();
			_attackPowerPotionBarRender = _attackPowerPotionBar.GetComponent<Renderer>();
			
			_attackPowerIconRender = _objectAttackPowerIcon.GetComponentInChildren<PackedSprite>();
			_attackPowerIconRender.PlayAnim("invisible");
			_attackPowerIconBounce = _objectAttackPowerIcon.GetComponent<BounceAlpha>();
			_attackPowerIconBounce.setSprite(_attackPowerIconBounce.gameObject.GetComponent<SpriteRoot>());
			
			_attackPowerQuantity = buttonToSet.GetComponentInChildren<SpriteText>();

		}
		else if (_buttonsPotion.Count == 3)
		{
			_staminaPotionImage = buttonToSet.GetComponentInChildren<PackedSprite>();
			
			_staminaPotionBar = buttonToSet.GetComponentInChildren<UIProgressBar>();
			_staminaPotionBarRender = _staminaPotionBar.GetComponent<Renderer>();
			
			_staminaIconRender = _objectStaminaIcon.GetComponentInChildren<PackedSprite>();
			_staminaIconRender.PlayAnim("invisible");
			_staminaIconBounce = _objectStaminaIcon.GetComponent<BounceAlpha>();
			_staminaIconBounce.setSprite(_staminaIconBounce.gameObject.GetComponent<SpriteRoot>());

			_staminaQuantity = buttonToSet.GetComponentInChildren<SpriteText>();

		}
	}
	
	public void SetSpecialAttackButton(SpecialAttackButtonController button)
	{
		_specialAttackButton = button;
	}
	
	public void SetPlayerLifeBar(LifeBar bar, SpriteText number)
	{
		_playerLifeBar = bar;
		_playerNumber = number;
	}
	
	public void SetEnemyLifeBar(LifeBar bar, SpriteText number)
	{
		_enemyLifeBar = bar;
		_enemyNumber = number;
	}
	
	public void SetStaminaBar(LifeBar bar, SpriteText number)
	{
		_staminaBar = bar;
		_staminaNumber = number;
	}
	
	public void SetCinematicsStrip(UIPanel stripTop, UIPanel stripBottom)
	{
		_cinematicsStripTop = stripTop;
		_cinematicsStripBottom = stripBottom;
	}
	
	public void SetInputInterface(IInputInterface inputInterface)
	{
		_inputInterface = inputInterface;
	}
	
	public void SetRootHudNode(GameObject rootNode)
	{
		_rootHudNode = rootNode;
	}

	/// <summary>
	/// Enabling shows Active and reports the dodge input as handled, while disabling only changes
	/// the look. Any direction other than Left is treated as Right.
	/// </summary>
	public void EnableDodge(DodgeDirection direction, bool enable)
	{
		if(direction == DodgeDirection.Left)
		{
			_isDodgeLeftEnabled = enable;
			
			if (enable)
			{
				_dodgeLeftButton.DoAnim("Active");
				_inputInterface.handledInput(InputController.PossibleInputs.DodgeLeft);
			}
			else
			{
				_dodgeLeftButton.DoAnim("Disabled");		
			}
		}
		else
		{
			_isDodgeRightEnabled = enable;
			
			if (enable)
			{
				_dodgeRightButton.DoAnim("Active");
				_inputInterface.handledInput(InputController.PossibleInputs.DodgeRight);
			}
			else
			{
				_dodgeRightButton.DoAnim("Disabled");		
			}
		}
	}
	
	/// <summary>
	/// Besides the button animation, the stamina number and the shield bar layer get full alpha
	/// when block is enabled and 0.5 when it is disabled, so the stamina readout dims along with
	/// the block control.
	/// </summary>
	public void EnableBlock(bool enable)
	{
		_isBlockEnabled = enable;
		
		if (enable)
		{
			_blockButton.DoAnim("Active");
			Color color = _staminaNumber.Color;
			color.a = 1;
			_staminaNumber.Color = color;
			color = _staminaShieldProgressBarLayer.color;
			color.a = 1;
			_staminaShieldProgressBarLayer.SetColor(color);
			_inputInterface.handledInput(InputController.PossibleInputs.Block);
		}
		else
		{
			_blockButton.DoAnim("Disabled");
			Color color = _staminaNumber.Color;
			color.a = 0.5f;
			_staminaNumber.Color = color;
			color = _staminaShieldProgressBarLayer.color;
			color.a = 0.5f;
			_staminaShieldProgressBarLayer.SetColor(color);
		}
	}
	
	public void EnablePause(bool enable)
	{
		
	}
	
	public void EnableSkip(bool enable)
	{
	}
	
	public void EnableSpecialAttack(bool enable)
	{
		_isSpecialAttackEnabled = enable;
		
		if (enable)
		{
			_specialAttackButton.setEnableButton(true);
			_inputInterface.handledInput(InputController.PossibleInputs.SpecialAttack);
		}
		else
		{
			_specialAttackButton.setEnableButton(false);		
		}
	}
	
	/// <summary>
	/// Changes only the flag and the button look. HandlePotionMenu checks the flag before it does
	/// anything.
	/// </summary>
	public void EnableMenuPotion(bool enable)
	{
		_isPotionMenuEnabled = enable;
		
		if (enable)
		{
			_buttonPotionMenu.DoAnim("active");
		}
		else
		{
			_buttonPotionMenu.DoAnim("deactive");
		}
	}
	
	/// <summary>
	/// The potion image shows "active" only when the potion is enabled and its bar is full. For
	/// example, enable true with a bar at 0.6 sets the flag to true but still plays "deactive".
	/// Enabling a full potion also drops its pause entry, so a later Enable(true) will not skip it.
	/// </summary>
	public void EnablePotion(bool enable, PlayerPotionSystem.PotionTypes type)
	{
		switch(type)
		{
			case PlayerPotionSystem.PotionTypes.Health:
				_isHealthPotionEnabled = enable;
				
				if (enable && _healthPotionBar.Value >= 1.0f)
				{
					if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.PotionHealthButton))
					{
						_prePauseDisabledComponents.Remove(CombatEnums.Buttons.PotionHealthButton);
					}
					
					_healthPotionImage.DoAnim("active");
				}
				else
				{
					_healthPotionImage.DoAnim("deactive");
				}
				break;
			case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
				_isAttackPowerPotionEnabled = enable;
				
				if (enable && _attackPowerPotionBar.Value >= 1.0f)
				{
					if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.PotionAttackPowerButton))
					{
						_prePauseDisabledComponents.Remove(CombatEnums.Buttons.PotionAttackPowerButton);
					}
					
					_attackPowerPotionImage.DoAnim("active");
				}
				else
				{
					_attackPowerPotionImage.DoAnim("deactive");
				}
				break;
			case PlayerPotionSystem.PotionTypes.StaminaBuff:
				_isStaminaPotionEnabled = enable;
				
				if (enable && _staminaPotionBar.Value >= 1.0f)
				{
					if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.PotionStaminaButton))
					{
						_prePauseDisabledComponents.Remove(CombatEnums.Buttons.PotionStaminaButton);
					}
				
					_staminaPotionImage.DoAnim("active");
				}
				else
				{
					_staminaPotionImage.DoAnim("deactive");
				}
				break;
		}
	}
	
	/// <summary>
	/// True plays the button's "Play" animation and false plays its "Pause" animation.
	/// </summary>
	public void TogglePause(bool valueToSet)
	{
		if (valueToSet == true)
		{
			_pauseButton.DoAnim("Play");
		}
		else
		{	
			_pauseButton.DoAnim("Pause");
		}
	}
	
	/// <summary>
	/// Enable(true) looks at each control whose flag is false: if that control is recorded, it
	/// drops the record and leaves the control disabled, otherwise it enables it. For example, if
	/// block is off before Enable(false), Block is recorded, and the next Enable(true) only removes
	/// that record. A second Enable(false) would record every control, since by then every flag is
	/// false.
	/// </summary>
	public void Enable(bool enable)
	{
		if (enable)
		{
			if (!_isBlockEnabled)
			{
				if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.Block))
				{ 
					_prePauseDisabledComponents.Remove(CombatEnums.Buttons.Block);
				}
				else
				{
					EnableBlock(enable);
				}
			}
			
			if (!_isDodgeLeftEnabled)
			{
				if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.Left))
				{ 
					_prePauseDisabledComponents.Remove(CombatEnums.Buttons.Left);
				}
				else
				{
					EnableDodge(DodgeDirection.Left, enable);
				}
			}
			
			if (!_isDodgeRightEnabled)
			{
				if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.Right))
				{ 
					_prePauseDisabledComponents.Remove(CombatEnums.Buttons.Right);
				}
				else
				{
					EnableDodge(DodgeDirection.Right, enable);
				}
			}

			if (!_isSpecialAttackEnabled)
			{
				if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.SpecialAttack))
				{ 
					_prePauseDisabledComponents.Remove(CombatEnums.Buttons.SpecialAttack);
				}
				else
				{
					EnableSpecialAttack(enable);
				}
			}

			if (!_isPotionMenuEnabled)
			{
				if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.PotionMenu))
				{ 
					_prePauseDisabledComponents.Remove(CombatEnums.Buttons.PotionMenu);
				}
				else
				{
					EnableMenuPotion(enable);
				}
			}

			if (!_isHealthPotionEnabled)
			{
				if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.PotionHealthButton))
				{ 
					_prePauseDisabledComponents.Remove(CombatEnums.Buttons.PotionHealthButton);
				}
				else
				{
					EnablePotion(enable, PlayerPotionSystem.PotionTypes.Health);
				}
			}

			if (!_isAttackPowerPotionEnabled)
			{
				if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.PotionAttackPowerButton))
				{ 
					_prePauseDisabledComponents.Remove(CombatEnums.Buttons.PotionAttackPowerButton);
				}
				else
				{
					EnablePotion(enable, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
				}
			}
			
			if (!_isStaminaPotionEnabled)
			{
				if (_prePauseDisabledComponents.Contains(CombatEnums.Buttons.PotionStaminaButton))
				{ 
					_prePauseDisabledComponents.Remove(CombatEnums.Buttons.PotionStaminaButton);
				}
				else
				{
					EnablePotion(enable, PlayerPotionSystem.PotionTypes.StaminaBuff);
				}
			}
		}
		else
		{
			// Each flag is read before its Enable call below, because that call sets the flag to
			// false.
			if (!_isBlockEnabled)
			{
				_prePauseDisabledComponents.Add(CombatEnums.Buttons.Block);			
			}
			EnableBlock(enable);
			
			if (!_isDodgeLeftEnabled)
			{
				_prePauseDisabledComponents.Add(CombatEnums.Buttons.Left);			
			}
			EnableDodge(DodgeDirection.Left, enable);
			
			if (!_isDodgeRightEnabled)
			{
				_prePauseDisabledComponents.Add(CombatEnums.Buttons.Right);				
			}
			EnableDodge(DodgeDirection.Right, enable);

			if (!_isSpecialAttackEnabled)
			{
				_prePauseDisabledComponents.Add(CombatEnums.Buttons.SpecialAttack);				
			}
			EnableSpecialAttack(enable);

			if (!_isPotionMenuEnabled)
			{
				_prePauseDisabledComponents.Add(CombatEnums.Buttons.PotionMenu);				
			}
			EnableMenuPotion(enable);

			if (!_isHealthPotionEnabled)
			{
				_prePauseDisabledComponents.Add(CombatEnums.Buttons.PotionHealthButton);				
			}
			EnablePotion(enable, PlayerPotionSystem.PotionTypes.Health);

			if (!_isAttackPowerPotionEnabled)
			{
				_prePauseDisabledComponents.Add(CombatEnums.Buttons.PotionAttackPowerButton);				
			}
			EnablePotion(enable, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
			
			if (!_isStaminaPotionEnabled)
			{
				_prePauseDisabledComponents.Add(CombatEnums.Buttons.PotionStaminaButton);				
			}
			EnablePotion(enable, PlayerPotionSystem.PotionTypes.StaminaBuff);
		}
	}
	
	public bool GetVisible()
	{
		return _isVisible;
	}
	public bool GetPotionMenuVisible(){
		return _isPotionMenuButtonVisible;
	}
	/// <summary>
	/// Turns every renderer under the root node on or off, including inactive children. Hiding
	/// leaves the per-control flags untouched. Showing reapplies those flags, so controls hidden
	/// one by one stay hidden, and it restores the special attack button.
	/// </summary>
	public void SetVisible(bool visible)
	{
		Renderer[] childRenderers = _rootHudNode.GetComponentsInChildren<Renderer>(true);
		_isVisible = visible;
		
		for(int i=0; i<childRenderers.Length; ++i)
		{
			childRenderers[i].enabled = visible;
		}
		
		if(visible)
		{
			_specialAttackButton.restoreState();
			SetBlockButtonVisible(_isBlockVisible);
			SetDodgeButtonVisible(DodgeDirection.Left, _isDodgeLeftVisible);
			SetDodgeButtonVisible(DodgeDirection.Right, _isDodgeRightVisible);
			SetSpecialAttackButtonVisible(_isSpecialAttackVisible);
			SetMenuPotionButtonVisible(_isPotionMenuButtonVisible);
			
			SetPotionButtonVisible(_isHealthPotionVisible, PlayerPotionSystem.PotionTypes.Health);
			SetPotionButtonVisible(_isStaminaPotionVisible, PlayerPotionSystem.PotionTypes.StaminaBuff);
			SetPotionButtonVisible(_isAttackPowerPotionVisible, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
		}
	}
	
	public void SetDodgeButtonVisible(DodgeDirection direction, bool visible)
	{
		if(direction == DodgeDirection.Left)
		{
			// The dodge buttons toggle only their own renderer, while block and special attack
			// cover every child renderer.
			_dodgeLeftButton.renderer.enabled = visible;
			_isDodgeLeftVisible = visible;
		}
		else
		{
			_dodgeRightButton.renderer.enabled = visible;
			_isDodgeRightVisible = visible;		
		}
	}

	public void SetBlockButtonVisible(bool visible)
	{
		_isBlockVisible = visible;
		Renderer[] childRenderers = _blockButton.GetComponentsInChildren<Renderer>(true);
		
		for(int i=0; i<childRenderers.Length; ++i)
		{
			childRenderers[i].enabled = visible;
		}
	}
	
	public void SetSpecialAttackButtonVisible(bool visible)
	{
		_isSpecialAttackVisible = visible;
		Renderer[] childRenderers = _specialAttackButton.GetComponentsInChildren<Renderer>(true);
		
		for(int i=0; i<childRenderers.Length; ++i)
		{
			childRenderers[i].enabled = visible;
		}
		
		if(visible)
		{
			_specialAttackButton.restoreState();
		}
	}
	
	/// <summary>
	/// Toggles only the menu button's renderer and leaves the panel alone.
	/// </summary>
	public void SetMenuPotionButtonVisible(bool visible)
	{
		_isPotionMenuButtonVisible = visible;
		
		Renderer renderer = _buttonPotionMenu.gameObject.GetComponent<Renderer>();
		renderer.enabled = visible;
	}
	
	/// <summary>
	/// Each case hides or shows both the potion image and its cooldown bar renderer and records the
	/// flag for SetVisible.
	/// </summary>
	public void SetPotionButtonVisible(bool visible, PlayerPotionSystem.PotionTypes type)
	{
		switch(type)
		{
			case PlayerPotionSystem.PotionTypes.Health:
				_isHealthPotionVisible = visible;
			
				Renderer renderer = _healthPotionImage.gameObject.GetComponent<Renderer>();
				renderer.enabled = visible;
				
				_healthPotionBarRender.enabled = visible;
				break;
			case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
				_isAttackPowerPotionVisible = visible;
				
				renderer = _attackPowerPotionImage.gameObject.GetComponent<Renderer>();
				renderer.enabled = visible;
				
				_attackPowerPotionBarRender.enabled = visible;
				break;
			case PlayerPotionSystem.PotionTypes.StaminaBuff:
				_isStaminaPotionVisible = visible;
				
				renderer = _staminaPotionImage.gameObject.GetComponent<Renderer>();
				renderer.enabled = visible;
				
				_staminaPotionBarRender.enabled = visible;
				break;
		}
	}
	
	/// <summary>
	/// A press shows "Pressed", and a release shows "Active" and reports the input as handled. The
	/// call is ignored when the dodge is disabled or hidden.
	/// </summary>
	public void DodgePressed(DodgeDirection direction, bool pressed)
	{
		if (direction == DodgeDirection.Left)
		{
			if (_isDodgeLeftEnabled && _isDodgeLeftVisible)
			{
				if (pressed)
				{
					_dodgeLeftButton.DoAnim("Pressed");
				}
				else
				{
					_dodgeLeftButton.DoAnim("Active");
					_inputInterface.handledInput(InputController.PossibleInputs.DodgeLeft);
				}
			}
		}
		else
		{
			if (_isDodgeRightEnabled && _isDodgeRightVisible)
			{
				if (pressed)
				{
					_dodgeRightButton.DoAnim("Pressed");
				}
				else
				{
					_dodgeRightButton.DoAnim("Active");
					_inputInterface.handledInput(InputController.PossibleInputs.DodgeRight);
				}
			}
		}
	}
	
	public void BlockPressed(bool pressed)
	{		
		if (_isBlockEnabled && _isBlockVisible)
		{
			if (pressed)
			{
				// The press restarts "Pressed" only if there is no animation yet, or if nothing is
				// animating and the last animation is not "Pressed". This way a running
				// BlockInProgress or StaminaOut is not cut off, and a held press does not restart
				// the animation.
				if (_blockButton.GetCurAnim() == null || ((!_blockButton.IsAnimating()) && (_blockButton.GetCurAnim().name != "Pressed")))
				{
					_blockButton.DoAnim("Pressed");
				}
			}
			else
			{
				_blockButton.DoAnim("Active");
				_inputInterface.handledInput(InputController.PossibleInputs.Block);
			}
		}
	}
	
	public void HealthPotionActive(bool enabled)
	{
		EnablePotion(enabled, PlayerPotionSystem.PotionTypes.Health);
	}
	
	public void AttackPowerPotionActive(bool enabled)
	{
		EnablePotion(enabled, PlayerPotionSystem.PotionTypes.AttackPowerBuff);
	}
	
	public void StaminaPotionActive(bool enabled)
	{
		EnablePotion(enabled, PlayerPotionSystem.PotionTypes.StaminaBuff);
	}
	
	/// <summary>
	/// Only switches the shield bar layer between its "buffed" and "normal" animations.
	/// </summary>
	public void BuffStaminaBar(bool buff){
		if(buff){
			_staminaShieldProgressBarLayer.DoAnim("buffed");
		}
		else{
			_staminaShieldProgressBarLayer.DoAnim("normal");
		}
	}
	
	/// <summary>
	/// On the next HandlePotionMenu call while the menu is up, this flag is cleared and the input
	/// is marked handled, without starting the drop timer.
	/// </summary>
	public void CancelPotionMenuDrop()
	{
		_menuDropCancelled = true;
	}
	
	public void RaiseEventPotionMenuShow()
	{
		if (EventPotionMenuShow != null)
		{
			EventPotionMenuShow();
		}
	}
	
	public void RaiseEventPotionMenuHide()
	{
		if (EventPotionMenuHide != null)
		{
			EventPotionMenuHide();
		}
	}
	
	/// <summary>
	/// When the menu is down, it plays Show, hides the menu button, and marks the menu up and
	/// handled. It raises any pending hide event before the show event, so listeners see them in
	/// that order. When the menu is up, it either consumes a cancel or runs the drop timer.
	/// </summary>
	public void HandlePotionMenu()
	{
		if (!_menuPotionHandled && _isPotionMenuEnabled)
		{
			if (!_isMenuPotionUp)
			{
				_potionMenuPanel.GetComponent<Animation>().Play("Show");
				if (_potionMenuHiding)
				{
					_potionMenuHiding = false;
					RaiseEventPotionMenuHide();
				}
				SetMenuPotionButtonVisible(false);
				_isMenuPotionUp = true;
				_menuPotionHandled = true;
				
				RaiseEventPotionMenuShow();
			}
			else
			{
				if (_menuDropCancelled)
				{
					_menuDropCancelled = false;
					_menuPotionHandled = true;
				}
				else
				{
					// The timer starts only after both Show and Hide have stopped, and until then
					// calls pass through with no effect.
					if ((!_dropTimmerSet) && (!_potionMenuPanel.GetComponent<Animation>().IsPlaying("Show")) && (!_potionMenuPanel.GetComponent<Animation>().IsPlaying("Hide")))
					{
						_menuDropTimeOut = 0;
						_dropTimmerSet = true;
					}
					else if (_dropTimmerSet && !_menuPotionHandled)
					{
						_menuDropTimeOut += Time.deltaTime;
						// Time is added only on calls after the one that started the timer. At 60
						// frames per second, roughly six or seven frames pass before the total
						// exceeds 0.1 and the menu hides.
						if ((_menuDropTimeOut > 0.1) && !_menuPotionHandled)
						{
							_potionMenuPanel.GetComponent<Animation>().Play("Hide");
							SetMenuPotionButtonVisible(true);
							_menuPotionHandled = true;
							_isMenuPotionUp = false;
							_menuDropCancelled = false;
							
							_potionMenuHiding = true;
						}
					}
				}
			}
		}
	}
	
	public void SetPotionBlinkTime(float time)
	{
		_potionBlinkTime = time;
	}
	
	/// <summary>
	/// Counts up to 99 are shown as numbers, and anything larger shows the padded string. For
	/// example, 42 shows "42" and 150 shows "  99+".
	/// </summary>
	private void UpdatePotionQuantity(SpriteText counter, int quantity, ref int previousPotionQuantity)
	{
		if (previousPotionQuantity != quantity)
		{
			int shownQuantity = Mathf.Min(_potionMax, quantity);
			
			if (quantity > _potionMax)
			{
				counter.Text = _potionMaxString;
			}
			else
			{
				counter.Text = shownQuantity.ToString();
			}
			
			previousPotionQuantity = quantity;
		}
	}
	
	/// <summary>
	/// The bar fill is current divided by max, so 3 of 10 gives 0.3. At or past max the bar is set
	/// to 1, which EnablePotion treats as full. A max of 0 gives a non-finite float rather than an
	/// exception, and that value is then replaced by 1. Passing playUseAnimation only turns the bar
	/// renderer back on.
	/// </summary>
	public void HandleHealthPotion(float currentTimmer, float maxTimmer, int quantity, bool playUseAnimation)
	{
		_healthPotionBar.Value = currentTimmer / maxTimmer;
		
		UpdatePotionQuantity(_healthQuantity, quantity, ref _previousHealthPotionNumber);
		
		if (currentTimmer >= maxTimmer)
		{
			_healthPotionBar.Value = 1;
		}
		
		if (playUseAnimation)
		{
			_healthPotionBarRender.enabled = true;
		}
	}
	
	public void HandleAttackPowerPotion(float currentTimmer, float maxTimmer, int quantity, bool playUseAnimation)
	{
		_attackPowerPotionBar.Value = currentTimmer / maxTimmer;
		
		UpdatePotionQuantity(_attackPowerQuantity, quantity, ref _previousAttackPowerPotionNumber);
		
		// With no potions left the bar also shows full, but the icon is hidden only once the timer
		// reaches max.
		if (currentTimmer >= maxTimmer || quantity == 0)
		{
			_attackPowerPotionBar.Value = 1;
			if (currentTimmer >= maxTimmer)
				_attackPowerIconRender.PlayAnim("invisible");
		}
		
		// With a blink time of 3, max 10 and current 8, the 2 remaining is below 3, so bouncing
		// starts. This check runs again on every call inside that window.
		if (maxTimmer - currentTimmer < _potionBlinkTime)
		{
			_attackPowerIconBounce.StartBouncing();
		}

		// Using the potion shows the icon's "buff1" animation, plays its bounce clip and resets
		// its alpha.
		if (playUseAnimation)
		{
			_attackPowerPotionBarRender.enabled = true;
			_attackPowerIconRender.PlayAnim("buff1");
			_objectAttackPowerIcon.GetComponent<Animation>().Play("attackBuffBounce");
			_attackPowerIconBounce.resetAlpha();
		}
	}
	
	/// <summary>
	/// Hides both buff icons without touching the bars or the bounce state.
	/// </summary>
	public void DisableBuffIconRender()
	{
		_attackPowerIconRender.PlayAnim("invisible");
		_staminaIconRender.PlayAnim("invisible");
	}
	
	/// <summary>
	/// Follows the same rules as the attack power potion, using the stamina icon and its own bounce
	/// clip.
	/// </summary>
	public void HandleStaminaPotion(float currentTimmer, float maxTimmer, int quantity, bool playUseAnimation)
	{
		_staminaPotionBar.Value = currentTimmer / maxTimmer;
		
		UpdatePotionQuantity(_staminaQuantity, quantity, ref _previousStaminaPotionNumber);
		
		if (currentTimmer >= maxTimmer || quantity == 0)
		{
			_staminaPotionBar.Value = 1;
			if (currentTimmer >= maxTimmer)
				_staminaIconRender.PlayAnim("invisible");
		}
		
		if (maxTimmer - currentTimmer < _potionBlinkTime)
		{
			_staminaIconBounce.StartBouncing();
		}

		if (playUseAnimation)
		{
			_staminaPotionBarRender.enabled = true;
			_staminaIconRender.PlayAnim("buff1");
			_staminaIconBounce.resetAlpha();
			_objectStaminaIcon.GetComponent<Animation>().Play("defenseBuffBounce");
		}
	}
	
	public void BlockDamage()
	{
		// BlockInProgress is shown only when block is enabled and visible. Update waits until it
		// ends before restarting StaminaOut.
		if (_isBlockEnabled && _isBlockVisible)
		{
			_blockButton.DoAnim("BlockInProgress");
		}
	}
	
	/// <summary>
	/// When stamina runs out, StaminaOut starts now only if the button is idle, and otherwise
	/// Update starts it later. Recovery restores Active. The call is ignored while block is
	/// disabled or hidden, so _staminaOut keeps its value.
	/// </summary>
	public void BlockStaminaOut(bool isStaminaOut)
	{
		if (_isBlockEnabled && _isBlockVisible)
		{
			if (isStaminaOut)
			{
				if (!_blockButton.IsAnimating())
				{
					_blockButton.DoAnim("StaminaOut");	
				}
			
				_staminaOut = true;
			}
			else
			{
				_blockButton.DoAnim("Active");
				_staminaOut = false;
			}
		}
	}
	
	/// <summary>
	/// While the button is pressed it shows its disabled look. On release it goes back to the
	/// enabled one.
	/// </summary>
	public void SpecialAttackPressed(bool pressed)
	{
		if (_isSpecialAttackEnabled && _isSpecialAttackVisible)
		{
			if (pressed)
			{
				_specialAttackButton.setEnableButton(false);
			}
			else
			{
				_specialAttackButton.setEnableButton(true);
			}
		}
	}

	public void CinematicsStrip(bool enable, bool skipButton)
	{
		// The strip renderers are turned on in both cases, so a Dismiss also runs while the strips
		// are visible. The skip button follows its own parameter.
		_cinematicsStripTop.renderer.enabled = true;
		_cinematicsStripBottom.renderer.enabled = true;
		
		_skipButton.renderer.enabled = skipButton;
		EnableSkip(skipButton);
		
		if (enable)
		{
			_cinematicsStripTop.BringIn();
			_cinematicsStripBottom.BringIn();
		}
		else
		{
			_cinematicsStripTop.Dismiss();
			_cinematicsStripBottom.Dismiss();
		}
	}
	
	/// <summary>
	/// Dismisses both strips and then turns their renderers and the skip button off at once.
	/// </summary>
	public void HideCinematicsStrip()
	{
		_cinematicsStripTop.Dismiss();
		_cinematicsStripBottom.Dismiss();
		
		_cinematicsStripTop.renderer.enabled = false;
		_cinematicsStripBottom.renderer.enabled = false;
		
		_skipButton.renderer.enabled = false;
		EnableSkip(false);
	}
	
	/// <summary>
	/// The text shows the integer part, and any value at or below zero shows "0". For example, 37.8
	/// shows "37" and -5 shows "0". The text is compared first so that unchanged text is not
	/// reassigned, and the bar receives the raw values.
	/// </summary>
	public void StaminaChangedHandler(float curStamina, float maxStamina)
	{
		if (curStamina > 0)
		{
			if(_staminaNumber.Text != ((int)curStamina).ToString())
			{
				_staminaNumber.Text = ((int)curStamina).ToString();
			}
		}
		else
		{
			if(_staminaNumber.Text != "0")
			{
				_staminaNumber.Text = "0";
			}
		}
		
		_staminaBar.ChangeLife(curStamina, maxStamina, false);
	}
	
	/// <summary>
	/// The bar values are not forwarded while the special attack is disabled or hidden.
	/// </summary>
	public void SpecialAttackChangedHandler(float curBarValue, float maxBarValue, int barLevel)
	{
		if (_isSpecialAttackEnabled && _isSpecialAttackVisible)
		{
		    _specialAttackButton.setBarValues(curBarValue, maxBarValue, barLevel);
		}
	}
	
	/// <summary>
	/// Follows the same text rules as the stamina handler, and the big text flag is passed on to
	/// the life bar.
	/// </summary>
	public void PlayerLifeBarChanged(float currentHitPoints, float maxHitPoints, bool useBigTextFeedback)
	{
		if (currentHitPoints > 0)
		{
			if(_playerNumber.Text != ((int)currentHitPoints).ToString())
			{
				_playerNumber.Text = ((int)currentHitPoints).ToString();
			}
		}
		else
		{
			if(_playerNumber.Text != "0")
			{
				_playerNumber.Text = "0";
			}
		}
		
		_playerLifeBar.ChangeLife(currentHitPoints, maxHitPoints, useBigTextFeedback);
	}
	
	public void EnemyLifeBarChanged(float currentHitPoints, float maxHitPoints, bool useBigTextFeedback)
	{
		if (currentHitPoints > 0)
		{
			if(_enemyNumber.Text != ((int)currentHitPoints).ToString())
			{	
				_enemyNumber.Text = ((int)currentHitPoints).ToString();
			}
		}
		else
		{
			if(_enemyNumber.Text != "0")
			{	
				_enemyNumber.Text = "0";
			}
		}
		
		_enemyLifeBar.ChangeLife(currentHitPoints, maxHitPoints, useBigTextFeedback);
	}
	
	/// <summary>
	/// The number uses the float's own ToString, so 100 shows "100" and 100.5 shows "100.5", unlike
	/// the truncated values in the change handlers.
	/// </summary>
	public void SetupPlayerEnergyBar(float maxHitPoints)
	{
		_playerLifeBar.setFullLife(maxHitPoints);
		
		if(_playerNumber.Text != maxHitPoints.ToString())
		{
			_playerNumber.Text = maxHitPoints.ToString();
		}
	}
	
	public void SetupEnemyEnergyBar(float maxHitPoints)
	{
		_enemyLifeBar.setFullLife(maxHitPoints);
		
		if (_enemyNumber.Text != maxHitPoints.ToString())
		{
			_enemyNumber.Text = maxHitPoints.ToString();
		}
	}
	
	public void SetupStaminaBar(float maxStaminaPoints)
	{
		_staminaBar.setFullLife(maxStaminaPoints);
		
		if (_staminaNumber.Text != maxStaminaPoints.ToString())
		{
			_staminaNumber.Text = maxStaminaPoints.ToString();
		}
	}
	
	public void SetMenuPotionHandled(bool isHandled)
	{
		// Going from handled to unhandled resets the drop timer, so the next timed drop starts
		// from zero.
		if (_menuPotionHandled && !isHandled)
		{
			_dropTimmerSet = false;
		}
		
		_menuPotionHandled = isHandled;
	}
	
	public bool IsMenuPotionUpAnimationOver()
	{
		// True only while the menu is up and neither Show nor Hide is playing.
		return (!_potionMenuPanel.GetComponent<Animation>().IsPlaying("Show")) && 
				(!_potionMenuPanel.GetComponent<Animation>().IsPlaying("Hide")) && _isMenuPotionUp;
	}

	// Update is called once per frame
	private void Update () 
	{
		// This check comes before the visibility check, so the hide event still fires while the
		// HUD is hidden.
		if (_potionMenuHiding)
		{
			if (!_potionMenuPanel.GetComponent<Animation>().IsPlaying("Hide"))
			{
				RaiseEventPotionMenuHide();
				_potionMenuHiding = false;
			}
		}
		
		if (!_isVisible)
		{
			return;
		}
		
		// Drives the menu state machine every frame while the menu is up and its input is not yet
		// handled.
		if (!_menuPotionHandled && _isMenuPotionUp)
		{
			HandlePotionMenu();
		}

		// The StaminaOut animation is started again whenever the button is not animating while
		// stamina is out, so BlockInProgress is not cut off. It is stopped by BlockStaminaOut(false)
		// or Restart.
		if (_staminaOut && !_blockButton.IsAnimating())
		{
			_blockButton.DoAnim("StaminaOut");
		}
	}
}
