/*
 * Plays a stage-change cinematic clip and then returns the player to idle. Entering pauses potions
 * through the callback set by SetPausePotionsEvent, and leaving resumes them and stops sound
 * effects. Update starts the clip and warns listeners once when little of it remains. When the
 * clip ends, it notifies the enemy controller and clears the attack queue.
 */
using System;
using UnityEngine;

public class PlayerStateStageTransition : PlayerController.State
{
	private enum StageTransitionStates
	{
		StageIn,
		StageRunning,
		StageFinished,
	};
	
	private PlayerCombatData.StageData _stageData;
	private int _stageIndex;
	
	private bool _prepareStageEnd;
	
	private Action<bool> PausePotionsEvent;
	
	private StageTransitionStates _state;
	
	public void SetPausePotionsEvent(Action<bool> function)
	{
		PausePotionsEvent = function;
	}
	
	public override void OnEnterState()
	{
		_stageData = _owner.PlayerCombatData.Stage;
		
		_prepareStageEnd = false;
		
		_state = StageTransitionStates.StageIn;
		
		if (PausePotionsEvent != null)
			PausePotionsEvent(true);
	}
	
	public override void OnExitState()
	{
		PausePotionsEvent(false);
		
		_owner.SoundController.StopSFX();
	}
	
	public override void Update()
	{
		float _animTime = _stageData.List[_stageIndex].AnimTime;
		
		switch (_state)
		{
		case StageTransitionStates.StageIn:
			// Stage 0 starts at once. Later stages first wait for whatever clip is playing to end.
			if (_stageIndex == 0)
			{
				_owner.AnimationUtil.CrossFade(_stageData.List[_stageIndex].Anim, _animTime, _animTime * 0.1f);
				_state = StageTransitionStates.StageRunning;
			}
			else
			{
				if (_owner.AnimationUtil.IsPlaying() == false)
				{
					_owner.AnimationUtil.CrossFade(_stageData.List[_stageIndex].Anim, _animTime, _animTime * 0.1f);
					_state = StageTransitionStates.StageRunning;
				}
			}
			break;
		case StageTransitionStates.StageRunning:
			// Fires once, when the remaining clip time drops to CinematicsStripAnimTime, and
			// passes that length to listeners.
			if (_owner.AnimationUtil.GetRemainingTime(_stageData.List[_stageIndex].Anim, _animTime) <= _stageData.CinematicsStripAnimTime && _prepareStageEnd == false)
			{
				_prepareStageEnd = true;
				
				if (_owner.EventPrepareStageEnd != null)
					_owner.EventPrepareStageEnd(_stageData.CinematicsStripAnimTime);
			}
			
			if (_owner.AnimationUtil.IsPlaying() == false)
			{
				_state = StageTransitionStates.StageFinished;
				
				_owner.EnemyController.PlayerFinishedStageTransition();
				_owner.ResetAttackQueue();
				_fsm.SetNextState(_owner.StateIdle);
			}
			break;
		}
	}
	
	public override void SetStageIndex(int stageIndex)
	{
		_stageIndex = stageIndex;
		
		// Reads List, which OnEnterState loads, so call this after the state has been entered.
		// Indices past the end clamp to the last stage, so with three stages, 5 becomes 2.
		if (_stageIndex >= _stageData.List.Length)
			_stageIndex = _stageData.List.Length - 1;
	}
}
