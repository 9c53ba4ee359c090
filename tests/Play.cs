using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host in the test's process: a scene started afresh, with its own data folder.</summary>
public static class Play
{
	// Why the host can't start on the scene, or null.
	public static string Start(string scene)
	{
		PhotonServer.Reset();
		Store.Reset();
		GameData.mapListURL = "file://" + Path.Combine(System.AppContext.BaseDirectory, "MapServer", "maps.xml");
		string data = Path.Combine(Path.GetTempPath(), "planner-tests", System.Guid.NewGuid().ToString("N"));
		return Host.Start(scene, data);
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

	// What the game logs while the host runs these lines.
	public static string Log(string lines)
	{
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try { Run(lines); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	// The main menu with the map list loaded and the presentation accepted.
	public static void MainMenu()
	{
		Start("_MainMenu");
		Run("wait 2\ncall NGUIPopupRoot/ValidationPopup(Clone)/BtnOk OnClick");
	}

	// The rooms the main menu's room browser lists.
	public static string Rooms()
	{
		return string.Join(" ", Engine.Find("MenuManager/2_MenuMultiJoin/RoomBrowser/Grid").GetComponentsInChildren<NGUIRoom>().Select(r => r.roomName.text));
	}

	// A map scene started offline: walking, or in the tactic view.
	public static void Field() { Start("Map_Free"); Run("wait 1.5"); }

	public static void Tactic() { Field(); Run("call MarchageManager/GUI SwitchMode\nframes 1"); }

	// A bot dropped where the GUI widget (x, y) is, at screen (512 + x, 384 + y).
	public static void DropBot(int team, int x, int y)
	{
		string host = "MarchageManager/GUI/Tactic/Host/BotTeam" + team;
		Run($"call {host}DragButton OnClick\nset {host}DraggableItem Transform.localPosition {x},{y},0\nframes 1\ncall MarchageManager/GUI GenerateBot\nwait 0.2");
	}
}
