/*
 * Immutable record of one player attack: the two damage values, attack type, direction, angle and
 * parry tolerance are stored once by the constructor and only read afterwards through getters.
 * Enemy states decide which value applies; the idle state, for example, reduces hit points by
 * AttackPowerScratch together with Type, not by AttackPower.
 */
using UnityEngine;
using System;

public class PlayerAttack 
{
	private float _attackPower;
	private float _attackPowerScratch;
    private CombatEnums.AttackType _type;
    private CombatEnums.Direction _direction;
	private float _angle;
	private float _parryAngleTolerance;
	
	public PlayerAttack(float attackPower, float attackPowerScratch, CombatEnums.AttackType type, CombatEnums.Direction direction, float angle, float parryAngleTolerance)
	{
        _attackPower = attackPower;
        _attackPowerScratch = attackPowerScratch;
		_type = type;
		_direction = direction;
		_angle = angle;
		_parryAngleTolerance = parryAngleTolerance;
	}
	
	public float AttackPower
	{
		get { return _attackPower; }
	}
	
	public float AttackPowerScratch
	{
		get { return _attackPowerScratch; }
	}
	
	public CombatEnums.Direction Direction
	{
		get {return _direction;}
	}
	
	public CombatEnums.AttackType Type
	{
		get {return _type;}
	}
	
	public float Angle
	{
		get {return _angle;}
	}
	
	public float ParryAngleTolerance
	{
		get {return _parryAngleTolerance;}
	}
}
