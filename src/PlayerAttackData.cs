/*
 * Serializable attack configuration: for each of eight gesture directions a set of six clips, plus
 * timings shared by all directions. PlayerStateAttack picks one direction set per gesture and
 * copies the timings into its stage-length array. The two subclasses carry the extra values it
 * reads, parry, block and override times for regular attacks and slow-down and bonus damage for
 * combo-ending last attacks. It casts to one or the other depending on which kind of attack it
 * builds. The public underscored fields are what Unity serializes; the properties only read them
 * back.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerAttackData
{
    [Serializable]
    public class Animations
    {
        /// <summary>
        /// Preparation, Execution, Overshoot and Blend are played in that order as the stages of
        /// one attack. Parry and Block are read only from the first-attack and regular-attack sets.
        /// </summary>
        public AnimationClip _animPreparation;
        public AnimationClip _animExecution;
        public AnimationClip _animOvershoot;
        public AnimationClip _animBlend;
        public AnimationClip _animParry;
        public AnimationClip _animBlock;

        public AnimationClip AnimPreparation
        {
            get
            {
                return _animPreparation;
            }
        }
        public AnimationClip AnimExecution
        {
            get
            {
                return _animExecution;
            }
        }
        public AnimationClip AnimOvershoot
        {
            get
            {
                return _animOvershoot;
            }
        }
        public AnimationClip AnimBlend
        {
            get
            {
                return _animBlend;
            }
        }
        public AnimationClip AnimParry
        {
            get
            {
                return _animParry;
            }
        }
        public AnimationClip AnimBlock
        {
            get
            {
                return _animBlock;
            }
        }
    }

    public Animations _up;
    public Animations _upRight;
    public Animations _right;
    public Animations _downRight;
    public Animations _down;
    public Animations _downLeft;
    public Animations _left;
    public Animations _upLeft;

    /// <summary>
    /// Each stage time is the length passed to AnimationUtil when that stage's clip starts.
    /// </summary>
    public float _preparationTime = 1.0f;
    public float _executionTime = 1.0f;
    public float _overshootTime = 1.0f;
    public float _blendTime = 1.0f;
    /// <summary>
    /// Time into the Execution stage at which the hit is resolved against the enemy; with the
    /// defaults, half way through a 1 s execution.
    /// </summary>
    public float _applyDamageTime = 0.5f;

    public Animations Left
    {
        get
        {
            return _left;
        }
    }
    public Animations Down
    {
        get
        {
            return _down;
        }
    }
    public Animations DownLeft
    {
        get
        {
            return _downLeft;
        }
    }
    public Animations DownRight
    {
        get
        {
            return _downRight;
        }
    }
    public Animations Right
    {
        get
        {
            return _right;
        }
    }
    public Animations Up
    {
        get
        {
            return _up;
        }
    }
    public Animations UpLeft
    {
        get
        {
            return _upLeft;
        }
    }
    public Animations UpRight
    {
        get
        {
            return _upRight;
        }
    }
    public float PreparationTime
    {
        get
        {
            return _preparationTime;
        }
    }
    public float ExecutionTime
    {
        get
        {
            return _executionTime;
        }
    }
    public float OvershootTime
    {
        get
        {
            return _overshootTime;
        }
    }
    public float BlendTime
    {
        get
        {
            return _blendTime;
        }
    }
    public float ApplyDamageTime
    {
        get
        {
            return _applyDamageTime;
        }
    }
}

[Serializable]
public class PlayerRegularAttackData : PlayerAttackData
{
    /// <summary>
    /// Lengths of the clips played when this attack is parried or blocked.
    /// </summary>
    public float _parryTime = 1.0f;
    public float _blockTime = 1.0f;
    /// <summary>
    /// Time the attack must spend in Overshoot and Blend before PlayerStateAttack.CanOverride
    /// allows the next attack.
    /// </summary>
    public float _attackOverrideTime = 0.1f;

    public float ParryTime
    {
        get
        {
            return _parryTime;
        }
    }
    public float BlockTime
    {
        get
        {
            return _blockTime;
        }
    }
    public float AttackOverrideTime
    {
        get
        {
            return _attackOverrideTime;
        }
    }
}

[Serializable]
public class PlayerLastAttackData : PlayerAttackData
{
    /// <summary>
    /// Time that Time.timeScale stays at _slowDownFactor after the hit; the default factor 0.1 runs
    /// the game at a tenth of normal speed.
    /// </summary>
    public float _slowDownTime = 0.4f;
    public float _slowDownFactor = 0.1f;
    /// <summary>
    /// Multiplies the player's attack power for this last attack; the default 1.0 leaves damage
    /// unchanged.
    /// </summary>
    public float _bonusDamageFactor = 1.0f;

    public float BonusDamageFactor
    {
        get
        {
            return _bonusDamageFactor;
        }
    }

    public float SlowDownFactor
    {
        get
        {
            return _slowDownFactor;
        }
    }

    public float SlowDownTime
    {
        get
        {
            return _slowDownTime;
        }
    }
}
