using UnityEngine;

/// <summary>
/// The rest of LeagueManager: a new game's progress and reading back the unfinished tournament
/// that Save writes.
/// </summary>
public partial class LeagueManager
{
    /// <summary>
    /// A new game has played no combat yet, is in the first tournament (Start's fallback, here
    /// already, so the launch's save in GameManager's Awake has one) and finds locked every
    /// tournament whose data locks it for a first play; a save read later overrides all three.
    /// </summary>
    void Awake()
    {
        _combatPlayedKeys = new SaveObject();
        _currentTournament = _leagues[0].TournamentSets[0].Tournaments[0];
        foreach (LeagueData league in _leagues)
        {
            foreach (LeagueData.TournamentSet set in league.TournamentSets)
            {
                foreach (TournamentData tournament in set.Tournaments)
                {
                    tournament.Locked = tournament.FirstPlayLocked;
                }
            }
        }
    }

    /// <summary>
    /// Restores the current league, set, tournament, tier, invictus flag and the status of combat
    /// 0 of each tier. Fails on indexes outside the data or a tier count that does not match.
    /// </summary>
    private bool LoadUnfinishedTournament(SaveObject saveObject, SaveDocument document)
    {
        SaveArray combats = saveObject[SAVE_TAG_COMBATS] as SaveArray;
        int league = (int)saveObject[SAVE_TAG_CURRENT_LEAGUE];
        int set = (int)saveObject[SAVE_TAG_CURRENT_TOURNAMENT_SET];
        int tournament = (int)saveObject[SAVE_TAG_CURRENT_TOURNAMENT];

        if (combats == null || league < 0 || league >= _leagues.Length
            || set < 0 || set >= _leagues[league].TournamentSets.Length
            || tournament < 0 || tournament >= _leagues[league].TournamentSets[set].Tournaments.Length)
        {
            return false;
        }

        TournamentData current = _leagues[league].TournamentSets[set].Tournaments[tournament];
        int tier = (int)saveObject[SAVE_TAG_CURRENT_TIER];
        if (combats.Count != current.Tiers.Length || tier < 0 || tier >= current.Tiers.Length)
        {
            return false;
        }

        _unfinishedTournament = (bool)saveObject[SAVE_TAG_UNFINISHED_TOURNAMENT];
        _currentLeagueIndex = league;
        _currentTournamentSetIndex = set;
        _currentTournamentIndex = tournament;
        _currentTierIndex = tier;
        _currentInvictus = (bool)saveObject[SAVE_TAG_CURRENT_INVICTUS];
        _currentTournament = current;

        for (int i = 0; i < combats.Count; i++)
        {
            _currentTournament.Tiers[i].Combats[0].Status = (TournamentData.CombatData.CombatStatus)(int)combats[i];
        }
        return true;
    }
}
