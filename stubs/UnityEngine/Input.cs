// Part of the plain stand-in for the Unity engine: Input, Touch, KeyCode, AndroidInput and Screen, all set by the host.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Space = 32,
		O = 111,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton3 = 333
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// Held states set by the host; "down"/"up" compare them with the states at the end of the previous frame.
	/// Touches stand in for mouse button 0 (and so for "Fire1"), as on a device.
	/// </summary>
	public static class Input
	{
		#region State
		internal sealed class State
		{
			internal Touch[] _touches = new Touch[0];
			internal Vector3 _mousePosition;
			internal bool[] _mouse = new bool[3];
			internal Dictionary<string, bool> _buttons = new Dictionary<string, bool>();
			internal Dictionary<string, bool> _keys = new Dictionary<string, bool>();

			internal State Copy()
			{
				return new State { _touches = _touches, _mousePosition = _mousePosition, _mouse = (bool[])_mouse.Clone(), _buttons = new Dictionary<string, bool>(_buttons), _keys = new Dictionary<string, bool>(_keys) };
			}

			internal bool Mouse(int button) { return _mouse[button] || (button == 0 && _touches.Length > 0); }
			internal bool Button(string name) { return (_buttons.TryGetValue(name, out bool held) && held) || (name == "Fire1" && Mouse(0)); }
			internal bool Key(string name) { return _keys.TryGetValue(name, out bool held) && held; }
		}

		internal static State _current = new State();
		internal static State _previous = new State();

		internal static string KeyName(KeyCode key)
		{
			switch (key)
			{
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.RightArrow: return "right";
				case KeyCode.LeftArrow: return "left";
				default:
					if (key >= KeyCode.JoystickButton0 && key <= KeyCode.JoystickButton3)
						return "joystick button " + (key - KeyCode.JoystickButton0);
					return key.ToString().ToLowerInvariant();
			}
		}
		#endregion

		#region Touches and mouse
		public static Touch[] touches { get { return (Touch[])_current._touches.Clone(); } }
		public static int touchCount { get { return _current._touches.Length; } }
		public static Touch GetTouch(int index) { return _current._touches[index]; }

		public static Vector3 mousePosition
		{
			get { return _current._touches.Length > 0 ? (Vector3)_current._touches[0].position : _current._mousePosition; }
		}

		public static bool GetMouseButton(int button) { return _current.Mouse(button); }
		public static bool GetMouseButtonDown(int button) { return _current.Mouse(button) && !_previous.Mouse(button); }
		public static bool GetMouseButtonUp(int button) { return !_current.Mouse(button) && _previous.Mouse(button); }
		#endregion

		#region Buttons and keys
		/// <summary>
		/// Unlike Unity, which throws an ArgumentException for a button that is not set up in the
		/// input settings, this stub returns false for any name the host never set, except "Fire1",
		/// which follows mouse button 0 and touches.
		/// </summary>
		public static bool GetButton(string buttonName) { return _current.Button(buttonName); }
		public static bool GetButtonDown(string buttonName) { return _current.Button(buttonName) && !_previous.Button(buttonName); }
		public static bool GetButtonUp(string buttonName) { return !_current.Button(buttonName) && _previous.Button(buttonName); }

		/// <summary>
		/// Unlike Unity, which throws an ArgumentException for a key name it does not know, this
		/// stub treats any unknown name as a key that is not held and returns false.
		/// </summary>
		public static bool GetKey(string name) { return _current.Key(name); }
		public static bool GetKeyDown(string name) { return _current.Key(name) && !_previous.Key(name); }
		public static bool GetKeyUp(string name) { return !_current.Key(name) && _previous.Key(name); }
		public static bool GetKey(KeyCode key) { return GetKey(KeyName(key)); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(KeyName(key)); }
		public static bool GetKeyUp(KeyCode key) { return GetKeyUp(KeyName(key)); }

		/// <summary>Any key or mouse button (or touch) held.</summary>
		public static bool anyKey { get { return _current._keys.Values.Any(held => held) || _current.Mouse(0) || _current.Mouse(1) || _current.Mouse(2); } }
		#endregion
	}

	/// <summary>
	/// The secondary touch pad of some Android devices: absent here.
	/// </summary>
	public static class AndroidInput
	{
		public static bool secondaryTouchEnabled { get { return false; } }
		public static int touchCountSecondary { get { return 0; } }
		public static Touch GetSecondaryTouch(int index) { return default(Touch); }
	}

	public static class Screen
	{
		/// <summary>
		/// The width and height are always 960 by 640 in this stub, whereas Unity reports the real
		/// size of the window or device screen.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}
}
