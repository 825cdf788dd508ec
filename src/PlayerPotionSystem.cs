/*
 * Manages health, attack and stamina potions for a player: SetUpPotionSystem copies each potion's
 * benefit and cooldown from the profile's item data and starts every timer full, UsePotion checks
 * stock and cooldown, takes one from the count and the inventory, restarts that timer and returns
 * the benefit, and UpdatePotionTimmers advances the timers each frame. Timers start paused, so
 * SetPausePotions(false) is needed before cooldowns run. Tutorial mode skips the stock and
 * cooldown checks and consumes nothing. SetUpPotionSystem must run before the quantity properties
 * or UsePotion, which read the items it assigns.
 */
using UnityEngine;

public class PlayerPotionSystem {
	
	/// <summary>
	/// UsePotion has no case for None, so it returns 0 for it.
	/// </summary>
	public enum PotionTypes {
    	Health,
		AttackPowerBuff,
		StaminaBuff,
		None
   }
	
	bool _tutorialOn;
	float _potionBlinkTime;

	// Health
	float _healthPotionMaxTimmer;
	float _attackPowerPotionMaxTimmer;
	/// <summary>
	/// UsePotion clears these when a potion is taken; only callers set them back to true through
	/// the properties.
	/// </summary>
	bool _healthPotionReseted;
	bool _attackPowerPotionReseted;
	bool _staminaPotionReseted;
	
    // Attack
    bool _attackPowerPotionStartUsed = false;
	
    // Stamina
	float _staminaPotionMaxTimmer;
	/// <summary>
	/// Copied from the item's Used flag at setup; while true, UsePotion grants the buff without
	/// lowering the count or the inventory.
	/// </summary>
	bool _staminaPotionStartUsed = false;
	
	PlayerInventory _playerInventory;
	ItemInventory _itemHealthPotion = null;
	ItemInventory _itemAttackPotion = null;
	ItemInventory _itemStaminaPotion = null;
	float _healthPotionBenefit = 0;
	float _attackPowerPotionBenefit = 0;
	float _staminaPotionBenefit = 0;
	
	/// <summary>
	/// These count up from 0 after a use; a potion is ready once its timer reaches its max.
	/// </summary>
	float _healthPotionCurrentTimmer = 0;
	float _attackPowerPotionCurrentTimmer = 0;
	float _staminaPotionCurrentTimmer = 0;
	bool _pausePotions = true;
	
	#region Getters & Setter
	
	public bool TutorialOn {
		get {
			return _tutorialOn;
		}
		set {
			_tutorialOn = value;
		}
	}
	
	public float PotionBlinkTime {
		get {
			return _potionBlinkTime;
		}
		set {
			_potionBlinkTime = value;
		}
	}

	public float HealthMaxTimmer {
		get {
			return _healthPotionMaxTimmer;
		}
		set {
			_healthPotionMaxTimmer = value;
		}
	}
	
	public float AttackPowerMaxTimmer {
		get {
			return _attackPowerPotionMaxTimmer;
		}
		set {
			_attackPowerPotionMaxTimmer = value;
		}
	}
	
	public float StaminaMaxTimmer {
		get {
			return _staminaPotionMaxTimmer;
		}
		set {
			_staminaPotionMaxTimmer = value;
		}
	}
	
	public bool HealthPotionReseted {
		get {
			return _healthPotionReseted;
		}
		set {
			_healthPotionReseted = value;
		}
	}
	
	public bool AttackPowerPotionReseted {
		get {
			return _attackPowerPotionReseted;
		}
		set {
			_attackPowerPotionReseted = value;
		}
	}
	
	public bool  StaminaPotionReseted {
		get {
			return _staminaPotionReseted;
		}
		set {
			_staminaPotionReseted = value;
		}
	}
	
	/// <summary>
	/// Throws NullReferenceException before SetUpPotionSystem has assigned the items.
	/// </summary>
	public int HealthPotionQuantity {
		get {
			return _itemHealthPotion.Amount;
		}
		set {
			_itemHealthPotion.Amount = value;
		}
	}
	
	public int AttackPowerPotionQuantity {
		get {
			return _itemAttackPotion.Amount;
		}
		set {
			_itemAttackPotion.Amount = value;
		}
	}

	public int StaminaPotionQuantity {
		get {
			return _itemStaminaPotion.Amount;
		}
		set {
			_itemStaminaPotion.Amount = value;
		}
	}
	
	public float HealthPotionBenefit {
		get {
			return _healthPotionBenefit;
		}
		set {
			_healthPotionBenefit = value;
		}
	}
	
	public float AttackPowerPotionBenefit {
		get {
			return _attackPowerPotionBenefit;
		}
		set {
			_attackPowerPotionBenefit = value;
		}
	}
	
	public float StaminaPotionBenefit {
		get {
			return _staminaPotionBenefit;
		}
		set {
			_staminaPotionBenefit = value;
		}
	}
	
	public float HealthPotionCurrentTimmer {
		get {
			return _healthPotionCurrentTimmer;
		}
		set {
			_healthPotionCurrentTimmer = value;
		}
	}

	public float AttackPowerPotionCurrentTimmer {
		get {
			return _attackPowerPotionCurrentTimmer;
		}
		set {
			_attackPowerPotionCurrentTimmer = value;
		}
	}
	
	public bool AttackPowerPotionStartUsed {
		get {
			return _attackPowerPotionStartUsed;
		}
		set {
			_attackPowerPotionStartUsed = value;
		}
	}

	public float StaminaPotionCurrentTimmer {
		get {
			return _staminaPotionCurrentTimmer;
		}
		set {
			_staminaPotionCurrentTimmer = value;
		}
	}
	
	public bool  StaminaPotionStartUsed {
		get {
			return _staminaPotionStartUsed;
		}
		set {
			_staminaPotionStartUsed = value;
		}
	}
	
	#endregion
	
	public void SetPausePotions (bool pause){
		_pausePotions = pause;
	}
	
	public void SetUpPotionSystem(PlayerProfile playerProfile)
	{
		// Each ItemData must be an ItemPotion, or the casts below throw InvalidCastException.
		_playerInventory = playerProfile.PlayerInventory;
		_itemHealthPotion = playerProfile.PlayerConfig.ItemHealthPotion;
		_itemStaminaPotion = playerProfile.PlayerConfig.ItemStaminaPotion;
		_itemAttackPotion = playerProfile.PlayerConfig.ItemAttackPotion;
		
		// Health Potion
		_healthPotionBenefit 		= ((ItemPotion)_itemHealthPotion.ItemData).HitPointsFactor;
		_healthPotionMaxTimmer 		= ((ItemPotion)_itemHealthPotion.ItemData).Cooldown; 
			
		// Attack Potion
		_attackPowerPotionBenefit 	= ((ItemPotion)_itemAttackPotion.ItemData).Attack;
		_attackPowerPotionMaxTimmer	= ((ItemPotion)_itemAttackPotion.ItemData).Cooldown;
		_attackPowerPotionStartUsed	= ((ItemPotion)_itemAttackPotion.ItemData).Used;
		
		// Stamina Potion
		_staminaPotionBenefit = ((ItemPotion)_itemStaminaPotion.ItemData).StaminaFactor;
		_staminaPotionMaxTimmer	= ((ItemPotion)_itemStaminaPotion.ItemData).Cooldown;
		_staminaPotionStartUsed	= ((ItemPotion)_itemStaminaPotion.ItemData).Used;
		
		// Starting full makes the first use pass the cooldown check: with a 30 s cooldown, 30 >=
		// 30.
		_healthPotionCurrentTimmer = _healthPotionMaxTimmer;
		_attackPowerPotionCurrentTimmer = _attackPowerPotionMaxTimmer;
		_staminaPotionCurrentTimmer = _staminaPotionMaxTimmer;
	}
	
	/// <summary>
	/// Clears the Used marks on the attack and stamina items and the copies held here, so later
	/// uses consume stock again.
	/// </summary>
	public void Reset()
	{
		((ItemPotion)_itemStaminaPotion.ItemData).Used = false;
		((ItemPotion)_itemAttackPotion.ItemData).Used = false;
		_attackPowerPotionStartUsed = false;
		_staminaPotionStartUsed = false;
	}
	
	/// <summary>
	/// Returns false for every type; cooldowns are enforced inside UsePotion.
	/// </summary>
	public bool IsInCoolDown(PotionTypes type)
	{
		return false;
	}
	
	/// <summary>
	/// Returns the potion's benefit when it is granted and 0 when refused.
	/// </summary>
	public float UsePotion(PotionTypes type, bool startUsed = false)
	{
		float returnValue = 0;
		switch(type)
		{
			case PotionTypes.Health:
				if ( (HealthPotionQuantity > 0 && _healthPotionCurrentTimmer >= _healthPotionMaxTimmer) || _tutorialOn )
				{
					if (!_tutorialOn)
					{
						HealthPotionQuantity--;
						_playerInventory.ConsumeItemHealthPotion();
					}
					returnValue = _healthPotionBenefit;
					// Restarting at 0 means the next health potion needs HealthMaxTimmer seconds
					// of unpaused updates.
					_healthPotionCurrentTimmer = 0f;
					_healthPotionReseted = false;
				} 
	        	break;
			case PotionTypes.AttackPowerBuff:
				// && binds tighter than ||, so this reads ((stock > 0 or startUsed) and ready) or
				// tutorial. Example: stock 0, startUsed true, timer 12 of max 10 grants the buff.
				if ((AttackPowerPotionQuantity > 0 || startUsed)  && _attackPowerPotionCurrentTimmer >= _attackPowerPotionMaxTimmer || _tutorialOn)
				{
					if (!_tutorialOn)
					{
						// A potion already marked as used was taken from the stock when drunk, so
						// neither the count nor the inventory item is consumed again.
						if (!_attackPowerPotionStartUsed)
						{
							AttackPowerPotionQuantity--;
							_playerInventory.ConsumeItemAttackPotion();
						}
					}
					returnValue = _attackPowerPotionBenefit;
					_attackPowerPotionCurrentTimmer = 0f;
					_attackPowerPotionReseted = false;
				}
	        	break;
			case PotionTypes.StaminaBuff:
				// Same grouping as the attack case; tutorial mode grants the buff even with no
				// stock.
				if ((StaminaPotionQuantity > 0 || startUsed)  && _staminaPotionCurrentTimmer >= _staminaPotionMaxTimmer || _tutorialOn)
				{
					// As with the attack potion, the inventory is consumed only together with the
					// count.
					if (!_tutorialOn && !_staminaPotionStartUsed)
					{
						StaminaPotionQuantity--;
						_playerInventory.ConsumeItemStaminaPotion();
					}
					returnValue = _staminaPotionBenefit;
					_staminaPotionCurrentTimmer = 0f;
					_staminaPotionReseted = false;
				}
	        	break;
		}
		
        return returnValue;
    }         
	
	public void UpdatePotionTimmers()
	{
		if(!_pausePotions)
		{
			// All three timers advance together and keep growing past their max, which the >=
			// checks still accept.
			_healthPotionCurrentTimmer		+= Time.deltaTime;
			_attackPowerPotionCurrentTimmer	+= Time.deltaTime;
			_staminaPotionCurrentTimmer		+= Time.deltaTime;
		}
	}

}
