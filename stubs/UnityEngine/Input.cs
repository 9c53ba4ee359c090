// Stand-in for the Unity engine (UnityEngine): Input, set by the host for the coming frame (Engine.AddTouch, PressKey, ...). Plain, no renderer, no physics engine, no network.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds what the host queued for the coming frame and makes it current in BeginFrame, keeping
	/// the last frame's keys and buttons to tell down from up. A key stays held only while it is
	/// queued again for each frame.
	/// </summary>
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27, Space = 32 }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public TouchPhase phase { get; internal set; }
		public int tapCount { get; internal set; }
	}

	public static class Input
	{
		internal static readonly List<Touch> queuedTouches = new List<Touch>();
		internal static HashSet<KeyCode> queuedKeys = new HashSet<KeyCode>();
		internal static HashSet<string> queuedButtons = new HashSet<string>();
		internal static Dictionary<string, float> queuedAxes = new Dictionary<string, float>();
		internal static Vector3? queuedMouse;

		static Touch[] current = new Touch[0];
		static readonly Dictionary<int, Vector2> lastTouch = new Dictionary<int, Vector2>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		static HashSet<string> buttons = new HashSet<string>(), buttonsBefore = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Gyroscope mGyro;

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static Vector3 mousePosition { get; private set; }

		// A key or button pressed for a frame is down in that frame and up in the next one.
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !keysBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && keysBefore.Contains(key); }
		public static bool GetButton(string buttonName) { return buttons.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return buttons.Contains(buttonName) && !buttonsBefore.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return !buttons.Contains(buttonName) && buttonsBefore.Contains(buttonName); }
		/// <summary>
		/// An unknown axis name reads 0 here, whereas Unity throws an ArgumentException for an axis
		/// that is not set up in the Input Manager.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }

		public static Gyroscope gyro { get { return mGyro ?? (mGyro = new Gyroscope()); } }

		internal static void BeginFrame()
		{
			current = queuedTouches.ConvertAll(t =>
			{
				Vector2 last;
				bool known = lastTouch.TryGetValue(t.fingerId, out last);
				t.deltaPosition = known ? t.position - last : Vector2.zero;
				t.deltaTime = known ? Time.deltaTime : 0;
				return t;
			}).ToArray();
			queuedTouches.Clear();
			foreach (Touch t in current)
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) lastTouch.Remove(t.fingerId);
				else lastTouch[t.fingerId] = t.position;
			keysBefore = keys; keys = queuedKeys; queuedKeys = new HashSet<KeyCode>();
			buttonsBefore = buttons; buttons = queuedButtons; queuedButtons = new HashSet<string>();
			axes = queuedAxes; queuedAxes = new Dictionary<string, float>();
			if (queuedMouse.HasValue) mousePosition = queuedMouse.Value;
			queuedMouse = null;
		}

		// Touches and axes last one frame; the mouse stays where it was put.
		internal static void EndFrame()
		{
			current = new Touch[0];
			axes.Clear();
		}

		internal static void Clear()
		{
			EndFrame();
			queuedTouches.Clear(); lastTouch.Clear();
			queuedKeys.Clear(); keys.Clear(); keysBefore.Clear();
			queuedButtons.Clear(); buttons.Clear(); buttonsBefore.Clear();
			queuedAxes.Clear();
			queuedMouse = null;
			mousePosition = Vector3.zero;
			mGyro = null;
		}
	}
}
