/*
 * Serializable holder for the four equipped slots: armor, helmet, weapon and shield. Each property
 * is a plain get and set over its public field, so writing either one changes the same value.
 */
using UnityEngine;

/// <summary>
/// This object represents a player equipment.
/// </summary>
[System.Serializable]
public class PlayerEquipment
{
    public ItemArmor _armor;
    public ItemHelmet _helmet;
    public ItemWeapon _weapon;
    public ItemShield _shield;

    public ItemArmor Armor
    {
        get { return _armor; }
        set { _armor = value; }
    }

    public ItemHelmet Helmet
    {
        get { return _helmet; }
        set { _helmet = value; }
    }

    public ItemShield Shield
    {
        get { return _shield; }
        set { _shield = value; }
    }

    public ItemWeapon Weapon
    {
        get { return _weapon; }
        set { _weapon = value; }
    }
}
