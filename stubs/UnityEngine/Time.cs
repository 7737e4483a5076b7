// Stand-in for the engine's Time: the clock of the frame loop (Player); scaled game time, real time since start.
using System.Diagnostics;

namespace UnityEngine
{
	/// <summary>
	/// Reset, which Unity lacks, restores time, the counters, timeScale and fixedDeltaTime, but
	/// leaves maximumDeltaTime and the real-time clock as they are.
	/// </summary>
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static float delta;
		internal static bool inFixedStep;
		internal static float levelLoadTime;

		public static float time { get; internal set; }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : delta; } internal set { delta = value; } }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

		internal static void Reset()
		{
			time = delta = fixedTime = levelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			inFixedStep = false;
		}
	}
}
