/*
 * Forwards string-named requests from a character's model to that character's controllers. Start
 * resolves a controller from the root of the hierarchy down, either a PlayerController or an
 * EnemyController according to IsPlayer, along with the matching sound controller. It then primes
 * that sound controller with a stage variation count. The public methods forward to these cached
 * references.
 */
using UnityEngine;

public class EventListener : MonoBehaviour
{
    private ParticipantSoundController _soundController;
    private bool _isPlayer;
    private EnemyController _enemy;
    private PlayerController _player;

    /// <summary>
    /// Read once by Init during Start; changing it later does not re-resolve the cached
    /// controllers.
    /// </summary>
    public bool IsPlayer
    {
        get 
        {
            return _isPlayer;
        }
        set 
        {
            _isPlayer = value;
        }
    }

    // Use this for initialization
    public void Start()
    {
        Init();
    }

    /// <summary>
    /// Each lookup runs only while its field is still null. Searching from transform.root lets the
    /// listener sit on any child of the character.
    /// </summary>
    private void Init()
    {
        if (_isPlayer)
        {
            if (_player == null)
            {
                _player = this.gameObject.transform.root.GetComponentInChildren<PlayerController>();
            }
        }
        else
        {
            if (_enemy == null)
            {
                _enemy = this.gameObject.transform.root.GetComponentInChildren<EnemyController>();
            }
        }
        if (_soundController == null)
        {
            if (_isPlayer)
            {
                _soundController = this.gameObject.transform.root.gameObject.GetComponentInChildren<PlayerSoundController>();
                
                if (_soundController != null)
                {
                    // For the player, the variation count comes from the enemy the player faces.
                    _soundController.SetUpRandomVoiceSounds(_player.EnemyController.TotalStageVariations());
                }
            }
            else
            {
                _soundController = this.gameObject.transform.root.gameObject.GetComponentInChildren<EnemySoundController>();

                // Voice variations need both the enemy (absent on the enemy selection's model) and
                // the sound controller just looked up.
                if (_enemy != null && _soundController != null)
                {
                    _soundController.SetUpRandomVoiceSounds(_enemy.TotalStageVariations());
                }
            }
        }
    }

    public void PlaySound(string soundToPlay)
    {
        _soundController.PlayEventClip(soundToPlay);
    }

    /// <summary>
    /// Only the two listed sound types reach the sound controller; any other string is ignored.
    /// </summary>
    public void PlayRandomSound(string typeOfSound)
    {
        switch (typeOfSound)
        {
            case "VoiceOver":
            case "Victory": _soundController.PlayRandomEventClip(typeOfSound); break;
        }
    }

    public void ShakeCamera(string typeOfShake)
    {
        
    }

    /// <summary>
    /// Only "Head" is handled; other names do nothing.
    /// </summary>
    public void FinishHim(string fatality)
    {
        switch (fatality)
        {
            case "Head": _enemy.LoseHead(); break;
        }
    }

    public void BloodSpill(string bodyPart)
    {
        _enemy.BloodSpill(bodyPart);
    }


    /// <summary>
    /// A resolved enemy takes precedence; otherwise the player controller receives the change.
    /// </summary>
    public void ChangeNode(string objectToChange)
    {
        
        if (_enemy != null)
        {
            _enemy.ChangeNode(objectToChange);
        }
        else
        {
            _player.ChangeNode(objectToChange);
        }
    }
}
