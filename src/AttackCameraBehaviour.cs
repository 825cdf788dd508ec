/*
 * Offsets the camera eye along a direction given as an angle in degrees, following a keyed curve:
 * pull back, push forward, hold, relax back past zero, then settle at zero. Start picks one of
 * four serialized AttackConfigData sets and builds _moveCurve against Time.time. Update, called
 * every frame with the local transform, evaluates the curve and adds the result to Eye's x and y
 * until the last key's time passes. A new attack in the same direction while active rebuilds the
 * curve from the current offset. One in another direction is queued while the camera returns to
 * zero, and Update replays it when that return ends.
 */
using UnityEngine;
using System;

[Serializable]
public class AttackCameraBehaviour : ICameraBehaviour
{
    public enum AttackConfig
    {
        FIRST_ATTACK = 0,
        REGULAR_ATTACK = 1,
        ENEMY_ATTACK = 2,
        ENEMY_BLOCKED = 3
    }

    public AttackConfigData _firstAttack;
    public AttackConfigData _regularAttack;
    public AttackConfigData _enemyAttack;
    public AttackConfigData _enemyBlocked;

    /// <summary>
    /// Half of the config's MoveBackTime; it sets the pull-back span and, scaled by
    /// BackTimeMultiFactor, the relax spans.
    /// </summary>
    private float _moveBackTime;
    private float _moveBackDistance;

    /// <summary>
    /// Offset last evaluated by Update; the reaction and fast-back curves start from it, so
    /// retargeting doesn't jump, and it is reset to zero when a curve ends.
    /// </summary>
    private float _currentDistance = 0f;

    private float _waitTime = 0f;

    /// <summary>
    /// Start overwrites both values before any curve is built from them.
    /// </summary>
    private float _moveTimeRelax = 0.6f;
    private float _moveBackTimeRelax = 0.4f;

    /// <summary>
    /// Raised from Update with the config's BackShake; CombatCameraConfig.Init connects it to
    /// ShakeCameraBehaviour.Start.
    /// </summary>
    public delegate void AttackEnd(ShakeCameraBehaviour.ShakeConfig shake);
    public AttackEnd AttackEndDelegate;

    private float _moveDistance;
    private float _moveTime;
    private float _moveAngle;

    private CombatEnums.Direction _direction;

    private AnimationCurve _moveCurve;

    private bool _active = false;
    private bool _blockShake = false;
    private float _blockShakeStartTime;
    private ShakeCameraBehaviour.ShakeConfig _shakeType;

    /// <summary>
    /// Set while an attack in a different direction waits for the fast-back curve to finish; Update
    /// then replays it through Start, which sees the flag and builds a reaction curve instead of
    /// the full one.
    /// </summary>
    private bool _processQueuedAngle = false;
    private float _queuedMoveAngle;
    private CombatEnums.Direction _queuedDirection;
    private AttackConfigData _queuedConfig;

    /// <summary>
    /// Maps the enum to its serialized config; a value outside the four cases does nothing.
    /// </summary>
    public void Start(float angle, CombatEnums.Direction direction, AttackConfig id)
    {
        switch(id)
        {
            case AttackConfig.FIRST_ATTACK:
            {
                Start(angle, direction, _firstAttack);
            }
            break;
            case AttackConfig.REGULAR_ATTACK:
            {
                Start(angle, direction, _regularAttack);
            }
            break;
            case AttackConfig.ENEMY_ATTACK:
            {
                Start(angle, direction, _enemyAttack);
            }
            break;
            case AttackConfig.ENEMY_BLOCKED:
            {
                Start(angle, direction, _enemyBlocked);
            }
            break;
        }
    }

    public void Start(float angle, CombatEnums.Direction direction, AttackConfigData config)
    {
        // Three cases: when idle, start fresh; when active in the same direction, retarget from
        // the current offset; when active in another direction, queue the attack.
        if(_active)
        {
            // The fast-back curve uses the running attack's _moveTime and _moveDistance, since
            // QueueAttack leaves them untouched.
            if(_direction != direction)
            { 
                QueueAttack(angle, direction, config);
                CreateFastBackAnimationCurve();
            }
            else
            {
                // The push is shortened by the distance already covered. With MoveDistance 2 and
                // the camera at 0.5, dist is 1.5 and factor 0.75, so _moveTime becomes MoveTime/2
                // × 0.75. An offset still pulled back, such as -0.5, clamps dist to 2 and gives
                // factor 1.
                float dist = Mathf.Clamp(config.MoveDistance - _currentDistance, 0f, config.MoveDistance);
                float factor = dist / config.MoveDistance;

                _moveDistance = config.MoveDistance;
                _moveTime = config.MoveTime / 2f * factor;

                _moveBackTime = config.MoveBackTime / 2f;
                _moveBackDistance = config.MoveBackDistance;

                _waitTime = config.WaitTime;

                // In this retarget case the relax time is the full config MoveTime, while a fresh
                // start uses half of it.
                _moveTimeRelax = config.MoveTime;
                _moveBackTimeRelax = _moveBackTime * config.BackTimeMultiFactor;

                _moveAngle = angle;

                CreateAnimationCurveReaction();
            }
        }
        else
        {
            // _direction is set only here, so a chain of same-direction attacks keeps the first
            // one's direction, and a queued attack takes over its own direction when replayed.
            _direction = direction;

            _moveDistance = config.MoveDistance;
            _moveTime = config.MoveTime / 2f;
    
            _moveBackTime = config.MoveBackTime / 2f;
            _moveBackDistance = config.MoveBackDistance;

            _waitTime = config.WaitTime;

            _moveTimeRelax = _moveTime;
            _moveBackTimeRelax = _moveBackTime * config.BackTimeMultiFactor;

            _moveAngle = angle;
    
            // Set only when Update replays a queued attack. The camera is already back at zero, so
            // the reaction curve, which has no pull-back, starts from rest.
            if(_processQueuedAngle)
            {
                _processQueuedAngle = false;
                CreateAnimationCurveReaction();
            }
            else
            {
                CreateAnimationCurve();
            }
        }

        // Schedules the shake for when the pull-back and push spans end, measured from this call.
        // A later Start without a BackShake leaves an earlier pending shake in place.
        if(config.BackShake != ShakeCameraBehaviour.ShakeConfig.NONE)
        {
            _blockShake = true;
            _blockShakeStartTime = Time.time + _moveBackTime + _moveTime;
            _shakeType = config.BackShake;
        }

        _active = true;
    }

    public void Update(CameraTransform localTransform, CameraTransform globalTransform)
    {
        if(_active)
        {
            // Curves are keyed in absolute Time.time, so evaluating them needs no stored start
            // time.
            _currentDistance = _moveCurve.Evaluate(Time.time);

            // Angle 0 moves along +y and 90 along +x, because x uses the sine and y the cosine.
            // For example, angle 90 with offset 0.5 adds 0.5 to Eye.x.
            float angleRad = _moveAngle * Mathf.Deg2Rad;

            float valueX = _currentDistance * Mathf.Sin(angleRad);
            float valueY = _currentDistance * Mathf.Cos(angleRad);
    
            Vector3 pos = localTransform.Eye;

            pos.x = pos.x + valueX;
            pos.y = pos.y + valueY;

            localTransform.Eye = pos;

            // Past the last key the attack ends. _currentDistance is zeroed before a queued attack
            // is replayed, so its reaction curve begins at rest.
            if(Time.time > _moveCurve.keys[_moveCurve.length-1].time)
            {
                _active = false;
                _currentDistance = 0f;

                if(_processQueuedAngle)
                {
                    Start(_queuedMoveAngle, _queuedDirection, _queuedConfig);
                }
            }

            // The pending shake is checked only while the behaviour is active.
            if(_blockShake)
            {
                if(Time.time > _blockShakeStartTime)
                {
                    AttackEndDelegate(_shakeType);
                    _blockShake = false;
                    _blockShakeStartTime = 0f;
                }
            }
        }
    }

    private void QueueAttack(float angle, CombatEnums.Direction direction, AttackConfigData config)
    {
        _processQueuedAngle = true;
        _queuedMoveAngle = angle;
        _queuedDirection = direction;
        _queuedConfig = config;
    }
    
    /// <summary>
    /// Chains five segments in absolute time: 0 to -back over _moveBackTime; -back to +move over
    /// _moveTime + _moveBackTime; a hold for _waitTime; +move to -back over both relax times; then
    /// -back to 0 over _moveBackTimeRelax. With _moveBackTime 0.1, _moveTime 0.2, _waitTime 0.1 and
    /// multi factor 1, the segment bounds fall at +0, 0.1, 0.4, 0.5, 0.8 and 0.9 s.
    /// </summary>
    private void CreateAnimationCurve()
    {
        float startTime = Time.time;

        AnimationCurve curveStart = AnimationCurve.EaseInOut(startTime, 0f, startTime + _moveBackTime, -_moveBackDistance);

        startTime += _moveBackTime;
        AnimationCurve curveMove = AnimationCurve.EaseInOut(startTime, -_moveBackDistance, startTime + _moveTime + _moveBackTime, _moveDistance);
                
        startTime += _moveTime + _moveBackTime;
        AnimationCurve curveWait = AnimationCurve.Linear(startTime, _moveDistance, startTime + _waitTime, _moveDistance);

        startTime += _waitTime;
        AnimationCurve curveRelax = AnimationCurve.EaseInOut(startTime, _moveDistance, startTime + _moveTimeRelax + _moveBackTimeRelax, -_moveBackDistance);

        startTime += _moveTimeRelax + _moveBackTimeRelax;
        AnimationCurve curveRelaxStop = AnimationCurve.EaseInOut(startTime, -_moveBackDistance, startTime + _moveBackTimeRelax, 0f);

        _moveCurve = new AnimationCurve(curveStart.keys);

        foreach(Keyframe key in curveMove.keys)
        {
            _moveCurve.AddKey(key);
        }

        foreach(Keyframe key in curveWait.keys)
        {
            _moveCurve.AddKey(key);
        }

        foreach(Keyframe key in curveRelax.keys)
        {
            _moveCurve.AddKey(key);
        }


        foreach(Keyframe key in curveRelaxStop.keys)
        {
            _moveCurve.AddKey(key);
        }
    }

    /// <summary>
    /// Same as CreateAnimationCurve without the pull-back: a linear push from the current offset to
    /// _moveDistance over _moveTime, then the same hold, relax and settle segments.
    /// </summary>
    private void CreateAnimationCurveReaction()
    {
        float startTime = Time.time;
                
        AnimationCurve curveMove = AnimationCurve.Linear(startTime, _currentDistance, startTime + _moveTime, _moveDistance);

        startTime += _moveTime;
        AnimationCurve curveWait = AnimationCurve.Linear(startTime, _moveDistance, startTime + _waitTime, _moveDistance);

        startTime += _waitTime;
        AnimationCurve curveRelax = AnimationCurve.EaseInOut(startTime, _moveDistance, startTime + _moveTimeRelax + _moveBackTimeRelax, -_moveBackDistance);

        startTime += _moveTimeRelax + _moveBackTimeRelax;
        AnimationCurve curveRelaxStop = AnimationCurve.EaseInOut(startTime, -_moveBackDistance, startTime + _moveBackTimeRelax, 0f);

        _moveCurve = new AnimationCurve(curveMove.keys);


        foreach(Keyframe key in curveWait.keys)
        {
            _moveCurve.AddKey(key);
        }

        foreach(Keyframe key in curveRelax.keys)
        {
            _moveCurve.AddKey(key);
        }


        foreach(Keyframe key in curveRelaxStop.keys)
        {
            _moveCurve.AddKey(key);
        }
    }

    /// <summary>
    /// Returns linearly to zero in a time proportional to the remaining distance, e.g. half the
    /// distance takes half of _moveTime; an offset still pulled back counts by its size.
    /// </summary>
    private void CreateFastBackAnimationCurve()
    {
        float startTime = Time.time;

        _moveCurve = AnimationCurve.Linear(startTime, _currentDistance, startTime + _moveTime * (Mathf.Abs(_currentDistance) / _moveDistance), 0f);
    }

    /// <summary>
    /// Also drops a queued attack. A pending shake flag stays set but is not checked until a later
    /// Start reactivates the behaviour.
    /// </summary>
    public void StopBehaviour()
    {
        _active = false;
        _processQueuedAngle = false;
    }
}
