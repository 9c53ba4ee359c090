using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host in the test's process: a scene started afresh, with its own data folder.</summary>
public static class Play
{
	public static void Start(string scene)
	{
		PhotonServer.Reset();
		Store.Reset();
		GameData.mapListURL = "file://" + Path.Combine(System.AppContext.BaseDirectory, "MapServer", "maps.xml");
		string data = Path.Combine(Path.GetTempPath(), "planner-tests", System.Guid.NewGuid().ToString("N"));
		Host.Start(scene, data);
	}

	/// <summary>Runs host commands, one a line.</summary>
	public static void Run(string lines)
	{
		foreach (string line in lines.Split('\n')) Host.Run(line);
	}

	public static T Get<T>(string path) where T : Component
	{
		return Engine.Find(path).GetComponent<T>();
	}

	public static string Text(string path)
	{
		return Get<UILabel>(path).text;
	}
}
