/// <summary>
/// Runs the player's shield block as a small state machine stepped by Update. Block(true) arms it,
/// and Update then raises the shield, holds it, lowers it and hands control back to the idle state.
/// IsBlockActive turns true partway through the raise and turns false BlockOutTolerance after the
/// lowering begins. A hit during the block plays a damage clip and returns to Hold, whose idle loop
/// resumes once that clip ends.
/// </summary>
public class PlayerStateBlock : PlayerController.State
{
	private enum BlockStates
	{
		Start,
		In,
		InFinished,
		Hold,
		Out,
		Finished
	};
	
	private PlayerCombatData.BlockData _blockData;
	private BlockStates _blockState;
	
	private float _blockHoldCurTime;
	private bool _blockHold;
	private bool _isBlockActive;
	private float _blockToleranceCurTime;
	
	private float _blockMinTime;
	
	public override void OnEnterState()
	{
		_blockData = _owner.PlayerCombatData.Block;
		_blockState = BlockStates.Start;
		
		_blockHoldCurTime = 0;
		_blockHold = false;
		
		_isBlockActive = false;
		_blockToleranceCurTime = 0;
	}
	
	public override void OnExitState()
	{
		if (_owner.EventBlockPressed != null)
			_owner.EventBlockPressed(false);
	}
	
	public override void Update()
	{
		switch (_blockState)
		{
		case BlockStates.In:
			
			_owner.AnimationUtil.CrossFade(_blockData.BlockInAnim, _blockData.BlockInTime, _blockData.BlockInTime * 0.8f);
			_blockState = BlockStates.InFinished;
			
			_owner.SoundController.OnRaiseShield();
			
			break;
		case BlockStates.InFinished:
			
			if (_isBlockActive == false)
			{
				// The block turns active once BlockInTime minus BlockInTolerance real seconds have
				// passed, so 0.5 and 0.2 give 0.3 s. The timer is zeroed so that Finished can
				// reuse it.
				if (_blockToleranceCurTime < _blockData.BlockInTime - _blockData.BlockInTolerance)
					_blockToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
				else
				{
					_blockToleranceCurTime = 0;
					_isBlockActive = true;
				}
			}
			
			if (_owner.AnimationUtil.IsPlaying() == false)
				_blockState = BlockStates.Hold;
			
			break;
		case BlockStates.Hold:
	
			if (_owner.AnimationUtil.IsPlaying() == false)	
				_owner.AnimationUtil.Play(_blockData.BlockIdleAnim, _blockData.BlockIdleTime);
	
			// Unless a fresh press arrives during Hold, the shield stays up for _blockMinTime. A
			// release sets that to 0.15 s and zeroes the timer, so the shield drops 0.15 s after
			// letting go.
			if (_blockHold == false)
			{
				if (_blockHoldCurTime < _blockMinTime)
					_blockHoldCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
				else
					_blockState = BlockStates.Out;
			}
			
			break;
		case BlockStates.Out:
		
			_owner.AnimationUtil.CrossFade(_blockData.BlockOutAnim, _blockData.BlockOutTime, _blockData.BlockOutTime * 0.1f);
			_blockState = BlockStates.Finished;
				
			_owner.SoundController.OnRaiseShield();
			
			break;
		case BlockStates.Finished:
				
			if (_isBlockActive)
			{
				// Counting starts from zero here, so the block keeps protecting for
				// BlockOutTolerance seconds after the Out step.
				if (_blockToleranceCurTime < _blockData.BlockOutTolerance)
					_blockToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
				else
					_isBlockActive = false;
			}
			
			if (_owner.AnimationUtil.IsPlaying() == false)
				_fsm.SetNextState(_owner.StateIdle);
			
			break;
		}
	}
	
	public override void Damage(EnemyAttack enemyAttack)
	{
		if (_owner.EventBlockDamage != null)
			_owner.EventBlockDamage();
		
		// Going to Hold means the idle clip replays once this damage clip ends, and the hold timer
		// keeps running.
		_blockState = BlockStates.Hold;
		_owner.AnimationUtil.CrossFade(_blockData.BlockDamageAnim, _blockData.BlockDamageTime, _blockData.BlockDamageTime * 0.1f);
		_owner.CombatCamera.ExecuteDamage(DamageCameraBehaiour.DamageConfig.PLAYER_BLOCK);
	}
	
	public override bool IsBlockActive()
	{
		return _isBlockActive;
	}
	
	public override void Block(bool pressed)
	{
		if (pressed)
		{
			if (_owner.EventBlockPressed != null)
				_owner.EventBlockPressed(true);
			
			// A raise restarts only from Start or Finished. A press during In or InFinished only
			// fires the event.
			if (_blockState == BlockStates.Start || _blockState == BlockStates.Finished)
			{
				_blockHoldCurTime = 0;
				
				_isBlockActive = false;
				_blockToleranceCurTime = 0;
				
				_blockState = BlockStates.In;
				
				_blockMinTime = _blockData.BlockMinTime;
			}
			else if (_blockState == BlockStates.Hold)
			{
				_blockHoldCurTime = 0;
				_blockHold = true;
			}
		}
		else
		{
			if (_blockState == BlockStates.Hold)
			{
				_blockHold = false;
				_blockHoldCurTime = 0;
				_blockMinTime = 0.15f;
			}
		}			
	}
}
