/*
 * Accumulates one fight's statistics (damage both ways, finishers, special attacks, break attempts
 * and battle time) and turns them into a crowd reward factor using PlayerCombatData.XpSystemData.
 * Call Init first to supply the rules, the time source and both HP totals, then Reset, Update each
 * frame and the recording methods. GetCrowdFactor maps each statistic linearly between its worst
 * and best XP factor and sums the six results.
 */
using UnityEngine;

public class PlayerStatistics
{
	private PlayerCombatData.XpSystemData _xpSystem;
	private CombatTime _combatTime;
	
	private float _totalBattleTime;
	
	private float _damageDealt;
	private float _totalEnemyHp;
	
	private float _damageTaken;
	private float _totalPlayerHp;
	
	private float _lastAttackPerfomed;
	private float _specialAttacksPerformed;
	private float _breaksPerformed;
	private float _successfulBreaksPerformed;
	
	/*
	 * CONSTRUCTOR
	 */
	public PlayerStatistics()
	{
	}
	
	/*
	 * INJECT ALL DATA FROM PLAYER
	 */
	public void Init( PlayerCombatData.XpSystemData xpSystem, CombatTime combatTime, float totalPlayerHp, float totalEnemyHp )
	{
		_xpSystem = xpSystem;
		
		_combatTime = combatTime;
		
		//------------- CONTROL FACTORS
		_totalPlayerHp = totalPlayerHp;
		// Both totals are divisors in GetCrowdFactor, so a zero total makes that ratio 0/0 = NaN.
		_totalEnemyHp = totalEnemyHp;
		//--------------------------------------
		
	}
	
	/*
	 * RESET ALL COUNTERS
	 */
	public void Reset()
	{
		// Clears only the counters; the rules, time source and HP totals from Init are kept.
		_totalBattleTime = 0f;
		
		_damageDealt = 0f;
		_damageTaken = 0f;
		
		_lastAttackPerfomed = 0f;
		_specialAttacksPerformed = 0f;
		_breaksPerformed = 0f;
		_successfulBreaksPerformed = 0f;
	}
	
	/*
	 * METHODS
	 */
	public void GetMinMaxCrowdFactor( bool victory, out float min, out float max )
	{
		// Sums the base reductor with the best XP factor (for max) or the worst XP factor (for
		// min) of all six statistics, for the outcome chosen.
		max = 0f;
		min = 0f;
		
		if ( victory )
		{
			max = _xpSystem.VictoryXpBaseReductor;
			max += _xpSystem.DamageDealt.Victory.BestXpFactor;
			max += _xpSystem.BattleTime.Victory.BestXpFactor;
			max += _xpSystem.BreakPerformed.Victory.BestXpFactor;
			max += _xpSystem.DamageTaken.Victory.BestXpFactor;
			max += _xpSystem.LastAttackPerformed.Victory.BestXpFactor;
			max += _xpSystem.SpecialAttackPerformed.Victory.BestXpFactor;
			
			min = _xpSystem.VictoryXpBaseReductor;
			min += _xpSystem.DamageDealt.Victory.WorstXpFactor;
			min += _xpSystem.BattleTime.Victory.WorstXpFactor;
			min += _xpSystem.BreakPerformed.Victory.WorstXpFactor;
			min += _xpSystem.DamageTaken.Victory.WorstXpFactor;
			min += _xpSystem.LastAttackPerformed.Victory.WorstXpFactor;
			min += _xpSystem.SpecialAttackPerformed.Victory.WorstXpFactor;
		}
		else
		{
			max = _xpSystem.DefeatXpBaseReductor;
			max += _xpSystem.DamageDealt.Defeat.BestXpFactor;
			max += _xpSystem.BattleTime.Defeat.BestXpFactor;
			max += _xpSystem.BreakPerformed.Defeat.BestXpFactor;
			max += _xpSystem.DamageTaken.Defeat.BestXpFactor;
			max += _xpSystem.LastAttackPerformed.Defeat.BestXpFactor;
			max += _xpSystem.SpecialAttackPerformed.Defeat.BestXpFactor;
			
			min = _xpSystem.DefeatXpBaseReductor;
			min += _xpSystem.DamageDealt.Defeat.WorstXpFactor;
			min += _xpSystem.BattleTime.Defeat.WorstXpFactor;
			min += _xpSystem.BreakPerformed.Defeat.WorstXpFactor;
			min += _xpSystem.DamageTaken.Defeat.WorstXpFactor;
			min += _xpSystem.LastAttackPerformed.Defeat.WorstXpFactor;
			min += _xpSystem.SpecialAttackPerformed.Defeat.WorstXpFactor;
		}
	}
	
	public float GetCrowdFactor( bool victory )
	{
		float result = 0f;
		
		// Clamps so that overkill cannot push the share above 1: 1100 dealt against 1000 HP
		// becomes 1000/1000 = 1. The clamp also overwrites the stored counter.
		_damageDealt = Mathf.Min( _damageDealt, _totalEnemyHp );
		float damageDealtRatio = _damageDealt / _totalEnemyHp;
		result += GetRewardFactor( damageDealtRatio, _xpSystem.DamageDealt, victory );
		
		_damageTaken = Mathf.Min( _damageTaken, _totalPlayerHp );
		float damageTakenRatio = _damageTaken / _totalPlayerHp;
		result += GetRewardFactor( damageTakenRatio, _xpSystem.DamageTaken, victory );
		
		// With no attempts this is 0/0 = NaN, which fails the ratio >= 0 test in GetRewardFactor,
		// so the break term adds 0. For example, 5 of 7 gives about 0.714.
		float breaksRatio = _successfulBreaksPerformed / _breaksPerformed;
		result += GetRewardFactor( breaksRatio, _xpSystem.BreakPerformed, victory );
		
		// Not a ratio but seconds beyond BestValue, floored at 0. With BestValue 30, WorstValue 90
		// and 45 seconds, the excess is 15, and the counter path gives 1 - 15/60 = 0.75.
		float battleTimeRatio = _totalBattleTime - _xpSystem.BattleTime.BestValue;
		battleTimeRatio = Mathf.Max( battleTimeRatio, 0f );
		result += GetRewardFactor( battleTimeRatio, _xpSystem.BattleTime, victory );
		
		result += GetRewardFactor( _lastAttackPerfomed, _xpSystem.LastAttackPerformed, victory );
		result += GetRewardFactor( _specialAttacksPerformed, _xpSystem.SpecialAttackPerformed, victory );
		
		return result;
	}
	
	public float GetBaseFactor( bool victory )
	{
		float result = 0f;
		
		if ( victory )
		{
			result = _xpSystem.VictoryXpBaseReductor;
		}
		else
		{
			result = _xpSystem.DefeatXpBaseReductor;
		}
		
		return result;
	}
	
	public void DamageTaken( float dmg )
	{
		// Unbounded here; GetCrowdFactor clamps the total to the HP total.
		_damageTaken += dmg;
	}
	
	public void DamageDealt( float dmg )
	{
		_damageDealt += dmg;
	}
	
	/// <summary>
	/// Adds up the given size on each call, so repeated finishers build a total rather than a
	/// count.
	/// </summary>
	public void LastAttackPerformed( int size )
	{
		_lastAttackPerfomed += size;
	}
	
	/// <summary>
	/// Adds the level rather than 1, so a level-3 special counts as 3.
	/// </summary>
	public void SpecialAttacksPerfomed( int level )
	{
		_specialAttacksPerformed += level;
	}
	
	public void BreakPerformed( bool successful )
	{
		// Every attempt counts toward the denominator of breaksRatio; only successful ones count
		// toward the numerator.
		_breaksPerformed++;
		
		if ( successful )
		{
			_successfulBreaksPerformed++;
		}
	}
	
	public void Update()
	{
		// Requires Init to have set _combatTime, or this throws NullReferenceException.
		_totalBattleTime += _combatTime.RealDeltaTime;
	}
	
	private float GetRewardFactor( float ratio, PlayerXpData.StatisticCounter stats, bool victory )
	{
		float xpMax, xpMin;
		
		if ( victory )
		{
			xpMax = stats.Victory.BestXpFactor;
			xpMin = stats.Victory.WorstXpFactor;
		}
		else
		{
			xpMax = stats.Defeat.BestXpFactor;
			xpMin = stats.Defeat.WorstXpFactor;
		}
		
		// Divides by the best-worst span. When best is higher, larger values score higher; when
		// worst is higher, the result is inverted so that smaller values score higher.
		float dataDelta = Mathf.Abs( stats.BestValue - stats.WorstValue );
		float xpDelta = Mathf.Abs( xpMax - xpMin );
		
		if ( stats.BestValue > stats.WorstValue )
		{
			ratio /= dataDelta;
		}
		else if ( stats.WorstValue > stats.BestValue )
		{
			ratio = 1f - ratio / dataDelta;
		}
		else
		{
			Debug.LogWarning( "XP System: BestValue and WostValue can't have the same value!" );
			return 0f;
		}
		
		float result = 0f;
		
		if ( ratio >= 0f )
		{
			// A linear map clamped only at xpMax; a negative normalized value yields 0, not xpMin.
			// For example, 0.75 with XP factors 2 and 10 gives 0.75*8+2 = 8.
			result = ratio * xpDelta + xpMin;
			result = Mathf.Min( result, xpMax );
		}
		
		return result;
	}
	
	private float GetRewardFactor( float ratio, PlayerXpData.StatisticFactor stats, bool victory )
	{
		float xpMax, xpMin;
		
		if ( victory )
		{
			xpMax = stats.Victory.BestXpFactor;
			xpMin = stats.Victory.WorstXpFactor;
		}
		else
		{
			xpMax = stats.Defeat.BestXpFactor;
			xpMin = stats.Defeat.WorstXpFactor;
		}
		
		float dataDelta = Mathf.Abs( stats.BestFactor - stats.WorstFactor );
		float xpDelta = Mathf.Abs( xpMax - xpMin );
		
		// Same scheme as the counter overload, but multiplies by the span because the ratio is
		// already a 0–1 share.
		if ( stats.BestFactor > stats.WorstFactor )
		{
			ratio *= dataDelta;
		}
		else if ( stats.WorstFactor > stats.BestFactor )
		{
			ratio = 1f - ratio * dataDelta;
		}
		else
		{
			Debug.LogWarning( "XP System: BestFactor and WostFactor can't have the same value!" );
			return 0f;
		}
		
		float result = 0f;
		
		if ( ratio >= 0f )
		{
			result = ratio * xpDelta + xpMin;
			result = Mathf.Min( result, xpMax );
		}
		
		return result;
	}
	
	private void InjectValues()
	{
		float maxReward, minReward;
		GetMinMaxCrowdFactor( false, out minReward, out maxReward );
		Debug.Log( "MAX:" + maxReward + " MIN:" + minReward );
		
		_totalBattleTime = 45f;
		_damageDealt = 1100f;
		_damageTaken = 1550f;
		_lastAttackPerfomed = 7f;
		_specialAttacksPerformed = 10f;
		_breaksPerformed = 7f;
		_successfulBreaksPerformed = 5f;
	
		Debug.Log( "Total Reward Factor: " + GetCrowdFactor( true ) );
	}
}
