/// <summary>
/// One enemy strike as the player receives it; filled by EnemyStateAttack.GetCurrentAttackData.
/// AttackPower already includes the enemy's AdditionalDamage.
/// </summary>
public class EnemyAttack
{
	public CombatEnums.AttackType AttackType = CombatEnums.AttackType.NoAttack;
	public CombatEnums.Direction AttackDir = CombatEnums.Direction.None;
	public float AttackPower = 0f;
	public float StaminaDrain = 0f;
	public bool PlayerCanBlock = false;
	public bool PlayerCanDodge = false;
	public bool PlayerCanParry = false;
	public bool PlayerCanMiss = false;
	public bool EnemyLastAttack = false;
}
