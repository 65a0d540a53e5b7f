// Stand-in for Unity's Time (UnityEngine): the Host's frame loop advances it.
namespace UnityEngine
{
	public static class Time
	{
		private static float s_timeScale = 1f;

		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// timeSinceLevelLoad, fixedTime and smoothDeltaTime only mirror time or deltaTime here;
		/// Unity resets, steps and smooths them.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return time; } }
		public static float smoothDeltaTime { get { return deltaTime; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			realtimeSinceStartup += dt;
			deltaTime = dt * s_timeScale;
			time += deltaTime;
		}

		internal static void ResetState()
		{
			s_timeScale = 1f;
			deltaTime = time = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
		}
	}
}
