using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The arena scene of a fight as the tests build it (scenes are not written): "CombatController" with
/// its input and HUD controllers, "UICamera" (tagged) with the HUD objects found by path, the text
/// feedback, the HUD fade and the inactive pause overlay, "ResultWindows", "GeneralEffectsController",
/// "CrowdGroup", the main camera, the light and the combat position. Also the touches and taps the
/// fight tests share.
/// </summary>
public static class CombatScene
{
	public const string Hud = "UICamera/HUDElements/";
	private static GameObject _root;

	#region Scene
	/// <summary>
	/// An arena's scene (ArenaData._scene); "Arena" is the league data's first tier.
	/// </summary>
	public static void Register(string scene = "Arena")
	{
		EngineHost.RegisterScene(scene, Build);
	}

	/// <summary>
	/// Everything is made under an inactive root, so the scripts wake up with their fields set.
	/// </summary>
	public static void Build()
	{
		_root = new GameObject("CombatScene");
		_root.SetActive(false);

		GameObject uiCamera = Make("UICamera", typeof(Camera), typeof(HudFade));
		uiCamera.tag = "UICamera";
		BuildHud();
		BuildTextFeedback();
		BuildPauseOverlay();

		GameObject combat = Make("CombatController");
		CombatController controller = combat.AddComponent<CombatController>();
		controller._pauseOverlayObject = Find("UICamera/PauseOverlay");
		controller._playerPrefab = Resources.Load<GameObject>("Fighters/Player");
		controller._enemyPrefab = Resources.Load<GameObject>("Fighters/Enemy");
		controller._combatPosition = Make("CombatPosition").transform;
		controller._directionalLight = Make("Light", typeof(Light));
		controller._crowdController = Make<CrowdController>("CrowdGroup");
		controller._crowdController._crowdClip = new[] { new AudioClip { name = "Cheer" } };
		controller._crowdController._crowdStageClip = new[] { new AudioClip { name = "Chant" } };
		Make("CrowdGroup/Crowd", typeof(AutoAnimationUV));
		combat.AddComponent<Gesture>();
		GuiController gui = combat.AddComponent<GuiController>();
		gui._objectAttackPowerIcon = Find(Hud + "AttackPowerIcon");
		gui._objectStaminaIcon = Find(Hud + "StaminaIcon");
		WireInput(combat.AddComponent<InputController>());

		BuildResultWindows();
		foreach (Component texts in new Component[] { Find("UICamera").GetComponent<TextFeedbackCombatController>(),
			Find("ResultWindows").GetComponent<ResultWindowsController>(), Find("ResultWindows").GetComponent<CombatVictoryWindowController>(),
			Find("ResultWindows").GetComponent<CombatDefeatWindowController>(), Find("UICamera/PauseOverlay").GetComponent<PauseOverlay>() })
		{
			TextIds(texts);
		}

		GeneralEffectsController effects = Make<GeneralEffectsController>("GeneralEffectsController");
		Make<MeshRenderer>("GeneralEffectsController/Flash").material = new Material();
		// The effects and blood pools are copies of one inactive blank.
		GameObject blank = Make("GeneralEffectsController/Blank");
		blank.SetActive(false);
		foreach (FieldInfo field in typeof(GeneralEffectsController).GetFields().Where(f => f.FieldType == typeof(GameObject)))
		{
			field.SetValue(effects, blank);
		}
		effects._enemyBloodPool = effects._playerBloodPool = Resources.Load<GameObject>("Effects/BloodPool");

		GameObject mainCamera = Make("MainCamera", typeof(Camera), typeof(CameraController));
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<CombatCameraController>()._defaultCameraConfiguration = Resources.Load<CombatCameraConfig>("Cameras/CombatCamera");

		_root.SetActive(true);
	}

	private static void BuildHud()
	{
		foreach (string path in new[] { "LeftButtonSet/buttonDodgeLeft", "LeftButtonSet/buttonBlock", "RightButtonSet/buttonDodgeRight",
			"RightButtonSet/buttonSpecialAttack", "buttonPause", "buttonPotionMenu", "PotionObjects/PotionMenu/HealthPotion",
			"PotionObjects/PotionMenu/BuffPotion", "PotionObjects/PotionMenu/StaminaPotion" })
		{
			// The potion use finds its button by the collider the tap hit.
			Make(Hud + path, typeof(UIButton), typeof(BoxCollider));
		}
		Make(Hud + "buttonSkip", typeof(UIButton), typeof(MeshRenderer));
		Make(Hud + "SkipText", typeof(SpriteText), typeof(MeshRenderer));
		foreach (string image in new[] { "LeftButtonSet/DodgeLeftImage", "LeftButtonSet/BlockImage", "RightButtonSet/DodgeRightImage",
			"PauseImage", "PotionObjects/PotionMenuImage" })
		{
			Make(Hud + image, typeof(PackedSprite), typeof(MeshRenderer));
		}
		Make(Hud + "PotionObjects/PotionMenu", typeof(Animation));
		foreach (string potion in new[] { "HealthImage", "BuffImage", "StaminaImage" })
		{
			string path = Hud + "PotionObjects/PotionMenu/" + potion;
			Make(path + "/Icon", typeof(PackedSprite), typeof(MeshRenderer));
			Make(path + "/Bar", typeof(UIProgressBar), typeof(MeshRenderer));
			Make(path + "/Count", typeof(SpriteText));
		}
		Make(Hud + "AttackPowerIcon", typeof(PackedSprite), typeof(MeshRenderer), typeof(BounceAlpha), typeof(Animation));
		Make(Hud + "StaminaIcon", typeof(PackedSprite), typeof(MeshRenderer), typeof(BounceAlpha), typeof(Animation));

		string special = Hud + "RightButtonSet/SpecialAttackImage/";
		SpecialAttackButtonController button = Make<SpecialAttackButtonController>(special.TrimEnd('/'), typeof(MeshRenderer));
		button._focusObject = Make(special + "Focus");
		button._blinkObject = Make(special + "Blink", typeof(MeshRenderer));
		button._focusInSprite = Make(special + "FocusIn", typeof(MeshRenderer));
		button._progressBarObject = Make(special + "Bar");
		button._progressBarObject.AddComponent<UIProgressBar>().filledLayers = new SpriteRoot[] { Make<PackedSprite>(special + "Bar/Fill") };
		button._progressBarNumberObject = Make(special + "Number", typeof(SpriteText));
		button._barLevels = Enumerable.Range(0, 4).Select(i => Make(special + "Level" + i, typeof(PackedSprite), typeof(MeshRenderer))).ToArray();
		button._TextLevelColors = new[] { Color.white, Color.white, Color.white };

		GameObject barNumber = Resources.Load<GameObject>("UI/BarNumber");
		foreach (string bar in new[] { "PlayerLife", "EnemyLife", "Stamina" })
		{
			LifeBar lifeBar = Make<LifeBar>(Hud + bar, typeof(UIProgressBar));
			lifeBar._yellowBar = Make(Hud + bar + "/Back", typeof(UIProgressBar));
			lifeBar._textFeedBack = lifeBar._bigTextFeedBack = barNumber;
			Make(Hud + bar + "Number", typeof(SpriteText));
		}
		Find(Hud + "Stamina").GetComponent<UIProgressBar>().filledLayers = new SpriteRoot[] { Make<PackedSprite>(Hud + "Stamina/Fill") };
		Make(Hud + "StripTop", typeof(UIPanel), typeof(MeshRenderer));
		Make(Hud + "StripBottom", typeof(UIPanel), typeof(MeshRenderer));
	}

	/// <summary>
	/// One feedback text serves every message.
	/// </summary>
	private static void BuildTextFeedback()
	{
		Animation animation = Make<Animation>("UICamera/TextFeedback");
		animation.clip = Resources.Load<AnimationClip>("Anims/UI/TextPop");
		TextFeedback text = Make<TextFeedback>("UICamera/TextFeedback", typeof(AnimationUtil), typeof(SpriteText), typeof(MeshRenderer));
		TextFeedbackCombatController feedback = Find("UICamera").AddComponent<TextFeedbackCombatController>();
		foreach (FieldInfo field in typeof(TextFeedbackCombatController).GetFields().Where(f => f.FieldType == typeof(TextFeedback)))
		{
			field.SetValue(feedback, text);
		}
	}

	private static void BuildPauseOverlay()
	{
		const string path = "UICamera/PauseOverlay/";
		GameObject overlayObject = Make(path.TrimEnd('/'));
		overlayObject.SetActive(false);
		PauseOverlay overlay = overlayObject.AddComponent<PauseOverlay>();
		overlay._restartObject = Make(path + "Restart", typeof(UIButton));
		overlay._surrenderObject = Make(path + "Surrender", typeof(UIButton));
		overlay._quitTournamentObject = Make(path + "QuitTournament", typeof(UIButton));
		overlay._settingsObject = Make(path + "Settings", typeof(UIButton));
		overlay._softCurrencyLabel = Make(path + "SoftCurrency", typeof(SpriteText));
		overlay._hardCurrencyLabel = Make(path + "HardCurrency", typeof(SpriteText));
		overlay._righArrow = Make(path + "RightArrow", typeof(MeshRenderer));
		overlay._leftArrow = Make(path + "LeftArrow", typeof(MeshRenderer));
		overlay._UIList = Make<UIPageScrollList>(path + "List");
		overlay._UIList.itemPrefab = Resources.Load<GameObject>("Store/ItemCard");
		overlay._optionsObject = BuildOptions(overlayObject);
	}

	/// <summary>
	/// The options screen the pause overlay opens (inactive until then): its tabs, its list, OK, and
	/// on the settings panel one toggle button with its labelled image per option (OptionsToggles).
	/// </summary>
	private static GameObject BuildOptions(GameObject pauseOverlay)
	{
		const string path = "UICamera/Options/";
		GameObject optionsObject = Make(path.TrimEnd('/'));
		optionsObject.SetActive(false);
		OptionsController options = optionsObject.AddComponent<OptionsController>();
		options._pauseOverlay = pauseOverlay;
		options._settingList = Make(path + "List", typeof(UIScrollList));
		options._settingsButton = Make<UIRadioBtn>(path + "Tabs/SettingsTab");
		options._helpButton = Make<UIRadioBtn>(path + "Tabs/HelpTab");
		options._comboButton = Make<UIRadioBtn>(path + "Tabs/ComboTab");
		options._creditsButton = Make<UIRadioBtn>(path + "Tabs/CreditsTab");
		options._aboutButton = Make<UIRadioBtn>(path + "Tabs/AboutTab");
		options._okButton = Make<UIButton>(path + "Ok");
		options._settingsPannelContent = Make(path + "Settings", typeof(UIListItemContainer));
		options._helpPannelContent = Make(path + "Help", typeof(UIListItemContainer));
		options._comboContent = Make(path + "Combo", typeof(UIListItemContainer));
		options._creditsPannelContent = Make(path + "Credits", typeof(UIListItemContainer));
		options._aboutPannelContent = Make(path + "About", typeof(UIListItemContainer));
		foreach (string toggle in OptionsToggles.Concat(new[] { "content", "community", "friends" }))
		{
			typeof(OptionsController).GetField("_" + toggle + "Button").SetValue(options, Make<UIButton>(path + "Settings/" + toggle, typeof(MeshRenderer)));
			FieldInfo image = typeof(OptionsController).GetField("_" + toggle + "Image");
			if (image != null)
			{
				image.SetValue(options, Make<PackedSprite>(path + "Settings/" + toggle + "Image"));
				Make(path + "Settings/" + toggle + "Image/Label", typeof(SpriteText));
			}
		}
		TextIds(options);
		return optionsObject;
	}

	/// <summary>
	/// The on/off options, as the OptionsController fields _(name)Button and _(name)Image call them.
	/// </summary>
	public static readonly string[] OptionsToggles = { "bgMusic", "crowd", "sound", "intermission", "game", "violence" };

	private static void WireInput(InputController input)
	{
		input._objectRootHudNode = Find(Hud.TrimEnd('/'));
		input._objectLeftButton = Find(Hud + "LeftButtonSet/buttonDodgeLeft");
		input._objectRightButton = Find(Hud + "RightButtonSet/buttonDodgeRight");
		input._objectBlockButton = Find(Hud + "LeftButtonSet/buttonBlock");
		input._objectSpecialAttackButton = Find(Hud + "RightButtonSet/buttonSpecialAttack");
		input._objectPauseButton = Find(Hud + "buttonPause");
		input._objectSkipButton = Find(Hud + "buttonSkip");
		input._objectPotionMenuButton = Find(Hud + "buttonPotionMenu");
		input._objectPotionMenuPanel = Find(Hud + "PotionObjects/PotionMenu");
		input._imageLeft = Find(Hud + "LeftButtonSet/DodgeLeftImage");
		input._imageRight = Find(Hud + "RightButtonSet/DodgeRightImage");
		input._imageBlock = Find(Hud + "LeftButtonSet/BlockImage");
		input._imageSpecialAttack = Find(Hud + "RightButtonSet/SpecialAttackImage");
		input._imagePause = Find(Hud + "PauseImage");
		input._imageSkip = Find(Hud + "SkipText");
		input._imagePotionMenu = Find(Hud + "PotionObjects/PotionMenuImage");
		string[] potions = { "Health", "Buff", "Stamina" };
		input._objectPotionButtons = potions.Select(p => Find(Hud + "PotionObjects/PotionMenu/" + p + "Potion")).ToArray();
		input._imagePotionButtons = potions.Select(p => Find(Hud + "PotionObjects/PotionMenu/" + p + "Image")).ToArray();
		input._lifeBarPlayer = Find(Hud + "PlayerLife");
		input._lifeBarEnemy = Find(Hud + "EnemyLife");
		input._lifeBarStaminaBar = Find(Hud + "Stamina");
		input._numberPlayer = Find(Hud + "PlayerLifeNumber");
		input._numberEnemy = Find(Hud + "EnemyLifeNumber");
		input._numberStamina = Find(Hud + "StaminaNumber");
		input._cinematicsStripTop = Find(Hud + "StripTop");
		input._cinematicsStrioBottom = Find(Hud + "StripBottom");
	}

	private static void BuildResultWindows()
	{
		GameObject results = Make("ResultWindows");
		ResultWindowsController windows = results.AddComponent<ResultWindowsController>();
		windows._victoryFeedbackPrefab = Resources.Load<GameObject>("UI/VictoryBanner");
		windows._defeatFeedbackPrefab = Resources.Load<GameObject>("UI/DefeatBanner");
		windows._tournamentVictoryFeedbackPrefab = Resources.Load<GameObject>("UI/TournamentVictoryBanner");
		windows._levelUpPrefab = Resources.Load<GameObject>("UI/LevelUpWindow");

		CombatVictoryWindowController victory = results.AddComponent<CombatVictoryWindowController>();
		victory._resultVictoryWindowPrefab = Resources.Load<GameObject>("UI/ResultVictoryWindow");
		victory._resultTournamentWindowPrefab = Resources.Load<GameObject>("UI/ResultTournamentWindow");
		victory._rewardBoost = Resources.Load<OfferRewardBoost>("Offers/RewardBoost");
		victory._progressBarSpeed = 600f;
		victory._softCurrencySpeed = 1000f;

		CombatDefeatWindowController defeat = results.AddComponent<CombatDefeatWindowController>();
		defeat._resultDefeatWindowPrefab = Resources.Load<GameObject>("UI/ResultDefeatWindow");
		defeat._itemCardPrefab = Resources.Load<GameObject>("Store/ItemCard");
		defeat._progressBarSpeed = 600f;
		defeat._softCurrencySpeed = 1000f;
	}
	#endregion

	#region Touches and taps
	public static CombatController Combat
	{
		get { return GameObject.Find("CombatController").GetComponent<CombatController>(); }
	}

	/// <summary>
	/// Ticks frames until the condition holds, at most maxFrames; false if it never did.
	/// </summary>
	public static bool Until(Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !condition(); i++)
		{
			EngineHost.Tick(1f / 30f);
		}
		return condition();
	}

	/// <summary>
	/// One frame with the first finger in this phase at this point.
	/// </summary>
	public static void Touch(TouchPhase phase, float x = 240f, float y = 160f)
	{
		EngineHost.SetTouches(new Touch { position = new Vector2(x, y), phase = phase });
		EngineHost.Tick(1f / 30f);
		if (phase == TouchPhase.Ended)
		{
			EngineHost.ClearTouches();
		}
	}

	/// <summary>
	/// A finger drawn across the screen over three frames: (dx, 0) with dx &gt; 0 swipes right.
	/// </summary>
	public static void Swipe(float dx, float dy)
	{
		Touch(TouchPhase.Began);
		Touch(TouchPhase.Moved, 240f + dx, 160f + dy);
		Touch(TouchPhase.Ended, 240f + dx, 160f + dy);
	}

	/// <summary>
	/// A finger put down on the HUD button at this path under HUDElements, held until the condition
	/// holds (at most maxFrames), then lifted.
	/// </summary>
	public static void Press(string button, Func<bool> until, int maxFrames)
	{
		Touch(TouchPhase.Began);
		Find(Hud + button).GetComponent<UIButton>().Tap();
		for (int i = 0; i < maxFrames && !until(); i++)
		{
			Touch(TouchPhase.Stationary);
		}
		Touch(TouchPhase.Ended);
	}

	/// <summary>
	/// A short press: down for one frame.
	/// </summary>
	public static void Tap(string button)
	{
		Press(button, () => false, 1);
	}
	#endregion

	#region Parts
	/// <summary>
	/// Each text id of the component is its field name (the locale gives unknown ids back as they are).
	/// </summary>
	private static void TextIds(Component component)
	{
		foreach (FieldInfo field in component.GetType().GetFields().Where(f => f.FieldType == typeof(string)))
		{
			field.SetValue(component, field.Name);
		}
	}

	private static GameObject Make(string path, params Type[] components)
	{
		return Make(_root.transform, path, components);
	}

	/// <summary>
	/// The object at the path under the root, made with its parents when missing, with the
	/// components added.
	/// </summary>
	public static GameObject Make(Transform root, string path, params Type[] components)
	{
		Transform node = root;
		foreach (string name in path.Split('/'))
		{
			Transform child = node.Find(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.parent = node;
			}
			node = child;
		}
		foreach (Type component in components)
		{
			node.gameObject.AddComponent(component);
		}
		return node.gameObject;
	}

	private static T Make<T>(string path, params Type[] components) where T : Component
	{
		return Make(path, components).AddComponent<T>();
	}

	/// <summary>
	/// The object at the path under the scene root.
	/// </summary>
	public static GameObject Find(string path)
	{
		return _root.transform.Find(path).gameObject;
	}
	#endregion
}
