// Stand-in for the Unity engine (UnityEngine): Screen, a fixed 1024x768. Plain, no renderer, no physics engine, no network.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
	}
}
