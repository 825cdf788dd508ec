using UnityEngine;

/// <summary>
/// This object defines the initial stats for a player and also the stats progression
/// through leveling up.
/// </summary>
public class PlayerStatsTable : ScriptableObject
{
    /// <summary>
    /// Stats a new player starts with, before any stat points are spent.
    /// </summary>
    public PlayerConfig.PlayerStats _initialStats;
    public StatToPowerTable _statToPower;
    /// <summary>
    /// How much each invested stat point adds; see PlayerStatsProportion.
    /// </summary>
    public PlayerStatsProportion _statsProportion;

    public PlayerConfig.PlayerStats InitialStats
    {
        get { return _initialStats; }
    }

    public PlayerStatsProportion StatsProportion
    {
        get { return _statsProportion; }
    }

    public StatToPowerTable StatToPower
    {
        get { return _statToPower; }
    }
}
