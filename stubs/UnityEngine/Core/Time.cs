// Stand-in for the Unity engine (UnityEngine): Time, advanced by EngineHost.Frame (game time: no real waiting). Not Unity's code; written from the game's calls.
namespace UnityEngine
{
	public static class Time
	{
		// now: scaled time at the start of this frame; unscaled: the same unscaled; fixedNow: start of the current fixed step
		internal static double now, unscaled, fixedNow;
		internal static float delta = 1f / 60f, unscaledDelta = 1f / 60f;
		internal static bool inFixed;

		public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float time { get { return (float)(inFixed ? fixedNow : now); } }
		public static float unscaledTime { get { return (float)unscaled; } }
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)now; } }
		public static float fixedTime { get { return (float)fixedNow; } }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
	}
}
