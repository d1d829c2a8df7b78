// Stand-in for Unity's Time, driven by UnityStandIn.Engine.Frame (realtimeSinceStartup too, so runs are repeatable).
namespace UnityEngine
{
	public class Time
	{
		static float s_LevelLoadTime;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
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
			unscaledTime += dt;
			deltaTime = System.Math.Min(dt, maximumDeltaTime) * timeScale;
			time += deltaTime;
		}

		internal static void LevelLoaded() { s_LevelLoadTime = time; }

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = s_LevelLoadTime = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
			frameCount = 0;
		}
	}
}
