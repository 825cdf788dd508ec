/*
 * Serializable XP tuning data with no logic. StatisticFactor and StatisticCounter each pair a best
 * and a worst reference value, float and int respectively, with separate XpData for victory and
 * for defeat. XpData in turn holds a best and a worst XP factor. All values are read through
 * read-only properties.
 */
using System;

[Serializable]
public class PlayerXpData
{
    [Serializable]
    public class StatisticFactor
    {
        /// <summary>
        /// Public so Unity serializes them; the properties only read them back.
        /// </summary>
        public float _bestFactor;
        public float _worstFactor;

        public XpData _victoryXp;
        public XpData _defeatXp;

        public float BestFactor
        {
            get
            {
                return _bestFactor;
            }
        }

        public float WorstFactor
        {
            get
            {
                return _worstFactor;
            }
        }

        public XpData Victory
        {
            get
            {
                return _victoryXp;
            }
        }

        public XpData Defeat
        {
            get
            {
                return _defeatXp;
            }
        }
    }

    [Serializable]
    public class StatisticCounter
    {
        public int _bestValue;
        public int _worstValue;

        public XpData _victoryXp;
        public XpData _defeatXp;

        public int BestValue
        {
            get
            {
                return _bestValue;
            }
        }

        public int WorstValue
        {
            get
            {
                return _worstValue;
            }
        }

        public XpData Victory
        {
            get
            {
                return _victoryXp;
            }
        }

        public XpData Defeat
        {
            get
            {
                return _defeatXp;
            }
        }
    }

    [Serializable]
    public class XpData
    {
        public float _bestXpFactor;
        public float _worstXpFactor;

        public float BestXpFactor
        {
            get
            {
                return _bestXpFactor;
            }
        }

        public float WorstXpFactor
        {
            get
            {
                return _worstXpFactor;
            }
        }
    } 
}
