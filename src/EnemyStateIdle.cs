/*
 * Idle state of the enemy state machine: on entry it caches the idle fight-style data, the
 * variation for the owner's current stage and the crossfade timings, then starts the idle
 * animation, blending only when coming from attack or vulnerable. Each Update restarts the idle
 * clip when it ends, raising the idle-loop event, and counts down the stage's idle time; once that
 * runs out and the owner allows it, the machine moves to attack. Hits taken while idle only
 * scratch, and a player starting an attack sends the enemy to block.
 */
using UnityEngine;

public class EnemyStateIdle : EnemyController.EnemyState
{
    private EnemyFightStyleData.EnemyStateIdleData _idleStateData;
    private EnemyData.EnemyStageVariationData _stageVariationData;
    private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;
    
    /// <summary>
    /// Seconds left before idle may give way to attack, set from the stage's IdleStateTime on entry
    /// and drained by CombatTimeWrapper.RealDeltaTime.
    /// </summary>
    private float _idleTimer;
    
    public override void OnEnterState()
    {
        _idleStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateIdle;
        _stageVariationData = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage];
        _crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;

        // The blend time depends on the state we came from; any other previous state starts the
        // idle clip directly with Play.
        if(_fsm.PreviousState == _owner.StateAttack)
        {
            _owner.AnimationWrapper.CrossFade(_idleStateData.AnimIdle, _idleStateData.AnimIdleTime, _crossFadeData.AttackToIdleTime);
        }
        else if(_fsm.PreviousState == _owner.StateVulnerable)
        {
            _owner.AnimationWrapper.CrossFade(_idleStateData.AnimIdle, _idleStateData.AnimIdleTime, _crossFadeData.VulnerableToIdleTime);
        }
        else
        {
            _owner.AnimationWrapper.Play(_idleStateData.AnimIdle, _idleStateData.AnimIdleTime);
        }

        _idleTimer = _stageVariationData.IdleStateTime;
    }
    
    public override void OnExitState()
    {
        _idleStateData = null;
        _stageVariationData = null;
        _idleTimer = 0;
    }
    
    public override void Update()
    {
        // On Looping
        if (!_owner.AnimationWrapper.IsPlaying())
        {
            _owner.AnimationWrapper.Play(_idleStateData.AnimIdle, _idleStateData.AnimIdleTime);
            _owner.RaiseEventIdleLoop();
        }

        _idleTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
        // Both conditions must hold; the timer keeps falling below zero, so the state leaves on
        // the first frame CanExitIdleToAttack becomes true.
        if (_idleTimer <= 0 && _owner.CanExitIdleToAttack)
        {
            _fsm.SetNextState(_owner.StateAttack);
        }
    }
    
    public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
    {
        // Reduce the hitpoints by the scratch attack power
        _owner.ReduceHitPoints(playerAttack.AttackPowerScratch, playerAttack.Type);
        return CombatEnums.AttackedResult.Scratch;
    }

    public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
    {
        // Get into the block state
        _fsm.SetNextState(_owner.StateBlock);
        // The block state is only requested here; the result still tells the caller that a strong
        // attack scratches and a weak one does nothing.
        if (playerAttack.Type == CombatEnums.AttackType.Strong)
        {
            return CombatEnums.AttackedResult.Scratch;
        }
        return CombatEnums.AttackedResult.None;
    }
}
