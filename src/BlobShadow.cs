using UnityEngine;

/// <summary>
/// A round shadow on the floor under one foot: it follows the foot across the floor and stays at
/// the floor height given once at Init.
/// </summary>
public class BlobShadow : MonoBehaviour
{
	private Transform _target = null;
	private float _height = 0f;

	public void Init(Transform target, float height)
	{
		_target = target;
		_height = height;
		Follow();
	}

	private void Update()
	{
		Follow();
	}

	private void Follow()
	{
		Vector3 targetPosition = _target.position;
		transform.position = new Vector3(targetPosition.x, _height, targetPosition.z);
	}
}
