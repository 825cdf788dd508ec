/*
 * Cross-fades into the victory animation and triggers the effects controller's long flash. After
 * that it keeps replaying the victory data's idle clip.
 */
using UnityEngine;

public class EnemyStateVictory : EnemyController.EnemyState
{
    private EnemyFightStyleData.EnemyStateVictoryData _stateVictoryData = null;

	public EnemyStateVictory() : base()
	{
	}
	
    public override void OnEnterState()
    {
		_stateVictoryData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVictory;

        _owner.AnimationWrapper.Stop(_stateVictoryData.AnimVictory);
        _owner.AnimationWrapper.CrossFade(_stateVictoryData.AnimVictory, _stateVictoryData.AnimVictoryTime, 0.3f);

		// Do flash
		_owner.EffectsController.LongFlash();
	}
	
    public override void OnExitState()
    {
		_stateVictoryData = null;
	}

	public override void Update()
	{
		// Once the victory clip ends, this loops the idle clip for the rest of the state.
		if (!_owner.AnimationWrapper.IsPlaying())
		{
			_owner.AnimationWrapper.Play(_stateVictoryData.IdleAnim, _stateVictoryData.AnimIdleTime);
		}
	}
}
