/*
 * Idle state that replays the idle clip whenever AnimationUtil reports nothing playing. The first
 * replay after entering crossfades over a tenth of IdleTime, so 2 s gives 0.2 s; later replays use
 * Play.
 */
using UnityEngine;

public class PlayerStateIdle : PlayerController.State
{
    private PlayerCombatData.IdleData _idleData = null;
    private bool _firstAnimPlayback = false;

    public PlayerStateIdle()
        : base() 
    {
    }

    public override void OnEnterState()
    {
        _idleData = _owner.PlayerCombatData.Idle;
        _firstAnimPlayback = true;
    }

    public override void OnExitState()
    {
    }

    /// <summary>
    /// Relies on _idleData, which is only assigned in OnEnterState.
    /// </summary>
    public override void ForceIdleAnim()
    {
        _owner.AnimationUtil.Play(_idleData.IdleAnim, _idleData.IdleTime);
    }

    public override void Update()
    {
        if (!_owner.AnimationUtil.IsPlaying())
        {
            if (_firstAnimPlayback)
            {
                _firstAnimPlayback = false;
                _owner.AnimationUtil.CrossFade(_idleData.IdleAnim, _idleData.IdleTime, _idleData.IdleTime * 0.1f);
            }
            else
            {
                _owner.AnimationUtil.Play(_idleData.IdleAnim, _idleData.IdleTime);
            }      
        }
    }
}
