// Engine stand-in: Time, advanced by EngineLoop one fixed frame step at a time.
namespace UnityEngine
{
	/// <summary>Game time: fixed frame steps; timeScale scales deltaTime and time, not the unscaled values.</summary>
	public static class Time
	{
		static float _timeScale = 1f;

		internal static double timeAsDouble;
		internal static double RealTime;
		internal static int frameCount;

		public static float time => (float)timeAsDouble;

		public static float deltaTime { get; private set; }

		public static float smoothDeltaTime => deltaTime;

		public static float unscaledDeltaTime { get; private set; }

		public static float realtimeSinceStartup => (float)RealTime;

		public static float timeScale
		{
			get => _timeScale;
			set => _timeScale = value < 0f ? 0f : value;
		}

		internal static void Reset(float step)
		{
			timeAsDouble = 0;
			RealTime = 0;
			frameCount = 0;
			_timeScale = 1f;
			deltaTime = step;
			unscaledDeltaTime = step;
		}

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * _timeScale;
			timeAsDouble += deltaTime;
			RealTime += step;
		}
	}
}
