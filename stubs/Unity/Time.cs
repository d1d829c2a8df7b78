// Stand-in for Unity's Time, driven by UnityStandIn.Engine.Frame (realtimeSinceStartup too, so runs are repeatable).
namespace UnityEngine
{
	public class Time
	{
		static float s_LevelLoadTime;

		// Kept as doubles, as the engine does, so that float rounding does not pile up over a long run.
		static double s_Time, s_UnscaledTime;

		public static float time => (float)s_Time;
		public static float deltaTime { get; private set; }
		public static float unscaledTime => (float)s_UnscaledTime;
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime => deltaTime;
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime => time;
		public static float fixedUnscaledTime => unscaledTime;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static int frameCount { get; private set; }
		public static int renderedFrameCount => frameCount;
		public static float realtimeSinceStartup => unscaledTime;
		public static float timeSinceLevelLoad => time - s_LevelLoadTime;
		public static int captureFramerate { get; set; }
		public static bool inFixedTimeStep => false;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			s_UnscaledTime += dt;
			deltaTime = System.Math.Min(dt, maximumDeltaTime) * timeScale;
			s_Time += deltaTime;
		}

		internal static void LevelLoaded() { s_LevelLoadTime = time; }

		internal static void Reset()
		{
			s_Time = s_UnscaledTime = 0;
			deltaTime = unscaledDeltaTime = s_LevelLoadTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
			frameCount = 0;
		}
	}
}
