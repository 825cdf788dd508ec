using UnityEngine;

/// <summary>
/// Player death state. On entry it disables the buttons and picks a crossfade factor. On the first
/// Update it plays the death animation and raises EventLost once, and after the animation stops it
/// spawns one blood pool.
/// </summary>
public class PlayerStateDead : PlayerController.State {

	private PlayerCombatData.DeadData _deadData;
	private bool _processDead;

    private float _crossfadeFactor;

	private bool _bloodPool;

	public PlayerStateDead() { }

    public override void OnEnterState()
    {
        _deadData = _owner.PlayerCombatData.Dead;
        _processDead = false;
        _bloodPool = false;

        // Coming from a dodge interrupts the dodge and uses a longer blend. With a DeathTime of 2
        // the fade is 0.4 s after a dodge and 0.2 s otherwise.
        if (_fsm.PreviousState == _owner.StateDodge)
		{
			_owner.StateDodge.InterruptDodge();
			_crossfadeFactor = 0.2f;
		}
		else
		{
			_crossfadeFactor = 0.1f;
		}

        if (_owner.EventEnableButtons != null)
            _owner.EventEnableButtons(false);
    }

    public override void Update ()
    {
        // _processDead makes the camera shake, the animation and EventLost run only once per entry
        // into the state.
        if (!_processDead)
        {
            _owner.CombatCamera.ExecuteDamage(DamageCameraBehaiour.DamageConfig.PLAYER_LOW);
            _owner.AnimationUtil.CrossFade(_deadData.DeathAnim, _deadData.DeathTime, _deadData.DeathTime * _crossfadeFactor);

            if (_owner.EventLost != null)
                _owner.EventLost(_deadData.LostStageData[0]);

            _processDead = true;
        }
        else if (!_owner.AnimationUtil.IsPlaying() && !_bloodPool)
		{
			_bloodPool = true;
			// _bloodPool limits this to one pool, spawned at the pos_bloodpool node once the death
			// animation stops.
			_owner.EffectsController.BloodPoolOnPlayer(_owner.ModelSpawner.GetNode("pos_bloodpool").transform);
		}
    }

    public override void OnExitState() { }
}
