/*
 * Builds the enemy-selection screen in code for tests, and lets tests read its labels and reach
 * its buttons and objects by path. Register hands Build to EngineHost under the ENEMY_SELECT name,
 * and EngineHost decides when to call it. Build creates every object under one inactive root
 * through CombatScene.Make and assigns each one to an EnemySelectionController field. It then
 * activates the root. The static _root is shared by Build, Find, Text and Button, so the lookups
 * work only after a Build and search only its most recent scene.
 */
using System;
using UnityEngine;

/// <summary>
/// The ENEMY_SELECT scene as the tests build it (scenes are not written): the cameras ("MainCamera" with
/// its camera controller and selection camera, "UICamera" tagged), the light tagged "MainLight" with the
/// arena's SceneSettings, and "EnemySelectionController" with its labels, potion slots, buttons, pulse
/// indicator, life bar, buff icons and inactive options panel. Hud is the path prefix of the screen's parts.
/// </summary>
public static class EnemySelectionScene
{
	/// <summary>
	/// The trailing slash lets a child name be appended directly, as in Hud + "Store". Build trims
	/// the slash to create the Hud object itself.
	/// </summary>
	public const string Hud = "EnemySelectionController/Hud/";
	/// <summary>
	/// Each Build replaces this field, so Find and the helpers built on it search only the latest
	/// scene.
	/// </summary>
	private static GameObject _root;

	#region Scene
	public static void Register()
	{
		EngineHost.RegisterScene("ENEMY_SELECT", Build);
	}

	/// <summary>
	/// Everything is made under an inactive root, so the scripts wake up with their fields set.
	/// </summary>
	public static void Build()
	{
		_root = new GameObject("EnemySelectScene");
		// The root is deactivated before any component is added, so no script wakes until the
		// final SetActive(true). Activating earlier would wake scripts whose fields are still
		// unset.
		_root.SetActive(false);

		Make("UICamera", typeof(Camera)).tag = "UICamera";
		GameObject mainCamera = Make("MainCamera", typeof(Camera), typeof(CameraController));
		mainCamera.tag = "MainCamera";
		// The same idle settings go to both the slow and the fast behaviour, so the camera's idle
		// drift is the same in either mode.
		IdleConfigData idle = new IdleConfigData { RadiusXDistance = 0.02f, RadiusYDistance = 0.01f, MovementSpeedMin = 0.5f, MovementSpeedMax = 1f, CurrentSpeedTimeOut = 2f };
		mainCamera.AddComponent<EnemySelectionCamera>()._idleCamera = new IdleCameraBehaviour { _slow = idle, _fast = idle };

		EnemySelectionController selection = Make("EnemySelectionController").AddComponent<EnemySelectionController>();
		// The Hud object ("EnemySelectionController/Hud") becomes the items to fade. Every label,
		// button, icon and bar made with the Hud prefix sits beneath it.
		selection._itemsToFade = Make(Hud.TrimEnd('/'));
		selection._directionalLight = Make("Light", typeof(Light));
		selection._directionalLight.tag = "MainLight";
		SceneSettings settings = Make("SceneSettings").AddComponent<SceneSettings>();
		settings._directionalLightIntensity = 1f;
		// Resources.Load returns null for a missing asset, and reading LeagueEnvironmentMap from
		// it would then throw.
		settings._environmentMap = Resources.Load<LeagueData>("Leagues/League").LeagueEnvironmentMap;
		selection._txtHealthIndicator = Label("Health");
		selection._txtEnemySelection = Label("Title");
		selection._txtEnemyName = Label("EnemyName");
		selection._txtEnemyRank = Label("EnemyRank");
		selection._txtEnemyThreat = Label("Threat");
		selection._txtProgression = Label("Progression");
		selection._txtProgression.GetComponent<SpriteText>().Text = "TournamentProgress";
		selection._softCurrencyLabel = Make(Hud + "SoftCurrency", typeof(SpriteText));
		selection._hardCurrencyLabel = Make(Hud + "HardCurrency", typeof(SpriteText));
		selection._buttonHpPotion = Potion("Health");
		selection._buttonAttackPowerPotion = Potion("Attack");
		selection._buttonStaminaPotion = Potion("Stamina");
		selection._buttonGGN = Make(Hud + "GGN", typeof(UIButton));
		Make(Hud + "GGN/ggnNotif/notifLabel", typeof(SpriteText));
		selection._buttonStore = Make(Hud + "Store", typeof(UIButton));
		selection._buttonMoreGames = Make(Hud + "MoreGames", typeof(UIButton));
		selection._buttonQuitTournament = Make(Hud + "QuitTournament", typeof(UIButton));
		selection._selectCombatButton = Make(Hud + "Select", typeof(UIButton), typeof(MeshRenderer));
		selection._optionsButton = Make(Hud + "Options", typeof(UIButton));
		// The options panel sits under the root, not under Hud. It starts inactive, so its
		// OptionsController stays asleep even after the root is activated.
		selection._optionsPanel = Make("Options");
		selection._optionsPanel.SetActive(false);
		selection._optionsPanel.AddComponent<OptionsController>();

		// The press indicator's pulse origin, inner indicator and fight parts are made by path
		// beneath it, each with its own Animation.
		selection._pressIndicator = Make("EnemySelectionController/PressIndicator");
		Make("EnemySelectionController/PressIndicator/PulseOrigin/PressIndicator", typeof(Animation));
		Make("EnemySelectionController/PressIndicator/PulseOrigin", typeof(Animation));
		Make("EnemySelectionController/PressIndicator/Fight", typeof(Animation));

		selection._buffAttackPotionIcon = Make(Hud + "AttackBuff", typeof(PackedSprite), typeof(MeshRenderer), typeof(BounceAlpha), typeof(Animation));
		selection._buffStaminaPotionIcon = Make(Hud + "StaminaBuff", typeof(PackedSprite), typeof(MeshRenderer), typeof(BounceAlpha), typeof(Animation));
		selection._lifeBarPlayerObject = Make(Hud + "LifeBar", typeof(UIProgressBar));
		LifeBar lifeBar = selection._lifeBarPlayerObject.AddComponent<LifeBar>();
		lifeBar._yellowBar = Make(Hud + "LifeBar/Back", typeof(UIProgressBar));
		// The normal and the big text feedback share one BarNumber prefab.
		lifeBar._textFeedBack = lifeBar._bigTextFeedBack = Resources.Load<GameObject>("UI/BarNumber");
		GameObject feedback = Make(Hud + "PotionFeedback", typeof(AnimationUtil), typeof(SpriteText), typeof(MeshRenderer));
		// TextPop becomes the default clip of the feedback object's Animation.
		feedback.AddComponent<Animation>().clip = Resources.Load<AnimationClip>("Anims/UI/TextPop");
		selection._potionTextFeedback = feedback.AddComponent<TextFeedback>();

		// The three levels are listed in rising order of limit: 1, 2, then 1000.
		selection._threat = new[] { Threat("threat_Deadly", 1f), Threat("threat_Even", 2f), Threat("threat_Easy", 1000f) };
		// The text and popup IDs below are short fixed keys, so tests can compare screen texts
		// against them.
		selection._healthIndicatorLabel = "HealthIndicator";
		selection._potionAmountLabel = "PotionAmount";
		selection._getMoreLabel = "GetMore";
		selection._healthPotionId = "HealthPotionDrunk";
		selection._attackPowerPotionId = "AttackPotionDrunk";
		selection._staminaPotionId = "StaminaPotionDrunk";
		selection._fullHealthId = "FullHealth";
		selection._confirmQuitTournamentPopUpTitleTextId = "QuitTitle";
		selection._confirmQuitTournamentPopUpBodyTextId = "QuitBody";
		selection._confirmQuitTournamentPopUpYesTextId = "Yes";
		selection._confirmQuitTournamentPopUpNoTextId = "No";

		// All scripts wake together here, with every field above already assigned.
		_root.SetActive(true);
	}

	/// <summary>
	/// A label is a SpriteText with a MeshRenderer at Hud + name; Label("Title"), for example, is
	/// at "EnemySelectionController/Hud/Title".
	/// </summary>
	private static GameObject Label(string name)
	{
		return Make(Hud + name, typeof(SpriteText), typeof(MeshRenderer));
	}

	private static EnemySelectionController.PotionButton Potion(string name)
	{
		// Each potion slot is a subtree. Potion("Health"), for example, puts its parts under
		// "EnemySelectionController/Hud/HealthPotion/" as Button, Empty, Text, GetMore, Count,
		// Plus and Effect.
		string path = Hud + name + "Potion/";
		return new EnemySelectionController.PotionButton
		{
			_button = Make(path + "Button", typeof(UIButton)),
			_buttonEmpty = Make(path + "Empty", typeof(UIButton)),
			_buttonText = Make(path + "Text", typeof(UIButton)),
			_txtGetMore = Make(path + "GetMore", typeof(SpriteText), typeof(MeshRenderer)),
			_txtCount = Make(path + "Count", typeof(SpriteText)),
			_txtPlus = Make(path + "Plus", typeof(MeshRenderer)),
			_potionEffect = Make(path + "Effect", typeof(Animation))
		};
	}

	private static EnemySelectionController.ThreatLevel Threat(string label, float limit)
	{
		return new EnemySelectionController.ThreatLevel { _label = label, _limit = limit };
	}
	#endregion

	#region Looks and taps
	/// <summary>
	/// The label is relative to Hud, as in Text("Title"). The object must have a SpriteText.
	/// </summary>
	public static string Text(string label)
	{
		return Find(Hud + label).GetComponent<SpriteText>().Text;
	}

	public static UIButton Button(string path)
	{
		return Find(Hud + path).GetComponent<UIButton>();
	}

	/// <summary>
	/// The object at the path under the scene root.
	/// </summary>
	public static GameObject Find(string path)
	{
		// Transform.Find returns null for a path that is not there, so a wrong path throws a
		// NullReferenceException here instead of returning null.
		return _root.transform.Find(path).gameObject;
	}

	private static GameObject Make(string path, params Type[] components)
	{
		// Every object is parented under the current _root, so _root must exist before the first
		// Make call.
		return CombatScene.Make(_root.transform, path, components);
	}
	#endregion
}
