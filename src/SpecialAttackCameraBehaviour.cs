/*
 * Moves the global camera to a config's TargetCamera pose, holds it there for HoldPositionTime,
 * then carries it back to the pose it had when the special attack began. The return follows a
 * speed profile over a unit progress s: accelerate to MaxVel, cruise, then decelerate. Start
 * ignores calls while active or when the config has no target camera. Update captures the original
 * pose on its first active frame and restores it exactly when the return ends.
 */
using UnityEngine;
using System;

[Serializable]
public class SpecialAttackCameraBehaviour : ICameraBehaviour
{
    public enum SpecialAttackConfig
    {
        SPECIAL_ATTACK_LVL_1 = 0,
        SPECIAL_ATTACK_LVL_2 = 1,
        SPECIAL_ATTACK_LVL_3 = 2
    }

    public SpecialAttackConfigData _specialAttackLvl1;
    public SpecialAttackConfigData _specialAttackLvl2;
    public SpecialAttackConfigData _specialAttackLvl3;

    private bool _active = false;
    
    private Vector3 _originalPosition;
    private Vector3 _originalEye;
    
    /// <summary>
    /// When _saveInitialPosition is false, the next Update captures the pose. _holdPosition and
    /// _moveBack are the two phases, and they are never both true.
    /// </summary>
    private bool _saveInitialPosition;
    private bool _holdPosition;   
    private bool _moveBack;       
    
    private float _holdTimer;
    private float _moveBackTimer;
    
    /// <summary>
    /// _t1, _t2 and _t3 are the accelerate, cruise and decelerate durations, and _s1, _s2 and _s3
    /// the progress covered in each; the three distances sum to 1.
    /// </summary>
    private float _t1, _t2, _t3, _totalTime;
    private float _s1, _s2, _s3;
    
    private SpecialAttackConfigData _config;
    
    public void Start(SpecialAttackConfigData config)
    {                
        if(!_active && config.TargetCamera != null)
        {
            _config = config;
            
            _holdTimer = _config.HoldPositionTime;
            _holdPosition = true;
            
            _saveInitialPosition = false;             
            _moveBack = false;            
            
            _active = true;
        }
    }

    public void Start(SpecialAttackConfig id)
    {
        switch(id)
        {
            case SpecialAttackConfig.SPECIAL_ATTACK_LVL_1:
                Start(_specialAttackLvl1);
            break;
            case SpecialAttackConfig.SPECIAL_ATTACK_LVL_2:
                Start(_specialAttackLvl2);
            break;
            case SpecialAttackConfig.SPECIAL_ATTACK_LVL_3:
                Start(_specialAttackLvl3);
            break;
        }
    }

    public void Update(CameraTransform localTransform, CameraTransform globalTransform)
    {
        if(_active)
        {
            if (!_saveInitialPosition)
            {
                _saveInitialPosition = true;
                    _originalPosition = globalTransform.Position;
                    _originalEye = globalTransform.Eye;
            }        
        
            // The return branch runs before the hold branch, so the frame that ends the hold still
            // applies the target pose, and the return starts on the next frame.
            if (_moveBack)
            {
                _moveBackTimer += Time.deltaTime;
                // Reaching _totalTime sets the exact original pose, so progress never has to land
                // on 1 exactly.
                if (_moveBackTimer >= _totalTime)
                {                 
                    _moveBackTimer = 0.0f;
                    _moveBack = false;
                     _saveInitialPosition = false;

                    _active = false;
                    
                    globalTransform.Position = _originalPosition;
                    globalTransform.Eye = _originalEye;
                }
                else
                {
                    float s = 0.0f;
                    float t = 0.0f;
    
                    // Position under constant acceleration, piece by piece: a·t²/2, then linear at
                    // MaxVel, then MaxVel·t − d·t²/2. Each piece is offset by the progress of the
                    // earlier phases.
                    if (_moveBackTimer < _t1)
                    {
                        t = _moveBackTimer;
                        s = _config.Acceleration * t * t / 2.0f;
                    }
                    else if (_moveBackTimer < (_t1 + _t2))
                    {
                        t = _moveBackTimer - _t1;
                        s = _s1 + _config.MaxVel * t;
                    }
                    else
                    {
                        t = (_moveBackTimer - _t1 - _t2);
                        s = _s1 + _s2 + _config.MaxVel * t - _config.Deceleration * t * t / 2.0f;
                    }
              
                    // The eye moves linearly by s from the target's eye to the original. The
                    // position is placed at a distance from that eye blended by s from the
                    // target's distance to the original's. Its direction points from the eye
                    // toward the point s of the way from the target position to the original one.
                    Vector3 interpolatedLookAt = Vector3.Lerp(_config.TargetCamera.Eye, _originalEye, s);
                    
                    float origDist = (_config.TargetCamera.Position - interpolatedLookAt).magnitude;
                    float targetDist = (_originalPosition - interpolatedLookAt).magnitude;
                    float interpolatedDist = origDist + (targetDist - origDist) * s;
                    
                    
                    Vector3 dir = _originalPosition - _config.TargetCamera.Position;
                    
                    Vector3 interpolatedPos = _config.TargetCamera.Position + s * dir - interpolatedLookAt;
                    interpolatedPos.Normalize();
                    globalTransform.Position = interpolatedLookAt + interpolatedDist * interpolatedPos;
                    globalTransform.Eye = interpolatedLookAt;
                }
            }
            if (_holdPosition)
            {
                globalTransform.Position = _config.TargetCamera.Position;
                globalTransform.Eye = _config.TargetCamera.Eye;

                // The hold counts down in scaled frame time; reaching zero or below starts the
                // return.
                _holdTimer -= Time.deltaTime;
                if (_holdTimer <= 0.0f)
                {
                    _holdTimer = 0.0f;
                    _holdPosition = false;
                    _moveBack = true;                

                    // With MaxVel 2 and Acceleration and Deceleration 8: _t1 = _t3 = 0.25, _s1 =
                    // _s3 = 0.25, _s2 = 0.5, _t2 = 0.25, total 0.75 s. With both set to 4, each
                    // ramp covers 0.5, so _s2 is 0 and there is no cruise.
                    _t1 = _config.MaxVel / _config.Acceleration;
                    _s1 = _config.Acceleration * _t1 * _t1 / 2.0f;
                    
                    _t3 = _config.MaxVel / _config.Deceleration;
                    _s3 = _config.MaxVel * _t3 - _config.Deceleration * _t3 * _t3 / 2.0f;
                    
                    _s2 = 1.0f - _s3 - _s1;
                    _t2 = (_s2 / _config.MaxVel);
                    
                    _totalTime = _t1 + _t2 + _t3;
                    
                    _moveBackTimer = 0.0f;
                }
            }
        }
    }

    
    public void StopBehaviour()
    {
        _active = false;
    }
}
