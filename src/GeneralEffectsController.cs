using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Combat effects on the scene object "GeneralEffectsController". Strike effects play in front of
/// the main camera, turned by the swipe angle, and only while enabled (off in cinematics); the
/// parry effect plays at the enemy's parry spawner. Blood pools stay on the floor until Restart.
/// The full-screen flash is the child "Flash", a renderer whose colour fades out.
/// </summary>
public class GeneralEffectsController : MonoBehaviour
{
	#region Public Attributes

	public GameObject _attackFx;
	public GameObject _criticalAttackFx;
	public GameObject _lastAttackFx;
	public GameObject _scratchFx;
	public GameObject _sparkFx;
	public GameObject _parryFx;
	public GameObject _specialAttackDamageFx;
	public GameObject _specialAttackStunFx;
	public GameObject _enemyBloodPool;
	public GameObject _playerBloodPool;

	public float _fxDistance = 1.5f;
	public float _specialAttackSideOffset = 0.5f;
	public float _longFlashTime = 1.0f;

	#endregion

	#region Private Attributes

	private bool _enabled = true;
	private Transform _enemyParrySpawner = null;
	private ParryEffectController _parryEffect = null;
	private Dictionary<GameObject, GameObject> _fxInstances = new Dictionary<GameObject, GameObject>();
	private List<GameObject> _bloodPools = new List<GameObject>();
	private Renderer _flash = null;
	private float _flashTimer = 0f;

	#endregion

	#region Properties

	/// <summary>
	/// The enemy hand whose weapon the current attack can be parried on.
	/// </summary>
	public Transform EnemyParrySpawner
	{
		get { return _enemyParrySpawner; }
		set { _enemyParrySpawner = value; }
	}

	#endregion

	#region Unity

	private void Awake()
	{
		_flash = transform.Find("Flash").renderer;
		_flash.enabled = false;
	}

	private void Update()
	{
		if (_flashTimer > 0f)
		{
			_flashTimer -= Time.deltaTime;
			SetFlashAlpha(Mathf.Clamp01(_flashTimer / _longFlashTime));
			if (_flashTimer <= 0f)
			{
				_flash.enabled = false;
			}
		}
	}

	#endregion

	#region Control

	public void Enable(bool enable)
	{
		_enabled = enable;
	}

	/// <summary>
	/// Clears what a fight left behind: blood pools and a running flash.
	/// </summary>
	public void Restart()
	{
		foreach (GameObject bloodPool in _bloodPools)
		{
			Destroy(bloodPool);
		}
		_bloodPools.Clear();

		_flashTimer = 0f;
		_flash.enabled = false;
	}

	#endregion

	#region Effects

	public void Attack(float angle, CombatEnums.Direction direction)
	{
		PlayInFrontOfCamera(_attackFx, angle, 0f);
	}

	public void CriticalAttack(float angle, CombatEnums.Direction direction)
	{
		PlayInFrontOfCamera(_criticalAttackFx, angle, 0f);
	}

	public void LastAttack(float angle, CombatEnums.Direction direction)
	{
		PlayInFrontOfCamera(_lastAttackFx, angle, 0f);
	}

	public void Scratch(float angle, CombatEnums.Direction direction)
	{
		PlayInFrontOfCamera(_scratchFx, angle, 0f);
	}

	public void SparkOnEnemy(float angle, CombatEnums.Direction direction)
	{
		PlayInFrontOfCamera(_sparkFx, angle, 0f);
	}

	/// <summary>
	/// The slash of a damaging special attack, shifted to the side of the screen the special
	/// camera leaves the player on.
	/// </summary>
	public void SpecialAttackDamage(float angle, CombatEnums.SpecialCameraPosition position)
	{
		float side = 0f;
		if (position == CombatEnums.SpecialCameraPosition.Left)
		{
			side = -_specialAttackSideOffset;
		}
		else if (position == CombatEnums.SpecialCameraPosition.Right)
		{
			side = _specialAttackSideOffset;
		}
		PlayInFrontOfCamera(_specialAttackDamageFx, angle, side);
	}

	public void SpecialAttackStun(float angle)
	{
		PlayInFrontOfCamera(_specialAttackStunFx, angle, 0f);
	}

	public void Parry(float angle, CombatEnums.Direction direction)
	{
		if (!_enabled)
		{
			return;
		}

		if (_parryEffect == null)
		{
			_parryEffect = gameObject.AddComponent<ParryEffectController>();
			_parryEffect._parryParticle = _parryFx;
			_parryEffect.Init();
		}
		_parryEffect.Hit(_enemyParrySpawner.position, angle);
	}

	public void BloodPoolOnEnemy(Transform where)
	{
		SpawnBloodPool(_enemyBloodPool, where);
	}

	public void BloodPoolOnPlayer(Transform where)
	{
		SpawnBloodPool(_playerBloodPool, where);
	}

	/// <summary>
	/// A white flash over the whole screen that fades out over _longFlashTime; it covers scene
	/// cuts, so it plays even while the strike effects are disabled.
	/// </summary>
	public void LongFlash()
	{
		_flashTimer = _longFlashTime;
		_flash.enabled = true;
		SetFlashAlpha(1f);
	}

	#endregion

	#region Helpers

	/// <summary>
	/// One instance per effect, made on first use and re-fired after that. Like the parry effect,
	/// it faces away from the camera and is rolled by the swipe angle (90 = no roll).
	/// </summary>
	private void PlayInFrontOfCamera(GameObject fxPrefab, float angle, float sideOffset)
	{
		if (!_enabled)
		{
			return;
		}

		GameObject instance;
		if (!_fxInstances.TryGetValue(fxPrefab, out instance))
		{
			instance = Instantiate(fxPrefab) as GameObject;
			_fxInstances[fxPrefab] = instance;
		}

		Transform cameraTransform = Camera.main.transform;
		Vector3 cameraForward = cameraTransform.rotation * Vector3.forward;
		Vector3 cameraUp = cameraTransform.rotation * Vector3.up;
		Vector3 cameraRight = Vector3.Cross(cameraUp, cameraForward);

		Transform fxTransform = instance.transform;
		fxTransform.position = cameraTransform.position + _fxDistance * cameraForward + sideOffset * cameraRight;
		fxTransform.LookAt(fxTransform.position + cameraTransform.rotation * Vector3.back, cameraUp);
		fxTransform.Rotate(new Vector3(0, 0, angle - 90), Space.Self);

		foreach (ParticleEmitter emitter in instance.GetComponentsInChildren<ParticleEmitter>())
		{
			emitter.Emit();
		}
	}

	private void SpawnBloodPool(GameObject bloodPoolPrefab, Transform where)
	{
		if (SettingsManager.Instance.ViolenceEnabled)
		{
			GameObject bloodPool = Instantiate(bloodPoolPrefab) as GameObject;
			bloodPool.transform.position = where.position;
			_bloodPools.Add(bloodPool);
		}
	}

	private void SetFlashAlpha(float alpha)
	{
		_flash.material.color = new Color(1f, 1f, 1f, alpha);
	}

	#endregion
}
