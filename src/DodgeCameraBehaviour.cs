/*
 * Shifts the camera sideways for a dodge in two timed phases, each after a short delay. Start is
 * ignored while any phase or delay is pending; otherwise it stores the config and a timestamp.
 * Once Delay passes, Update builds an eased curve from 0 to Distance over DodgeTime, then holds at
 * Distance. Stop, accepted only during the forward phase, flags the return after BackDelay. The
 * return curve to zero over BackTime is built once the forward curve has ended. The offset moves
 * Position along the angle, and Eye too unless Rotate is set.
 */
using UnityEngine;
using System;

[Serializable]
public class DodgeCameraBehaviour : ICameraBehaviour
{
    public enum DodgeConfig
    {
        MOVE = 0,
        ROTATE = 1
    }

    public DodgeConfigData _dodgeMove;
    public DodgeConfigData _dodgeRotate;

    private AnimationCurve _curve;
    
    /// <summary>
    /// _updateDodgeForward stays true through the hold at Distance until the return curve is built.
    /// _updateDodgeBackward can be true alongside it, which means the return is waiting for the
    /// forward curve to end.
    /// </summary>
    private bool _updateDodgeForward = false;
    private bool _updateDodgeBackward = false;

    private float _moveAngle;

    private DodgeConfigData _config;

    /// <summary>
    /// Both delay timers share _startTime; the guards in Start and Stop keep the two timers from
    /// running at once.
    /// </summary>
    private float _startTime;
    private float _nextMoveAngle;
    private bool _checkDodgeTime = false;
    private bool _checkDodgeBackTime = false;
    
    public void Start(float angle, DodgeConfig id)
    {
        switch(id)
        {
            case DodgeConfig.MOVE:
            {
                Start(angle, _dodgeMove);
            }
            break;
            case DodgeConfig.ROTATE:
            {
                Start(angle, _dodgeRotate);
            }
            break;
        }
    }

    public void Start(float angle, DodgeConfigData config)
    {
        if(!_updateDodgeBackward && !_updateDodgeForward && !_checkDodgeTime && !_checkDodgeBackTime)
        {
            _config = config;

            StartDodgeTimer(angle);
        }
    }


    private void StartDodge(float directionAngle)
    {
        if(!_updateDodgeBackward && !_updateDodgeForward)
        {
            if(!_updateDodgeForward)
            {
                CreateAnimationCurveForward();
            }
            
            // The angle is stored when the delay ends, but it is the value that Start passed.
            _moveAngle = directionAngle;

            _updateDodgeForward = true;
        }
    }

    void StartDodgeTimer(float directionAngle)
    {
        _startTime = Time.time;
        _nextMoveAngle = directionAngle;
        _checkDodgeTime = true;
    }
    
    private void CheckDodge()
    {
        if(_checkDodgeTime)
        {
            // The comparison is strict: with Delay 0.05, the curve starts on the first frame more
            // than 0.05 s after Start.
            if(Time.time - _startTime > _config.Delay)
            {
                _checkDodgeTime = false;
                StartDodge(_nextMoveAngle);
            }
        }
    }

    public void Stop()
    {
        if(_updateDodgeForward && !_updateDodgeBackward && !_checkDodgeTime && !_checkDodgeBackTime)
        {
            StartDodgeBackTimer();
        }
    }

    private void StartBack()
    {
        _updateDodgeBackward = true;
    }

    void StartDodgeBackTimer()
    {
        _startTime = Time.time;
        _checkDodgeBackTime = true;
    }
    
    private void CheckDodgeBack()
    {
        if(_checkDodgeBackTime)
        {
            if(Time.time - _startTime > _config.BackDelay)
            {
                _checkDodgeBackTime = false;
                StartBack();
            }
        }
    }

    public void Update(CameraTransform localTransform, CameraTransform globalTransform)
    {
        // The delay checks run before evaluation, so a curve created by CheckDodge this frame is
        // evaluated at its first key, giving zero.
        CheckDodge();
        CheckDodgeBack();

        if(_updateDodgeForward || _updateDodgeBackward)
        {
            float offset = 0f;

            // Past the curve's end, the forward phase holds Distance, or hands over to the return
            // curve if the return was flagged; this frame still uses Distance. The return phase
            // simply ends here and applies no offset.
            if(Time.time > _curve.keys[_curve.length-1].time)
            {
                if(_updateDodgeForward)
                {
                    offset = _config.Distance;

                    if(_updateDodgeBackward)
                    {
                        CreateAnimationCurveBackward();
                        _updateDodgeForward = false;
                    }
                }
                else if(_updateDodgeBackward)
                {
                    _updateDodgeBackward = false;
                }
            }
            else
            {
                offset = _curve.Evaluate(Time.time);
            }

            // Angle 0 moves along +y and 90 along +x, because x uses the sine and y the cosine.
            float angleRad = _moveAngle * Mathf.Deg2Rad;

            float valueX = offset * Mathf.Sin(angleRad);
            float valueY = offset * Mathf.Cos(angleRad);

            Vector3 pos = localTransform.Position;

            pos.x = pos.x + valueX;
            pos.y = pos.y + valueY;

            localTransform.Position = pos;

            if(!_config.Rotate)
            {
                Vector3 posEye = localTransform.Eye;

                posEye.x = posEye.x + valueX;
                posEye.y = posEye.y + valueY;

                localTransform.Eye = posEye;
            }
        }
    }

    private void CreateAnimationCurveForward()
    {
        float startTime = Time.time;

        AnimationCurve curveStart = AnimationCurve.EaseInOut(startTime, 0f, startTime + _config.DodgeTime, _config.Distance);

        _curve = new AnimationCurve(curveStart.keys);
    }

    private void CreateAnimationCurveBackward()
    {
        float startTime = Time.time;

        AnimationCurve curveBackward = AnimationCurve.EaseInOut(startTime, _config.Distance, startTime + _config.BackTime, 0f);
        
        _curve = new AnimationCurve(curveBackward.keys);
    }

    /// <summary>
    /// Clears every phase and timer. No offset is applied afterwards, since CombatCameraConfig
    /// resets LocalTransform each frame.
    /// </summary>
    public void StopBehaviour()
    {
        _updateDodgeBackward = false;
        _updateDodgeForward = false;
    
        _checkDodgeTime = false;
        _checkDodgeBackTime = false;
    }
}
