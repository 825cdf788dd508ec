/*
 * Holds the enemy's weak and strong attack clip banks and lets other code swap any of its sound
 * banks at runtime; most setters overwrite fields not declared here, so they come from
 * ParticipantSoundController. OnWeakAttack and OnStrongAttack pick a random clip from the matching
 * bank through GetRandomSFXFromBank and pass it to the shared SoundManager instance, so a bank
 * must be assigned before its play method runs.
 */
using UnityEngine;


public class EnemySoundController : ParticipantSoundController
{
    public AudioClip[] _weakAttackClip;
    public AudioClip[] _strongAttackClip;

    // Listener functions
    public void SetWeakAttackBank(AudioClip[] bank)
    {
        // Stores the caller's array reference, not a copy, so later edits to that array show up in
        // what this controller plays.
        _weakAttackClip = bank;
    }

    public void SetStrongAttackBank(AudioClip[] bank)
    {
        _strongAttackClip = bank;
    }

    public void SetDamageWeakBank(AudioClip[] bank)
    {
        _damageWeakClip = bank;
    }

    public void SetDamageStrongBank(AudioClip[] bank)
    {
        _damageStrongClip = bank;
    }

    public void SetBlockBank(AudioClip[] bank)
    {
        _blockClip = bank;
    }

    public void SetRaiseShieldBank(AudioClip[] bank)
    {
        _raiseShieldClip = bank;
    }

    public void SetSlowDownBank(AudioClip[] bank)
    {
        _slowDownClip = bank;
    }

    public void SetVoiceOverBank(AudioClip[] bank)
    {
        _voicesOver = bank;
    }

    public void SetScreamsBank(AudioClip[] bank)
    {
        _screams = bank;
    }

    public void SetEffectsBank(AudioClip[] bank)
    {
        _effects = bank;
    }

    public void SetCombatBank(AudioClip[] bank)
    {
        _combat = bank;
    }

    public void OnWeakAttack()
    {
        SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_weakAttackClip));
    }

    public void OnStrongAttack()
    {
        SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_strongAttackClip));
    }
}
