/*
 * Moves one cached copy of a parry particle prefab to each hit point, turns it to face the main
 * camera, spins it by the given angle and fires all its emitters once; Init must run before Hit.
 */
using UnityEngine;


public class ParryEffectController : MonoBehaviour {

	public GameObject _parryParticle;
	GameObject _parryParticleInstance;
	ParticleEmitter[] _parryEmitters;
	int _emitersNumber;
	Camera _cameraMain;

	public void Init()
	{
		_parryParticleInstance = Instantiate(_parryParticle) as GameObject;
		_parryEmitters = _parryParticleInstance.transform.GetComponentsInChildren<ParticleEmitter>();
		_emitersNumber = _parryEmitters.Length;
		_cameraMain = Camera.main;
	}

	public void Hit(Vector3 spawnerPosition, float angle)
	{
		Transform trans = _parryParticleInstance.transform;
		trans.position = spawnerPosition;
		trans.LookAt(trans.position + _cameraMain.transform.rotation * Vector3.back, 
		             _cameraMain.transform.rotation * Vector3.up);
		// An angle of 90 leaves the camera-facing pose unspun, while 0 spins it -90 degrees about
		// its local z axis.
		Vector3 rot = new Vector3(0, 0, angle - 90);
		trans.Rotate(rot, Space.Self);

		for(int i = 0;i < _emitersNumber;i++)
		 {
			_parryEmitters[i].Emit();
		}
	}
}
