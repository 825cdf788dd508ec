/// <summary>
/// The enums the fight shares between the player, the enemy, the camera and the HUD.
/// </summary>
namespace CombatEnums
{
	public enum AnimStages { None, Preparation, Execution, Overshoot, Blend, Start, Finished }

	public enum AttackedResult { None, Hit, Miss, Block, Dodge, Damage, Scratch, ParrySuccess, ParryFail }

	public enum AttackType { NoAttack, Weak, Strong }

	/// <summary>
	/// Has no None member, so an unset Buttons field reads as Left, value 0.
	/// </summary>
	public enum Buttons { Left, Right, Block, Pause, SpecialAttack, PotionMenu, PotionHealthButton, PotionAttackPowerButton, PotionStaminaButton }

	/// <summary>
	/// Up to UpLeft are 1 to 8 in clockwise order, so stepping one member on turns a direction 45
	/// degrees clockwise, with UpLeft wrapping back to Up.
	/// </summary>
	public enum Direction { None, Up, UpRight, Right, DownRight, Down, DownLeft, Left, UpLeft }

	public enum DodgeDirection { None, Left, Right }

	/// <summary>
	/// No None here either: a default EnemyComboType is ComboType1.
	/// </summary>
	public enum EnemyComboType { ComboType1, Common, Uncommon, Rare }

	public enum FightStyles { DualWeapon, PoleArm, WeaponAndShield }

	public enum PlayerScreenPosition { None, Left, Center, Right }

	public enum SpecialAttackFx { Slash, Sparkle }

	public enum SpecialAttackType { None, Damage, Stun, StunAndDamage }

	public enum SpecialCameraPosition { Center, Left, Right }

	public enum VulnerableCause { None, Block, Dodge, Parry, SpecialAttack }
}
