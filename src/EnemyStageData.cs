/*
 * Asset listing stage combos with common, uncommon and rare weights.
 */
using UnityEngine;

public class EnemyStageData : ScriptableObject
{
	public EnemyComboData[] StageCombos;
	public float CommonComboProbability = 0.6f;
	public float UncommonComboProbability = 0.3f;
	public float RareComboProbability = 0.1f;
}
