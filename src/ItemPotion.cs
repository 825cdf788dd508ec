/*
 * Potion definition built on ItemData: public fields hold its type, restore factors, attack bonus
 * and cooldown, shown through read-only properties, with Used the only property that has a setter.
 */
using UnityEngine;

public class ItemPotion  : ItemData {
	
	public PlayerPotionSystem.PotionTypes _type;
	public float _hitPointsFactor;
	public float _staminaFactor;
	public int _attack;
	public float _cooldown;
	/// <summary>
	/// PlayerPotionSystem counts potions through ItemInventory.Amount, not this field.
	/// </summary>
	public int _amount = 1;
	bool _used = false;
	
	#region Getters & Setter
	public PlayerPotionSystem.PotionTypes Type{
		get {
			return this._type;
		}
	}
	
	
	public int Amount {
		get {
			return this._amount;
		}
	}
	
	public float HitPointsFactor {
		get {
			return this._hitPointsFactor;
		}
	}
	
	public float StaminaFactor {
		get {
			return this._staminaFactor;
		}
	}

    public int Attack
    {
        get
        {
            return this._attack;
        }
    }

    public float Cooldown
    {
        get
        {
            return this._cooldown;
        }
    }
	
	public bool Used
	{
		get
		{
			return this._used;
		}
		set
		{
			_used = value;
		}
	}
	
	#endregion
}
