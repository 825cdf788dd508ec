/// <summary>
/// The camera moves the fighters ask for.
/// </summary>
public interface ICombatCamera
{
	/// <summary>
	/// Every call takes a preset of the matching camera behaviour class, so an implementer depends
	/// on all six behaviour types named here; attack and dodge also pass an angle, and attack
	/// passes a direction.
	/// </summary>
	void ExecuteIdle(IdleCameraBehaviour.IdleConfig id);

	void ExecuteAttack(float angle, CombatEnums.Direction direction, AttackCameraBehaviour.AttackConfig id);

	void ExecuteShake(ShakeCameraBehaviour.ShakeConfig id);

	void ExecuteDodge(float angle, DodgeCameraBehaviour.DodgeConfig id);

	void ExecuteDodgeBack();

	void ExecuteDamage(DamageCameraBehaiour.DamageConfig id);

	void ExecuteSpecial(SpecialAttackCameraBehaviour.SpecialAttackConfig id);

	void ExecuteSpecialStop();
}
