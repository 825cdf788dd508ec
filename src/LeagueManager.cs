/*
 * Tracks the player's position in a league, tournament set, tournament, tier and combat hierarchy,
 * records combat results, unlocks tournaments in groups and saves progress. OnTournamentSelection
 * picks a tournament and resets its combats, and OnCombatSelected picks a combat. CombatVictory
 * and CombatDefeat then record outcomes; a victory moves to the next tier once the tier has no
 * open combat and ends the tournament after the last tier. Won, Invictus and Locked flags are
 * written straight onto the shared LeagueData objects. Save serialises those flags and the current
 * indices, and Load runs its loaders in order.
 */
using UnityEngine;

public partial class LeagueManager : MonoBehaviour
{
    /// <summary>
    /// Tournaments are paged and unlocked in groups of this size.
    /// </summary>
    private const int _tournamentGroupSize = 4;
    /// <summary>
    /// Keys of the entries Save writes into the SaveObject. LoadLeaguesInfo and LoadCombatPlayed
    /// read the Leagues and CombatPlayed entries back.
    /// </summary>
    private const string SAVE_TAG_UNFINISHED_TOURNAMENT = "TournamentUnfinished";
    private const string SAVE_TAG_CURRENT_LEAGUE = "CurrentLeague";
    private const string SAVE_TAG_CURRENT_TOURNAMENT_SET = "CurrentSet";
    private const string SAVE_TAG_CURRENT_TOURNAMENT = "CurrentTournament";
    private const string SAVE_TAG_CURRENT_TIER = "CurrentTier";
    private const string SAVE_TAG_CURRENT_INVICTUS = "CurrentInvictus";
    private const string SAVE_TAG_COMBATS = "Combats";
    private const string SAVE_TAG_LEAGUES = "Leagues";
    private const string SAVE_TAG_COMBAT_PLAYED = "CombatPlayed";

    /// <summary>
    /// Reward multipliers: _firstRewardFactor applies while a combat has no played record, and
    /// _decayRewardFactor applies once it has one (see GetRewardFactor).
    /// </summary>
    public RewardDecay _firstRewardFactor;
    public RewardDecay _decayRewardFactor;
    public LeagueData[] _leagues;

    private int _currentLeagueIndex = 0;
    private int _currentTournamentSetIndex = 0;
    private int _currentTournamentIndex = 0;
    private int _currentTierIndex = 0;
    private int _currentCombatIndex = 0;
    /// <summary>
    /// Starts true for each selected tournament and is cleared by any defeat. It decides whether
    /// the tournament is marked Invictus when it is won.
    /// </summary>
    private bool _currentInvictus = true;

    /// <summary>
    /// Set on tournament selection and cleared when the last tier is won or by
    /// ResetCurrentTournament. Save writes it.
    /// </summary>
    private bool _unfinishedTournament = false;
    private bool _tournamentEnd = false;
    private bool _leagueEnd = false;

    private TournamentData _currentTournament;

    /// <summary>
    /// Holds one entry per won combat, with the position string as both key and value.
    /// CombatVictory and GetRewardFactor index it directly, so it must be set from the save before
    /// either runs.
    /// </summary>
    private SaveObject _combatPlayedKeys = null;

    #region properties

    public int CurrentLeagueIndex
    {
        get
        {
            return _currentLeagueIndex;
        }
    }

    public int CurrentTournamentSetIndex
    {
        get
        {
            return _currentTournamentSetIndex;
        }
    }
 
    public int CurrentTournamentIndex
    {
        get
        {
            return _currentTournamentIndex;
        }
    }

    public int CurrentTierIndex
    {
        get
        {
            return _currentTierIndex;
        }
    }

    public int CurrentCombatIndex
    {
        get
        {
            return _currentCombatIndex;
        }
    }

    public int TournamentGroupSize
    {
        get
        {
            return _tournamentGroupSize;
        }
    }

    public bool CurrentInvictus
    {
        get
        {
            return _currentInvictus;
        }
    }

    public bool TournamentEnd
    {
        get
        {
            return _tournamentEnd;
        }
    }

    public bool LeagueEnd
    {
        get
        {
            return _leagueEnd;
        }
    }

    /// <summary>
    /// True only for tournament 0 of set 0 of league 0, whatever the tier or combat.
    /// </summary>
    public bool IsInTutorial
    {
        get
        {
            return (_currentLeagueIndex == 0 && _currentTournamentSetIndex == 0 && _currentTournamentIndex == 0);
        }
    }

    #endregion

    /// <summary>
    /// Falls back to league 0, set 0, tournament 0 when nothing has selected a tournament yet. This
    /// needs at least one league with such a tournament.
    /// </summary>
    void Start()
    {
        if (_currentTournament == null)
            _currentTournament = _leagues[0].TournamentSets[0].Tournaments[0];
    }

    #region generic functions

	public bool IsUnfinishedTournament()
	{
		return _unfinishedTournament;
	}

    public void ResetTournamentEnd()
    {
        _tournamentEnd = false;
    }

    /// <summary>
    /// Uses both current indices, so OnCombatSelected must have set a combat index that is valid
    /// for the current tier.
    /// </summary>
    public TournamentData.CombatData GetCombatData()
    {
        return _currentTournament.Tiers[_currentTierIndex].Combats[_currentCombatIndex];
    }

    public bool TournamentEnded()
    {
        return _tournamentEnd;
    }

    public bool LeagueEnded()
    {
        return _leagueEnd;
    }

    public LeagueData GetCurrentLeague()
    {
        return _leagues[_currentLeagueIndex];
    }

    public LeagueData.TournamentSet GetCurrentTournamentSet()
    {
        return _leagues[_currentLeagueIndex].TournamentSets[_currentTournamentSetIndex];
    }

    public TournamentData GetCurrentTournament()
    {
        return this._currentTournament;
    }

    public TournamentData.Tier GetCurrentTier()
    {
        return _currentTournament.Tiers[_currentTierIndex];
    }

    /// <summary>
    /// Sums the combat counts of all tiers; tiers of 3, 3 and 1 combats give 7.
    /// GoToTournamentCombat counts combats in the same tier order.
    /// </summary>
    public int GetCurrentTournamentTotalCombats()
    {
        int totalCombats = 0;
        
        for (int tierIndex = 0; tierIndex < this._currentTournament.Tiers.Length; tierIndex++)
        {
            totalCombats += this._currentTournament.Tiers[tierIndex].Combats.Length;
        }

        return totalCombats;
    }

    /// <summary>
    /// With a group size of 4, tournament index 5 gives 5/4 = 1.25, floored to group 1.
    /// </summary>
    public int GetCurrentTournamentGroupIndex()
    {
        float groupIndex = (float)_currentTournamentIndex / _tournamentGroupSize;

        return Mathf.FloorToInt(groupIndex);
    }

    /// <summary>
    /// Rounds up so a partial last group counts: 10 tournaments give 10/4 = 2.5, which becomes 3
    /// groups.
    /// </summary>
    public int GetCurrentTournamentTotalGroups()
    {
        float totalTournaments = GetCurrentTournamentSet().Tournaments.Length;

        float totalGroups = totalTournaments / _tournamentGroupSize;

        return Mathf.CeilToInt(totalGroups);
    }

    /// <summary>
    /// Returns null when the group index is past the last group. The last group may be shorter than
    /// the group size.
    /// </summary>
    public TournamentData[] GetCurrentTournamentGroup(int groupIndex)
    {
        if (groupIndex >= GetCurrentTournamentTotalGroups())
        {
            return null;
        }

        int startIndex = (groupIndex * _tournamentGroupSize);
        int endIndex = startIndex + _tournamentGroupSize;

        // Checking end index array bound
        int arraySize = 0;
        // Example with 10 tournaments and group 2: start is 8 and end is 12. The loop stops at
        // index 10, so arraySize is 2 and the result holds tournaments 8 and 9.
        for (int i = startIndex; i < endIndex; i++)
        {
            if (i < GetCurrentTournamentSet().Tournaments.Length)
            {
                arraySize++;
            }
            else
            {
                break;
            }
        }
        endIndex = startIndex + arraySize;

        int index = 0;
        TournamentData[] tournamentGroup = new TournamentData[arraySize];
        for (int i = startIndex; i < endIndex; i++)
        {
            tournamentGroup[index] = GetCurrentTournamentSet().Tournaments[i];
            index++;
        }

        return tournamentGroup;
    }

    public LeagueData[] GetLeagues()
    {
        return _leagues;
    }

    /// <summary>
    /// True only if every tournament in the set is Invictus. An empty set gives true.
    /// </summary>
    public bool GetTournamentSetInvictus(int leagueIndex, int tournamentSetIndex)
    {
        int tournamentsLength = _leagues[leagueIndex].TournamentSets[tournamentSetIndex].Tournaments.Length;
        for (int i = 0; i < tournamentsLength; i++)
        {
            if (!_leagues[leagueIndex].TournamentSets[tournamentSetIndex].Tournaments[i].Invictus)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True only if every tournament in the set is Won. An empty set gives true.
    /// </summary>
    public bool GetFinishedTournamentSet(int leagueIndex, int tournamentSetIndex)
    {
        int tournamentsLength = _leagues[leagueIndex].TournamentSets[tournamentSetIndex].Tournaments.Length;
        for (int i = 0; i < tournamentsLength; i++)
        {
           if (!_leagues[leagueIndex].TournamentSets[tournamentSetIndex].Tournaments[i].Won)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Reports tiers rather than combats: CurrentCombat holds the tier index and TotalCombats holds
    /// the tier count.
    /// </summary>
    public TournamentData.Progression GetTournamentProgression()
    {
        TournamentData.Progression progression = new TournamentData.Progression();
        progression.CurrentCombat = _currentTierIndex;
        progression.TotalCombats = _currentTournament.Tiers.Length;
        
        return progression;
    }

    /// <summary>
    /// Records the combat as played before anything else, so GetRewardFactor must be read before
    /// this call for the same combat. After it, the combat counts as a replay.
    /// </summary>
    public void CombatVictory(bool invictus)
    {
        // Encodes the league, set, tournament, tier and combat indices; league 0, set 1,
        // tournament 2, tier 0, combat 3 gives L0S1T2T0C3. VerifyCombatFirstPlay builds the same
        // string.
        string combatKey = string.Format("L{0}S{1}T{2}T{3}C{4}", _currentLeagueIndex, _currentTournamentSetIndex, _currentTournamentIndex, _currentTierIndex, _currentCombatIndex);
        _combatPlayedKeys[combatKey] = combatKey;

        if (invictus)
        {
            _currentTournament.Tiers[_currentTierIndex].Combats[_currentCombatIndex].Status = TournamentData.CombatData.CombatStatus.INVICTUS;
        }
        else
        {
            _currentTournament.Tiers[_currentTierIndex].Combats[_currentCombatIndex].Status = TournamentData.CombatData.CombatStatus.FINISHED;
        }

        // Both end flags are cleared on every victory. They are true only straight after the
        // victory that finished the tournament or league.
        _tournamentEnd = false;
        _leagueEnd = false;

        // NextTier is true only when no combat in the current tier is NONE or DEFEATED, meaning
        // the combat just won was the last open one.
        bool nextTier = NextTier();

        if (nextTier)
        {
            _currentTierIndex++;
            // Past the last tier, the tier index wraps to 0 and the tournament is marked Won.
            // Invictus is only ever set to true here, so a tournament won flawlessly before stays
            // Invictus after a later flawed win.
            if (_currentTierIndex >= _currentTournament.Tiers.Length)
            {
                _currentTierIndex = 0;
                this._tournamentEnd = true;
                _unfinishedTournament = false;

                _currentTournament.Won = true;

                if (_currentInvictus)
                {
                    _currentTournament.Invictus = _currentInvictus;
                }

                VerifyTournamentUnlock();

                // The league ends once every tournament in sets 0 and 1 is won. The league must
                // have at least two sets.
                if (GetFinishedTournamentSet(_currentLeagueIndex, 0) && GetFinishedTournamentSet(_currentLeagueIndex, 1))
                {
                    _leagueEnd = true;
                }
            }
            else
            {
                // Otherwise the tier just reached has all its combat statuses reset to NONE.
                SetupNextTier();
            }
        }
    }

    /// <summary>
    /// True unless the value stored under this combat's key equals the key, which CombatVictory
    /// writes on a win.
    /// </summary>
    private bool VerifyCombatFirstPlay()
    {
        string combatKey = string.Format("L{0}S{1}T{2}T{3}C{4}", _currentLeagueIndex, _currentTournamentSetIndex, _currentTournamentIndex, _currentTierIndex, _currentCombatIndex);
        string combatPlayed = (string)(_combatPlayedKeys[combatKey]);
        return combatPlayed != combatKey;
    }

    /// <summary>
    /// Runs after the current tournament is won and does nothing for the set's last tournament.
    /// Winning a group's first tournament (index divisible by 4) unlocks the whole group, so
    /// winning 4 unlocks 4 to 7. Winning any other tournament checks group members 1 to 3, but not
    /// the first. If all of them exist and are won, the next group's first tournament is unlocked,
    /// so winning 6 with 5 and 7 already won unlocks 8.
    /// </summary>
    private void VerifyTournamentUnlock()
    {
        TournamentData[] tournaments = _leagues[_currentLeagueIndex].TournamentSets[_currentTournamentSetIndex].Tournaments;

        if (_currentTournamentIndex < (tournaments.Length - 1))
        {
            if (_currentTournamentIndex % _tournamentGroupSize == 0)
            {
                for (int i = 0; i < _tournamentGroupSize; i++)
                {
                    if (_currentTournamentIndex + i < tournaments.Length)
                    {
                        tournaments[_currentTournamentIndex+i].Locked = false;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                int groupIndex = _currentTournamentIndex / _tournamentGroupSize;
                int groupStart = groupIndex * _tournamentGroupSize;
                bool unlock = true;
                for (int i = 1; i < _tournamentGroupSize; i++)
                {
                    if (groupStart + i < tournaments.Length)
                    {
                        if (!tournaments[groupStart + i].Won)
                        {
                            unlock = false;
                            break;
                        }
                    }
                    else
                    {
                        unlock = false;
                        break;
                    }
                }

                if (unlock)
                {
                    int tournamentToUnlock = groupStart + _tournamentGroupSize;
                    if (tournamentToUnlock < tournaments.Length)
                    {
                        tournaments[tournamentToUnlock].Locked = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears _currentInvictus for the rest of the run and marks the combat DEFEATED, which keeps
    /// NextTier false until that combat is won.
    /// </summary>
    public void CombatDefeat()
    {
        this._currentInvictus = false;

        this._currentTournament.Tiers[this._currentTierIndex].Combats[this._currentCombatIndex].Status = TournamentData.CombatData.CombatStatus.DEFEATED;
    }

    /// <summary>
    /// Only clears the unfinished flag; the indices and combat statuses stay as they are.
    /// </summary>
    public void ResetCurrentTournament()
    {
        this._unfinishedTournament = false;
    }

    /// <summary>
    /// Starts a fresh run of the chosen tournament: every combat of every tier is reset. The
    /// selection is saved at once.
    /// </summary>
    public void OnTournamentSelection(int tournamentIndex, int leagueIndex, int setIndex)
    {
        // The indices are not checked here; an out-of-range one throws when the tournament is
        // looked up below.
        this._currentLeagueIndex = leagueIndex;
        this._currentTournamentIndex = tournamentIndex;
        this._currentTournamentSetIndex = setIndex;

        //Reset current progression
        this._currentTierIndex = 0;
        this._currentInvictus = true;
        this._unfinishedTournament = true;
        this._tournamentEnd = false;
        this._currentTournament = _leagues[_currentLeagueIndex].TournamentSets[_currentTournamentSetIndex].Tournaments[_currentTournamentIndex];

        int tiersLength = _currentTournament.Tiers.Length;
        for (int i = 0; i < tiersLength; i++)
        {
            foreach (TournamentData.CombatData combat in _currentTournament.Tiers[i].Combats)
            {
                combat.Status = TournamentData.CombatData.CombatStatus.NONE;
            }
        }

        GameManager.Instance.SaveImmediately();
    }

    /// <summary>
    /// The index is not checked against the current tier; GetCombatData and the victory and defeat
    /// handlers depend on it being valid.
    /// </summary>
    public void OnCombatSelected(int combatIndex)
    {
        this._currentCombatIndex = combatIndex;
    }

    #endregion

    /// <summary>
    /// A tier with no combats counts as complete.
    /// </summary>
    public bool NextTier()
    {
        TournamentData.CombatData[] combats = _currentTournament.Tiers[_currentTierIndex].Combats;
        int total = combats.Length;

        for (int i = 0; i < total; i++)
        {
            if ((combats[i].Status == TournamentData.CombatData.CombatStatus.NONE) || (combats[i].Status == TournamentData.CombatData.CombatStatus.DEFEATED))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// CombatVictory calls this after raising the tier index, so it clears the newly reached tier,
    /// not the finished one.
    /// </summary>
    private void SetupNextTier()
    {
        TournamentData.CombatData[] combats = _currentTournament.Tiers[_currentTierIndex].Combats;
        int total = combats.Length;

        for (int i = 0; i < total; i++)
        {
            combats[i].Status = TournamentData.CombatData.CombatStatus.NONE;
        }
    }

    #region SaveSystem

    /// <summary>
    /// Returns false when the CombatPlayed entry casts to null, and Load then logs a warning.
    /// </summary>
    private bool LoadCombatPlayed(SaveObject saveObject, SaveDocument document)
    {
        _combatPlayedKeys = (SaveObject)saveObject[SAVE_TAG_COMBAT_PLAYED];
        if (_combatPlayedKeys != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// First resets every tournament to not won and not Invictus, with the lock state taken from
    /// FirstPlayLocked, then applies the saved flags. A save may cover fewer leagues, sets or
    /// tournaments than the data, and the rest keep those defaults. More of any, or a tournament
    /// entry without exactly three values, returns false and leaves the state partly applied.
    /// </summary>
    private bool LoadLeaguesInfo(SaveObject saveObject, SaveDocument document)
    {
        for (int i = 0; i < _leagues.Length; i++)
        {
            for (int j = 0; j < _leagues[i].TournamentSets.Length; j++)
            {
                for (int k = 0; k < _leagues[i].TournamentSets[j].Tournaments.Length; k++)
                {
                    _leagues[i].TournamentSets[j].Tournaments[k].Invictus = false;
                    _leagues[i].TournamentSets[j].Tournaments[k].Won = false;
                    _leagues[i].TournamentSets[j].Tournaments[k].Locked = _leagues[i].TournamentSets[j].Tournaments[k].FirstPlayLocked;
                }
            }
        }

        // The nesting mirrors Save: leagues hold sets, sets hold tournaments, and each tournament
        // is the three values Invictus, Won and Locked.
        SaveArray leagues = (SaveArray)saveObject[SAVE_TAG_LEAGUES];

        if (leagues.Count > _leagues.Length)
        {
            Debug.LogWarning("LeagueManager Error: league removed");
            return false;
        }

        int iLeague = 0;

        foreach (SaveArray tournamentSets in leagues)
        {
            if (tournamentSets.Count > _leagues[iLeague].TournamentSets.Length)
            {
                Debug.LogWarning("LeagueManager Error: set removed");
                return false;
            }

            int iSet = 0;
            foreach (SaveArray tournaments in tournamentSets)
            {
                int maxTournaments = _leagues[iLeague].TournamentSets[iSet].Tournaments.Length;
                if (tournaments.Count > maxTournaments)
                {
                    Debug.LogWarning("LeagueManager Error: tournament removed");
                    return false;
                }

                int iTournament = 0;
                foreach (SaveArray tournament in tournaments)
                {
                    if (tournament.Count != 3)
                    {
                        Debug.LogWarning("LeagueManager Error: corrupted tournament");
                        return false;
                    }

                    _leagues[iLeague].TournamentSets[iSet].Tournaments[iTournament].Invictus = (bool)tournament[0];
                    _leagues[iLeague].TournamentSets[iSet].Tournaments[iTournament].Won = (bool)tournament[1];
                    _leagues[iLeague].TournamentSets[iSet].Tournaments[iTournament].Locked = (bool)tournament[2];
                    iTournament++;
                }

                iSet++;
            }

            iLeague++;
        }

        return true;
    }

    /// <summary>
    /// Writes one three-value array per tournament in league, set and tournament order.
    /// LoadLeaguesInfo reads them back by position, so the two methods must change together.
    /// </summary>
    public void Save(SaveObject saveObject, SaveDocument document)
    {
        //Save leagues info
        SaveArray leaguesArray = new SaveArray();
        int totalLeagues = _leagues.Length;
        for (int i = 0; i < totalLeagues; i++)
        {
            SaveArray leagueArray = new SaveArray();
            LeagueData leagueData = _leagues[i];
            int totalSets = leagueData.TournamentSets.Length;
            for (int j = 0; j < totalSets; j++)
            {
                SaveArray setArray = new SaveArray();
                int totalTournaments = leagueData.TournamentSets[j].Tournaments.Length;
                TournamentData[] tournaments = leagueData.TournamentSets[j].Tournaments;
                for (int k = 0; k < totalTournaments; k++)
                {
                    SaveArray tournamentArray = new SaveArray();
                    tournamentArray.Add(tournaments[k].Invictus);
                    tournamentArray.Add(tournaments[k].Won);
                    tournamentArray.Add(tournaments[k].Locked);
                    setArray.Add(tournamentArray);
                }
                leagueArray.Add(setArray);
            }
            leaguesArray.Add(leagueArray);
        }

        //Save unfinished tournament progression
        SaveArray combatsArray = new SaveArray();
        int totalCombats = _currentTournament.Tiers.Length;
        for (int i = 0; i < totalCombats; i++)
        {
            combatsArray.Add((int)(_currentTournament.Tiers[i].Combats[0].Status));
        }

        saveObject[SAVE_TAG_UNFINISHED_TOURNAMENT] = _unfinishedTournament;
        saveObject[SAVE_TAG_CURRENT_LEAGUE] = _currentLeagueIndex;
        saveObject[SAVE_TAG_CURRENT_TOURNAMENT_SET] = _currentTournamentSetIndex;
        saveObject[SAVE_TAG_CURRENT_TOURNAMENT] = _currentTournamentIndex;
        saveObject[SAVE_TAG_CURRENT_TIER] = _currentTierIndex;
        saveObject[SAVE_TAG_CURRENT_INVICTUS] = _currentInvictus;
        saveObject[SAVE_TAG_COMBATS] = combatsArray;
        saveObject[SAVE_TAG_LEAGUES] = leaguesArray;
        saveObject[SAVE_TAG_COMBAT_PLAYED] = _combatPlayedKeys;
    }

    /// <summary>
    /// The loaders run in order and stop at the first failure; a failed leagues load leaves the
    /// played-combat keys unloaded.
    /// </summary>
    public void Load(SaveObject saveObject, SaveDocument document)
    {
        if (!LoadUnfinishedTournament(saveObject, document))
        {
            Debug.LogWarning("Error on load unfinished tournament!");
            return;
        }

        if (!LoadLeaguesInfo(saveObject, document))
        {
            Debug.LogWarning("Error on load leagues information!");
            return;
        }

        if (!LoadCombatPlayed(saveObject, document))
        {
            Debug.LogWarning("Error on load combat played keys!");
            return;
        }
    }

    #endregion

    /// <summary>
    /// Clears Locked on every tournament in every league. Nothing else changes and nothing is saved
    /// here.
    /// </summary>
    public void UnlockAllTournaments()
    {
        int totalLeagues = _leagues.Length;
        for (int i = 0; i < totalLeagues; i++)
        {
            LeagueData leagueData = _leagues[i];
            int totalSets = leagueData.TournamentSets.Length;
            for (int j = 0; j < totalSets; j++)
            {
                int totalTournaments = leagueData.TournamentSets[j].Tournaments.Length;
                TournamentData[] tournaments = leagueData.TournamentSets[j].Tournaments;
                for (int k = 0; k < totalTournaments; k++)
                {
                    tournaments[k].Locked = false;
                }
            }
        }
    }

    /// <summary>
    /// desiredCombat is a 1-based position counted across tiers in order. With tiers of 3 and 2
    /// combats, a value of 4 stops at tier 1, combat 0. A value of 0, or one past the total, ends
    /// the scan on the last combat of the last tier.
    /// </summary>
    public void GoToTournamentCombat(int desiredCombat)
    {
        int desiredTier = 0;
        int desiredTierCombat = 0;

        int combatCount = 0;
        for (int i = 0; i < _currentTournament.Tiers.Length; i++)
        {
            desiredTier = i;
            for (int j = 0; j < _currentTournament.Tiers[i].Combats.Length; j++)
            {
                desiredTierCombat = j;
                combatCount++;
                if (combatCount == desiredCombat)
                {
                    break;
                }
            }

            if (combatCount == desiredCombat)
            {
                break;
            }
        }

        // Every combat from the current position up to the target, but not the target itself, is
        // marked INVICTUS, and the current indices move to the target. If the target comes before
        // the current position, nothing changes.
        int tierIndex = _currentTierIndex;
        int combatIndex = _currentCombatIndex;
        TournamentData tournamentData = _currentTournament;
        for (int i = tierIndex; i <= desiredTier; i++)
        {
            TournamentData.Tier tierData = tournamentData.Tiers[i];
            // The current tier starts at the current combat and the target tier ends at the
            // target combat; a tier between them is marked whole.
            int lastCombat = (i == desiredTier) ? desiredTierCombat : tierData.Combats.Length - 1;
            for (int j = (i == tierIndex) ? combatIndex : 0; j <= lastCombat; j++)
            {
                TournamentData.CombatData combatData = tierData.Combats[j];
                if ((i == desiredTier) && (j == desiredTierCombat))
                {
                    _currentTierIndex = i;
                    _currentCombatIndex = j;
                }
                else
                {
                    combatData.Status = TournamentData.CombatData.CombatStatus.INVICTUS;
                }
            }
        }
    }

    /// <summary>
    /// Set index 1 counts as the elite set and every other set uses the regular factors. Each
    /// branch then chooses first-play or decay factors from the played-combat record.
    /// </summary>
    public RewardDecayFactor GetRewardFactor()
    {
        RewardDecayFactor factor = new RewardDecayFactor();

        var isElite = (CurrentTournamentSetIndex == 1);
        if (isElite)
        {
            if (VerifyCombatFirstPlay())
            {
                factor.ScFactor = this._firstRewardFactor.EliteTournamentScFactor;
                factor.XpFactor = this._firstRewardFactor.EliteTournamentXpFactor;
            }
            else
            {
                factor.ScFactor = this._decayRewardFactor.EliteTournamentScFactor;
                factor.XpFactor = this._decayRewardFactor.EliteTournamentXpFactor;
            }
        }
        else
        {
            if (VerifyCombatFirstPlay())
            {
                factor.ScFactor = this._firstRewardFactor.RegularTournamentScFactor;
                factor.XpFactor = this._firstRewardFactor.RegularTournamentXpFactor;
            }
            else
            {
                factor.ScFactor = this._decayRewardFactor.RegularTournamentScFactor;
                factor.XpFactor = this._decayRewardFactor.RegularTournamentXpFactor;
            }
        }

        return factor;
    }
}
