/*
 * Tracks the player's combat record and turns it into platform achievements and leaderboard
 * scores. Combat code reports per-fight events through SpecialAttack and LastAttack. CombatEnd,
 * TournamentEnd, TournamentGroupEnd, LeagueEnd and LevelUp then read those flags, the league state
 * and the equipped items, raise counters and call UpdateAchievement or UnlockAchievement, which
 * look achievements up by name in the inspector table and report progress to GameCenterControl.
 * Awake must size the lists before Load or any event call, and Start must run before CombatEnd or
 * LevelUp so the player profile is set. Save and Load write and read the lists and counters under
 * fixed tags, and Load re-reports every unlocked achievement.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementsManager : MonoBehaviour
{
    private const string SAVE_TAG_ACHIEV_UNLOCKEDS = "UnlockedAchievs";
    private const string SAVE_TAG_WEAPON_USED_WIN = "WeaponUsedToWin";
    private const string SAVE_TAG_FS_WON_BARBARIAN = "FightStyleWonBarbarianAxe";
    private const string SAVE_TAG_COMBATS_WON_HELMETS = "FightsWonHelmets";
    private const string SAVE_TAG_COMBAT_VICTORIES = "CombatVictories";
    private const string SAVE_TAG_COMBAT_INVICTUS_VICTORIES = "CombatInvictusVictories";
    private const string SAVE_TAG_ENEMY_DW_VICTORIES = "EnemyDWVictories";
    private const string SAVE_TAG_ENEMY_PA_VICTORIES = "EnemyPAVictories";
    private const string SAVE_TAG_ENEMY_SS_VICTORIES = "EnemySSVictories";
    private const string SAVE_TAG_TOTAL_XP = "TotalXp";

    /// <summary>
    /// Seconds that ShowAchievementsQueue waits, when the player is authenticated, before it clears
    /// the queue.
    /// </summary>
    public int _achievementQueueDelay = 1;

    /// <summary>
    /// Searched by Name on every lookup. Its order also defines the positions in _unlockedAchievs,
    /// so reordering it changes which saved flag belongs to which achievement.
    /// </summary>
    public AchievementData[] _achievementsTable;
    public LeaderboardData[] _leaderboardTable;

    /// <summary>
    /// CombatEnd compares this weapon's Id with the equipped weapon's Id for the great-axe flags.
    /// </summary>
    public ItemWeapon _barbarainGreatAxe;

    public LeagueManager _leagueManager;

    /// <summary>
    /// Set by the first instance to reach Start, and cleared only by that same instance's
    /// OnDestroy.
    /// </summary>
    static AchievementsManager _instance = null;
    public static AchievementsManager Instance { get { return _instance; } }

    PlayerProfile _playerProfile;

    /// <summary>
    /// Per-combat flags: _specialAttack is indexed by special level 0 to 2, and _lastAttack by
    /// last-attack size minus 3. ResetCombatValues clears both, and CombatEnd reads them.
    /// </summary>
    bool[] _specialAttack;
    bool[] _lastAttack;

    /// <summary>
    /// Parallel to _achievementsTable by index: entry i becomes true once the achievement at table
    /// position i is unlocked.
    /// </summary>
    List<bool> _unlockedAchievs;
    /// <summary>
    /// The three imperial-win flags map to Axe, Mace and Sword. The three great-axe flags below map
    /// to DualWeapon, PoleArm and WeaponAndShield enemies. CombatEnd writes both by fixed index.
    /// </summary>
    List<bool> _weaponUsedToWin;
    List<bool> _fightStyleWonBarbarianAxe;
    /// <summary>
    /// Five helmet slots, where an empty string marks a free slot.
    /// </summary>
    List<string> _combatsWonHelmets;

    List<AchievementData> _achievementQueue;

    int _combatVictories;
    int _combatInvictusVictories;

    int _enemyDualWeaponVictories;
    int _enemyPoleArmVictories;
    int _enemySwordAndShieldVictories;

    int _totalXp;

    /// <summary>
    /// Only the registered instance clears the static reference, so destroying a duplicate leaves
    /// it in place.
    /// </summary>
    public void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    #region SAVE/LOAD

    /// <summary>
    /// Each list is written in index order so Load can rebuild the same positions. The counters are
    /// stored as plain ints.
    /// </summary>
    public void Save(SaveObject saveObject, SaveDocument document)
    {
        SaveArray achievUnlockeds = new SaveArray();
        foreach (bool unlocked in _unlockedAchievs)
        {
            achievUnlockeds.Add(unlocked);
        }
        saveObject[SAVE_TAG_ACHIEV_UNLOCKEDS] = achievUnlockeds;


        SaveArray weaponWins = new SaveArray();
        foreach (bool used in _weaponUsedToWin)
        {
            weaponWins.Add(used);
        }
        saveObject[SAVE_TAG_WEAPON_USED_WIN] = weaponWins;


        SaveArray fightStyles = new SaveArray();
        foreach (bool won in _fightStyleWonBarbarianAxe)
        {
            fightStyles.Add(won);
        }
        saveObject[SAVE_TAG_FS_WON_BARBARIAN] = fightStyles;


        SaveArray fightWins = new SaveArray();
        foreach (string helmetId in _combatsWonHelmets)
        {
            fightWins.Add(helmetId);
        }
        saveObject[SAVE_TAG_COMBATS_WON_HELMETS] = fightWins;

        saveObject[SAVE_TAG_COMBAT_VICTORIES] = _combatVictories;
        saveObject[SAVE_TAG_COMBAT_INVICTUS_VICTORIES] = _combatInvictusVictories;

        saveObject[SAVE_TAG_ENEMY_DW_VICTORIES] = _enemyDualWeaponVictories;
        saveObject[SAVE_TAG_ENEMY_PA_VICTORIES] = _enemyPoleArmVictories;
        saveObject[SAVE_TAG_ENEMY_SS_VICTORIES] = _enemySwordAndShieldVictories;

        saveObject[SAVE_TAG_TOTAL_XP] = _totalXp;
    }

    /// <summary>
    /// The saved lists replace the ones sized in Awake. Index writes such as _weaponUsedToWin[0]
    /// need the saved arrays to hold enough entries.
    /// </summary>
    public void Load(SaveObject saveObject, SaveDocument document)
    {
        // Clearing first makes the loaded values replace the defaults from Awake instead of being
        // appended after them.
        _unlockedAchievs.Clear();
        _weaponUsedToWin.Clear();
        _fightStyleWonBarbarianAxe.Clear();
        _combatsWonHelmets.Clear();

        SaveArray achievUnlockeds = (SaveArray)saveObject[SAVE_TAG_ACHIEV_UNLOCKEDS];
        foreach (SaveValue unlocked in achievUnlockeds)
        {
            _unlockedAchievs.Add((bool)unlocked);
        }

        SaveArray weaponWins = (SaveArray)saveObject[SAVE_TAG_WEAPON_USED_WIN];
        foreach (SaveValue used in weaponWins)
        {
            _weaponUsedToWin.Add((bool)used);
        }

        SaveArray fightStyles = (SaveArray)saveObject[SAVE_TAG_FS_WON_BARBARIAN];
        foreach (SaveValue won in fightStyles)
        {
            _fightStyleWonBarbarianAxe.Add((bool)won);
        }

        SaveArray fightWins = (SaveArray)saveObject[SAVE_TAG_COMBATS_WON_HELMETS];
        foreach (SaveValue helmetId in fightWins)
        {
            _combatsWonHelmets.Add((string)helmetId);
        }

        _combatVictories = (int)saveObject[SAVE_TAG_COMBAT_VICTORIES];
        _combatInvictusVictories = (int)saveObject[SAVE_TAG_COMBAT_INVICTUS_VICTORIES];

        _enemyDualWeaponVictories = (int)saveObject[SAVE_TAG_ENEMY_DW_VICTORIES];
        _enemyPoleArmVictories = (int)saveObject[SAVE_TAG_ENEMY_PA_VICTORIES];
        _enemySwordAndShieldVictories = (int)saveObject[SAVE_TAG_ENEMY_SS_VICTORIES];

        _totalXp = (int)saveObject[SAVE_TAG_TOTAL_XP];

        // Re-reports every unlocked achievement at 100, so GameCenterControl.Instance must exist
        // when Load runs.
        SyncAchievements();
    }

    #endregion

    #region UNITY

    public void Awake()
    {
        _specialAttack = new bool[3];
        _lastAttack = new bool[3];

        // These sizes match the fixed indices used in CombatEnd and the table length used by
        // SyncAchievements; every entry starts false or empty.
        _unlockedAchievs = new List<bool>(new bool[_achievementsTable.Length]);
        _weaponUsedToWin = new List<bool>(new bool[3]);
        _fightStyleWonBarbarianAxe = new List<bool>(new bool[3]);
        _combatsWonHelmets = new List<string>(new[] { "", "", "", "", "" });
        _achievementQueue = new List<AchievementData>();

        // Clears only the per-combat flags; victory counters and unlock lists are untouched.
        ResetCombatValues();
    }

    public void Start()
    {
        // The second test uses Unity's overloaded bool, which is false for a destroyed object
        // whose reference is still held. Only the instance that registers loads the profile; any
        // other instance keeps _playerProfile null.
        if (_instance == null || !_instance)
        {
            _instance = this;
            _playerProfile = GameManager.Instance.PlayerProfile;
        }
    }

    /// <summary>
    /// Call before each combat, because SpecialAttack and LastAttack only ever set flags to true.
    /// </summary>
    public void ResetCombatValues()
    {
        for (int i = 0; i < _specialAttack.Length; i++)
        {
            _specialAttack[i] = false;
        }

        for (int i = 0; i < _lastAttack.Length; i++)
        {
            _lastAttack[i] = false;
        }
    }
    #endregion

    #region UTILS

    /// <summary>
    /// Linear search by Name in which the first match wins. An unknown name logs a warning and
    /// returns -1. GetAchievementIndex below does the same, and its -1 makes the list write in
    /// UnlockAchievement throw.
    /// </summary>
    int GetAchievementId(string name)
    {
        foreach (AchievementData achievement in _achievementsTable)
        {
            if (achievement.Name == name)
                return achievement.UniqueId;
        }
        Debug.LogWarning("Achievement " + name + " not found!");
        return -1;
    }

    /// <summary>
    /// Returns null for an unknown name, and that null is passed straight on to ReportAchievement.
    /// </summary>
    string GetAchievementGameCenterId(string name)
    {
        foreach (AchievementData achievement in _achievementsTable)
        {
            if (achievement.Name == name)
                return achievement.GameCenterId;
        }
        Debug.LogWarning("Achievement " + name + " not found!");
        return null;
    }

    int GetAchievementIndex(string name)
    {
        for (int i = 0; i < _achievementsTable.Length; i++)
        {
            if (_achievementsTable[i].Name == name)
                return i;
        }
        Debug.LogWarning("Achievement " + name + " not found!");
        return -1;
    }

    AchievementData GetAchievementData(string name)
    {
        foreach (AchievementData achievement in _achievementsTable)
        {
            if (achievement.Name == name)
                return achievement;
        }
        Debug.LogWarning("Achievement " + name + " not found!");
        return null;
    }

    void UpdateAchievement(string name, int current, int total)
    {
        // Progress as a fraction: current 9 of total 15 gives 0.6, so 60 is reported. A current of
        // 15 or more reaches 1.0 and unlocks.
        float percentage = (float)current / (float)total;

        if (percentage >= 1.0f)
        {
            UnlockAchievement(name);
        }
        else
        {
            // The cast truncates: 0.666 becomes 66.
            GameCenterControl.Instance.ReportAchievement(GetAchievementGameCenterId(name), (int)(percentage * 100.0f));
        }
    }

    void UnlockAchievement(string name)
    {
        _unlockedAchievs[GetAchievementIndex(name)] = true;
        // Reported again at 100 on every call, even when the flag was already true.
        GameCenterControl.Instance.ReportAchievement(GetAchievementGameCenterId(name), 100.0f);
    }

    /// <summary>
    /// Walks the list by position and reads the name from the table at the same index, so a loaded
    /// list longer than the table would index past its end.
    /// </summary>
    public void SyncAchievements()
    {
        for (int i = 0; i < _unlockedAchievs.Count; i++)
        {
            if (_unlockedAchievs[i])
            {
                UnlockAchievement(_achievementsTable[i].Name);
            }
        }
    }

    /// <summary>
    /// Forces an immediate save when a GameManager exists, then empties the queue.
    /// </summary>
    public void ShowAchievements()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.SaveImmediately();

        _achievementQueue.Clear();
    }

    /// <summary>
    /// Coroutine; the wait is skipped when the player is not authenticated.
    /// </summary>
    IEnumerator ShowAchievementsQueue()
    {
        if(GameCenterControl.Instance.IsAuthenticated())
            yield return new WaitForSeconds(_achievementQueueDelay);
        
        _achievementQueue.Clear();
    }

    /// <summary>
    /// Same first-match search as the achievement lookups, run over the leaderboard table; an
    /// unknown name gives -1 with a warning.
    /// </summary>
    int GetLeaderboardId(string name)
    {
        foreach (LeaderboardData leaderboard in _leaderboardTable)
        {
            if (leaderboard.Name == name)
                return leaderboard.UniqueId;
        }
        Debug.LogWarning("Leaderboard " + name + " not found!");
        return -1;
    }

    /// <summary>
    /// Returns null for an unknown name, and CombatEnd passes the result straight to ReportScore.
    /// </summary>
    string GetLeaderboardGameCenterId(string name)
    {
        foreach (LeaderboardData leaderboard in _leaderboardTable)
        {
            if (leaderboard.Name == name)
                return leaderboard.GameCenterId;
        }
        Debug.LogWarning("Leaderboard " + name + " not found!");
        return null;
    }

    #endregion

    #region ACHIEVS

    /// <summary>
    /// Levels outside 0 to 2 fall through the switch and change nothing. Only a level 2 special
    /// that leaves the enemy dead unlocks right away; every level also counts toward the
    /// all-specials check in CombatEnd.
    /// </summary>
    public void SpecialAttack(int specialLevel, bool enemyAlive)
    {
        switch (specialLevel)
        {
            case 0:
                _specialAttack[0] = true;
                break;
            case 1:
                _specialAttack[1] = true;
                break;
            case 2:
                _specialAttack[2] = true;
                if (!enemyAlive)
                    UnlockAchievement("achievTheWrathOfTheGods");
                break;
        }
    }

    /// <summary>
    /// Sizes 3, 4 and 5 map to flags 0, 1 and 2; any other size is ignored.
    /// </summary>
    public void LastAttack(int lastAttackSize, int hits)
    {
        switch (lastAttackSize)
        {
            case 3:
                _lastAttack[0] = true;
                break;
            case 4:
                _lastAttack[1] = true;
                break;
            case 5:
                _lastAttack[2] = true;
                break;
        }
    }

    public void CombatEnd(bool victory, CombatEnums.FightStyles enemyFightStyle, RewardInfo rewardInfo)
    {
        // Imperial here means tournament set index 1.
        int league = _leagueManager.CurrentLeagueIndex;
        bool invictus = _leagueManager.CurrentInvictus;
        bool imperial = _leagueManager.CurrentTournamentSetIndex == 1;

        // Requires an equipped weapon, and on victory an equipped helmet. If the item is missing
        // or of another type, the as cast gives null and the next member access throws.
        ItemWeapon weaponUsed = _playerProfile.GetItemEquipped(ItemEquippable.EquipType.Weapon) as ItemWeapon;
        ItemWeapon.WeaponTypes playerWeaponType = weaponUsed.WeaponType;
        string playerWeaponId = weaponUsed.Id;

        // XP accumulates and the glory leaderboard is updated on every combat, lost or won.
        _totalXp += rewardInfo.TotalXp;
        GameCenterControl.Instance.ReportScore(_totalXp, GetLeaderboardGameCenterId("Glory Level"));

        if (victory)
        {
            _combatVictories++;
            GameCenterControl.Instance.ReportScore(_combatVictories, GetLeaderboardGameCenterId("Victories"));
            // For example, 12 victories report 80, and the 15th victory unlocks.
            UpdateAchievement("achievTriumphus", _combatVictories, 15);

            if (invictus)
            {
                _combatInvictusVictories++;
                GameCenterControl.Instance.ReportScore(_combatInvictusVictories, GetLeaderboardGameCenterId("Invictus Victories"));
            }

            //ENEMY FIGHT STYLE
            switch (enemyFightStyle)
            {
                // Each style raises its own counter, and a win with the great axe sets that
                // style's flag. Any other style skips this switch.
                case CombatEnums.FightStyles.DualWeapon:
                    _enemyDualWeaponVictories++;
                    if (playerWeaponId == _barbarainGreatAxe.Id)
                    {
                        _fightStyleWonBarbarianAxe[0] = true;
                    }
                    UnlockAchievement("achievLetsColorAllRed");
                    break;
                case CombatEnums.FightStyles.PoleArm:
                    _enemyPoleArmVictories++;
                    if (playerWeaponId == _barbarainGreatAxe.Id)
                    {
                        _fightStyleWonBarbarianAxe[1] = true;
                    }
                    UnlockAchievement("achievNewChallenge");
                    break;
                case CombatEnums.FightStyles.WeaponAndShield:
                    _enemySwordAndShieldVictories++;
                    if (playerWeaponId == _barbarainGreatAxe.Id)
                    {
                        _fightStyleWonBarbarianAxe[2] = true;
                    }

                    // Needs both the first league and an invictus combat.
                    if (league == 0 && invictus)
                        UnlockAchievement("achievGladioOppression");
                    break;
            }

            // All three counters are reported on every victory, whichever style was fought. For
            // example, 6 pole-arm wins give 6/15, reported as 40.
            UpdateAchievement("achieveDimachaeriSuffering", _enemyDualWeaponVictories, 10);
            UpdateAchievement("achievBigWeaponSmallBrain", _enemyPoleArmVictories, 15);
            UpdateAchievement("achievTenoTeGladio", _enemySwordAndShieldVictories, 35);

            //USED A WEAPON ON A IMPERIAL COMBAT
            if (imperial)
            {
                // Other weapon types set no flag.
                switch (playerWeaponType)
                {
                    case ItemWeapon.WeaponTypes.Axe:
                        _weaponUsedToWin[0] = true;
                        break;
                    case ItemWeapon.WeaponTypes.Mace:
                        _weaponUsedToWin[1] = true;
                        break;
                    case ItemWeapon.WeaponTypes.Sword:
                        _weaponUsedToWin[2] = true;
                        break;
                }

                int weaponsUsed = 0;
                for (int i = 0; i < _weaponUsedToWin.Count; i++)
                {
                    if (_weaponUsedToWin[i])
                    {
                        weaponsUsed++;
                    }
                }

                // For example, axe and sword wins give 2 of 3, reported as 66.
                UpdateAchievement("achievWeaponsMaster", weaponsUsed, 3);
            }

            //WON AGAINST EVERY FIGHT STYLE WITH THE BARBARIAN GREAT AXE
            int fightStylesWon = 0;
            for (int i = 0; i < _fightStyleWonBarbarianAxe.Count; i++)
            {
                if (_fightStyleWonBarbarianAxe[i])
                {
                    fightStylesWon++;
                }
            }

            // Reported on every victory, even when no flag changed in this combat.
            UpdateAchievement("achievGoreForEverybody", fightStylesWon, 3);

            //WON WITH DIFFERENT HELMETS
            int helmetsWonWith = 0;

            ItemHelmet helmet = _playerProfile.GetItemEquipped(ItemEquippable.EquipType.Helmet) as ItemHelmet;
            // A new helmet takes the first empty slot. The count is the slots filled: the distinct
            // helmets won with, this one included.
            if (!_combatsWonHelmets.Contains(helmet.Id))
            {
                // When all five slots are taken, a new helmet is not stored, so the count stops at
                // 5. Example: with slots h1, h2 and three empty, winning with h3 fills slot 2 and
                // gives 3 of 5, reported as 60.
                for (int i = 0; i < _combatsWonHelmets.Count; i++)
                {
                    if (string.IsNullOrEmpty(_combatsWonHelmets[i]))
                    {
                        _combatsWonHelmets[i] = helmet.Id;
                        break;
                    }
                }
            }
            for (int i = 0; i < _combatsWonHelmets.Count; i++)
            {
                if (!string.IsNullOrEmpty(_combatsWonHelmets[i]))
                {
                    helmetsWonWith++;
                }
            }

            UpdateAchievement("achievImLosingMyHead", helmetsWonWith, 5);

            //USED ALL SPECIALS DURING SAME COMBAT
            int specialAttacksUsed = 0;
            for (int i = 0; i < _specialAttack.Length; i++)
            {
                if (_specialAttack[i])
                {
                    specialAttacksUsed++;
                }
            }

            // Needs every special level used in this combat, which relies on ResetCombatValues
            // having cleared the flags before the combat began.
            if (specialAttacksUsed == 3)
            {
                UnlockAchievement("achievMarsIncarnation");
            }

            //WON USING ALL LAST ATTACKS DURING SAME COMBAT
            int lastAttacksUsed = 0;
            for (int i = 0; i < _lastAttack.Length; i++)
            {
                if (_lastAttack[i])
                {
                    lastAttacksUsed++;
                }
            }

            // Same rule, applied to the three last-attack sizes.
            if (lastAttacksUsed == 3)
            {
                UnlockAchievement("achievComboFrenzy");
            }
        }
    }

    public void TournamentEnd()
    {
        // Nothing happens unless the current tournament was won.
        if (_leagueManager.GetCurrentTournament().Won)
        {
            int tournament = _leagueManager.CurrentTournamentIndex;
            int league = _leagueManager.CurrentLeagueIndex;
            bool invictus = _leagueManager.GetCurrentTournament().Invictus;
            bool imperial = _leagueManager.CurrentTournamentSetIndex == 1;

            // Tournament achievements apply only to the first league.
            if (league != 0)
                return;

            //WON FIRST TOURNAMENT
            if (tournament == 0)
            {
                UnlockAchievement("achievAndTheWinnerIs");
            }

            //WON TOURNAMENT INVICTUS
            if (invictus)
            {
                UnlockAchievement("achievOhYeahBaby");
            }

            // Because of the else-if, a call checks only the set this tournament belongs to, so at
            // most one of these two achievements unlocks.
            if (!imperial && _leagueManager.GetFinishedTournamentSet(league, 0))
            {
                UnlockAchievement("achievEmpireSweetheart");
            }
            else if (imperial && _leagueManager.GetFinishedTournamentSet(league, 1))
            {
                UnlockAchievement("achievImperialMaster");
            }
        }
    }

    public void TournamentGroupEnd()
    {
        int league = _leagueManager.CurrentLeagueIndex;
        int tournamentGroup = _leagueManager.GetCurrentTournamentGroupIndex();

        int wonTournaments = 0;
        TournamentData[] tournaments;

        //WON ALL TOURNAMENTS ON FIRST EMPIRE LEAGUE TOURNAMENT GROUP
        if (league == 0 && tournamentGroup == 0 && _leagueManager.CurrentTournamentSetIndex == 0)
        {
            // Reached only for group 0 of league 0 in set 0. Won tournaments are measured against
            // the group size: 3 of 4 reports 75, and winning all 4 unlocks.
            tournaments = _leagueManager.GetCurrentTournamentGroup(0);

            for (int i = 0; i < tournaments.Length; i++)
            {
                if (tournaments[i].Won)
                    wonTournaments++;
            }

            UpdateAchievement("achievFirstLeagueWinner", wonTournaments, tournaments.Length);
        }
    }

    public void LeagueEnd()
    {
        // Acts only once the league manager reports that the league has ended.
        if (_leagueManager.LeagueEnd)
        {
            int league = _leagueManager.CurrentLeagueIndex;

            //WON FIRST EMPIRE LEAGUE
            if (league == 0)
            {
                // Both sets of the first league must be finished, and both must be invictus.
                if (_leagueManager.GetFinishedTournamentSet(league, 0) &&
                    _leagueManager.GetFinishedTournamentSet(league, 1)
                    && _leagueManager.GetTournamentSetInvictus(league, 0) &&
                        _leagueManager.GetTournamentSetInvictus(league, 1))
                {
                    UnlockAchievement("achievSheIsAskingForYourPhone");
                }
            }
        }
    }

    /// <summary>
    /// The test is &gt;= 10, so every level-up from level 10 on unlocks and reports it again.
    /// </summary>
    public void LevelUp()
    {
        //REACHED LEVEL 10
        if (_playerProfile.CurrentLevel >= 10)
        {
            UnlockAchievement("achievBelovedByTheCrowds");
        }
    }

    #endregion
}
