/*
 * Runs the player's sideways dodge as a small state machine. Dodge(true) in Start records the
 * direction, and Update then plays the in clip and moves the camera. It waits out a hold whose
 * length depends on whether the button is held, plays the return clip, and goes to idle after
 * DodgeOverrideTime. Clips and camera mode depend on the dodge direction and the player's screen
 * position. IsDodgeActive reports whether an attack direction is evaded, through a window that
 * opens during the in clip and closes DodgeOutTolerance into Finished.
 */
using UnityEngine;

public class PlayerStateDodge : PlayerController.State
{
	private enum DodgeStates
	{
		Start,
		In,
		Hold,
		Out,
		Finished,
	};
	
	private PlayerCombatData.DodgeData _dodgeData;
	private DodgeStates _dodgeState;
	/// <summary>
	/// Set only when a dodge starts from Start. OnExitState and InterruptDodge report it with
	/// EventDodgePressed(false).
	/// </summary>
	private CombatEnums.DodgeDirection _dodgeDirection;
	
	private float _dodgeHoldCurTime;
	private bool _dodgeHold;
	
	/// <summary>
	/// Counts real time in Finished. Leaving for idle waits on this timer, not on the return clip
	/// ending.
	/// </summary>
	private float _dodgeOverrideCurTime;
	
	private bool _isDodgeActive;
	private float _dodgeToleranceCurTime;
	
	public override void OnEnterState()
	{
		_dodgeData = _owner.PlayerCombatData.Dodge;
		_dodgeState = DodgeStates.Start;
		
		_dodgeHoldCurTime = 0;
		_dodgeHold = false;
		_dodgeOverrideCurTime = 0;
		
		_isDodgeActive = false;
		_dodgeToleranceCurTime = 0;
	}
	
	public override void OnExitState()
	{
		if (_owner.EventDodgePressed != null)
			_owner.EventDodgePressed(_dodgeDirection, false);
		
		_dodgeHoldCurTime = 0;
		_dodgeOverrideCurTime = 0;
		
		_isDodgeActive = false;
		_dodgeToleranceCurTime = 0;
	}
	
	public override bool CanOverride()
	{
		bool overrideResult = false;
		
		// In refuses because its clip has not started yet. Hold allows an override only after the
		// in clip ends. Start, Out and Finished always allow it.
		switch (_dodgeState)
		{
		case DodgeStates.In:
			break;
		case DodgeStates.Hold:
			if (_owner.AnimationUtil.IsPlaying() == false)
				overrideResult = true;
			break;
		default:
			overrideResult = true;
			break;
		}
		
		return overrideResult;
	}
	
	public override void Update()
	{
		AnimationClip _animationClip = null;
		
		float _cameraRotationDirectionAngle_L = -90.0f;
		float _cameraRotationDirectionAngle_R = 90.0f;
		
		switch (_dodgeState)
		{
		case DodgeStates.In:
			// Dodging toward the side the player is already on, or from the centre, uses the short
			// clip and a MOVE camera. Dodging across from the far side, such as Left while on
			// screen Right, uses the wide clip and a ROTATE camera. The angle is -90 for Left and
			// 90 for Right.
			switch (_dodgeDirection)
			{
			case CombatEnums.DodgeDirection.Left:
				switch (_owner.PlayerScreenPosition)
				{
				case CombatEnums.PlayerScreenPosition.Left:
					_animationClip = _dodgeData.DodgeShortLeftInAnim;
					_owner.CombatCamera.ExecuteDodge(_cameraRotationDirectionAngle_L, DodgeCameraBehaviour.DodgeConfig.MOVE);
					break;
				case CombatEnums.PlayerScreenPosition.Right:
					_animationClip = _dodgeData.DodgeWideLeftInAnim;
					_owner.CombatCamera.ExecuteDodge(_cameraRotationDirectionAngle_L, DodgeCameraBehaviour.DodgeConfig.ROTATE);
					break;
				case CombatEnums.PlayerScreenPosition.Center:
					_animationClip = _dodgeData.DodgeShortLeftInAnim;
					_owner.CombatCamera.ExecuteDodge(_cameraRotationDirectionAngle_L, DodgeCameraBehaviour.DodgeConfig.MOVE);
					break;
				}
				break;
			case CombatEnums.DodgeDirection.Right:
				switch (_owner.PlayerScreenPosition)
				{
				case CombatEnums.PlayerScreenPosition.Left:
					_animationClip = _dodgeData.DodgeWideRightInAnim;
					_owner.CombatCamera.ExecuteDodge(_cameraRotationDirectionAngle_R, DodgeCameraBehaviour.DodgeConfig.ROTATE);
					break;
				case CombatEnums.PlayerScreenPosition.Right:
					_animationClip = _dodgeData.DodgeShortRightInAnim;
					_owner.CombatCamera.ExecuteDodge(_cameraRotationDirectionAngle_R, DodgeCameraBehaviour.DodgeConfig.MOVE);
					break;
				case CombatEnums.PlayerScreenPosition.Center:
					_animationClip = _dodgeData.DodgeShortRightInAnim;
					_owner.CombatCamera.ExecuteDodge(_cameraRotationDirectionAngle_R, DodgeCameraBehaviour.DodgeConfig.MOVE);
					break;
				}
				break;
			}
			
			_owner.AnimationUtil.CrossFade(_animationClip, _dodgeData.DodgeInTime, _dodgeData.DodgeInTime * 0.5f);
			_dodgeState = DodgeStates.Hold;
			
			_owner.SoundController.OnDodge();
			
			break;
		case DodgeStates.Hold:
			// While the in clip plays, only the tolerance timer runs. The hold timer starts once
			// the clip ends.
			if (_owner.AnimationUtil.IsPlaying() == false)
			{
				float dodgeTimeToCompare = 0;
				
				// The target is re-read each tick, so a late release ends the hold at once. With a
				// min of 0.2 and a max of 1.0, letting go after 0.5 s sends the dodge to Out on
				// the next tick.
				if (_dodgeHold == false)
					dodgeTimeToCompare = _dodgeData.DodgeHoldMinTime;
				else
					dodgeTimeToCompare = _dodgeData.DodgeHoldMaxTime;
				
				if (_dodgeHoldCurTime < dodgeTimeToCompare)
					_dodgeHoldCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
				else
				{
					// Zeroed so that Finished times DodgeOutTolerance from the start of the
					// return.
					_dodgeToleranceCurTime = 0;
					_dodgeState = DodgeStates.Out;
				}
			}
			else
			{
				if (_isDodgeActive == false)
				{
					// Activation is counted only while the in clip plays. With DodgeInTime 0.4 and
					// DodgeInTolerance 0.1, the dodge evades from 0.3 s on.
					if (_dodgeToleranceCurTime < _dodgeData.DodgeInTime - _dodgeData.DodgeInTolerance)
						_dodgeToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
					else
						_isDodgeActive = true;
				}
			}
			
			break;
		case DodgeStates.Out:
			
			// Uses the same choice as the in step, so a wide in is paired with a wide out. The
			// camera is only sent back.
			switch (_dodgeDirection)
			{
			case CombatEnums.DodgeDirection.Left:
				switch (_owner.PlayerScreenPosition)
				{
				case CombatEnums.PlayerScreenPosition.Left:
					_animationClip = _dodgeData.DodgeShortLeftOutAnim;
					break;
				case CombatEnums.PlayerScreenPosition.Right:
					_animationClip = _dodgeData.DodgeWideLeftOutAnim;
					break;
				case CombatEnums.PlayerScreenPosition.Center:
					_animationClip = _dodgeData.DodgeShortLeftOutAnim;
					break;
				}
				break;
			case CombatEnums.DodgeDirection.Right:
				switch (_owner.PlayerScreenPosition)
				{
				case CombatEnums.PlayerScreenPosition.Left:
					_animationClip = _dodgeData.DodgeWideRightOutAnim;
					break;
				case CombatEnums.PlayerScreenPosition.Right:
					_animationClip = _dodgeData.DodgeShortRightOutAnim;
					break;
				case CombatEnums.PlayerScreenPosition.Center:
					_animationClip = _dodgeData.DodgeShortRightOutAnim;
					break;
				}
				break;
			}
			
			_owner.CombatCamera.ExecuteDodgeBack();
			_owner.AnimationUtil.CrossFade(_animationClip, _dodgeData.DodgeOutTime, _dodgeData.DodgeOutTime * 0.1f);
			_dodgeState = DodgeStates.Finished;
			
			break;
		case DodgeStates.Finished:
			
			// Attacks landing early in the return are still evaded until DodgeOutTolerance real
			// seconds have passed.
			if (_isDodgeActive)
			{
				if (_dodgeToleranceCurTime < _dodgeData.DodgeOutTolerance)
					_dodgeToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
				else
					_isDodgeActive = false;
			}
			
			if (_dodgeOverrideCurTime < _dodgeData.DodgeOverrideTime)
				_dodgeOverrideCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
			else
				_fsm.SetNextState(_owner.StateIdle);
			
			break;
		}
	}
	
	public override bool IsDodgeActive(CombatEnums.Direction attackDirection)
	{
		bool isActive = false;
		
		// Up and Down are evaded by either side. Right, DownRight and UpLeft need a Right dodge,
		// and UpRight, DownLeft and Left need a Left dodge.
		if (_isDodgeActive)
		{
			switch (attackDirection)
			{
			case CombatEnums.Direction.Up:
			case CombatEnums.Direction.Down:
				isActive = true;
				break;
			case CombatEnums.Direction.Right:
			case CombatEnums.Direction.DownRight:
			case CombatEnums.Direction.UpLeft:
				if (_dodgeDirection == CombatEnums.DodgeDirection.Right)
					isActive = true;
				break;
			case CombatEnums.Direction.UpRight:
			case CombatEnums.Direction.DownLeft:
			case CombatEnums.Direction.Left:
				if (_dodgeDirection == CombatEnums.DodgeDirection.Left)
					isActive = true;
				break;
			}
		}
		
		return isActive;
	}
	
	public override void Dodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed)
	{
		if (pressed)
		{
			// A press only starts a dodge from Start, so a dodge under way keeps its direction.
			// The starting press does not count as holding, since the state is already In at the
			// next check.
			if (_dodgeState == DodgeStates.Start)
			{
				_dodgeDirection = dodgeDirection;
				_dodgeState = DodgeStates.In;
				
				if (_owner.EventDodgePressed != null)
					_owner.EventDodgePressed(_dodgeDirection, true);
			}
			
			if (_dodgeState == DodgeStates.Hold)
				_dodgeHold = true;
		}
		else
		{
			if (_dodgeState == DodgeStates.Hold)
				_dodgeHold = false;
		}
	}
	
	/// <summary>
	/// Called when a hit lands mid-dodge. During Hold it starts the return right away. The return
	/// clip plays at once if nothing is playing, and the state goes on to Finished; otherwise the
	/// state is just set to Out, and Update will crossfade the return clip on its next tick.
	/// </summary>
	public override void InterruptDodge()
	{
		if (_dodgeState == DodgeStates.Hold)
		{
			// _isDodgeActive is left unchanged, so Finished still times the out tolerance from
			// zero.
			_dodgeToleranceCurTime = 0;
			_dodgeState = DodgeStates.Out;
			_owner.CombatCamera.ExecuteDodgeBack();
			
			if (_owner.AnimationUtil.IsPlaying() == false)
			{
				AnimationClip _animationClip = null;
				
				switch (_dodgeDirection)
				{
				case CombatEnums.DodgeDirection.Left:
					switch (_owner.PlayerScreenPosition)
					{
					case CombatEnums.PlayerScreenPosition.Left:
						_animationClip = _dodgeData.DodgeShortLeftOutAnim;
						break;
					case CombatEnums.PlayerScreenPosition.Right:
						_animationClip = _dodgeData.DodgeWideLeftOutAnim;
						break;
					case CombatEnums.PlayerScreenPosition.Center:
						_animationClip = _dodgeData.DodgeShortLeftOutAnim;
						break;
					}
					break;
				case CombatEnums.DodgeDirection.Right:
					switch (_owner.PlayerScreenPosition)
					{
					case CombatEnums.PlayerScreenPosition.Left:
						_animationClip = _dodgeData.DodgeWideRightOutAnim;
						break;
					case CombatEnums.PlayerScreenPosition.Right:
						_animationClip = _dodgeData.DodgeShortRightOutAnim;
						break;
					case CombatEnums.PlayerScreenPosition.Center:
						_animationClip = _dodgeData.DodgeShortRightOutAnim;
						break;
					}
					break;
				}
				
				_owner.AnimationUtil.Play(_animationClip, _dodgeData.DodgeOutTime);
				_dodgeState = DodgeStates.Finished;
			}
		}
		
		// Fired in every state, not only Hold, so listeners see the button as released whenever a
		// hit interrupts.
		if (_owner.EventDodgePressed != null)
			_owner.EventDodgePressed(_dodgeDirection, false);
	}
}
