using UnityEngine;

/// <summary>
/// Timing and animation for one attack; EnemyAttackInterpolatorData blends an easy and a hard
/// instance of this asset.
/// </summary>
public class EnemyAttackData : ScriptableObject
{		//This class gathers all timing and animation data for a single attack used by the enemy. 
	//Each attack divided in 3 phases,
	//Initially the attack is preparing, this allows the player to react before receiving a harmful blow.. This time is called ANTICIPATION
	//Next comes the execution of the blow itself. At this moment a player reaction is not possible until the blow lands or passes. This time is called PERFORMANCE
	//After the enemy has executed the attack he remains momentarily exposed to an enemy counter attack. This phase of the attack is called BLOWOUT 
	
	public bool IncreasedMiddleAttackCrossfade = true; 
	public bool PlayerCanBlock= true;
	public bool PlayerCanDodge = true;
	public bool PlayerCanParry = true;
	public bool EnableRightHandTrailFx = true;
	public bool EnableLeftHandTrailFx= false;
	public bool EnableRightHandParryFx = true;
	public bool EnableLeftHandParryFx = false;
	public bool PlayerCanMiss = false;

	public CombatEnums.AttackType AttackType = CombatEnums.AttackType.NoAttack;
	public CombatEnums.Direction AttackDir = CombatEnums.Direction.None;

	public AnimationClip AnimPreparation;
	public AnimationClip AnimExecution;
	public AnimationClip AnimOvershoot;
	public AnimationClip AnimBlend;
	public AnimationClip AnimParry;
	
	public float PreparationTime;
	public float ExecutionTime;
	public float OvershootTime;
	public float BlendTime;
	public float ParryTime;
	/// <summary>
	/// Fraction of ExecutionTime, not seconds: the interpolator multiplies it by ExecutionTime,
	/// e.g. 0.5 of 0.4 s lands damage at 0.2 s.
	/// </summary>
	public float ApplyDamageTime;
	
	//Parry Window is defined in terms of enemy animation. Represents the lock window where
	//Player can perform a parry action and is only available during enemy preparation and execution.
	public float ParryWindowTime;
}
