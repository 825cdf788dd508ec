using UnityEngine;

/// <summary>
/// Plays the player's combat sound effects. Each On… callback picks a random clip from its own bank
/// and sends it to SoundManager. PlayEventClip adds numbered miss clips on top of the base class
/// handling.
/// </summary>
public class PlayerSoundController : ParticipantSoundController {

    #region SFX
    
    public AudioClip[] _scratchClip;
    public AudioClip[] _attackClip;
    public AudioClip[] _lastAttackClip;
    public AudioClip[] _criticalAttackClip;
    public AudioClip[] _staminaOutClip;
    public AudioClip[] _missClip;
    public AudioClip[] _dodgeClip;
    public AudioClip[] _parryClip;

    public AudioClip[] _potionClip;

    public AudioClip[] _specialAttackLvlUpClip;
    public AudioClip[] _specialAttackClip;
    public AudioClip[] _specialAttackWeaponHitClip;
    public AudioClip[] _specialAttackShieldHitClip;

    // SFX CALLBACKS

    public void OnScratch() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_scratchClip)); }
    /// <summary>
    /// GetRandomSFXFromBank is inherited, and its handling of an empty or unassigned array is not
    /// shown here.
    /// </summary>
    public void OnAttack() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_attackClip)); }
    public void OnLastAttack() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_lastAttackClip)); }
    public void OnCriticalAttack() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_criticalAttackClip)); }
    public void OnStaminaOut() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_staminaOutClip)); }
    public void OnMiss() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_missClip)); }
    public void OnDodge() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_dodgeClip)); }
    public void OnParry() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_parryClip)); }
    
    public void OnPotion() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_potionClip)); }

    public void OnSpecialAttackLvlUp() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_specialAttackLvlUpClip)); }
    public void OnSpecialAttack() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_specialAttackClip)); }
    public void OnSpecialAttackWeaponHit() { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_specialAttackWeaponHitClip)); }
    public void OnSpecialAttackShieldHit () { SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_specialAttackShieldHitClip)); }

    #endregion
    
    /// <summary>
    /// The base handler always runs first, so a miss name is handled by both it and this override.
    /// </summary>
    public override void PlayEventClip (string name)
    {
        base.PlayEventClip(name);
        
        if (name.Contains("Miss"))
        {
            // The name must begin with "Miss" and be followed by an integer: "Miss2" plays
            // _missClip[2]. int.Parse throws on any other form of a name that contains "Miss".
            int i = int.Parse(name.Substring("Miss".Length));
            // An index past the end of the array logs a warning and plays nothing.
            if (i < _missClip.Length)
            {
                SoundManager.Instance.PlaySoundEffect(_missClip[i]);
            }
            else
            {
                Debug.LogWarning("SoundClip not found: " + name);
            }
        }
    }

}
