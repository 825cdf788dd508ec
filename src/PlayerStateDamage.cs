/*
 * Plays the player's hit reaction and paints blood decals that deepen as health falls. Damage
 * picks a weak or strong clip set by attack type, then a clip by attack direction, shakes the
 * camera and calls SetDamageTexture. Each of the fifteen DamageLevel calls is a one-shot threshold
 * tracked in _damageLevel, so each decal is written once until ReEvalDamageTexture clears the
 * flags. Update returns to idle when the clip ends.
 */
using UnityEngine;

public class PlayerStateDamage : PlayerController.State
{
	private PlayerCombatData.DamageData _damageData;
	
	private bool _wasDodging;
	private AnimationClip _damageAnim;
	
	/// <summary>
	/// Holds one flag per DamageLevel call in SetDamageTexture, indexed 0 to 14. A set flag keeps
	/// that decal from being written again.
	/// </summary>
	private bool[] _damageLevel;
	
	public PlayerStateDamage()
	{
		_damageLevel = new bool[15];
		for (int i = 0; i < _damageLevel.Length; i++)
			_damageLevel[i] = false;
	}
	
	public override void OnEnterState()
	{
		_damageData = _owner.PlayerCombatData.Damage;
		_wasDodging = false;
		
		// A hit that cuts a dodge short ends the dodge here. The next Damage call then uses a
		// crossfade factor of 0.5 instead of 0.1.
		if (_fsm.PreviousState == _owner.StateDodge)
		{
			_wasDodging = true;
			_owner.StateDodge.InterruptDodge();
		}
	}
	
	public override void Update()
	{
		if (_owner.AnimationUtil.IsPlaying() == false)
			_fsm.SetNextState(_owner.StateIdle);
	}
	
	public override void OnExitState()
	{
		
	}
	
	public override bool CanQueueAttack()
	{
		if (_owner.AnimationUtil.GetNormalizedTime(_damageAnim) >= 0.5f)
			return true;
		
		return false;
	}
	
	public override void Damage(EnemyAttack enemyAttack)
	{
		PlayerDamageData _damage;
		float _crossFadeFactor = 0.1f;
		
		if (_wasDodging)
		{
			_crossFadeFactor = 0.5f;
			_wasDodging = false;
		}
		
		if (enemyAttack.AttackType == CombatEnums.AttackType.Weak)
		{
			_damage = _damageData.DamageWeak;
			_owner.CombatCamera.ExecuteDamage(DamageCameraBehaiour.DamageConfig.PLAYER_LOW);
		}
		else
		{
			_damage = _damageData.DamageStrong;
			_owner.CombatCamera.ExecuteDamage(DamageCameraBehaiour.DamageConfig.PLAYER_HIGH);
		}
		
		// Left and right are swapped when picking the clip, so a hit from Right plays DamageLeft.
		switch (enemyAttack.AttackDir)
		{
		case CombatEnums.Direction.Up:
			_damageAnim = _damage.DamageUp;
			break;
		case CombatEnums.Direction.UpRight:
			_damageAnim = _damage.DamageUpLeft;
			break;
		case CombatEnums.Direction.Right:
			_damageAnim = _damage.DamageLeft;
			break;
		case CombatEnums.Direction.DownRight:
			_damageAnim = _damage.DamageDownLeft;
			break;
		case CombatEnums.Direction.Down:
			_damageAnim = _damage.DamageDown;
			break;
		case CombatEnums.Direction.DownLeft:
			_damageAnim = _damage.DamageRight;
			break;
		case CombatEnums.Direction.Left:
			_damageAnim = _damage.DamageRight;
			break;
		case CombatEnums.Direction.UpLeft:
			_damageAnim = _damage.DamageUpRight;
			break;
		}
		
		_owner.AnimationUtil.Stop(_damageAnim);
		_owner.AnimationUtil.CrossFade(_damageAnim, _damage.DamageTime, _damage.DamageTime * _crossFadeFactor);
		
		SetDamageTexture();
	}
	
	/// <summary>
	/// Resets all three materials to BloodTexture0 without clearing _damageLevel, so later
	/// SetDamageTexture calls skip levels already flagged.
	/// </summary>
	public void ClearDamageTexture()
	{
		if (_damageData == null)
			_damageData = _owner.PlayerCombatData.Damage;
		
		_owner.ModelBody.renderer.materials[0].SetTexture("_DecalTex", _damageData.BloodTexture0);
		_owner.ModelBody.renderer.materials[1].SetTexture("_DecalTex", _damageData.BloodTexture0);
		_owner.ModelHead.renderer.materials[0].SetTexture("_DecalTex", _damageData.BloodTexture0);
	}
	
	public void ReEvalDamageTexture()
	{
		// When Hp is no more than BaseHp, levels 0 to 2 pass first and reset every material to
		// BloodTexture0 before deeper levels overwrite them.
		for (int i = 0; i < _damageLevel.Length; i++)
			_damageLevel[i] = false;
		
		SetDamageTexture();
	}
	
	public void SetDamageTexture()
	{
		if (_damageData == null)
			_damageData = _owner.PlayerCombatData.Damage;
		
		// Levels come in groups of three: body material 1, body material 0, then the head. A later
		// passing level overwrites the texture on the same material. With BaseHp 100 and Hp 62,
		// levels 0 to 7 pass, leaving BloodTexture1 on body material 1 and BloodTexture2 on body
		// material 0 and the head.
		DamageLevel(0, 1.00f, 1, _owner.ModelBody, _damageData.BloodTexture0);
		DamageLevel(1, 1.00f, 0, _owner.ModelBody, _damageData.BloodTexture0);
		DamageLevel(2, 1.00f, 0, _owner.ModelHead, _damageData.BloodTexture0);
		
		DamageLevel(3, 0.90f, 1, _owner.ModelBody, _damageData.BloodTexture1);
		DamageLevel(4, 0.85f, 0, _owner.ModelBody, _damageData.BloodTexture1);
		DamageLevel(5, 0.80f, 0, _owner.ModelHead, _damageData.BloodTexture2);
		
		DamageLevel(6, 0.70f, 1, _owner.ModelBody, _damageData.BloodTexture1);
		DamageLevel(7, 0.65f, 0, _owner.ModelBody, _damageData.BloodTexture2);
		DamageLevel(8, 0.60f, 0, _owner.ModelHead, _damageData.BloodTexture3);
		
		DamageLevel(9, 0.50f, 1, _owner.ModelBody, _damageData.BloodTexture2);
		DamageLevel(10, 0.45f, 0, _owner.ModelBody, _damageData.BloodTexture2);
		DamageLevel(11, 0.40f, 0, _owner.ModelHead, _damageData.BloodTexture3);
		
		DamageLevel(12, 0.30f, 1, _owner.ModelBody, _damageData.BloodTexture3);
		DamageLevel(13, 0.25f, 0, _owner.ModelBody, _damageData.BloodTexture3);
		DamageLevel(14, 0.20f, 0, _owner.ModelHead, _damageData.BloodTexture3);
	}
	
	private void DamageLevel(int levelIndex, float dmgHp, int materialIndex, Transform model, Texture2D tex)
	{
		if (SettingsManager.Instance.ViolenceEnabled)
		{
			if (model != null)
			{
				// dmgHp is a fraction of BaseHp. With violence disabled, nothing is written and no
				// flag is set, so reached levels still apply once violence is enabled.
				dmgHp *= _owner.PlayerConfig.Stats.BaseHp;
				
				if (_owner.PlayerConfig.Stats.Hp <= dmgHp && _damageLevel[levelIndex] == false)
				{
					_damageLevel[levelIndex] = true;
					model.renderer.materials[materialIndex].SetTexture("_DecalTex", tex);
				}
			}
		}
	}
}
