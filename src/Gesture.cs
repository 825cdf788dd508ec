using UnityEngine;

/// <summary>
/// Watches the first touch and turns a swipe into a gesture for the InputController on the same
/// object. The gesture is handed over while the finger is still down, once the swipe is at least
/// the input controller's minimum amplitude long, and only once per touch.
/// Angle convention: degrees in (-180, 180], 0 = swipe down, 90 = right, -90 = left, 180 = up.
/// </summary>
public class Gesture : MonoBehaviour
{
	public struct GestureData
	{
		public CombatEnums.Direction direction;
		public float angle;
	}

	private InputController _inputController;
	private float _touchStartX;
	private float _touchStartY;
	private bool _tracking;

	private void Awake()
	{
		_inputController = GetComponent<InputController>();
	}

	private void Update()
	{
		if (Input.touches.Length == 0)
		{
			return;
		}

		Touch touch = Input.GetTouch(0);
		switch (touch.phase)
		{
			case TouchPhase.Began:
				_touchStartX = touch.position.x;
				_touchStartY = touch.position.y;
				_tracking = true;
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				_tracking = false;
				break;
			default:
				if (_tracking)
				{
					float dx = touch.position.x - _touchStartX;
					float dy = touch.position.y - _touchStartY;
					float amplitude = _inputController._minimumGestureAmplitude;
					if (dx * dx + dy * dy >= amplitude * amplitude)
					{
						_tracking = false;
						_inputController.setGestureData(GetGestureData(dx, dy));
					}
				}
				break;
		}
	}

	#region Gesture Helpers
	public static GestureData GetGestureData(float dx, float dy)
	{
		GestureData data = new GestureData();
		data.angle = (float)(System.Math.Atan2(dx, -dy) * 180.0 / System.Math.PI);
		data.direction = GetDirection(data.angle);
		return data;
	}

	/// <summary>
	/// The 45 degree sector around the angle: Down 0, DownRight 45, Right 90, UpRight 135, Up 180,
	/// UpLeft -135, Left -90, DownLeft -45.
	/// </summary>
	public static CombatEnums.Direction GetDirection(float angle)
	{
		switch (Mathf.RoundToInt(angle / 45.0f))
		{
			case 0: return CombatEnums.Direction.Down;
			case 1: return CombatEnums.Direction.DownRight;
			case 2: return CombatEnums.Direction.Right;
			case 3: return CombatEnums.Direction.UpRight;
			case -1: return CombatEnums.Direction.DownLeft;
			case -2: return CombatEnums.Direction.Left;
			case -3: return CombatEnums.Direction.UpLeft;
			default: return CombatEnums.Direction.Up;
		}
	}
	#endregion
}
