// Part of the plain stand-in for the Unity engine: Time, advanced by the host one frame at a time.
namespace UnityEngine
{
	public static class Time
	{
		static float _timeScale = 1f;
		static double _time;
		static double _realtime;

		/// <summary>The frame's host delta times timeScale.</summary>
		public static float deltaTime { get; private set; }

		/// <summary>Scaled time since the start.</summary>
		public static float time { get { return (float)_time; } }

		/// <summary>Unscaled host time since the start (deterministic: the sum of the host deltas).</summary>
		public static float realtimeSinceStartup { get { return (float)_realtime; } }

		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float hostDelta)
		{
			deltaTime = hostDelta * _timeScale;
			_time += deltaTime;
			_realtime += hostDelta;
		}

		internal static void EndFrame()
		{
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			_time = 0;
			_realtime = 0;
			frameCount = 0;
			_timeScale = 1f;
		}
	}
}
