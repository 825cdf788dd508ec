/*
 * Plays one of the fight style's death animations, chosen at random once per state object, then
 * spawns a blood pool under the enemy when that clip stops.
 */
using System;
using UnityEngine;

public class EnemyStateDead : EnemyController.EnemyState
{
    private EnemyFightStyleData.EnemyStateDeadData _stateDeadData = null;

	private bool _bloodPool = false;

    private AnimationClip _selectedDeadAnimation = null;
    private int _selectedAnimationIndice = 0;

    public EnemyStateDead()
        : base()
    {
    }

    public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
    {
        base.Init(owner, fsm);

        // The choice is made only on the first Init. Integer Random.Range excludes its upper
        // bound, so the index runs from 0 to Count - 1.
        if (_selectedDeadAnimation == null)
        {
            int amountOfAnims = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead.AnimsDead.Count;
            _selectedAnimationIndice = UnityEngine.Random.Range(0, amountOfAnims);

            _selectedDeadAnimation = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead.AnimsDead[_selectedAnimationIndice];
        }
    }
	
    public override void OnEnterState()
    {
		_stateDeadData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead;

        // AnimDeadTimes is read with the same index, so it has to line up with AnimsDead.
        _owner.AnimationWrapper.CrossFade(_selectedDeadAnimation, _stateDeadData.AnimDeadTimes[_selectedAnimationIndice], 0.1f);

		_bloodPool = false;
    }

    public override void OnExitState()
    {
		_stateDeadData = null;
	}

	public override void Update()
	{
		// The flag limits the blood pool to one spawn, at the model's pos_bloodpool node.
		if (!_owner.AnimationWrapper.IsPlaying() && !_bloodPool)
		{
			_bloodPool = true;
			_owner.EffectsController.BloodPoolOnEnemy(_owner.EnemyModelSpawner.GetNode("pos_bloodpool").transform);
		}
	}
}
