/*
 * An asset that holds one instance of each camera behaviour and routes commands to them. Init
 * connects the attack-end and damage-start events to the shake behaviour. Each frame, UpdateConfig
 * clears the local transform and then runs every behaviour in a fixed order, so their offsets
 * stack. Reset clears the transform and stops every behaviour.
 */
using UnityEngine;
using System;

[Serializable]
public class CombatCameraConfig : ScriptableObject, ICombatCamera
{
    public IdleCameraBehaviour _idleCamera;
    public AttackCameraBehaviour _attackCamera;
    public ShakeCameraBehaviour _shakeCamera;
    public DodgeCameraBehaviour _dodgeCamera;
    public DamageCameraBehaiour _damageCamera;
    public SpecialAttackCameraBehaviour _specialCamera;

    public void Init()
    {
        // Uses +=, so each extra Init call subscribes the shake again, and one event then starts
        // it that many times.
        _attackCamera.AttackEndDelegate += new AttackCameraBehaviour.AttackEnd(_shakeCamera.Start);
        _damageCamera.DamageStartedDelegate += new DamageCameraBehaiour.DamageStarted(_shakeCamera.Start);
    }

    public void ExecuteIdle(IdleCameraBehaviour.IdleConfig id)
    {
        _idleCamera.Start(id);
    }
    

    public void ExecuteAttack(float angle, CombatEnums.Direction direction, AttackCameraBehaviour.AttackConfig id)
    {
        _attackCamera.Start(angle, direction, id);
    }
            
    public void ExecuteShake(ShakeCameraBehaviour.ShakeConfig id)
    {
        _shakeCamera.Start(id);
    }
    
    public void ExecuteDodge(float angle, DodgeCameraBehaviour.DodgeConfig id)
    {
        _dodgeCamera.Start(angle, id);
    }

    public void ExecuteDodgeBack()
    {
        _dodgeCamera.Stop();
    }
    

    public void ExecuteDamage(DamageCameraBehaiour.DamageConfig id)
    {
        _damageCamera.Start(id);
    }

    public void ExecuteSpecial(SpecialAttackCameraBehaviour.SpecialAttackConfig id)
    {
        _specialCamera.Start(id);
    }

    public void ExecuteSpecialStop()
    {
        _specialCamera.StopBehaviour();
    }

    public void UpdateConfig(CameraController _controller)
    {
        // Local offsets are rebuilt from scratch each frame. Idle runs first because it sets Eye
        // to its swayed Position, and the behaviours after it add to that; the special attack
        // writes the global transform instead.
        _controller.LocalTransform.Reset();

        _idleCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
        _attackCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
        _shakeCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
        _dodgeCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
        _damageCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
        _specialCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
    }

    /// <summary>
    /// Stopping every behaviour also drops queued attacks and pending dodge timers.
    /// </summary>
    public void Reset(CameraController _controller)
    {
        _controller.LocalTransform.Reset();

        _idleCamera.StopBehaviour();
        _attackCamera.StopBehaviour();
        _shakeCamera.StopBehaviour();
        _dodgeCamera.StopBehaviour();
        _damageCamera.StopBehaviour();
        _specialCamera.StopBehaviour();
    }
}
