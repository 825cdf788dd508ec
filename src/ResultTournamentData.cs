/// <summary>
/// Carries two settable reward amounts, ScReward and XpReward, for a tournament result.
/// </summary>
public class ResultTournamentData
{
    public int ScReward
    {
        get;
        set;
    }

    public int XpReward
    {
        get;
        set;
    }
}
