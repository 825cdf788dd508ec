/*
 * Base type for helmets, armor, shields and weapons. It resolves its model asset by reference or
 * by id and maps each subclass to an EquipType slot.
 */
using UnityEngine;

public class ItemEquippable : ItemData
{
    public enum EquipType
    {
        Helmet	= 0,
		Armor	= 1,
		Shield	= 2,
		Weapon	= 3,
        NONE    = 4
    }
	
	public new GameObject AssetPath
	{
		// "new" hides the base AssetPath, so only a reference typed as ItemEquippable resolves
		// through this getter.
		get { return AssetId.Resolve<GameObject>(_assetPath, _assetPathId); }
	}

    [Late] public GameObject _assetPath;
    [HideInInspector] public string _assetPathId;

    public int _itemScore;
    
    protected static StatToPowerTable _statToPower;
	public static StatToPowerTable StatToPower
	{
		// Only a setter is exposed; subclasses read the shared table through the protected static
		// field.
		set { _statToPower = value; }
	}

    public virtual float GetScore()
    {
        return 0f;
    }
    
    /// <summary>
    /// The subclasses are tested in order; null or any other type gives NONE.
    /// </summary>
    public static EquipType GetEquipType(ItemEquippable item)
    {
        if (item is ItemHelmet)
        {
            return EquipType.Helmet;
        }
        else if (item is ItemArmor)
        {
            return EquipType.Armor;
        }
        else if (item is ItemShield)
        {
            return EquipType.Shield;
        }
        else if (item is ItemWeapon)
        {
            return EquipType.Weapon;
        }
        return EquipType.NONE;
    }
	
}
