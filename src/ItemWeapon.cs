/*
 * Weapon item whose type, attack, critical chance factor and vorpal flag are set in the inspector
 * and exposed read-only. Its score is the preset _itemScore when positive, otherwise attack times
 * the weapon stat-to-power factor.
 */
using UnityEngine;

public class ItemWeapon : ItemEquippable
{
    public enum WeaponTypes
    {
        Sword,
        Mace,
        Axe
    }

    public WeaponTypes _weaponType;
    public int _attack;
    public float _criticalAttackChanceFactor;
    public bool _vorpal;

    public WeaponTypes WeaponType
    {
        get { return _weaponType; }
    }

    public int Attack
    {
        get { return _attack; }
    }

    public float CriticalAttackChanceFactor
    {
        get { return _criticalAttackChanceFactor; }
    }

    public bool Vorpal
    {
        get { return _vorpal; }
    }

    public override float GetScore()
    {
        if (_itemScore > 0)
        {
            return _itemScore;
        }
        // For example, _attack 12 with a Weapon factor of 2 gives a score of 24.
        return _attack * _statToPower.Weapon;
    }
}
