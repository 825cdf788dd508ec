using UnityEngine;

/// <summary>
/// This object defines the conversion of stats to stat points
/// </summary>
[System.Serializable]
public class PlayerStatsProportion
{
    /// <summary>
    /// Represents the hit points we will add to the player's HP when a player
    /// invests one stat point in HP
    /// </summary>
    public int _hp = 50;
    /// <summary>
    /// This attribute represents the attack gain when the player invests only
    /// one stat point in attack
    /// </summary>
    public int _attackPower = 1;
    /// <summary>
    /// This attribute represents the stamina gain when the player invests only
    /// one stat point in stamina
    /// </summary>
    public int _stamina = 2;

    /// <summary>
    /// Example: with the default of 1, investing 3 points in attack adds 3 attack.
    /// </summary>
    public int AttackPower
    {
        get { return _attackPower; }
    }

    /// <summary>
    /// Example: with the default of 50, investing 2 points in HP adds 100 hit points.
    /// </summary>
    public int Hp
    {
        get { return _hp; }
    }

    /// <summary>
    /// Example: with the default of 2, investing 3 points in stamina adds 6 stamina.
    /// </summary>
    public int Stamina
    {
        get { return _stamina; }
    }
}
