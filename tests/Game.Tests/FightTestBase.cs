using System;
using UnityEngine;
using Xunit;

/// <summary>
/// What the fight tests share: the Thrax and Varro tournament's first fight (Thrax, 60
/// HP, one combo of three attacks: Right 450, Left 450, Down 675; the player has 1350 HP, 70
/// stamina and hits for 15) entered through GameManager, the moves that play it, and the windows
/// and popups after it.
/// </summary>
public abstract class FightTestBase : GameTestBase
{
	protected GameManager Game;
	protected CombatController Combat;
	protected int Starts;
	protected string CombatEnd;
	protected GameManager.State Entered = GameManager.State.COMBAT;

	#region Start
	/// <summary>
	/// The game with the arena and the screens a fight leads to registered, and a tournament of the
	/// regular set chosen as the league menu does (by default Thrax then Varro; the first is the
	/// tutorials'); EnterFight goes to the fight of its current tier.
	/// </summary>
	protected GameManager StartGameForFight(int tournament = 1)
	{
		CombatScene.Register();
		StatsScene.Register();
		EnemySelectionScene.Register();
		LeagueScene.Register();
		Game = StartGame();
		Game.EventOnEnterState += delegate(GameManager.State state) { Entered = state; };
		Leagues.OnTournamentSelection(tournament, 0, 0);
		return Game;
	}

	protected static LeagueManager Leagues
	{
		get { return GameObject.Find("LeagueManager").GetComponent<LeagueManager>(); }
	}

	/// <summary>
	/// Into the fight's scene, where the stage intro starts with the next frame.
	/// </summary>
	protected void EnterIntro()
	{
		Game.GotoState(GameManager.State.COMBAT);
		Combat = CombatScene.Combat;
		Combat.EventStartCombat += delegate { Starts++; };
		Combat.EventOnCombatEnd += delegate(bool victory, bool invictus, bool quit) { CombatEnd = victory + " " + invictus + " " + quit; };
	}

	/// <summary>
	/// Into the fight, past the stage intro.
	/// </summary>
	protected void EnterFight()
	{
		int starts = Starts;
		EnterIntro();
		Assert.True(CombatScene.Until(() => Starts > starts, 60));
	}

	protected void StartFight()
	{
		StartGameForFight();
		EnterFight();
	}
	#endregion

	#region Fighters
	protected PlayerController Player
	{
		get { return Combat.PlayerControllerWrapper; }
	}

	protected EnemyController Enemy
	{
		get { return Combat.EnemyControllerWrapper; }
	}

	protected PlayerConfig.PlayerStats Stats
	{
		get { return Game.PlayerProfile.PlayerConfig.Stats; }
	}

	protected float EnemyHp
	{
		get { return Enemy.CurrentHitPoints; }
	}

	protected string EnemyAnim
	{
		get { return Enemy.AnimationWrapper.GetCurrentAnim().name; }
	}

	/// <summary>
	/// The player's clip, null when none plays.
	/// </summary>
	protected string PlayerAnim
	{
		get { AnimationClip clip = Player.AnimationUtil.GetCurrentAnim(); return clip == null ? null : clip.name; }
	}
	#endregion

	#region Moves
	/// <summary>
	/// Holds block until the enemy's last attack is blocked, which leaves the enemy open.
	/// </summary>
	protected void BlockTheCombo()
	{
		bool lastBlocked = false;
		Player.EventLastAttackBlockSuccessful += delegate { lastBlocked = true; };
		CombatScene.Press("LeftButtonSet/buttonBlock", () => lastBlocked, 200);
		Assert.True(lastBlocked);
	}

	/// <summary>
	/// A swipe (dx &gt; 0 to the right), then frames until it has hit.
	/// </summary>
	protected void Strike(float dx)
	{
		float hp = EnemyHp;
		CombatScene.Swipe(dx, 0f);
		Assert.True(CombatScene.Until(() => EnemyHp < hp, 15));
	}

	/// <summary>
	/// The combo blocked, then right, left, right: the finisher kills; frames until the result window.
	/// </summary>
	protected void Win()
	{
		BlockTheCombo();
		Strike(60f);
		Strike(-60f);
		Strike(60f);
		Assert.True(CombatScene.Until(() => Window != null, 400));
	}

	/// <summary>
	/// Standing still, the player dies to the first combo; frames until the result window.
	/// </summary>
	protected void Lose()
	{
		Assert.True(CombatScene.Until(() => Window != null, 300));
	}
	#endregion

	#region Windows
	protected static GameObject Window
	{
		get { return WindowManager.Instance.Window; }
	}

	protected static Transform Part(string path)
	{
		return Window.transform.Find(path);
	}

	protected static string Text(string path)
	{
		return Part(path).GetComponent<SpriteText>().Text;
	}

	/// <summary>
	/// Frames until the window's button is enabled (the rewards counted up) and the panel brought in.
	/// </summary>
	protected static UIButton UntilEnabled(string path)
	{
		UIButton button = Part(path).GetComponent<UIButton>();
		Assert.True(CombatScene.Until(() => button.controlIsEnabled, 120));
		EngineHost.Tick(1f / 30f, 10);
		return button;
	}

	protected static void TapWhenEnabled(string path)
	{
		UntilEnabled(path).Tap();
		EngineHost.Tick(1f / 30f, 2);
	}

	/// <summary>
	/// Answers the popup on top: its first button (yes, OK) or its second.
	/// </summary>
	protected static void Answer(bool yes)
	{
		EngineHost.Tick(1f / 30f, 12);
		PopupControl popup = Window.GetComponent<PopupControl>();
		(yes ? popup._buttonOne : popup._buttonTwo).Tap();
		EngineHost.Tick(1f / 30f, 12);
	}
	#endregion
}
