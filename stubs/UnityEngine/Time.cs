// Part of the plain stand-in for the Unity engine: Time, advanced by the host one frame at a time.
namespace UnityEngine
{
	public static class Time
	{
		static float _timeScale = 1f;

		/// <summary>The frame's host delta times timeScale.</summary>
		public static float deltaTime { get; private set; }

		/// <summary>Scaled time since the start.</summary>
		public static float time { get; private set; }

		/// <summary>Unscaled host time since the start (deterministic: the sum of the host deltas).</summary>
		public static float realtimeSinceStartup { get; private set; }

		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float hostDelta)
		{
			deltaTime = hostDelta * _timeScale;
			time += deltaTime;
			realtimeSinceStartup += hostDelta;
		}

		internal static void EndFrame()
		{
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			_timeScale = 1f;
		}
	}
}
