/*
 * A MonoBehaviour that forwards combat camera commands to the active CombatCameraConfig and drives
 * its per-frame update against the sibling CameraController. Awake selects the default
 * configuration. SetCameraConfig swaps in another one, falls back to the default on null, and runs
 * Init on the result. Update does nothing while CanUpdate is false or the controller is paused.
 * Restart clears the pause, resets every behaviour and re-enables updates.
 */
using UnityEngine;

[RequireComponent(typeof(CameraController))]
public class CombatCameraController : MonoBehaviour, ICombatCamera
{
    public CombatCameraConfig _defaultCameraConfiguration;

    private CameraController _controller;
    private CombatCameraConfig _currentCameraConfiguration;

    private CombatTime _combatTime;
    
    private bool _pause = false;
    private bool _canUpdate = true;

    /// <summary>
    /// Holds whatever Init was given; this class does not read it.
    /// </summary>
    public CombatTime CombatTimeWrapper
    {
        get { return _combatTime; }
    }

    public bool CanUpdate
    {
        get { return _canUpdate; }
        set { _canUpdate = value; }
    }

    /// <summary>
    /// Awake assigns the default config without calling its Init, so its attack and damage events
    /// stay unconnected until SetCameraConfig runs.
    /// </summary>
    public void Awake()
    {
        _pause = false;

        _controller = GetComponent<CameraController>();

        _currentCameraConfiguration = _defaultCameraConfiguration;
    }
        
    public void SetCameraConfig(CombatCameraConfig cameraConfiguration)
    {
        if(cameraConfiguration == null)
        {
            _currentCameraConfiguration = _defaultCameraConfiguration;
        }
        else
        {
            _currentCameraConfiguration = cameraConfiguration;
        }
        
        // This is null only when no default is assigned either, and then Init is skipped.
        if(_currentCameraConfiguration != null)
        {
            _currentCameraConfiguration.Init();
        }
    }

    public void Init(CombatTime combatTime)
    {
        _combatTime = combatTime;
    }

    public void Pause()
    {
        _pause = true;
    }
    
    public void Resume()
    {
        _pause = false;
    }

    /// <summary>
    /// Behaviour curves are keyed in Time.time, so frames skipped while paused are not replayed on
    /// resume; curves simply continue at the current time.
    /// </summary>
    public void Update()
    {
        if(_canUpdate)
        {
            if(!_pause)
            {
                _currentCameraConfiguration.UpdateConfig(_controller);
            }
        }
    }


    public void ExecuteIdle(IdleCameraBehaviour.IdleConfig id)
    {
        _currentCameraConfiguration.ExecuteIdle(id);
    }
    

    public void ExecuteAttack(float angle, CombatEnums.Direction direction, AttackCameraBehaviour.AttackConfig id)
    {
        _currentCameraConfiguration.ExecuteAttack(angle, direction, id);
    }
            
    public void ExecuteShake(ShakeCameraBehaviour.ShakeConfig id)
    {
        _currentCameraConfiguration.ExecuteShake(id);
    }
    
    public void ExecuteDodge(float angle, DodgeCameraBehaviour.DodgeConfig id)
    {
        _currentCameraConfiguration.ExecuteDodge(angle, id);
    }

    public void ExecuteDodgeBack()
    {
        _currentCameraConfiguration.ExecuteDodgeBack();
    }
    

    public void ExecuteDamage(DamageCameraBehaiour.DamageConfig id)
    {
        _currentCameraConfiguration.ExecuteDamage(id);
    }

    public void ExecuteSpecial(SpecialAttackCameraBehaviour.SpecialAttackConfig id)
    {
        _currentCameraConfiguration.ExecuteSpecial(id);
    }

    public void ExecuteSpecialStop()
    {
        _currentCameraConfiguration.ExecuteSpecialStop();
    }

    public void Restart()
    {
        _pause = false;

        _currentCameraConfiguration.Reset(_controller);
        _canUpdate = true;
    }
}
