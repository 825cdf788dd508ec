/*
 * Plays the player's victory pose and may add a brief slowdown. Init picks one random pair of in
 * and loop clips. Update plays the in clip once the current clip ends and then repeats the loop
 * clip. StartCameraTransition flashes, hands a random stage entry to EventVictory listeners and
 * may slow time, which Update restores after that entry's SlowDownTime.
 */
using System;
using UnityEngine;

public class PlayerStateVictory : PlayerController.State
{
	private enum VictoryStates
	{
		In,
		Loop,
		Finished,
	};
	
	private PlayerCombatData.VictoryData _victoryData;
	private AnimationClip _selectedInVictory;
	private AnimationClip _selectedLoopVictory;
	private int _selectedIndice;
	
	private bool _slowDown;
	private float _slowDownCurtime;
	private float _slowDownTime;
	
	private VictoryStates _state;
	
	public override void Init(PlayerController owner, Fsm<PlayerController> fsm)
	{
		base.Init(owner, fsm);
		
		// The pair is chosen only while both clips are unset, so later Init calls keep it. Integer
		// Random.Range excludes its upper bound, giving 0 to Count-1. VictoryLoopAnims is read at
		// the same index.
		if (_selectedInVictory == null && _selectedLoopVictory == null)
		{
			int _animArraySize = _owner.PlayerCombatData.Victory.VictoryInAnims.Count;
			_selectedIndice = UnityEngine.Random.Range(0, _animArraySize);
			_selectedInVictory = _owner.PlayerCombatData.Victory.VictoryInAnims[_selectedIndice];
			_selectedLoopVictory = _owner.PlayerCombatData.Victory.VictoryLoopAnims[_selectedIndice];
		}
	}
	
	public override void OnEnterState()
	{
		_victoryData = _owner.PlayerCombatData.Victory;
		
		if (_owner.EventEnableButtons != null)
			_owner.EventEnableButtons(false);
		
		_slowDown = false;
		_slowDownCurtime = 0;
		_slowDownTime = 0;
		
		_state = VictoryStates.In;
	}

	public override void OnExitState()
	{
		
	}
	
	public override void Update()
	{
		if (_slowDown)
		{
			// The first tick only moves the timer off zero with 0.0001, so real-time counting
			// starts on the following tick.
			if (_slowDownCurtime == 0)
			{
				_slowDownCurtime += 0.0001f;
			}
			else if (_slowDownCurtime < _slowDownTime)
			{
				_slowDownCurtime += _owner.CombatTimeWrapper.RealDeltaTime;
			}
			else
			{
				Time.timeScale = 1f;
				_slowDown = false;
			}
		}
		
		switch (_state)
		{
		case VictoryStates.In:
			if (_owner.AnimationUtil.IsPlaying() == false)
			{
				_owner.AnimationUtil.Play(_selectedInVictory, _victoryData.VictoryInTimes(_selectedIndice));
		        _state = VictoryStates.Loop;
			}
			break;
		case VictoryStates.Loop:
			if (_owner.AnimationUtil.IsPlaying() == false)
			{
				_owner.AnimationUtil.Play(_selectedLoopVictory, _victoryData.VictoryLoopTimes(_selectedIndice));
			}
			break;
		case VictoryStates.Finished:
			break;
		}
	}
	
	public void StartCameraTransition()
	{
		//just to make sure this is here.
		if (_victoryData == null)
			_victoryData = _owner.PlayerCombatData.Victory;
		
		_owner.EffectsController.LongFlash();
		
		if (_owner.EventVictory != null)
		{
			int _rndIndex = UnityEngine.Random.Range(0, _victoryData.VictoryStageData.Length);

			// Slows time only when it runs at normal speed, so an existing slowdown is kept. The
			// event fires either way.
			if (Mathf.Approximately(Time.timeScale, 1f))
			{
				_slowDown = true;
				_slowDownTime = _victoryData.VictoryStageData[_rndIndex].SlowDownTime;
				Time.timeScale = _victoryData.VictoryStageData[_rndIndex].SlowDownFactor;
			}
			
			_owner.EventVictory(_victoryData.VictoryStageData[_rndIndex]);
		}
	}
}
