/*
 * Drives a camera's idle motion: ExecuteIdle starts the idle behaviour with a config, and each
 * frame the controller's local transform is cleared before the behaviour writes into it.
 */
using UnityEngine;

public class EnemySelectionCamera : MonoBehaviour {
	
	CameraController _controller;
	
	public IdleCameraBehaviour _idleCamera;
	
	// Use this for initialization
	public void Awake () {
		_controller = GetComponent<CameraController>();
	}
	
	public void ExecuteIdle(IdleCameraBehaviour.IdleConfig id)
	{
		_idleCamera.Start(id);
	}
		
	// Update is called once per frame
	public void Update () {
		_controller.LocalTransform.Reset();
		_idleCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
		
	}
	
	public void Reset(CameraController _controller)
	{
		_controller.LocalTransform.Reset();
		_idleCamera.StopBehaviour();
	}
}
