// Stand-in for UnityEngine.Time: a fixed, deterministic frame step of 1/30 s advanced by EnginePlayer.Step;
// deltaTime is the step times timeScale, the unscaled clocks ignore timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;
		internal static double scaled, unscaled;
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get { return (float)scaled; } }
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static int frameCount { get; internal set; }
	}
}
