/*
 * Plays a chosen special attack. Entering disables the buttons and waits until SpecialAttackLevel
 * picks a 1-based level and starts its clip, camera and enemy reaction. Update then fires three
 * timed one-shot events: the start of a Time.timeScale slowdown, its end, and one hit that applies
 * bonus damage and effects to the enemy. The state returns to idle when the clip ends, and leaving
 * restores the buttons and timeScale and tells the enemy controller.
 */
using System;
using UnityEngine;

public class PlayerStateSpecialAttack : PlayerController.State
{
	private PlayerCombatData.SpecialAttackData _specialAttackData;
	
	/// <summary>
	/// A value of -1 means no level is chosen yet, and Update does nothing until SpecialAttackLevel
	/// sets it.
	/// </summary>
	private int _specialIndex;
	
	private float _specialCurTime;
	private bool _slowDownStart;
	private bool _slowDownEnd;
	private bool _hitMoment;
	
	public PlayerStateSpecialAttack()
	{
		_specialIndex = -1;
	}
	
	public override void OnEnterState()
	{
		_specialIndex = -1;
		
		_slowDownStart = false;
		_slowDownEnd = false;
		_hitMoment = false;
		_specialCurTime = 0.0f;
		
		_specialAttackData = _owner.PlayerCombatData.SpecialAttack;
		
		if (_owner.EventEnableButtons != null)
			_owner.EventEnableButtons(false);
	}
	
	public override void OnExitState()
	{
		if (_owner.EventEnableButtons != null)
			_owner.EventEnableButtons(true);
		
		_specialIndex = -1;
		
		// Restoring the time scale here covers leaving before SlowDownEndTime is reached.
		Time.timeScale = 1f;
		_owner.EnemyController.PlayerFinishedSpecialAttack();
	}
	
	public override void SpecialAttackLevel(int specialLevel)
	{
		_owner.Statistics.SpecialAttacksPerfomed(specialLevel);
		// Levels are 1-based, so level 1 reads SpecialLevel[0].
		_specialIndex = specialLevel - 1;
		_owner.SoundController.OnSpecialAttack();
		_owner.EffectsController.LongFlash();
		_owner.AnimationUtil.Play(_specialAttackData.SpecialLevel[_specialIndex].Animation, _specialAttackData.SpecialLevel[_specialIndex].AnimTime);
		_owner.CombatCamera.ExecuteSpecial(_specialAttackData.SpecialLevel[_specialIndex].SpecialCamera);
		_owner.EnemyController.PlayerStartedSpecialAttack(_specialAttackData.SpecialLevel[_specialIndex].Type);
	}
	
	public override void Update()
	{
		if (_specialIndex != -1)
		{
			// Uses DeltaTime, where the block and dodge states use RealDeltaTime.
			_specialCurTime += _owner.CombatTimeWrapper.DeltaTime;
			
			// Each event is guarded by its own flag, so it fires once. All three can fire in the
			// same tick, in this order.
			if (_slowDownStart == false && _specialCurTime >= _specialAttackData.SpecialLevel[_specialIndex].SlowDownStartTime)
			{
				_owner.SoundController.OnSlowDown();
				_slowDownStart = true;
				Time.timeScale = _specialAttackData.SpecialLevel[_specialIndex].SlowDownFactor;
			}
			
			if (_slowDownEnd == false && _specialCurTime >= _specialAttackData.SpecialLevel[_specialIndex].SlowDownEndTime)
			{
				_slowDownEnd = true;
				Time.timeScale = 1f;
			}
			
			if (_hitMoment == false && _specialCurTime >= _specialAttackData.SpecialLevel[_specialIndex].ApplyDamageTime)
			{
				_hitMoment = true;
				
				float _bonusDamage = 0.0f;
				float _customFxAngle = _specialAttackData.SpecialLevel[_specialIndex].FxAngle;
				CombatEnums.Direction _damageDirection = _specialAttackData.SpecialLevel[_specialIndex].DamageDirection;
				
				// Bonus damage is AttackPower times BonusDamageFactor, so 40 times 1.5 gives 60. A
				// pure stun gives 0.
				switch (_specialAttackData.SpecialLevel[_specialIndex].Type)
				{
				case CombatEnums.SpecialAttackType.Damage:
					_bonusDamage = _owner.PlayerConfig.Stats.AttackPower * _specialAttackData.SpecialLevel[_specialIndex].BonusDamageFactor;
					break;
				case CombatEnums.SpecialAttackType.Stun:
					_bonusDamage = 0;
					break;
				case CombatEnums.SpecialAttackType.StunAndDamage:
					_bonusDamage = _owner.PlayerConfig.Stats.AttackPower * _specialAttackData.SpecialLevel[_specialIndex].BonusDamageFactor;
					break;
				}
				
				switch (_specialAttackData.SpecialLevel[_specialIndex].Fx)
				{
				case CombatEnums.SpecialAttackFx.Slash:
					_owner.EffectsController.SpecialAttackDamage(_customFxAngle, _specialAttackData.SpecialLevel[_specialIndex].SpecialCameraPosition);
					_owner.SoundController.OnSpecialAttackWeaponHit();
					break;
				case CombatEnums.SpecialAttackFx.Sparkle:
					_owner.EffectsController.SpecialAttackStun(_customFxAngle);
					_owner.SoundController.OnSpecialAttackShieldHit();
					break;
				}
				
				PlayerAttack _playerAttack = new PlayerAttack(_bonusDamage, 0, CombatEnums.AttackType.Strong, _damageDirection, 0.0f, 0.0f);
				_owner.EnemyController.PlayerSpecialAttackApplyDamage(_playerAttack);
				
				// The listener gets the 0-based level index and whether the enemy survived the
				// hit.
				if (_owner.EventSpecialAttackResult != null)
					_owner.EventSpecialAttackResult(_specialIndex, _owner.EnemyController.IsEnemyAlive());
			}
			
			if (_owner.AnimationUtil.IsPlaying() == false)
				_fsm.SetNextState(_owner.StateIdle);
		}
	}
}
