using UnityEngine;

/// <summary>
/// This object defines a table that defines bonuses for each weapon, when
/// a fan have the same weapon equipped.
/// </summary>
public class FansBonusTable : ScriptableObject
{
    /// <summary>
    /// Exposed read-only through Table. Entries are edited in the inspector.
    /// </summary>
    public FansBonus[] _table;

    public FansBonus[] Table { get { return _table; } }
}
