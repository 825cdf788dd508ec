using UnityEngine;
using Xunit;

/// <summary>
/// A fight through GameManager and the engine's frames: start, attack, win, lose, pause. The fight
/// is the league data's first combat (enemy Thrax, 60 HP, one combo of three attacks).
/// </summary>
public class CombatTests : GameTestBase
{
	private CombatController _combat;
	private bool _started;

	private GameManager StartFight()
	{
		CombatScene.Register();
		GameManager game = StartGame();
		game.GotoState(GameManager.State.COMBAT);
		_combat = CombatScene.Combat;
		_combat.EventStartCombat += delegate { _started = true; };
		return game;
	}

	[Fact]
	public void FightStartsAfterTheStageIntro()
	{
		StartFight();
		EngineHost.Tick(Frame, 5);

		Assert.True(_combat._stageTransition);
		Assert.Equal("StageIntro", _combat.PlayerControllerWrapper.AnimationUtil.GetCurrentAnim().name);
		Assert.False(_combat.GuiControllerWrapper.GetVisible());
		Assert.False(_started);

		Assert.True(CombatScene.Until(() => _started, 60));
		Assert.False(_combat._stageTransition);
		Assert.True(_combat.GuiControllerWrapper.GetVisible());
		Assert.Equal(60f, _combat.EnemyControllerWrapper.CurrentHitPoints);
	}
}
