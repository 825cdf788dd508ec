/*
 * Gathers the outcome of a victory: current XP and Sc, base rewards with equipment, crowd and fan
 * bonuses, an item reward, crowd performance, the tournament result, the player profile and a
 * level-up callback.
 */
using UnityEngine;

public class ResultVictoryData
{
    public int CurrentXp
    {
        get;
        set;
    }

    public int CurrentSc
    {
        get;
        set;
    }
    
    public int BaseSoftCurrencyReward { get; set; }

    public int BaseXpReward { get; set; }

    public int EquipmentXpBonus { get; set; }

    public int EquipmentSoftCurrencyBonus { get; set; }

    public int CrowdXpBonus { get; set; }

    public int CrowdSoftCurrencyBonus { get; set; }


    public int FansXpBonus { get; set; }

    public int FansSoftCurrencyBonus { get; set; }


    
    public ItemData ItemReward { get; set; }

    public float CrowdPerformance { get; set; }

    public ResultTournamentData ResultTournament { get; set; }

    public PlayerProfile Profile
    {
        get;
        set;
    }

    /// <summary>
    /// Null until a caller assigns it.
    /// </summary>
    public System.Action LevelUpEvent
    {
        get;
        set;
    }
}
