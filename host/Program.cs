// The start: does the engine's part for the scripts. It builds the scenes they load by name
// (host/scenes/*.scene, in the engine stand-in's text format), runs frames and takes typed commands.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
	public static string ScenesPath = Path.Combine(AppContext.BaseDirectory, "scenes");
	public static TextWriter Out = Console.Out;
	static string startScene;

	public static int Main(string[] args)
	{
		string scene = null, data = null;
		var files = new System.Collections.Generic.List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--maps") GameData.mapListURL = args[++i];
			else if (args[i] == "--data") data = args[++i];
			else if (scene == null && !File.Exists(args[i])) scene = args[i];
			else if (File.Exists(args[i])) files.Add(args[i]);
			else { Console.Error.WriteLine("no such file: " + args[i]); return 1; }
		}
		Start(scene ?? "_MainMenu", data ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".planner"));
		var lines = files.Count > 0 ? files.SelectMany(File.ReadLines) : ReadStdin();
		foreach (string line in lines)
			if (!Run(line)) break;
		return 0;
	}

	static System.Collections.Generic.IEnumerable<string> ReadStdin()
	{
		string line;
		while ((line = Console.ReadLine()) != null) yield return line;
	}

	/// <summary>Starts the engine on a scene, with the data folder (persistentDataPath).</summary>
	public static void Start(string scene, string dataPath)
	{
		Engine.Reset();
		Directory.CreateDirectory(dataPath);
		Engine.PersistentDataPath = dataPath;
		Engine.SceneBuilder = BuildScene;
		startScene = scene;
		// A map started directly is known from the list: read it first.
		if (!File.Exists(Path.Combine(ScenesPath, scene + ".scene")))
		{
			GameData.GetInstance().LoadXML();
			for (int i = 0; i < 300 && !GameData.GetInstance().IsXMLLoaded(); i++) Engine.Frame();
		}
		Application.LoadLevel(scene);
		Engine.Frame();
	}

	/// <summary>A scene file by name; a map of the list is a placeholder field.</summary>
	static bool BuildScene(string name)
	{
		string file = Path.Combine(ScenesPath, name + ".scene"), field = Path.Combine(ScenesPath, "Field.scene");
		if (!File.Exists(file))
		{
			GameData data = GameData.GetInstance();
			bool isMap = data.IsXMLLoaded() && data.GetLevelDataBySceneName(name) != null;
			if (!isMap) return false;
			file = field;
		}
		ObjectScript.RunFile(file, null);
		// A map started directly has no room: it runs offline.
		if (file == field && name == startScene) ObjectScript.Run("set MarchageInit MarchageInit.offline true", null);
		return true;
	}

	/// <summary>Runs one typed command; false once the run should end.</summary>
	public static bool Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return true;
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try { return Command(line, w); }
		catch (Exception e) { Out.WriteLine("error: " + (e.InnerException ?? e).Message); return true; }
	}

	static bool Command(string line, string[] w)
	{
		string rest(int i) => string.Join(" ", w.Skip(i));
		switch (w[0])
		{
			case "quit": return false;
			case "load": Application.LoadLevel(w[1]); Engine.Frame(); break;
			case "frames": Engine.Frames(int.Parse(w[1])); break;
			case "wait": Engine.Wait(F(w[1])); break;
			case "new": case "add": case "set": case "call": ObjectScript.Run(line, null); break;
			case "touch":
				Engine.AddTouch(int.Parse(w[1]), F(w[2]), F(w[3]), (TouchPhase)Enum.Parse(typeof(TouchPhase), w[4], true)); break;
			case "key": Engine.PressKey(w[1]); break;
			case "button": Engine.PressButton(w[1]); break;
			case "mouse": Engine.SetMouse(F(w[1]), F(w[2])); break;
			case "axis": Engine.SetAxis(w[1], F(w[2])); break;
			case "print":
				GameObject root = w.Length > 1 ? Engine.Find(w[1]) : null;
				if (w.Length > 1 && root == null) throw new ArgumentException("no object at " + w[1]);
				Out.Write(Print(root)); return !Engine.QuitRequested;
			case "gui": Out.WriteLine(string.Join(" | ", Engine.GuiDrawn)); return true;
			case "guiclick": Engine.GuiClick(rest(1)); break;
			case "guitype": Engine.GuiType(int.Parse(w[1]), rest(2)); break;
			case "server":
				switch (w[1])
				{
					case "room": PhotonServer.AddRoom(w[2], w[3], int.Parse(w[4]), int.Parse(w[5]), w.Length > 6 ? w[6] : null); break;
					case "leave": PhotonServer.PlayerLeaves(w[2]); break;
					case "refuse": PhotonServer.RefuseNextConnection(); break;
					case "drop": PhotonServer.DropClient(); break;
					default: Out.WriteLine("unknown server command: " + w[1]); return true;
				}
				break;
			default: Out.WriteLine("unknown command: " + w[0]); return true;
		}
		Out.WriteLine("> " + line);
		return !Engine.QuitRequested;
	}

	static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	/// <summary>The active objects below root (all roots without it): components, texts, states, positions.</summary>
	public static string Print(GameObject root)
	{
		var sb = new StringBuilder();
		var roots = root != null ? new[] { root } : Engine.Roots().ToArray();
		foreach (GameObject go in roots) Print(go, "", sb);
		return sb.ToString();
	}

	static void Print(GameObject go, string indent, StringBuilder sb)
	{
		if (!go.activeSelf) return;
		Vector3 p = go.transform.position;
		sb.Append(indent).Append(go.name).Append(" (").Append(p.x.ToString("0.##")).Append(',')
			.Append(p.y.ToString("0.##")).Append(',').Append(p.z.ToString("0.##")).Append(')');
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is Transform) continue;
			sb.Append(" [").Append(c.GetType().Name);
			if (c is UILabel) sb.Append(" \"").Append(((UILabel)c).text).Append('"');
			if (c is UISprite) sb.Append(' ').Append(((UISprite)c).spriteName);
			if (c is UIButton && !((UIButton)c).isEnabled) sb.Append(" disabled");
			if (c is UICheckbox && ((UICheckbox)c).isChecked) sb.Append(" checked");
			if (c is Behaviour && !((Behaviour)c).enabled) sb.Append(" off");
			sb.Append(']');
		}
		sb.AppendLine();
		foreach (Transform child in go.transform) Print(child.gameObject, indent + "  ", sb);
	}
}
