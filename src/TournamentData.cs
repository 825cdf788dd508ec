/*
 * Describes a tournament asset as tiers. Each tier has an arena resolved through AssetId and an
 * array of combats, and each combat names an enemy, a position and a reward. Runtime state sits
 * beside the serialized setup: each combat has a private Status, and the tournament has private
 * Won, Invictus and Locked flags, all settable through properties. Progression is a small holder
 * for a current combat index and a combat count.
 */
using UnityEngine;
using System;

public class TournamentData : ScriptableObject
{
    [Serializable]
    public class CombatData
    {
        public enum CombatStatus
        {
            NONE, DEFEATED, FINISHED, INVICTUS
        }

        public EnemyData _enemyData;
        public EnemyData EnemyData
        {
            get { return _enemyData; }
        }
        public Transform _combatPostion;
        public Transform CombatPosition
        {
            get { return _combatPostion; }
        }
        public Reward _reward;

        public Reward CombatReward
        {
            get { return _reward; }
        }

        /// <summary>
        /// Private with no SerializeField, so Unity does not serialize it; it starts at NONE, the
        /// enum's default.
        /// </summary>
        private CombatStatus _status;
        public CombatStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// True while the combat is still NONE or already INVICTUS; DEFEATED or FINISHED make it
        /// false.
        /// </summary>
        public bool InvictusCandidate {
            get {
                return _status == CombatStatus.NONE || _status == CombatStatus.INVICTUS;
            }
        }
    }

    [Serializable]
    public class Tier
    {
        [LateAttribute]
        public ArenaData _arenaData;
        [HideInInspector]
        public string _arenaDataId;
        public ArenaData Arena
        {
            get { return AssetId.Resolve<ArenaData>(_arenaData, _arenaDataId); }
        }
        public CombatData[] _combats;
        public CombatData[] Combats
        {
            get { return _combats; }
        }
    }

    public Tier[] _tiers;
    public Tier[] Tiers
    {
        get { return _tiers; }
    }

    public Reward _reward;
    public Reward TournamentReward
    {
        get { return _reward; }
    }

    public StoreData _storeDataInfo;
    public StoreData StoreDataInfo {
        get { return _storeDataInfo; }
    }

    /// <summary>
    /// New assets start locked for first play unless the inspector value is changed.
    /// </summary>
    public bool _firstPlayLocked = true;
    public bool FirstPlayLocked {
        get { return _firstPlayLocked; }
    }

    public class Progression
    {
        public int CurrentCombat
        {
            get;
            set;
        }

        public int TotalCombats
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Like Status, these flags are private with no SerializeField, so Unity leaves them out of the
    /// saved asset.
    /// </summary>
    private bool _won;
    public bool Won
    {
        get { return _won; }
        set { _won = value; }
    }

    private bool _invictus;
    public bool Invictus
    {
        get { return _invictus; }
        set { _invictus = value; }
    }

    private bool _locked;
    public bool Locked
    {
        get { return _locked; }
        set { _locked = value; }
    }
}
