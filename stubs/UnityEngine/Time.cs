// Stand-in for the Unity engine (UnityEngine): Time, in fixed frame steps of 1/30 s. Plain, no renderer, no physics engine, no network.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float deltaTime { get { return Engine.DeltaTime; } }
		// Counted from the frame number, so steps add up exactly.
		public static float time { get { return (float)(Engine.frameCount * (double)Engine.DeltaTime); } }
		public static float fixedTime { get { return time; } }
		public static int frameCount { get { return Engine.frameCount; } }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}
}
