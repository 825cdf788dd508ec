/*
 * Holds, as one Unity asset, everything that depends on fighting style rather than on a single
 * enemy. Each nested block belongs to one enemy state and pairs its AnimationClips with the times
 * used to play or blend them, next to the sound banks and blood textures. Nothing here runs: state
 * code reads these fields. Unity serialises by field name, so renaming a field drops its value
 * from existing assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One fighting style: the animations, their lengths, cross-fade times, blood textures and sounds every enemy of that style shares.
/// </summary>
public class EnemyFightStyleData : ScriptableObject
{
	#region Nested data
	/// <summary>
	/// [Serializable] is what lets Unity keep these nested classes inline in the asset and show
	/// them as foldouts in the Inspector; a nested class without it would not be saved.
	/// </summary>
	[Serializable]
	public class EnemySelectionData
	{
		public AnimationClip Idle;
		public AnimationClip[] Taunts;
	}

	[Serializable]
	public class EnemySoundsData
	{
		public AudioClip[] VoiceOverSoundBank;
		public AudioClip[] ScreamsSoundBank;
		public AudioClip[] EffectsSoundBank;
		public AudioClip[] CombatSoundBank;
	}

	[Serializable]
	public class EnemyStateIdleData
	{
		public AnimationClip AnimIdle;
		public float AnimIdleTime;
	}

	/// <summary>
	/// Collects the cross-fade lengths between enemy states in one place, so a style's transitions
	/// are tuned here rather than per state. The three Percentage fields sit among them but are
	/// named as ratios, not durations.
	/// </summary>
	[Serializable]
	public class EnemyStateCrossFadeData
	{
		public float AttackToIdleTime;
		public float VulnerableToIdleTime;
		public float IdleToBlockTime;
		public float VulnerableToBlockTime;
		public float AttackToBlock;
		public float BlockIdleToBlockStanceOutTime;
		public float BlockToAttackTime;
		public float BlockDamageTime;
		public float IdleToAttackTime;
		public float AttackStanceInToAttackTime;
		public float LastAttackBlendPercentage;
		public float MiddleAttackBlendPercentage;
		public float AttackParryPercentage;
		public float AttackToVulnerableBlock;
		public float VulnerableDamageToStun;
		public float VulnerableDamageTime;
		public float VulnerableDamageCancelTime;
	}

	[Serializable]
	public class EnemyStateAttackData
	{
		public Texture2D BloodTexture0;
		public Texture2D BloodTexture1;
		public AnimationClip AnimAttackStanceIn;
		public float AttackStanceInTime;
		public AnimationClip AnimAttackStanceOut;
		public float AttackStanceOutTime;
		public float AttackDodgeSlowdownAllTime;
		public float AttackDodgeSlowdownRate;
		public float AttackDodgeSlowdownEnemyTime;
		public float AttackParrySlowdownRate;
		public float AttackParrySlowdownAllTime;
		/// <summary>
		/// The weak and strong parry sets each have eight clips, one for every
		/// CombatEnums.Direction except None, listed in that enum's clockwise order from Up.
		/// </summary>
		public AnimationClip AnimParryBreak;
		public AnimationClip AnimParryWeakUp;
		public AnimationClip AnimParryWeakUpRight;
		public AnimationClip AnimParryWeakRight;
		public AnimationClip AnimParryWeakDownRight;
		public AnimationClip AnimParryWeakDown;
		public AnimationClip AnimParryWeakDownLeft;
		public AnimationClip AnimParryWeakLeft;
		public AnimationClip AnimParryWeakUpLeft;
		public AnimationClip AnimParryStrongUp;
		public AnimationClip AnimParryStrongUpRight;
		public AnimationClip AnimParryStrongRight;
		public AnimationClip AnimParryStrongDownRight;
		public AnimationClip AnimParryStrongDown;
		public AnimationClip AnimParryStrongDownLeft;
		public AnimationClip AnimParryStrongLeft;
		public AnimationClip AnimParryStrongUpLeft;
		public float AnimLastParryTime;
		public float AnimMiddleParryTime;
	}

	[Serializable]
	public class EnemyStateBlockData
	{
		public AnimationClip AnimBlockStanceIn;
		public float AnimStanceInTime;
		public float BlockIdleTime;
		public AnimationClip AnimBlockIdle;
		public float AnimIdleTime;
		public AnimationClip AnimBlockStanceOut;
		public float AnimStanceOutTime;
		public AnimationClip AnimBlockDamage;
		public float AnimDamageTime;
	}

	[Serializable]
	public class EnemyStateDeadData
	{
		/// <summary>
		/// AnimsDead is a List while AnimDeadTimes is an array, and nothing here keeps their
		/// lengths equal, so check both when adding a death animation.
		/// </summary>
		public List<AnimationClip> AnimsDead;
		public float[] AnimDeadTimes;
	}

	[Serializable]
	public class EnemyStateVictoryData
	{
		public AnimationClip AnimVictory;
		public float AnimVictoryTime;
		public AnimationClip IdleAnim;
		public float AnimIdleTime;
	}

	[Serializable]
	public class EnemyStateVulnerableData
	{
		public AnimationClip AnimDamageBlock;
		public float DamageBlockAnimTime;
		public AnimationClip AnimDamageIdle;
		public float DamageIdleAnimTime;
		public AnimationClip AnimDamageParryIdle;
		public float DamageParryIdleAnimTime;
		/// <summary>
		/// The damage clips cover only the four straight directions, unlike the eight of the parry
		/// sets, so diagonal directions have no damage clip of their own here.
		/// </summary>
		public AnimationClip AnimDamageWeakUp;
		public AnimationClip AnimDamageWeakDown;
		public AnimationClip AnimDamageWeakLeft;
		public AnimationClip AnimDamageWeakRight;
		public AnimationClip AnimDamageStrongUp;
		public AnimationClip AnimDamageStrongDown;
		public AnimationClip AnimDamageStrongLeft;
		public AnimationClip AnimDamageStrongRight;
		public float DamageWeakAnimTime;
		public float DamageStrongAnimTime;
		public float VulnerableSubTime;
		public float VulnerableBlockSubTime;
		public float VulnerableParrySubTime;
		public Texture2D BloodTexture0;
		public Texture2D BloodTexture1;
		public Texture2D BloodTexture2;
		public Texture2D BloodTexture3;
	}

	[Serializable]
	public class EnemyStateSpecialAttackData
	{
		public AnimationClip AnimSpecialAttack;
		public float AnimSpecialAttackTime;
	}
	#endregion

	#region Fields
	/// <summary>
	/// The style is stored on the asset itself, so code holding only this data can tell which style
	/// it describes.
	/// </summary>
	public CombatEnums.FightStyles FightStyle;
	public EnemySelectionData EnemySelection;
	public EnemySoundsData EnemySounds;
	public EnemyStateIdleData EnemyStateIdle;
	public EnemyStateCrossFadeData EnemyStateCrossFade;
	public EnemyStateAttackData EnemyStateAttack;
	public EnemyStateBlockData EnemyStateBlock;
	public EnemyStateDeadData EnemyStateDead;
	public EnemyStateVictoryData EnemyStateVictory;
	public EnemyStateVulnerableData EnemyStateVulnerable;
	public EnemyStateSpecialAttackData EnemyStateSpecialAttack;
	#endregion
}
