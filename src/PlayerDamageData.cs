/*
 * Serializable set of eight directional damage clips and one shared duration, with no logic of its
 * own. The public fields are what Unity serializes and exposes for editing; the properties are
 * read-only views of them.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerDamageData
{
    public AnimationClip _damageUp;
    public AnimationClip _damageUpRight;
    public AnimationClip _damageRight;
    public AnimationClip _damageDownRight;
    public AnimationClip _damageDown;
    public AnimationClip _damageDownLeft;
    public AnimationClip _damageLeft;
    public AnimationClip _damageUpLeft;
    /// <summary>
    /// One duration shared by all eight clips; defaults to 1 second.
    /// </summary>
    public float _damageTime = 1.0f;

    public AnimationClip DamageDown
    {
        get
        {
            return _damageDown;
        }
    }
    public AnimationClip DamageDownLeft
    {
        get
        {
            return _damageDownLeft;
        }
    }
    public AnimationClip DamageDownRight
    {
        get
        {
            return _damageDownRight;
        }
    }
    public AnimationClip DamageLeft
    {
        get
        {
            return _damageLeft;
        }
    }
    public AnimationClip DamageRight
    {
        get
        {
            return _damageRight;
        }
    }
    public AnimationClip DamageUp
    {
        get
        {
            return _damageUp;
        }
    }
    public AnimationClip DamageUpLeft
    {
        get
        {
            return _damageUpLeft;
        }
    }
    public AnimationClip DamageUpRight
    {
        get
        {
            return _damageUpRight;
        }
    }

    public float DamageTime
    {
        get
        {
            return _damageTime;
        }
    }
}
