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

	/// <summary>
	/// Arguments: "--maps URL" and "--data folder" each take the next argument, the first argument
	/// that is not an existing file becomes the scene, and existing files become command scripts
	/// run in order. A second non-file argument exits with 1; for example "Field2 a.txt b.txt"
	/// starts Field2, then runs a.txt, then b.txt.
	/// </summary>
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
		// With no scene given, _MainMenu is started; with no data folder given, a .planner folder
		// in the user's home is used.
		string refused = Start(scene ?? "_MainMenu", data ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".planner"));
		if (refused != null) { Console.Error.WriteLine(refused); return 1; }
		// Script files are read lazily and chained one after another; with no files, commands come
		// from standard input until it ends.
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

	/// <summary>Starts the engine on a scene, with the data folder (persistentDataPath); why it can't, or null.</summary>
	public static string Start(string scene, string dataPath)
	{
		Engine.Reset();
		Directory.CreateDirectory(dataPath);
		Engine.PersistentDataPath = dataPath;
		Engine.SceneBuilder = BuildScene;
		startScene = scene;
		// The Photon listener keeps itself across loads: made once a run, as a scene loaded once would hold it.
		new GameObject("PhotonEventListener").AddComponent<PhotonEventListener>();
		// A scene with no local file is looked up in the online map list and its bundle fetched
		// first; a name that is not in the list gets null back and is loaded as it is.
		if (!File.Exists(Path.Combine(ScenesPath, scene + ".scene")))
		{
			string refused = DownloadMap(scene);
			if (refused != null) return refused;
		}
		Application.LoadLevel(scene);
		// One frame runs right after the load, so the first command meets a scene that has already
		// been through a frame.
		Engine.Frame();
		return null;
	}

	/// <summary>A map started directly: known from the list, free, and its bundle downloaded as the menus do.</summary>
	static string DownloadMap(string scene)
	{
		GameData data = GameData.GetInstance();
		data.LoadXML();
		// The list is polled for at most 300 frames; if it is still not loaded, the lookup below
		// searches whatever onlineMaps holds.
		for (int i = 0; i < 300 && !data.IsXMLLoaded(); i++) Engine.Frame();
		OnlineLevelData map = data.GetLevelDataBySceneName(scene);
		if (map == null) return null;
		// Coming, Buy and Owned maps are all refused here; only a Free one goes on to download.
		if (map.State != OnlineLevelData.LevelDataState.Free) return scene + " is not a free map: it opens from the menus once it may be played.";
		AssetBundleDownloader downloader = AssetBundleDownloader.GetInstance();
		string error = null;
		bool done = false;
		// The handlers are kept in locals so that exactly these can be unsubscribed afterwards,
		// leaving other listeners of the long-lived downloader in place.
		AssetBundleDownloader.SuccessDelegate success = () => done = true;
		AssetBundleDownloader.FailDelegate fail = e => error = "Can't download the map " + scene + ": " + e;
		downloader.successEvent += success;
		downloader.failEvent += fail;
		downloader.LoadMap(map.URLMap, map.Version);
		// If neither event fires within 300 frames, error is still null and Start goes on to load
		// the scene.
		for (int i = 0; i < 300 && !done && error == null; i++) Engine.Frame();
		downloader.successEvent -= success;
		downloader.failEvent -= fail;
		return error;
	}

	/// <summary>A scene file by name; a map of a loaded bundle is a placeholder field.</summary>
	static Action BuildScene(string name)
	{
		string file = Path.Combine(ScenesPath, name + ".scene"), field = Path.Combine(ScenesPath, "Field.scene");
		if (!File.Exists(file))
		{
			// A name with no file that no loaded bundle holds gets no builder, only null.
			if (!Engine.BundleScenes.Contains(name)) return null;
			file = field;
		}
		// Nothing is built here; the scene file runs only when the returned action is invoked.
		return () =>
		{
			ObjectScript.RunFile(file, null);
			// A map started directly has no room: it runs offline.
			if (file == field && name == startScene) ObjectScript.Run("set MarchageInit MarchageInit.offline true", null);
		};
	}

	/// <summary>Runs one typed command; false once the run should end.</summary>
	public static bool Run(string line)
	{
		line = line.Trim();
		// Blank lines and lines starting with # are skipped and keep the run going.
		if (line.Length == 0 || line.StartsWith("#")) return true;
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Any exception, such as a missing word, a bad number or an unknown object, becomes one
		// "error:" line with one level of InnerException unwrapped, and the run continues.
		try { return Command(line, w); }
		catch (Exception e) { Out.WriteLine("error: " + (e.InnerException ?? e).Message); return true; }
	}

	static bool Command(string line, string[] w)
	{
		// rest(i) joins the words from index i with single spaces, so runs of spaces in a GUI text
		// are collapsed.
		string rest(int i) => string.Join(" ", w.Skip(i));
		switch (w[0])
		{
			case "quit": return false;
			case "load": Application.LoadLevel(w[1]); Engine.Frame(); break;
			case "frames": Engine.Frames(int.Parse(w[1])); break;
			case "wait": Engine.Wait(F(w[1])); break;
			// Object commands pass the whole line, command word included, to the script runner.
			case "new": case "add": case "set": case "call": ObjectScript.Run(line, null); break;
			case "touch":
				// Touch takes id, x, y and a phase name matched case-insensitively, e.g. "touch 0
				// 120 80 began".
				Engine.AddTouch(int.Parse(w[1]), F(w[2]), F(w[3]), (TouchPhase)Enum.Parse(typeof(TouchPhase), w[4], true)); break;
			case "key": Engine.PressKey(w[1]); break;
			case "button": Engine.PressButton(w[1]); break;
			case "mouse": Engine.SetMouse(F(w[1]), F(w[2])); break;
			case "axis": Engine.SetAxis(w[1], F(w[2])); break;
			case "print":
				GameObject root = w.Length > 1 ? Engine.Find(w[1]) : null;
				if (w.Length > 1 && root == null) throw new ArgumentException("no object at " + w[1]);
				// print and gui return without the "> line" echo that other commands get.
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
					// An unknown server or top-level command only prints a message and keeps the
					// run going.
					default: Out.WriteLine("unknown server command: " + w[1]); return true;
				}
				break;
			default: Out.WriteLine("unknown command: " + w[0]); return true;
		}
		// The echo comes after the command has run, so anything the command prints appears before
		// it.
		Out.WriteLine("> " + line);
		return !Engine.QuitRequested;
	}

	/// <summary>
	/// Trailing zeros are dropped, e.g. (1.5,0,2.25).
	/// </summary>
	static string V(Vector3 p) { return "(" + p.x.ToString("0.##") + "," + p.y.ToString("0.##") + "," + p.z.ToString("0.##") + ")"; }

	/// <summary>
	/// Parsed with the invariant culture, so "1.5" reads the same whatever the machine's locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	/// <summary>The active objects below root (all roots without it, after the screen mode and the cursor):
	/// components, texts, states, positions.</summary>
	public static string Print(GameObject root)
	{
		var sb = new StringBuilder();
		// Only a whole-scene print starts with the screen mode and cursor line.
		if (root == null)
			sb.Append("screen ").Append(Screen.fullScreen ? "fullscreen" : "windowed").Append(", cursor ")
				.AppendLine(Engine.CursorTexture == null ? "default" : Engine.CursorTexture.name);
		var roots = root != null ? new[] { root } : Engine.Roots().ToArray();
		foreach (GameObject go in roots) Print(go, "", sb);
		return sb.ToString();
	}

	static void Print(GameObject go, string indent, StringBuilder sb)
	{
		// An inactive object hides its whole subtree, children included.
		if (!go.activeSelf) return;
		sb.Append(indent).Append(go.name).Append(' ').Append(V(go.transform.position));
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is Transform) continue;
			sb.Append(" [").Append(c.GetType().Name);
			if (c is UILabel) sb.Append(" \"").Append(((UILabel)c).text).Append('"');
			if (c is UISprite) sb.Append(' ').Append(((UISprite)c).spriteName);
			if (c is UIButton && !((UIButton)c).isEnabled) sb.Append(" disabled");
			if (c is UICheckbox && ((UICheckbox)c).isChecked) sb.Append(" checked");
			if (c is LineRenderer) sb.Append(' ').Append(V(((LineRenderer)c).GetPosition(0))).Append('-').Append(V(((LineRenderer)c).GetPosition(1)));
			if (c is Light) sb.Append(" intensity ").Append(((Light)c).intensity.ToString("0.##"));
			// && binds tighter than ||, so "off" marks either a disabled Behaviour or a disabled
			// Renderer.
			if (c is Behaviour && !((Behaviour)c).enabled || c is Renderer && !((Renderer)c).enabled) sb.Append(" off");
			sb.Append(']');
		}
		sb.AppendLine();
		// Each level of children is indented two more spaces.
		foreach (Transform child in go.transform) Print(child.gameObject, indent + "  ", sb);
	}
}
