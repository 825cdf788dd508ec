/// <summary>
/// Player actions that InputController resolves from touches and HUD buttons.
/// </summary>
public interface IPlayerInput
{
	void HandleDodge(CombatEnums.DodgeDirection direction, bool pressed);
	void HandleBlock(bool pressed);
	void HandleSpecialAttack();
	void HandleGesture(Gesture.GestureData data);
	void HandlePotionMenu();
	void MenuPotionHandled(bool handled);
	void UseHealthPotion();
	void UseAttackPowerPotion(bool startUsed);
	void UseStaminaPotion(bool startUsed);
}
