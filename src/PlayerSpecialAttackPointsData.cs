/*
 * Serializable table of integer point amounts, one per combat event: two enemy attack strengths, a
 * scratch, four kinds of player success and three kinds of break. PlayerStateAttack adds
 * PlayerSuccessfulAttack to the owner's SpecialAttackPoints when a hit deals damage or a parry
 * succeeds. It adds PlayerScratchAttack when a hit only scratches. Every field defaults to zero,
 * so an unconfigured event adds nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerSpecialAttackPointsData
{
    public int _enemyWeakAttack;
    public int _enemyStrongAttack;

    public int _playerScratchAttack;

    public int _playerSuccessfulAttack;
    public int _playerSuccessfulBlock;
    public int _playerSuccessfulDodge;
    public int _playerSuccessfulParry;

    public int _playerBlockBreak;
    public int _playerDodgeBreak;
    public int _playerParryBreak;

    public int EnemyWeakAttack
    {
        get
        {
            return _enemyWeakAttack;
        }
    }
    public int EnemyStrongAttack
    {
        get
        {
            return _enemyStrongAttack;
        }
    }

    public int PlayerScratchAttack
    {
        get
        {
            return _playerScratchAttack;
        }
    }

    public int PlayerSuccessfulAttack
    {
        get
        {
            return _playerSuccessfulAttack;
        }
    }
    public int PlayerSuccessfulBlock
    {
        get
        {
            return _playerSuccessfulBlock;
        }
    }
    public int PlayerSuccessfulDodge
    {
        get
        {
            return _playerSuccessfulDodge;
        }
    }
    public int PlayerSuccessfulParry
    {
        get
        {
            return _playerSuccessfulParry;
        }
    }

    public int PlayerBlockBreak
    {
        get
        {
            return _playerBlockBreak;
        }
    }
    public int PlayerDodgeBreak
    {
        get
        {
            return _playerDodgeBreak;
        }
    }
    public int PlayerParryBreak
    {
        get
        {
            return _playerParryBreak;
        }
    }
}
