/*
 * Plays a hit reaction on two eased curves keyed in absolute Time.time: the eye bobs up and back
 * to rest, while the position moves back along -z and returns. Start ignores calls while a
 * reaction is running. Otherwise it stores the config, builds both curves, raises
 * DamageStartedDelegate with the shake unless it is NONE, and activates. Update adds both offsets
 * each frame and deactivates once Time.time passes the last key of both curves.
 */
using UnityEngine;
using System;

[Serializable]
public class DamageCameraBehaiour : ICameraBehaviour
{
    public enum DamageConfig
    {
        PLAYER_LOW = 0,
        PLAYER_HIGH = 1,
        PLAYER_BLOCK = 2,
        ENEMY_BLOCK = 3
    }

    public DamageConfigData _playerLow;
    public DamageConfigData _playerHigh;
    public DamageConfigData _playerBlock;
    public DamageConfigData _enemyBlock;

    public delegate void DamageStarted(ShakeCameraBehaviour.ShakeConfig shake);
    public DamageStarted DamageStartedDelegate;

    private DamageConfigData _config;
    private AnimationCurve _lookAtCurve;
    private AnimationCurve _positionCurve;
    private bool _active = false;

    // Create Curves    
    public void CreateAnimationCurve()
    {
        // Each curve spends half its time going out and half coming back. With MoveUpTime 0.3 and
        // MoveUpDistance 0.5, the lift peaks at 0.5 after 0.15 s and is back at 0 after 0.3 s.
        // Both curves start at the same Time.time, so they run in parallel.
        float startTime = Time.time;

        AnimationCurve curveMoveUpForward = AnimationCurve.EaseInOut(startTime, 0f, startTime + (_config.MoveUpTime / 2), _config.MoveUpDistance);

        startTime += (_config.MoveUpTime / 2);
        AnimationCurve curveMoveUpBack = AnimationCurve.EaseInOut(startTime, _config.MoveUpDistance, startTime + (_config.MoveUpTime / 2), 0f);

        
        startTime = Time.time;
        AnimationCurve curveMoveBackForward = AnimationCurve.EaseInOut(startTime, 0f, startTime + (_config.MoveBackTime / 2), -_config.MoveBackDistance);

        startTime += (_config.MoveBackTime / 2);
        AnimationCurve curveMoveBackBack = AnimationCurve.EaseInOut(startTime, -_config.MoveBackDistance, startTime + (_config.MoveBackTime / 2), 0f);
                
        _lookAtCurve = new AnimationCurve(curveMoveUpForward.keys);

        foreach(Keyframe key in curveMoveUpBack.keys) _lookAtCurve.AddKey(key);
        

        _positionCurve = new AnimationCurve(curveMoveBackForward.keys);

        foreach(Keyframe key in curveMoveBackBack.keys) _positionCurve.AddKey(key);
    }

    public void Start(DamageConfigData config)
    {        
        if(!_active)
        {
            _config = config;

            CreateAnimationCurve();

            if(_config.Shake != ShakeCameraBehaviour.ShakeConfig.NONE)
            {
                DamageStartedDelegate(_config.Shake);
            }

            _active = true;
        }
    }

    public void Start(DamageConfig id)
    {
        switch(id)
        {
            case DamageConfig.PLAYER_LOW:
            {
                Start(_playerLow);
            }
            break;
            case DamageConfig.PLAYER_HIGH:
            {
                Start(_playerHigh);
            }
            break;
            case DamageConfig.PLAYER_BLOCK:
            {
                Start(_playerBlock);
            }
            break;
            case DamageConfig.ENEMY_BLOCK:
            {
                Start(_enemyBlock);
            }
            break;
        }
    }


    public void Update(CameraTransform localTransform, CameraTransform globalTransform)
    { 
        if(!_active) return;
        
        float offset = _lookAtCurve.Evaluate(Time.time);
        
        localTransform.Eye += offset * Vector3.up;
        
        offset = _positionCurve.Evaluate(Time.time);

        localTransform.Position += offset * Vector3.forward;
        
        // Both curves must have ended, so the longer of MoveUpTime and MoveBackTime decides when
        // the reaction stops.
        if(Time.time > _lookAtCurve.keys[_lookAtCurve.length-1].time)
            if(Time.time > _positionCurve.keys[_positionCurve.length-1].time)            
                _active = false;
    }

    public void StopBehaviour()
    {
        _active = false;
    }
}
