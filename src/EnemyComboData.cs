/*
 * Asset pairing a combo type with an array of difficulty-interpolated attacks.
 */
using UnityEngine;

public class EnemyComboData : ScriptableObject
{
	public CombatEnums.EnemyComboType ComboType = CombatEnums.EnemyComboType.ComboType1;
	public EnemyAttackInterpolatorData[] ComboAttacks;
}
