/*
 * Collects XP and Sc amounts from crowd, fans, base and bonus sources, along with a crowd
 * performance factor.
 */
using UnityEngine;

public class RewardInfo
{
    public float CrowdPerformanceFactor
    {
        get;
        set;
    }

    public int CrowdXp
    {
        get;
        set;
    }

    public int CrowdSc
    {
        get;
        set;
    }

    public int FansXp
    {
        get;
        set;
    }

    public int FansSc
    {
        get;
        set;
    }

    public int BaseXp
    {
        get;
        set;
    }

    public int BaseSc
    {
        get;
        set;
    }

    public int BonusXp
    {
        get;
        set;
    }

    public int BonusSc
    {
        get;
        set;
    }

    /// <summary>
    /// Sums only the crowd, base and bonus values; FansXp and FansSc do not enter either total.
    /// Example: 10 + 50 + 5 gives 65.
    /// </summary>
    public int TotalXp
    {
        get { return CrowdXp + BaseXp + BonusXp; }
    }
    public int TotalSc
    {
        get { return CrowdSc + BaseSc + BonusSc; }
    }
}
