/*
 * Sways the camera in a Lissajous-like pattern. The x and y offsets are sines of two phase angles
 * that advance at rates scaled by FUNCTION_MULT_FACTOR_A and _B, 2 and 3. Update adds the offset
 * to Position, copies the result into Eye, and advances both phases by frame time times the
 * current speed. Every CurrentSpeedTimeOut seconds it picks a new speed between MovementSpeedMin
 * and MovementSpeedMax.
 */
using System;
using UnityEngine;

[Serializable]
public class IdleCameraBehaviour : ICameraBehaviour
{
    public enum IdleConfig
    {
        SLOW = 0,
        FAST = 1
    }

    public static readonly float FUNCTION_MULT_FACTOR_A = 2.0f;
    public static readonly float FUNCTION_MULT_FACTOR_B = 3.0f;

    public IdleConfigData _slow;
    public IdleConfigData _fast;
    
    private bool _active = false;

    private float _speedChangeStartTime;
    private float _currentSpeed;

    private float _currentXAngle;
    private float _currentYAngle;

    private IdleConfigData _config;

    /// <summary>
    /// Restarting resets both phases to zero and the speed to the minimum, so the sway starts from
    /// the rest position.
    /// </summary>
    public void Start(IdleConfigData config)
    {                
        _config = config;

        _active = true;

        _speedChangeStartTime = Time.time;
        _currentSpeed = _config.MovementSpeedMin;
        
        _currentXAngle = 0f;
        _currentYAngle = 0f;
    }

    public void Start(IdleConfig id)
    {
        switch(id)
        {
            case IdleConfig.SLOW:
                Start(_slow);
            break;
            case IdleConfig.FAST:
                Start(_fast);
            break;
        }
    }

    public void Update(CameraTransform localTransform, CameraTransform globalTransform)
    {
        if(!_active) return;

        float valueX = _config.RadiusXDistance * Mathf.Sin(_currentXAngle);
        float valueY = _config.RadiusYDistance * Mathf.Sin(_currentYAngle);
        
        Vector3 pos = localTransform.Position;

        pos.x = pos.x + valueX;
        pos.y = pos.y + valueY;

        localTransform.Position = pos;
        // Eye is set to the swayed position rather than offset, so any earlier Eye change in this
        // frame is replaced.
        localTransform.Eye = pos;

        // Example: speed 1 at 60 fps adds about 0.033 rad to the x phase and 0.05 rad to the y
        // phase each frame.
        _currentXAngle += Time.deltaTime * (_currentSpeed * FUNCTION_MULT_FACTOR_A);
        _currentYAngle += Time.deltaTime * (_currentSpeed * FUNCTION_MULT_FACTOR_B);

        UpdateSpeed();
    }

    private void UpdateSpeed()
    {
        if((Time.time - _speedChangeStartTime) > _config.CurrentSpeedTimeOut)
        {
            // The new speed takes effect on the next frame's phase step.
            _currentSpeed = UnityEngine.Random.Range(_config.MovementSpeedMin, _config.MovementSpeedMax);
            _speedChangeStartTime = Time.time;
        }
    }

    public void StopBehaviour()
    {
        _active = false;
    }
}
