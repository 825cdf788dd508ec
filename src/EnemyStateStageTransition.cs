/*
 * Plays the current stage's transition animation, then loops the fight style's idle clip. When the
 * player side reports the transition finished, the state machine moves to idle.
 */
using UnityEngine;

public class EnemyStateStageTransition : EnemyController.EnemyState
{
    private EnemyData.EnemyStageVariationData _stageVariationData = null;
    private EnemyFightStyleData.EnemyStateIdleData _stageIdleData = null;
	private bool _stageTransitionStart = false;
	private bool _stageTransitionIdle = false;

	public EnemyStateStageTransition() : base()
	{
	}
	
    public override void OnEnterState()
    {
		// CurrentStage indexes the stage variation list, so it must be a valid index on entry.
		_stageVariationData = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage];
		_stageIdleData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateIdle;

        _owner.AnimationWrapper.Play(_stageVariationData.AnimStageTransition, _stageVariationData.AnimStageTransitionTime);
		
		_stageTransitionStart = true;
	}
	
	public override void OnExitState()
	{
		_stageVariationData = null;
		_stageIdleData = null;

		_stageTransitionStart = false;
		_stageTransitionIdle = false;
		
		_owner.SoundController.StopSFX();
	}

	public override void Update()
	{
		if (_stageTransitionStart)
		{
			if (!_owner.AnimationWrapper.IsPlaying())
			{
				_owner.AnimationWrapper.Play(_stageIdleData.AnimIdle, _stageIdleData.AnimIdleTime);
				_stageTransitionStart = false;
				_stageTransitionIdle = true;
			}
		}
		
		// The idle clip is restarted whenever it stops, which keeps it looping until
		// PlayerFinishedStageTransition.
		if (_stageTransitionIdle && !_owner.AnimationWrapper.IsPlaying())
		{
			_owner.AnimationWrapper.Play(_stageIdleData.AnimIdle, _stageIdleData.AnimIdleTime);
		}
	}
	
	public override void PlayerFinishedStageTransition()
	{
		_fsm.SetNextState(_owner.StateIdle);
	}
}
