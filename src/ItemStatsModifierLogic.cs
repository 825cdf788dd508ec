/*
 * Applies a stats-modifier item to a profile by adding its stamina, HP, attack and skill points,
 * then calling RespecStatPoints when RespecPoints is true.
 */
using UnityEngine;

public class ItemStatsModifierLogic
{
	public void Use(ItemStatsModifier itemStatsModifier, PlayerProfile playerProfile)
	{
		playerProfile.AddPointsStamina(itemStatsModifier.Stamina);
		playerProfile.AddPointsHP(itemStatsModifier.HitPoints);
		playerProfile.AddPointsAttack(itemStatsModifier.Attack);
		playerProfile.AddPointsStatPoints(itemStatsModifier.SkillPoints);
		if(itemStatsModifier.RespecPoints)
		{
			playerProfile.RespecStatPoints();
		}
	}
}
