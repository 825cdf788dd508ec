/*
 * Runs the enemy's blocking behaviour as one state of the owner's state machine. It raises the
 * shield, with a cross-fade time chosen by the previous state, then holds a looping block idle for
 * a timed window, then lowers the shield and hands over to the attack state. Update moves through
 * the stance-in, idle, hit-reaction and stance-out phases using boolean flags, and at most one of
 * them is set at once. Attacked plays a blocked-hit reaction and reports Block, or reports Scratch
 * once the shield is being lowered.
 */
using UnityEngine;

public class EnemyStateBlock : EnemyController.EnemyState
{
    private EnemyFightStyleData.EnemyStateBlockData _blockStateData = null;
    private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData = null;
	
	private float _blockTimer = 0.0f;
	private bool _blockStanceIn = false;
    private bool _blockStanceOut = false;
    private bool _blockIdle = false;
    private bool _blockDamage = false;

    public EnemyStateBlock()
        : base()
    {
    }

    public override void OnEnterState()
    {
        _blockStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateBlock;
        _crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;

		if (_fsm.PreviousState == _owner.StateIdle)
		{
			_owner.AnimationWrapper.CrossFade(_blockStateData.AnimBlockStanceIn, _blockStateData.AnimStanceInTime, _crossFadeData.IdleToBlockTime);
		}
		else if (_fsm.PreviousState == _owner.StateVulnerable)
		{
			_owner.AnimationWrapper.CrossFade(_blockStateData.AnimBlockStanceIn, _blockStateData.AnimStanceInTime, _crossFadeData.VulnerableToBlockTime);
		}
        else if (_fsm.PreviousState == _owner.StateAttack)
        {
            _owner.AnimationWrapper.CrossFade(_blockStateData.AnimBlockStanceIn, _blockStateData.AnimStanceInTime, _crossFadeData.AttackToBlock);
        }
        else
        {
            _owner.AnimationWrapper.Play(_blockStateData.AnimBlockStanceIn, _blockStateData.AnimStanceInTime);
        }

        // The countdown covers the stance-in clip plus the idle hold, so the idle lasts about
        // BlockIdleTime; e.g. 2 + 0.5 gives 2.5, leaving about 2 seconds of idle. It keeps running
        // through hit reactions, so blocked hits do not lengthen the block.
        _blockTimer = _blockStateData.BlockIdleTime + _blockStateData.AnimStanceInTime;
        _blockStanceIn = true;
    }

    public override void OnExitState()
    {
        _blockStateData = null;
        _crossFadeData = null;
		
		_blockTimer = 0.0f;
		_blockStanceIn = false;
	    _blockStanceOut = false;
	    _blockIdle = false;
	    _blockDamage = false;	
	}
	
	public override void Update()
	{		
		// The shield sound plays only here. If a hit arrives during stance-in, that sound is
		// skipped, and the block-idle event is raised instead by the hit-reaction branch below.
		if (_blockStanceIn && !_owner.AnimationWrapper.IsPlaying())
		{
			
			_owner.AnimationWrapper.Play(_blockStateData.AnimBlockIdle, _blockStateData.AnimIdleTime);
			
			_blockStanceIn = false;
			_blockIdle = true;
			
			_owner.SoundController.OnRaiseShield();
			_owner.RaiseEventEnterBlockIdle();
        }
		
		if (_blockIdle)
		{
	    	if (!_owner.AnimationWrapper.IsPlaying())
			{
				_owner.AnimationWrapper.Play(_blockStateData.AnimBlockIdle, _blockStateData.AnimIdleTime);
			}
            // This uses the timer value from before this frame's decrement at the end of Update.
            if (_blockTimer <= 0.0f)
			{
				_owner.AnimationWrapper.CrossFade(_blockStateData.AnimBlockStanceOut, _blockStateData.AnimStanceOutTime, _crossFadeData.BlockIdleToBlockStanceOutTime);
				
				_blockIdle = false;
				_blockStanceOut = true;
				
				_owner.SoundController.OnRaiseShield();
            }
        }
		
		if (_blockDamage && !_owner.AnimationWrapper.IsPlaying())
		{
			_owner.AnimationWrapper.Play(_blockStateData.AnimBlockIdle, _blockStateData.AnimIdleTime);
			
			_blockDamage = false;
			_blockIdle = true;
			
			_owner.RaiseEventEnterBlockIdle();
		}
        
        if (_blockStanceOut)
        {
            // The attack starts before the stance-out clip ends so it can overlap by
            // BlockToAttackTime, but never earlier than the cross-fade into stance-out. For
            // example, 1.0 - 0.3 = 0.7, which is raised to 0.8 if that cross-fade is 0.8.
            float attackStartTime = _blockStateData.AnimStanceOutTime - _crossFadeData.BlockToAttackTime;
            if (attackStartTime < _crossFadeData.BlockIdleToBlockStanceOutTime) attackStartTime = _crossFadeData.BlockIdleToBlockStanceOutTime;

            if (!_owner.AnimationWrapper.IsPlaying() ||
                _owner.AnimationWrapper.GetCurrentTime(_blockStateData.AnimBlockStanceOut, _blockStateData.AnimStanceOutTime) > attackStartTime)
            {
                _blockStanceOut = false;
                _fsm.SetNextState(_owner.StateAttack);
            }
        }
		
		_blockTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
	}
	
	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// While the shield is lowering, a hit gets through as scratch damage.
		if (_blockStanceOut)
		{
			_owner.ReduceHitPoints(playerAttack.AttackPowerScratch, playerAttack.Type);
			return CombatEnums.AttackedResult.Scratch;
		}
		
		// A hit during stance-in, idle or an earlier reaction restarts the blocked-hit clip. Once
		// the timer is negative, the hit is still reported as Block but plays no reaction.
		if (_blockTimer >= 0.0f)
		{
			_owner.AnimationWrapper.Stop(_blockStateData.AnimBlockDamage);
			_owner.AnimationWrapper.CrossFade(_blockStateData.AnimBlockDamage, _blockStateData.AnimDamageTime, _crossFadeData.BlockDamageTime);
			
			_blockStanceIn = false;
			_blockIdle = false;
			_blockDamage = true;
		}
		return CombatEnums.AttackedResult.Block;
	}
	
	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		return CombatEnums.AttackedResult.None;
	}
}
