/*
 * Holds a player's combat tuning as a tree of serializable nested classes, one per concern:
 * visuals, XP scoring, attacks, blocking, dodging, idle, damage, death, victory, stage cinematics
 * and special attacks. Unity serializes the public fields, so the values come from the inspector,
 * and each class exposes them through read-only properties with no logic of its own. The only
 * computed members are in VictoryData, which pairs clip arrays with hidden id arrays into a
 * LateList and looks up times by index. PlayerStatistics reads XpSystemData to turn battle
 * statistics into a crowd reward factor.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlayerCombatData
{
	/// <summary>
	/// Two blob shadow objects, kept as plain references with getters only; nothing here enables or
	/// positions them.
	/// </summary>
	[System.Serializable]
	public class VisualData
	{
		public GameObject _leftBlobShadow;
		public GameObject _rightBlobShadow;
		
		//-------------
		public GameObject LeftBlobShadow{ get{return _leftBlobShadow;} }
		public GameObject RightBlobShadow{ get{return _rightBlobShadow;} }
	}
	
	/// <summary>
	/// These are the scoring rules read by PlayerStatistics. The three StatisticFactor entries
	/// receive a share between 0 and 1, such as damage over total HP or successful breaks over
	/// attempts. The three StatisticCounter entries receive raw totals or seconds, which
	/// GetRewardFactor divides by the best-worst span.
	/// </summary>
	[System.Serializable]
	public class XpSystemData
	{
		public PlayerXpData.StatisticFactor _damageDealt;
		public PlayerXpData.StatisticFactor _damageTaken;
		public PlayerXpData.StatisticFactor _breakPerformed;
		
		public PlayerXpData.StatisticCounter _lastAttackPerformed;
		public PlayerXpData.StatisticCounter _specialAttackPerformed;
	
		public PlayerXpData.StatisticCounter _battleTime;
		
		/// <summary>
		/// PlayerStatistics.GetBaseFactor returns one of these by outcome, and GetMinMaxCrowdFactor
		/// starts both its min and max sums from it, but GetCrowdFactor does not add it.
		/// </summary>
		public float _victoryXpBaseReductor;
		public float _defeatXpBaseReductor;
		
		//-------------
		public PlayerXpData.StatisticFactor DamageDealt{ get{return _damageDealt;} }
		public PlayerXpData.StatisticFactor DamageTaken{ get{return _damageTaken;} }
		
		public PlayerXpData.StatisticFactor BreakPerformed{ get{return _breakPerformed;} }
		
		public PlayerXpData.StatisticCounter LastAttackPerformed{ get{return _lastAttackPerformed;} }
		public PlayerXpData.StatisticCounter SpecialAttackPerformed{ get{return _specialAttackPerformed;} }
		
		public PlayerXpData.StatisticCounter BattleTime{ get{return _battleTime;} }
		
		public float VictoryXpBaseReductor{ get{return _victoryXpBaseReductor;} }
		public float DefeatXpBaseReductor{ get{return _defeatXpBaseReductor;} }
	}
	
	[System.Serializable]
	public class VictoryData
	{
		/// <summary>
		/// These are indexed directly by VictoryInTimes and VictoryLoopTimes; nothing here ties
		/// their length to the clip arrays.
		/// </summary>
		public float[] _victoryInTimes;
		public float[] _victoryLoopTimes;
		
		[LateAttribute]
		public AnimationClip[] _victoryInAnims;
		
		/// <summary>
		/// Hidden from the inspector; each id array is passed with its clip array into the matching
		/// LateList below.
		/// </summary>
		[HideInInspector]
		public string[] _victoryInAnimsIds;
		
		[LateAttribute]
		public AnimationClip[] _victoryLoopAnims;
		
		[HideInInspector]
		public string[] _victoryLoopAnimsIds;
		
		public PlayerVictoryStageData[] _victoryStageData;
		
		//-------------
		public LateList<AnimationClip> VictoryInAnims{ get{return new LateList<AnimationClip>(_victoryInAnims,_victoryInAnimsIds) ;} }
		public LateList<AnimationClip> VictoryLoopAnims{ get{return new LateList<AnimationClip>(_victoryLoopAnims,_victoryLoopAnimsIds) ;} }
		
		/// <summary>
		/// A plain array lookup: an indice outside _victoryInTimes throws IndexOutOfRangeException.
		/// </summary>
		public float VictoryInTimes( int indice ){ return _victoryInTimes[indice]; }
		public float VictoryLoopTimes( int indice ){ return _victoryLoopTimes[indice]; }
		public PlayerVictoryStageData[] VictoryStageData{ get{return _victoryStageData;} }
	}
	
	/// <summary>
	/// A sequence is an ordered list of directions; AttackData holds several of them.
	/// </summary>
	[System.Serializable]
	public class AttackSequences
	{
		public CombatEnums.Direction[] _directions;
		
		//-------------
		public CombatEnums.Direction[] Directions{ get{return _directions;} }
	}
	
	[System.Serializable]
	public class AttackData
	{
		/// <summary>
		/// A first attack, a regular attack, and three last-attack entries whose 3/4/5 suffixes
		/// name separate assets; nothing in this class picks among them.
		/// </summary>
		public PlayerRegularAttackData _firstAttack;
		public PlayerRegularAttackData _regularAttack;
		public PlayerLastAttackData _lastAttack3Hits;
		public PlayerLastAttackData _lastAttack4Hits;
		public PlayerLastAttackData _lastAttack5Hits;
		
		public AttackSequences[] _attackSequences;
		
		public AnimationClip _attackStanceOutAnim;
		/// <summary>
		/// Initializers here and below (1.0f, 0.5f, 1.2f, 60f) are only the starting values of a
		/// new instance; serialized inspector values replace them.
		/// </summary>
		public float _attackStanceOutTime = 1.0f;
		
		public float _attackLinkTimeOut;
		
		public float _scratchAttackPowerFactor = 0.5f;
		
		public float _criticalAttackPowerFactor = 1.2f;
		
		public float _parryAngleTolerance = 60f;
		
		/// <summary>
		/// An array of blood textures, separate from the four single blood textures held in
		/// DamageData.
		/// </summary>
		public Texture2D[] _bloodTexture;
		
		//-------------
		public PlayerRegularAttackData FirstAttack{ get{return _firstAttack;} }
		public PlayerRegularAttackData RegularAttack{ get{return _regularAttack;} }
		public PlayerLastAttackData LastAttack3Hits{ get{return _lastAttack3Hits;} }
		public PlayerLastAttackData LastAttack4Hits{ get{return _lastAttack4Hits;} }
		public PlayerLastAttackData LastAttack5Hits{ get{return _lastAttack5Hits;} }
		
		/// <summary>
		/// This property shares its name with the nested AttackSequences type; C# resolves which is
		/// meant from context, so inside AttackData the name can refer to either.
		/// </summary>
		public AttackSequences[] AttackSequences{ get{return _attackSequences;} }
		
		public AnimationClip AttackStanceOutAnim{ get{return _attackStanceOutAnim;} }
		public float AttackStanceOutTime{ get{return _attackStanceOutTime;} }
		
		public float AttackLinkTimeOut{ get{return _attackLinkTimeOut;} }
		public float ScratchAttackPowerFactor{ get{return _scratchAttackPowerFactor;} }
		public float CriticalAttackPowerFactor{ get{return _criticalAttackPowerFactor;} }
		
		public float ParryAngleTolerance{ get{return _parryAngleTolerance;} }
		
		public Texture2D[] BloodTexture{ get{return _bloodTexture;} }
	}

	/// <summary>
	/// A clip and a time for each block phase (in, idle, damage, out), plus in/out tolerances, a
	/// minimum block time and two stamina factors, all as unchecked floats.
	/// </summary>
	[System.Serializable]
	public class BlockData
	{
		public AnimationClip _blockInAnim;
		public AnimationClip _blockOutAnim;
		public AnimationClip _blockIdleAnim;
		public AnimationClip _blockDamageAnim;
		
		public float _blockInTime;
		public float _blockOutTime;
		public float _blockIdleTime;
		public float _blockDamageTime;
		
		public float _blockInTolerance;
		public float _blockOutTolerance;
		
		public float _blockMinTime;
		
		public float _staminaRegenFactor;
		public float _staminaMinFactor;
		
		//-------------
		public AnimationClip BlockInAnim{ get{return _blockInAnim;} }
		public AnimationClip BlockOutAnim{ get{return _blockOutAnim;} }
		public AnimationClip BlockIdleAnim{ get{return _blockIdleAnim;} }
		public AnimationClip BlockDamageAnim{ get{return _blockDamageAnim;} }

		public float BlockInTime{ get{return _blockInTime;} }
		public float BlockOutTime{ get{return _blockOutTime;} }
		public float BlockIdleTime{ get{return _blockIdleTime;} }
		public float BlockDamageTime{ get{return _blockDamageTime;} }

		public float BlockInTolerance{ get{return _blockInTolerance;} }
		public float BlockOutTolerance{ get{return _blockOutTolerance;} }
		
		public float BlockMinTime{ get{return _blockMinTime;} }
		
		public float StaminaRegenFactor{ get{return _staminaRegenFactor;} }
		public float StaminaMinFactor{ get{return _staminaMinFactor;} }
	}
	
	/// <summary>
	/// Short and wide dodge clips for each side, each split into in and out parts. All eight clips
	/// share a single in-time and a single out-time.
	/// </summary>
	[System.Serializable]
	public class DodgeData
	{
		public AnimationClip _dodgeShortLeftInAnim;
		public AnimationClip _dodgeShortLeftOutAnim;
		public AnimationClip _dodgeWideLeftInAnim;
		public AnimationClip _dodgeWideLeftOutAnim;
	
		public AnimationClip _dodgeShortRightInAnim;
		public AnimationClip _dodgeShortRightOutAnim;
		public AnimationClip _dodgeWideRightInAnim;
		public AnimationClip _dodgeWideRightOutAnim;
	
		public float _dodgeInTime;
		public float _dodgeOutTime;
	
		public float _dodgeHoldMinTime;
		public float _dodgeHoldMaxTime;
		public float _dodgeOverrideTime;
	
		public float _dodgeInTolerance;
		public float _dodgeOutTolerance;
	
		//-------------
		public AnimationClip DodgeShortLeftInAnim{ get{return _dodgeShortLeftInAnim;} }
		public AnimationClip DodgeShortLeftOutAnim{ get{return _dodgeShortLeftOutAnim;} }
		public AnimationClip DodgeShortRightInAnim{ get{return _dodgeShortRightInAnim;} }
		public AnimationClip DodgeShortRightOutAnim{ get{return _dodgeShortRightOutAnim;} }
		
		public AnimationClip DodgeWideLeftInAnim{ get{return _dodgeWideLeftInAnim;} }
		public AnimationClip DodgeWideLeftOutAnim{ get{return _dodgeWideLeftOutAnim;} }
		public AnimationClip DodgeWideRightInAnim{ get{return _dodgeWideRightInAnim;} }
		public AnimationClip DodgeWideRightOutAnim{ get{return _dodgeWideRightOutAnim;} }
		
		public float DodgeInTime{ get {return _dodgeInTime;} }
		public float DodgeOutTime{ get {return _dodgeOutTime;} }
		public float DodgeHoldMinTime{ get {return _dodgeHoldMinTime;} }
		public float DodgeHoldMaxTime{ get{ return _dodgeHoldMaxTime;} }
		public float DodgeOverrideTime{ get{ return _dodgeOverrideTime;} }

		public float DodgeInTolerance{ get {return _dodgeInTolerance;} }
		public float DodgeOutTolerance{ get {return _dodgeOutTolerance;} }
	}
	
	[System.Serializable]
	public class IdleData
	{
		public float _idleTime;
		public AnimationClip _idleAnim;
		public AnimationClip IdleAnim{ get{return _idleAnim;} }
		public float IdleTime{ get{return _idleTime;} }
	}
	
	/// <summary>
	/// Weak and strong damage settings, plus four blood textures held as separate fields rather
	/// than an array.
	/// </summary>
	[System.Serializable]
	public class DamageData
	{
		public PlayerDamageData _damageWeak;
		public PlayerDamageData _damageStrong;
		
		public Texture2D _bloodTexture0;
		public Texture2D _bloodTexture1;
		public Texture2D _bloodTexture2;
		public Texture2D _bloodTexture3;
		
		//-------------
		public PlayerDamageData DamageStrong{ get{return _damageStrong;} }
		public PlayerDamageData DamageWeak{ get{return _damageWeak;} }
		
		public Texture2D BloodTexture0{ get{return _bloodTexture0;} }
		public Texture2D BloodTexture1{ get{return _bloodTexture1;} }
		public Texture2D BloodTexture2{ get{return _bloodTexture2;} }
		public Texture2D BloodTexture3{ get{return _bloodTexture3;} }
	}
	
	/// <summary>
	/// The death clip and time, a blood pool object, and per-stage data for a loss; the victory
	/// counterpart is VictoryData.VictoryStageData.
	/// </summary>
	[System.Serializable]
	public class DeadData
	{
		public float _deathTime;
		public AnimationClip _deathAnim;
		public GameObject _bloodPool;
		
		public PlayerLostStageData[] _lostStageData;
		
		//-------------
		public AnimationClip DeathAnim{ get{return _deathAnim;} }
		public float DeathTime{ get{return _deathTime;} }
		public GameObject BloodPool{ get{return _bloodPool;} }
		
		public PlayerLostStageData[] LostStageData{ get{return _lostStageData;} }
	}
	
	/// <summary>
	/// This class has the same name as CombatEnums.SpecialAttackType, so the field below uses the
	/// qualified name to reach the enum rather than this class.
	/// </summary>
	[System.Serializable]
	public class SpecialAttackType
	{
		public CombatEnums.SpecialAttackType _type;
		public CombatEnums.SpecialAttackFx _fx;
		public AnimationClip _animation;
		public int _totalPoints;
		public float _animTime;
		
		/// <summary>
		/// Slow-down start and end are independent floats; nothing here orders them.
		/// </summary>
		public float _slowDownStartTime;
		public float _slowDownEndTime;
		public float _slowDownFactor;
		
		public float _applyDamageTime;
		public float _bonusDamageFactor;
		public CombatEnums.Direction _damageDirection;
		
		public CombatEnums.SpecialCameraPosition _specialCameraPosition;
		
		public float _fxAngle;
		
		public SpecialAttackCameraBehaviour.SpecialAttackConfig _specialCamera;
		
		//-------------
		public CombatEnums.SpecialAttackType Type{ get{return _type;} }
		public CombatEnums.SpecialAttackFx Fx{ get{return _fx;} }
		public AnimationClip Animation{ get{return _animation;} }
		/// <summary>
		/// Exposes the int _totalPoints as a float through implicit widening.
		/// </summary>
		public float TotalPoints{ get{return _totalPoints;} }
		public float AnimTime{ get{return _animTime;} }
		
		public float SlowDownStartTime{ get{return _slowDownStartTime;} }
		public float SlowDownEndTime{ get{return _slowDownEndTime;} }
		public float SlowDownFactor{ get{return _slowDownFactor;} }
		
		public float ApplyDamageTime{ get{return _applyDamageTime;} }
		public float BonusDamageFactor{ get{return _bonusDamageFactor;} }
		public CombatEnums.Direction DamageDirection{ get{return _damageDirection;} }
		
		public CombatEnums.SpecialCameraPosition SpecialCameraPosition{ get{return _specialCameraPosition;} }
		
		public float FxAngle{ get{return _fxAngle;} }
		
		public SpecialAttackCameraBehaviour.SpecialAttackConfig SpecialCamera{ get{return _specialCamera;} }
	}
	
	/// <summary>
	/// Point settings plus an array of SpecialAttackType entries, one per configured level.
	/// </summary>
	[System.Serializable]
	public class SpecialAttackData
	{
		public PlayerSpecialAttackPointsData _points;
		public SpecialAttackType[] _specialLevel;
		
		//-------------
		public PlayerSpecialAttackPointsData Points{ get{return _points;} }
		public SpecialAttackType[] SpecialLevel{ get{return _specialLevel;} }
	}
	
	[System.Serializable]
	public class StageCfg
	{
		public AnimationClip _anim;
		public float _animTime;
		
		//-------------
		public float AnimTime{ get{return _animTime;} }
		public AnimationClip Anim{ get{return _anim;} }
	}
	
	/// <summary>
	/// A cinematic strip time (starting at 1.0f) plus a list of clip and time pairs.
	/// </summary>
	[System.Serializable]
	public class StageData
	{
		public float _cinematicsStripAnimTime = 1.0f;
		public StageCfg[] _list;
		
		//-------------
		public float CinematicsStripAnimTime{ get{return _cinematicsStripAnimTime;} }
		public StageCfg[] List{ get{return _list;} }
	}
	
	/// <summary>
	/// Each section is a class reference that its getter returns as is, so a change made through
	/// one caller is seen by every holder of this PlayerCombatData.
	/// </summary>
	public VisualData _visual;
	public XpSystemData _xpSystem;
	public AttackData _attack;
	public BlockData _block;
	public DodgeData _dodge;
	public IdleData _idle;
	public DamageData _damage;
	public DeadData _dead;
	public VictoryData _victory;
	public StageData _stage;
	
	public SpecialAttackData _specialAttack;

	//----------------
	public VisualData Visual{ get{return _visual;} }
	public XpSystemData XpSystem{ get{return _xpSystem;} }
	public AttackData Attack{ get{return _attack;} }
	public BlockData Block{ get{return _block;} }
	public DodgeData Dodge{ get{return _dodge;} }
	public IdleData Idle{ get{return _idle;} }
	public DamageData Damage{ get{return _damage;} }
	public DeadData Dead{ get{return _dead;} }
	
	public VictoryData Victory{ get{return _victory;} }
	
	public StageData Stage{ get{return _stage;} }
	
	public SpecialAttackData SpecialAttack{ get{return _specialAttack;} }
}
