// Stand-in for the Unity engine (UnityEngine): Debug, written to the console. Plain, no renderer, no physics engine, no network.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		// Without the reflection frames of the engine's own calls.
		public static void LogException(Exception exception)
		{
			string[] lines = exception.ToString().Split('\n');
			Console.WriteLine("Exception: " + string.Join("\n", Array.FindAll(lines, l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"))));
		}
	}
}
