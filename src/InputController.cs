/*
 * Turns on-screen button presses, touch taps, gestures and external press/release calls into
 * combat actions for the player. In Awake it strips the meshes from the button objects, wires
 * their sprites, bars and strips into the GuiController, and registers one pointer handler per
 * button. Handlers and receivers append entries to _inputsPressed. Update times the hold, then
 * ProcessInput dispatches held entries each frame through playerInterface once inputRuleResolver
 * allows them. When the touch or press ends, clearInput sends the release actions and empties the
 * list, so playerInterface must be set before the first touch arrives.
 */
using UnityEngine;
using System.Collections;

public class InputController : MonoBehaviour, IInputInterface
{
    //Possible inputs
    public enum PossibleInputs
    {
        DodgeLeft,
        DodgeRight,
        Block,
        SpecialAttack,
        Scratch,
        Pause,
        Skip,
        PotionMenu,
        HealthPotion,
        PowerAttackBuffPotion,
        StaminaBuffPotion,
        /// <summary>
        /// None is used only as the default in the scratch rule when no earlier entry exists.
        /// </summary>
        None
    };

    //State of one input pressed
    private struct InputInfo
    {
        /// <summary>
        /// Once true, ProcessInput skips this entry. Scratch entries are marked by ProcessInput
        /// itself. Other types are marked only through handledInput.
        /// </summary>
        public bool inputHandled;
        public PossibleInputs inputType;

        /// <summary>
        /// Every entry starts unhandled, so it is dispatched on the next ProcessInput that its rule
        /// allows.
        /// </summary>
        public InputInfo(PossibleInputs input)
        {
            inputHandled = false;
            inputType = input;
        }
    }

    //Max simultaneous touches that will be parsed
    private const int MAX_TOUCHES = 5;
    //Timmer used for buttons that have a microtap delay
    private float _buttonPressMicroTimmer = 0;
    //Delay time need it to identify a microtap on a button
    public float _buttonDelay = 0.025f;
    //Root HUD gameObject
    public GameObject _objectRootHudNode;
    //Button objects
    public GameObject _objectLeftButton;
    public GameObject _objectRightButton;
    public GameObject _objectBlockButton;
    public GameObject _objectSpecialAttackButton;
    public GameObject _objectPauseButton;
    public GameObject _objectSkipButton;
    public GameObject _objectPotionMenuButton;
    public GameObject _objectPotionMenuPanel;
    /// <summary>
    /// Order matters: onPotionUse maps index 0 to the health potion, 1 to the power attack potion
    /// and 2 to the stamina potion. UseSelectedPotion uses the same numbering.
    /// </summary>
    public GameObject[] _objectPotionButtons;
    //Touch positions
    private Vector3 _touchStartPosition;
    /// <summary>
    /// Both touch positions keep z at 0, so only the screen x/y movement counts toward the tap
    /// distance.
    /// </summary>
    private Vector3 _touchEndPosition;

    //UIButtons
    private UIButton _buttonLeft;
    private UIButton _buttonRight;
    private UIButton _buttonBlock;
    private UIButton _buttonSpecialAttack;
    private UIButton _buttonPause;
    private UIButton _buttonSkip;
    private UIButton _buttonPotionMenu;
    /// <summary>
    /// Holds the UIButton of each _objectPotionButtons entry at the same index; entries are cast
    /// back to UIButton when delegates are registered.
    /// </summary>
    private ArrayList _buttonsPotion;
    private PlayerPotionSystem.PotionTypes _potionTypePressed;
    //Images representing buttons
    public GameObject _imageLeft;
    public GameObject _imageRight;
    public GameObject _imageBlock;
    public GameObject _imageSpecialAttack;
    public GameObject _imagePause;
    public GameObject _imageSkip;
    public GameObject _imagePotionMenu;
    /// <summary>
    /// Read with the indices of _objectPotionButtons in Awake, so it must be at least as long as
    /// that array.
    /// </summary>
    public GameObject[] _imagePotionButtons;
    //Lifebar GameObjects
    public GameObject _lifeBarPlayer;
    public GameObject _lifeBarEnemy;
    public GameObject _lifeBarStaminaBar;
    //Number GameObjects
    public GameObject _numberPlayer;
    public GameObject _numberEnemy;
    public GameObject _numberStamina;

    //Strips gameobjects
    public GameObject _cinematicsStripTop;
    public GameObject _cinematicsStrioBottom;

    //Define if the potion menu is open or not
    public bool _potionMenuOpen = false;

    /// <summary>
    /// True only when the last pointer event's hit collider was the handled button's own object. It
    /// blocks the scratch rule, and every new touch or press resets it.
    /// </summary>
    private bool _isInsideButton = false;
    /// <summary>
    /// Set only by setGestureData. Each new touch or press receiver clears it.
    /// </summary>
    private bool _swipeHappened = false;
    /// <summary>
    /// ProcessInput does nothing while this is false. It is set when a touch or press begins and
    /// cleared on release.
    /// </summary>
    private bool _inputDown = false;

    /// <summary>
    /// Gates the micro timer in Update and, together with _swipeHappened, lets ProcessInput run.
    /// </summary>
    private bool _buttonPressed = false;
    /// <summary>
    /// ProcessInput revisits a held Pause entry every frame, so this flag lets the pause callback
    /// fire once per press.
    /// </summary>
    private bool _handledPause = false;

    //This contains all inputs pressed of the last frame
    private ArrayList _inputsPressed;
    //Gesture data
    private Gesture.GestureData _gestureData;
    //Minimum Amplitude of touch to erase
    public float _minimumGestureAmplitude = 15;

    /// <summary>
    /// Cached in Awake from the same GameObject; a GuiController component must be present there.
    /// </summary>
    private GuiController _guiController;

    /// <summary>
    /// Update calls MenuPotionHandled on it at every touch start, so it must be set through
    /// SetPlayerInterface before any touch.
    /// </summary>
    private IPlayerInput playerInterface;

    //Delegates
    public delegate void pauseDelegate();
    public delegate void skipDelegate();
    /// <summary>
    /// Called from ProcessInput when a Pause entry is dispatched while the GUI is visible.
    /// </summary>
    public pauseDelegate _pauseFunction;
    /// <summary>
    /// Called from clearInput when a Skip entry is released, so it must be registered before Skip
    /// can be pressed.
    /// </summary>
    public skipDelegate _skipFunction;

    //Thresholds depending on platform
    public float _touchMovementThresholdEditor = 0.1f;
    /// <summary>
    /// A touch that ends less than this distance from where it started counts as a tap. The
    /// comparison uses squares: 7 gives 49.
    /// </summary>
    public float _touchMovementThresholdDevice = 7f;

    //Can pause flag
    private bool _canPause = true;
    /// <summary>
    /// While false, onPause ignores pointer events and Pause(false) adds nothing.
    /// </summary>
    public bool CanPause
    {
        set 
        {
            _canPause = value;
        }
        get 
        {
            return _canPause;
        }
    }

    /// <summary>
    /// Sets the player interface.
    /// Used to act as bridge layer between the input and player controller.
    /// </summary>
    /// <param name="playerInterface">Player interface.</param>
    public void SetPlayerInterface(IPlayerInput playerInterface)
    {
        this.playerInterface = playerInterface;
    }

	public void Awake()
	{
		// Both lists are created before any delegate is registered, because the handlers add to
		// them.
		_inputsPressed = new ArrayList ();
        _buttonsPotion = new ArrayList();
		// Only the mesh is destroyed, so the object keeps its UIButton and collider for hits. What
		// the player sees comes from the matching _image objects.
		_buttonLeft   = _objectLeftButton.GetComponent<UIButton>();
		Destroy(_objectLeftButton.GetComponent<MeshFilter>()); 
		Destroy(_objectLeftButton.GetComponent<MeshRenderer>()); 

		_buttonRight  = _objectRightButton.GetComponent<UIButton>();
		Destroy(_objectRightButton.GetComponent<MeshFilter>()); 
		Destroy(_objectRightButton.GetComponent<MeshRenderer>()); 

		_buttonBlock  = _objectBlockButton.GetComponent<UIButton>();
		Destroy(_objectBlockButton.GetComponent<MeshFilter>()); 
		Destroy(_objectBlockButton.GetComponent<MeshRenderer>()); 

		_buttonSpecialAttack  = _objectSpecialAttackButton.GetComponent<UIButton>();
		Destroy(_objectSpecialAttackButton.GetComponent<MeshFilter>()); 
		Destroy(_objectSpecialAttackButton.GetComponent<MeshRenderer>()); 

		_buttonPause  = _objectPauseButton.GetComponent<UIButton>();
		Destroy(_objectPauseButton.GetComponent<MeshFilter>()); 
		Destroy(_objectPauseButton.GetComponent<MeshRenderer>());

		_buttonSkip  = _objectSkipButton.GetComponent<UIButton>();
		// The skip button's renderer is disabled before its mesh components are queued for
		// destruction.
		_objectSkipButton.GetComponent<Renderer>().enabled = false;
		Destroy(_objectSkipButton.GetComponent<MeshFilter>()); 
		Destroy(_objectSkipButton.GetComponent<MeshRenderer>()); 

        _buttonPotionMenu = _objectPotionMenuButton.GetComponent<UIButton>();
        Destroy(_objectPotionMenuButton.GetComponent<MeshFilter>()); 
        Destroy(_objectPotionMenuButton.GetComponent<MeshRenderer>()); 

        // Collects each potion button and strips its mesh, in array order.
        for(int i = 0; i < _objectPotionButtons.Length; i++)
        {
            _buttonsPotion.Add(_objectPotionButtons[i].GetComponent<UIButton>());
            Destroy(_objectPotionButtons[i].GetComponent<MeshFilter>()); 
            Destroy(_objectPotionButtons[i].GetComponent<MeshRenderer>());
        }

		_guiController = gameObject.GetComponent< GuiController >();
        _guiController.SetRootHudNode(_objectRootHudNode);
		_guiController.SetStaminaShieldProgressBar(_lifeBarStaminaBar);
		_guiController.SetButton (_imageLeft.GetComponent< PackedSprite >(), CombatEnums.Buttons.Left);
		_guiController.SetButton (_imageRight.GetComponent< PackedSprite >(), CombatEnums.Buttons.Right);
		_guiController.SetButton (_imageBlock.GetComponent< PackedSprite >(), CombatEnums.Buttons.Block);
		_guiController.SetButton (_imagePause.GetComponent< PackedSprite >(), CombatEnums.Buttons.Pause);
		_guiController.SetSkipButton (_imageSkip.GetComponent< SpriteText >());
		_guiController.SetSpecialAttackButton (_imageSpecialAttack.GetComponent< SpecialAttackButtonController >());
        _guiController.SetPotionMenuButton(_imagePotionMenu.GetComponent<PackedSprite>());
        _guiController.SetPotionMenuPanel(_objectPotionMenuPanel);
        // Loops over _objectPotionButtons.Length but reads _imagePotionButtons, relying on the two
        // arrays lining up.
        for(int i = 0; i < _objectPotionButtons.Length; i++)
        {
            _guiController.SetPotionButton(_imagePotionButtons[i]);
        }
		_guiController.SetPlayerLifeBar( _lifeBarPlayer.GetComponent< LifeBar >(),  _numberPlayer.GetComponent< SpriteText >());
		_guiController.SetEnemyLifeBar ( _lifeBarEnemy.GetComponent< LifeBar >(),   _numberEnemy.GetComponent< SpriteText >());
		_guiController.SetStaminaBar ( _lifeBarStaminaBar.GetComponent< LifeBar >(),  _numberStamina.GetComponent< SpriteText >());
		_guiController.SetCinematicsStrip( _cinematicsStripTop.GetComponent <UIPanel>(), _cinematicsStrioBottom.GetComponent <UIPanel>());
		_guiController.SetInputInterface (this);
        
		// Each handler receives every pointer event for its button but only records PRESS. The
		// release is handled when the touch ends in Update.
		_buttonLeft.AddInputDelegate(new EZInputDelegate(this.onDodgeLeft));
		_buttonRight.AddInputDelegate(new EZInputDelegate(this.onDodgeRight));
		_buttonBlock.AddInputDelegate(new EZInputDelegate(this.onBlock));
		_buttonSpecialAttack.AddInputDelegate(new EZInputDelegate(this.onSpecialAttack));
		_buttonPause.AddInputDelegate(new EZInputDelegate(this.onPause));
		_buttonSkip.AddInputDelegate(new EZInputDelegate(this.onSkip));
        _buttonPotionMenu.AddInputDelegate(new EZInputDelegate(this.onPotionMenu));
        // All potion buttons share onPotionUse, which tells them apart by the collider that was
        // hit.
        for(int i = 0; i < _objectPotionButtons.Length; i++)
        {
            ((UIButton)_buttonsPotion[i]).AddInputDelegate(new EZInputDelegate(this.onPotionUse));
        }
	}

    public void Restart()
    {
        // Allows pausing again after CanPause was set false.
        _canPause = true;
    }

	public GuiController getGuiController()
	{
		// Looks the component up again instead of returning the cached _guiController.
		return this.GetComponent< GuiController >();
	}

    private bool containsInput(PossibleInputs input)
    {
        // Linear scan over the pending entries. It is used to keep at most one entry of a button
        // type until clearInput empties the list.
        for(int i = 0; i < _inputsPressed.Count; i++)
        {
            if(((InputInfo)_inputsPressed[i]).inputType == input)
                return true;
        }
        return false;
    }

    public void checkInsideButton(UIButton currentButton, ref POINTER_INFO inf)
    {
        _isInsideButton = true; 
        // A missing collider or a hit on another object both leave the pointer outside this
        // button.
        if ((inf.hitInfo.collider == null) || inf.hitInfo.collider.gameObject != currentButton.gameObject)
        {
            _isInsideButton = false;
        }else
        {
            
        }
    }

	public void onDodgeLeft(ref POINTER_INFO inf)
	{
        // Repeated PRESS events while DodgeLeft is already pending add nothing. The dodge starts
        // in ProcessInput and is released by clearInput.
        checkInsideButton(_buttonLeft, ref inf);
        //Dodge left only works if not already pressed
        if(!containsInput(PossibleInputs.DodgeLeft))
            if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
            {
                _buttonPressed = true;
                _inputsPressed.Add(new InputInfo(PossibleInputs.DodgeLeft));
            }
    }

	public void onDodgeRight(ref POINTER_INFO inf)
	{
        // Same pattern as onDodgeLeft, for the right dodge.
        checkInsideButton(_buttonRight, ref inf);
        //Dodge right only works if not already pressed
        if(!containsInput(PossibleInputs.DodgeRight))
            if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
            {
                _buttonPressed = true;
                _inputsPressed.Add(new InputInfo(PossibleInputs.DodgeRight));
            }
	}

	public void onBlock(ref POINTER_INFO inf)
	{
        // Same pattern as onDodgeLeft. Block is held until clearInput sends HandleBlock(false).
        checkInsideButton(_buttonBlock, ref inf);
        //Block only works if not already pressed
        if(!containsInput(PossibleInputs.Block))
            if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
            {
                _buttonPressed = true;
                _inputsPressed.Add(new InputInfo(PossibleInputs.Block));
            }
	}

	public void onSpecialAttack(ref POINTER_INFO inf)
	{
        // Same pattern as onDodgeLeft. ProcessInput calls HandleSpecialAttack for this entry, and
        // clearInput sends nothing on release.
        checkInsideButton( _buttonSpecialAttack, ref inf);
			//Special attack only works if not already pressed
			if (!containsInput(PossibleInputs.SpecialAttack))
			if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
			{
            _buttonPressed = true;
            _inputsPressed.Add(new InputInfo(PossibleInputs.SpecialAttack));
			}
	}

	public void onPause(ref POINTER_INFO inf)
	{
        // When pausing is disabled, the event is dropped before the inside-button check runs.
        if (_canPause)
        {
            checkInsideButton(_buttonPause, ref inf);
            //Pause only works if not already pressed
            if(!containsInput(PossibleInputs.Pause))
                if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
                {
                    _buttonPressed = true;
                    // A fresh Pause entry re-arms the callback for this press.
                    _handledPause = false;
                    _inputsPressed.Add(new InputInfo(PossibleInputs.Pause));
                }
        }
	}

	public void onSkip(ref POINTER_INFO inf)
	{
        // Records a Skip entry. It only acts when clearInput releases it.
        checkInsideButton(_buttonSkip, ref inf);
        //Skip only works if not already pressed
        if(!containsInput(PossibleInputs.Skip))
            if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
            {
                _buttonPressed = true;
                _inputsPressed.Add(new InputInfo(PossibleInputs.Skip));
            }
	}

    public void onPotionMenu(ref POINTER_INFO inf)
    {
        // Records a PotionMenu entry. ProcessInput turns it into HandlePotionMenu.
        checkInsideButton(_buttonPotionMenu, ref inf);
        //Potion menu only works if not already pressed
        if(!containsInput(PossibleInputs.PotionMenu))
            if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
            {
                _buttonPressed = true;
                _inputsPressed.Add(new InputInfo(PossibleInputs.PotionMenu));
            }
    }


    public void onPotionUse(ref POINTER_INFO inf)
    {
        // The target is taken from the event, because one handler serves every potion button.
        checkInsideButton((UIButton)inf.targetObj, ref inf);
        //Potions only work if the potion menu is not pressed
        if(!containsInput(PossibleInputs.PotionMenu))
            if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
                if(_guiController.IsMenuPotionUpAnimationOver())
                {

                    _buttonPressed = true;

                    for(int i = 0; i < _objectPotionButtons.Length; i++)
                    {
                        // Finds the index of the potion object whose collider was hit.
                        if(!_objectPotionButtons[i].Equals(inf.hitInfo.collider.gameObject))
                            continue;
                        
                        // An index of 3 or more matches no case and adds nothing.
                        switch(i)
                        {
                            case 0: _inputsPressed.Add(new InputInfo(PossibleInputs.HealthPotion));break;
                            case 1: _inputsPressed.Add(new InputInfo(PossibleInputs.PowerAttackBuffPotion));break;
                            case 2: _inputsPressed.Add(new InputInfo(PossibleInputs.StaminaBuffPotion));break;
                        }
                    }
                }
    }

	public void registerPauseEvent(pauseDelegate pause)
	{
		// Replaces any earlier pause callback. Only one is kept.
		_pauseFunction = pause;
	}

	public void registerSkipStageEvent(skipDelegate skip)
	{
		// Replaces any earlier skip callback.
		_skipFunction = skip;
	}

    public void clearInput()
    {
        // Sends the release action for each pending entry. Dodge and block are turned off, Skip
        // fires its callback, and potions are used here rather than in ProcessInput.
        for(int i = 0; i < _inputsPressed.Count; i++)
        {
            switch(((InputInfo)_inputsPressed[i]).inputType)
            {
                case PossibleInputs.DodgeLeft       : playerInterface.HandleDodge(CombatEnums.DodgeDirection.Left, false);break;
                case PossibleInputs.DodgeRight      : playerInterface.HandleDodge(CombatEnums.DodgeDirection.Right, false);break;
                case PossibleInputs.Block           : playerInterface.HandleBlock(false);break;
                case PossibleInputs.SpecialAttack   :  break;
                case PossibleInputs.Pause           :break;
                // Calls the registered skip callback without a null check.
                case PossibleInputs.Skip            : _skipFunction();break;
                case PossibleInputs.HealthPotion    : playerInterface.UseHealthPotion();break;
                case PossibleInputs.PowerAttackBuffPotion : playerInterface.UseAttackPowerPotion(false);break;
                case PossibleInputs.StaminaBuffPotion: playerInterface.UseStaminaPotion(false);break;
                case PossibleInputs.PotionMenu: break;
            }
        }

        // After this, containsInput finds nothing, so the next press of any button can add its
        // entry again.
        _inputsPressed.Clear();

    }


	public void Update()
	{
        // The timer only grows while a button press is pending.
        if(_buttonPressed)
        {
            if(Time.timeScale > 0)
                _buttonPressMicroTimmer += Time.deltaTime/Time.timeScale;
        }
            
		
        // Runs the same begin/end handling for a secondary touch surface before the primary touch
        // is checked.
        ProcessTouchPad();
        if(Input.touches.Length > 0) 
        {
            if(Input.GetTouch(0).phase == TouchPhase.Began) 
            {

                // A new touch starts a fresh hold: timer at zero, no swipe, pointer outside any
                // button.
                _buttonPressMicroTimmer = 0;
                _swipeHappened = false;
                _inputDown = true;
                _touchStartPosition.x = Input.GetTouch(0).position.x;
                _touchStartPosition.y = Input.GetTouch(0).position.y;
                _touchStartPosition.z = 0;
                playerInterface.MenuPotionHandled(false);
                _isInsideButton = false;
            }
        }

        if(Input.touches.Length > 0) 
        {
            if (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                _touchEndPosition.x = Input.GetTouch(0).position.x;
                _touchEndPosition.y = Input.GetTouch(0).position.y;
                _touchEndPosition.z = 0;
                Vector3 quickVector = _touchEndPosition - _touchStartPosition;
                // Tap test on squared distance. A move of 5 in x and 5 in y gives 50, which is not
                // below 49, so it is not a tap. A move of 4 and 4 gives 32, which is a tap.
                if (quickVector.sqrMagnitude < _touchMovementThresholdDevice * _touchMovementThresholdDevice)
                {
                    // Pushes the timer past _buttonDelay and bypasses the rules, so a quick tap
                    // dispatches its pending entries once before they are released.
                    _buttonPressMicroTimmer = _buttonDelay + 1;
                    ProcessInput(true);
                }
                // Release always follows, tap or not, and the pending list is emptied.
                clearInput();
                _inputDown = false;
                _buttonPressed = false;
            }   
            
        }

        // Runs every frame. After a release _inputDown is false, so this call does nothing.
        ProcessInput(false);

    }


    private void ProcessTouchPad()
    {
        // Mirrors the primary-touch code in Update, using the first secondary touch from
        // AndroidInput.
        if (AndroidInput.secondaryTouchEnabled)
        {
            int touches = AndroidInput.touchCountSecondary;
            if (touches > 0) 
            {
                if(AndroidInput.GetSecondaryTouch(0).phase == TouchPhase.Began) 
                {

                    _buttonPressMicroTimmer = 0;
                    _swipeHappened = false;
                    _inputDown = true;
                    _touchStartPosition.x = AndroidInput.GetSecondaryTouch(0).position.x;
                    _touchStartPosition.y = AndroidInput.GetSecondaryTouch(0).position.y;
                    _touchStartPosition.z = 0;
                    playerInterface.MenuPotionHandled(false);
                    _isInsideButton = false;
                }
            }

            if(touches > 0) 
            {
                if (AndroidInput.GetSecondaryTouch(0).phase == TouchPhase.Canceled || AndroidInput.GetSecondaryTouch(0).phase == TouchPhase.Ended)
                {
                    _touchEndPosition.x = AndroidInput.GetSecondaryTouch(0).position.x;
                    _touchEndPosition.y = AndroidInput.GetSecondaryTouch(0).position.y;
                    _touchEndPosition.z = 0;
                    Vector3 quickVector = _touchEndPosition - _touchStartPosition;
                    if (quickVector.sqrMagnitude < _touchMovementThresholdDevice * _touchMovementThresholdDevice)
                    {
                        _buttonPressMicroTimmer = _buttonDelay + 1;
                        ProcessInput(true);
                    }

                    clearInput();
                    _inputDown = false;
                    _buttonPressed = false;
                }   
            }
        }
    }

    /// <summary>
    /// ignoreRules lets the end-of-touch and release paths dispatch entries that inputRuleResolver
    /// would still hold back.
    /// </summary>
    private void ProcessInput(bool ignoreRules)
    {
        if(_inputDown)
        {
            // Nothing is dispatched unless a button press or a gesture is pending.
            if(_buttonPressed || _swipeHappened)
            {
                for(int i = 0; i < _inputsPressed.Count; i++)
                {
                    InputInfo info = ((InputInfo)_inputsPressed[i]);
                    //Filter things by rules and if not already handled
                    if(!info.inputHandled)
                    if(inputRuleResolver(info.inputType) || ignoreRules)
                    {
                        // Only Scratch is marked handled here, so a gesture is sent once. Dodge
                        // and block keep being sent each frame while held, unless handledInput
                        // marks them.
                        if(info.inputType == PossibleInputs.Scratch)
                        {
                            info.inputHandled = true;
                            // InputInfo is a struct stored boxed in an ArrayList, so the modified
                            // copy must be written back for the flag to stick.
                            _inputsPressed[i] = info;
                        }
                        switch(info.inputType)
                        {
                            case PossibleInputs.DodgeLeft       : playerInterface.HandleDodge(CombatEnums.DodgeDirection.Left, true);break;
                            case PossibleInputs.DodgeRight      : playerInterface.HandleDodge(CombatEnums.DodgeDirection.Right, true);break;
                            case PossibleInputs.Block           : playerInterface.HandleBlock(true);break;
                            case PossibleInputs.SpecialAttack   : playerInterface.HandleSpecialAttack();break;
                            case PossibleInputs.Scratch         : playerInterface.HandleGesture(_gestureData);break;
                            // Fires once per press, and only when _guiController reports the GUI
                            // visible.
                            case PossibleInputs.Pause           : if(!_handledPause){ if(_guiController.GetVisible()) {_handledPause = true; ; _pauseFunction();}}break;
                            // Skip acts once, on release, in clearInput.
                            case PossibleInputs.Skip            : break;
                            case PossibleInputs.PotionMenu      : playerInterface.HandlePotionMenu();break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks every pending entry of this type as handled, so ProcessInput stops repeating it. The
    /// entries stay in the list, so their release still runs in clearInput.
    /// </summary>
    public void handledInput(PossibleInputs input)
    {
        for(int i = 0; i < _inputsPressed.Count; i++)
        {
            InputInfo info = ((InputInfo)_inputsPressed[i]);
            if(info.inputType == input)
            {
                info.inputHandled = true;    
                // Writes the copy back into the list, because the struct in the list is boxed.
                _inputsPressed[i] = info;
            }
        }
    }

    /// <summary>
    /// Decides whether a pending entry may be dispatched now. Types not listed, such as Skip,
    /// always return false.
    /// </summary>
    private bool inputRuleResolver(PossibleInputs inputType)
    {
        bool success = false;
        switch(inputType)
			{
			case PossibleInputs.DodgeLeft       :
			case PossibleInputs.DodgeRight      :
			case PossibleInputs.Block           :
			case PossibleInputs.SpecialAttack   :
			case PossibleInputs.Pause           :
            case PossibleInputs.PotionMenu      :
            case PossibleInputs.HealthPotion    :
            case PossibleInputs.PowerAttackBuffPotion:
            case PossibleInputs.StaminaBuffPotion: 
                {
                    // Whatever this block sets, the timer comparison below decides the result for
                    // button types.
                    if (_swipeHappened){
                        if (_isInsideButton) {
                            success = false;
                        }
                    }
                    
					// For example, with the default 0.025 at 60 frames per second, the first frame
					// adds about 0.0167 and fails. The second brings the timer to about 0.033 and
					// passes.
					if (_buttonPressMicroTimmer > _buttonDelay)
					{
						success = true;
					}else{
						success = false;
					}
				}break;
			// A scratch passes only after a gesture that started outside a button, and only if the
			// entry added just before it is not Pause or a dodge.
			case PossibleInputs.Scratch         : {
                                                    if (_swipeHappened)
                                                    {
                                                       if(!_isInsideButton){
                                                             PossibleInputs lastInput = PossibleInputs.None;
                                                             // setGestureData appends the Scratch entry last, so
                                                             // index Count-2 is the input added before it. With a
                                                             // single entry, None is used.
                                                             if(_inputsPressed.Count > 1)
                                                                lastInput =  ((InputInfo)_inputsPressed[_inputsPressed.Count-2]).inputType;
                                                             if(lastInput != PossibleInputs.Pause && 
                                                                lastInput != PossibleInputs.DodgeLeft &&
                                                                lastInput != PossibleInputs.DodgeRight)
                                                             {
                                                                success = true;
                                                             }
                                                       }  
                                                    }
													 
												}break;
			}

        return success;
    }

    /// <summary>
    /// Appends a Scratch entry without the duplicate check the buttons use, so repeated gestures
    /// during one touch each add an entry.
    /// </summary>
    public void setGestureData(Gesture.GestureData data)
    {
        _swipeHappened = true;
        _gestureData = data;
        _inputsPressed.Add(new InputInfo(PossibleInputs.Scratch));
    }
/*
 * Delegate Receivers
 * */

    public void DodgePressed(CombatEnums.DodgeDirection direction, bool pressed)
    {
        // When IsMenuPotionUpAnimationOver is false, the dodge receivers act as ordinary dodges.
        // When it is true, they pick potions instead.
        if (!_guiController.IsMenuPotionUpAnimationOver ()) {
			_swipeHappened = false;
            playerInterface.MenuPotionHandled(false);
			_isInsideButton = false;
			if (pressed) {
				switch (direction) {
				    case CombatEnums.DodgeDirection.Left:
						if (!containsInput (PossibleInputs.DodgeLeft)) {
							// Resetting the timer makes the dodge wait _buttonDelay before
							// inputRuleResolver lets it through.
							_buttonPressMicroTimmer = 0;
							_buttonPressed = true;
							_inputDown = true;
							_inputsPressed.Add (new InputInfo (PossibleInputs.DodgeLeft));
						}					        
					        break;
				    case CombatEnums.DodgeDirection.Right:
						if (!containsInput (PossibleInputs.DodgeRight)) {
							_buttonPressMicroTimmer = 0;
							_buttonPressed = true;
							_inputDown = true;
							_inputsPressed.Add (new InputInfo (PossibleInputs.DodgeRight));
						}
					        break;
				}

			} else {
				// Release sends every pending release action and ends the hold.
				clearInput ();
				_buttonPressed = false;
				_inputDown = false;
			}
		} else {
            // With the potion menu up, only the release counts: left picks potion index 0 and
            // right picks index 2.
            if (!pressed) {
                if (direction == CombatEnums.DodgeDirection.Left) {
                    UseSelectedPotion(0);
                } else
				if (direction == CombatEnums.DodgeDirection.Right) {
                    UseSelectedPotion(2);
				}
                playerInterface.MenuPotionHandled(false);
			}
		}
    }

    public void BlockPressed(bool pressed)
    {
        // Unlike dodge and special attack, block does not check the potion menu state.
        _swipeHappened = false;
        _isInsideButton = false;
        playerInterface.MenuPotionHandled(false);
        if(pressed) 
        {
            if(!containsInput(PossibleInputs.Block))
            {
                _buttonPressMicroTimmer = 0;
                _buttonPressed = true;
                _inputDown = true;
                _inputsPressed.Add(new InputInfo(PossibleInputs.Block));
            }
        }else
        {
            clearInput();
            _buttonPressed = false;
            _inputDown = false;
        }


    }

    public void SpecialAttack(bool pressed)
	{
        // Same menu test as DodgePressed. With the menu up, releasing special attack picks potion
        // index 1.
        if (!_guiController.IsMenuPotionUpAnimationOver()) {
            _swipeHappened = false;
            playerInterface.MenuPotionHandled(false);
            _isInsideButton = false;
            if(pressed) 
            {
                if(!containsInput(PossibleInputs.SpecialAttack))
                {
                    _buttonPressMicroTimmer = 0;
                    _buttonPressed = true;
                    _inputDown = true;
                    _inputsPressed.Add(new InputInfo(PossibleInputs.SpecialAttack));
                }
            }else
            {
                clearInput();
                _buttonPressed = false;
                _inputDown = false;
            }
        }else
        {
            if(!pressed) {
                UseSelectedPotion(1);
                playerInterface.MenuPotionHandled(false);
            }
        }
        
       
	}

    /// <summary>
    /// The press only opens a hold. The release adds the PotionMenu entry, dispatches it at once
    /// ignoring rules, and then clears everything.
    /// </summary>
    public void PotionMenu(bool press)
    {
        if(press) 
        {
           
            _buttonPressMicroTimmer = 0;
            _swipeHappened = false;
            _inputDown = true;
            playerInterface.MenuPotionHandled(false);
            _isInsideButton = false;
        }else
        {
            _isInsideButton = true;
            //Potion menu only works if not already pressed
            if(!containsInput(PossibleInputs.PotionMenu))
            {
                _buttonPressed = true;
                _inputsPressed.Add(new InputInfo(PossibleInputs.PotionMenu));
            }

            // Puts the timer past the delay before the forced ProcessInput, as the tap path does.
            _buttonPressMicroTimmer = _buttonDelay + 1;
            ProcessInput(true);
            clearInput();
            _inputDown = false;
            _buttonPressed = false;
        }   
    }


    /// <summary>
    /// Used by the dodge and special attack receivers while the potion menu is up. Index 0, 1 and 2
    /// give health, power attack and stamina. Any other index adds nothing.
    /// </summary>
    public void UseSelectedPotion(int index)
    {

        _buttonPressMicroTimmer = 0;
        _swipeHappened = false;
        _inputDown = true;
        playerInterface.MenuPotionHandled(false);
        _isInsideButton = true;
        // Takes the potion only when no PotionMenu entry is pending and
        // IsMenuPotionUpAnimationOver returns true.
        if(!containsInput(PossibleInputs.PotionMenu))
        if (_guiController.IsMenuPotionUpAnimationOver ()) {

            _buttonPressed = true;

            switch (index) {
                case 0:
                    _inputsPressed.Add(new InputInfo(PossibleInputs.HealthPotion));
                    break;
                case 1:
                    _inputsPressed.Add(new InputInfo(PossibleInputs.PowerAttackBuffPotion));
                    break;
                case 2:
                    _inputsPressed.Add(new InputInfo(PossibleInputs.StaminaBuffPotion));
                    break;
            }

            // ProcessInput has no potion case, so the potion is used when clearInput runs just
            // after.
            _buttonPressMicroTimmer = _buttonDelay + 1;
            ProcessInput(true);
            clearInput();
            _inputDown = false;
            _buttonPressed = false;
        }
        
    }

	/// <summary>
	/// Mirrors PotionMenu: the press opens a hold, and the release adds Pause and dispatches it at
	/// once.
	/// </summary>
	public void Pause(bool press)
	{
        if(press) 
        {
            _buttonPressMicroTimmer = 0;
            _swipeHappened = false;
            _inputDown = true;
            playerInterface.MenuPotionHandled(false);
            _isInsideButton = false;
        }else
        {
            // With pausing disabled, the release leaves the hold and any pending entries in place.
            if (_canPause)
            {
                _isInsideButton = true;
                //Pause only works if not already pressed
                if(!containsInput(PossibleInputs.Pause))
                {
                    _buttonPressed = true;
                    _handledPause = false;
                    _inputsPressed.Add(new InputInfo(PossibleInputs.Pause));
                }

                _buttonPressMicroTimmer = _buttonDelay + 1;
                ProcessInput(true);
                clearInput();
                _inputDown = false;
                _buttonPressed = false;
            }
        }
	}

    /// <summary>
    /// Left empty. Calls through IInputInterface have no effect here.
    /// </summary>
    public void buttonPressed( CombatEnums.Buttons buttonType)
    {

    }

    public void buttonReleased()
    {

    }


    /// <summary>
    /// Left empty. Stamina changes do not affect input handling here.
    /// </summary>
    public void StaminaChangedHandler(float curStamina, float maxStamina)
    {
    }

    public void EnableButtons(bool enable)
    {
    }

    public void EnableDodge(CombatEnums.DodgeDirection direction, bool enable)
    {
    }

    public void EnableBlock(bool enable)
    {
    }

    public void BlockDamage()
    {
    }

}
