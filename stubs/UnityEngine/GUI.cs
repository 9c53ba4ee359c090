// Stand-in for the Unity engine (UnityEngine): immediate GUI that records what is drawn and answers the host's clicks and typing.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Engine
	{
		// What OnGUI drew in the last frame: texts, or picture names where there is no text.
		public static List<string> GuiDrawn = new List<string>();
		static List<string> clicks = new List<string>(), pendingClicks = new List<string>();
		static Dictionary<int, string> typed = new Dictionary<int, string>(), pendingTyped = new Dictionary<int, string>();
		static int textFields;

		// The button (or toggle) with this text returns true in the next frame.
		public static void GuiClick(string text) { pendingClicks.Add(text); }
		// The nth text field (1-based, in drawing order) returns this text in the next frame.
		public static void GuiType(int n, string text) { pendingTyped[n] = text; }

		// Called by the frame loop before the OnGUI calls.
		internal static void BeginGui()
		{
			GuiDrawn.Clear();
			clicks = pendingClicks; pendingClicks = new List<string>();
			typed = pendingTyped; pendingTyped = new Dictionary<int, string>();
			textFields = 0;
		}
		// Called by Engine.Reset.
		internal static void ResetGui()
		{
			BeginGui(); clicks.Clear(); typed.Clear();
			GUI.color = Color.white;
		}

		// Records the text, or the picture's name where there is none; returns what it recorded.
		internal static string GuiDraw(string text, GUIStyle style)
		{
			string drawn;
			if (!string.IsNullOrEmpty(text)) drawn = text;
			else if (style != null && style.normal.background != null) drawn = style.normal.background.name;
			else return null;
			GuiDrawn.Add(drawn);
			return drawn;
		}
		// A button is clicked by what it shows.
		internal static bool GuiClicked(string text, GUIStyle style)
		{
			string key = GuiDraw(text, style);
			return key != null && clicks.Remove(key);
		}
		internal static string GuiTextField(string text)
		{
			string t;
			if (typed.TryGetValue(++textFields, out t)) text = t;
			GuiDrawn.Add("[" + text + "]"); // a text field shows as its text in brackets
			return text;
		}
	}

	[System.Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
	}

	[System.Serializable]
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public delegate void WindowFunction(int id);
		public static Color color = Color.white;

		public static void Label(Rect position, string text) { Engine.GuiDraw(text, null); }
		public static void Label(Rect position, string text, GUIStyle style) { Engine.GuiDraw(text, style); }
		public static bool Button(Rect position, string text) { return Engine.GuiClicked(text, null); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Engine.GuiClicked(text, style); }
		public static bool Toggle(Rect position, bool value, string text) { return Engine.GuiClicked(text, null) ? !value : value; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Engine.GuiDraw(text, null);
			func(id);
			return clientRect;
		}
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { Engine.GuiDraw(text, null); }
		public static bool Button(string text, params GUILayoutOption[] options) { return Engine.GuiClicked(text, null); }
		public static string TextField(string text, params GUILayoutOption[] options) { return Engine.GuiTextField(text); }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
