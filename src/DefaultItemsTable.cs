/*
 * Asset naming the armor, helmet, shield and weapon a new player starts with. Each slot pairs a
 * [Late] item reference with a hidden id string, and its property hands both to AssetId.Resolve,
 * which returns the item that the getter reports.
 */
using UnityEngine;

/// <summary>
/// This object defines a default set of equipment when a player is created.
/// </summary>
public class DefaultItemsTable : ScriptableObject
{
    [Late] public ItemArmor _armor;
    [HideInInspector] public string _armorId;

    [Late] public ItemHelmet _helmet;
    [HideInInspector] public string _helmetId;

    [Late] public ItemShield _shield;
    [HideInInspector] public string _shieldId;

    [Late] public ItemWeapon _weapon;
    [HideInInspector] public string _weaponId;

    public ItemArmor Armor
    {
        get { return AssetId.Resolve(_armor, _armorId); }
    }

    public ItemHelmet Helmet
    {
        get { return AssetId.Resolve(_helmet, _helmetId); }
    }

    public ItemShield Shield
    {
        get { return AssetId.Resolve(_shield, _shieldId); }
    }

    public ItemWeapon Weapon
    {
        get { return AssetId.Resolve(_weapon, _weaponId); }
    }
}
