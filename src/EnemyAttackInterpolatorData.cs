using UnityEngine;

/// <summary>
/// Difficulty 0 gives the easy asset, 1 the hard one; flags, clips and parry time always come from
/// AttackEasy alone.
/// </summary>
public class EnemyAttackInterpolatorData : ScriptableObject
{		//This class gathers all timing and animation data for a single attack used by the enemy. 
		//Each attack divided in 3 phases,
		//Initially the attack is preparing, this allows the player to react before receiving a harmful blow.. This time is called ANTICIPATION
		//Next comes the execution of the blow itself. At this moment a player reaction is not possible until the blow lands or passes. This time is called PERFORMANCE
		//After the enemy has executed the attack he remains momentarily exposed to an enemy counter attack. This phase of the attack is called BLOWOUT 
	
	public EnemyAttackData AttackEasy;	
	public EnemyAttackData AttackHard;
	
	public EnemyAttackData GetAttackEasy()
	{
		return AttackEasy;
	}
	public EnemyAttackData GetAttackHard()
	{
		return AttackHard;
	}
	
	public bool GetIncreasedMiddleAttackCrossfade(){return AttackEasy.IncreasedMiddleAttackCrossfade;}
	public bool GetPlayerCanBlock(){return AttackEasy.PlayerCanBlock;}
	public bool GetPlayerCanDodge(){return AttackEasy.PlayerCanDodge;}
	public bool GetPlayerCanParry(){return AttackEasy.PlayerCanParry;}
	public bool GetEnableRightHandParryFx(){return AttackEasy.EnableRightHandParryFx;}
	public bool GetEnableLeftHandParryFx(){return AttackEasy.EnableLeftHandParryFx;}
	public bool GetPlayerCanMiss(){return AttackEasy.PlayerCanMiss;}
	public bool GetEnableRightTrailFx(){return AttackEasy.EnableRightHandTrailFx;}
	public bool GetEnableLeftTrailFx(){return AttackEasy.EnableLeftHandTrailFx;}

	public CombatEnums.AttackType GetAttackType(){return AttackEasy.AttackType;}
	public CombatEnums.Direction GetAttackDir(){return AttackEasy.AttackDir;}

	public AnimationClip GetAnimPreparation(){return AttackEasy.AnimPreparation;}
	public AnimationClip GetAnimExecution(){return AttackEasy.AnimExecution;}
	public AnimationClip GetAnimOvershoot(){return AttackEasy.AnimOvershoot;}
	public AnimationClip GetAnimBlend(){return AttackEasy.AnimBlend;}
	public AnimationClip GetAnimParry(){return AttackEasy.AnimParry;}

	/// <summary>
	/// Mathf.Lerp clamps difficulty to 0..1, so values outside that range give the easy or hard
	/// time exactly.
	/// </summary>
	public float GetPreparationTime(float difficulty){ return Mathf.Lerp(AttackEasy.PreparationTime, AttackHard.PreparationTime,difficulty);}
	public float GetExecutionTime(float difficulty){return Mathf.Lerp(AttackEasy.ExecutionTime, AttackHard.ExecutionTime,difficulty);}
	public float GetOvershootTime(float difficulty){return Mathf.Lerp(AttackEasy.OvershootTime, AttackHard.OvershootTime,difficulty);}
	public float GetBlendTime(float difficulty){return Mathf.Lerp(AttackEasy.BlendTime, AttackHard.BlendTime,difficulty);}
	public float GetParryTime(){return AttackEasy.ParryTime;}
	
	/// <summary>
	/// Easy 0.5 of 0.4 s is 0.2 s, hard 0.5 of 0.2 s is 0.1 s; at difficulty 0.5 damage lands 0.15
	/// s into execution.
	/// </summary>
	public float GetDamageTimeInExecution(float difficulty)
	{
		float easy = AttackEasy.ApplyDamageTime * AttackEasy.ExecutionTime;
		float hard = AttackHard.ApplyDamageTime * AttackHard.ExecutionTime;
		return Mathf.Lerp(easy, hard, difficulty);
	}
	
	/// <summary>
	/// The window is blended as a share of the attack, not in seconds. Easy 0.3 of 1.0 s and hard
	/// 0.1 of 0.5 s give 0.2 at difficulty 0.5, times 0.75 s total, i.e. 0.15 s.
	/// </summary>
	public float GetParryWindowDuration(float difficulty)
	{
		float totalTimeEasy = GetPreparationTime(0.0f) + GetExecutionTime(0.0f);
		float totalTimeHard = GetPreparationTime(1.0f) + GetExecutionTime(1.0f);
		
		// A zero total would divide by zero, so an empty attack yields no parry window.
		if(totalTimeEasy <= 0 || totalTimeHard <= 0)
		{
			Debug.LogError("EnemyAttackInterpolatorAsset: Problem with the attack animation time");
			return 0;
		}
		
		float myParryWindowTimeEasy = AttackEasy.ParryWindowTime / totalTimeEasy; 
		float myParryWindowTimeHard = AttackHard.ParryWindowTime / totalTimeHard; 
		
		float PWT = Mathf.Lerp(myParryWindowTimeEasy, myParryWindowTimeHard, difficulty);
		
		float newTotalTime = GetPreparationTime(difficulty) + GetExecutionTime(difficulty);
		
		return PWT * newTotalTime;
	}
	
	/// <summary>
	/// The window always ends when execution ends; e.g. 0.75 s total less 0.15 s starts it at 0.6
	/// s.
	/// </summary>
	public float GetParryWindowStart(float difficulty)
	{
		return GetPreparationTime(difficulty) + GetExecutionTime(difficulty) - GetParryWindowDuration(difficulty);
	}
}
