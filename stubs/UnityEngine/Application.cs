// Stand-in for the Unity engine (UnityEngine): Application, levels built by the host (Engine.SceneBuilder). Plain, no renderer, no physics engine, no network.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";

		// Inside a frame the load happens at its end, as Unity loads in the next frame.
		public static void LoadLevel(string name)
		{
			if (Engine.inFrame) Engine.pendingLevel = name;
			else Engine.Load(name);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation { level = name };
			Engine.loads.Add(op);
			return op;
		}

		public static void Quit() { Engine.QuitRequested = true; }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; }
		}

		public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }
	}
}
