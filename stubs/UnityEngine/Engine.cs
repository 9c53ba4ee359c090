// Stand-in for the Unity engine (UnityEngine): the frame loop, lifecycle and messages, and the handle the host and tests hold on the engine (Engine is not a Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		/// <summary>
		/// Each frame counts as a fixed 1/30 second here, for Wait and for invokes that repeat
		/// every frame, whereas in Unity the length of a frame follows the real clock.
		/// </summary>
		internal const float DeltaTime = 1f / 30;
		const float Eps = 1e-4f;

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static int building, frameCount;
		internal static bool inFrame;
		internal static string pendingLevel;

		internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

		// The builder of the named scene, run once the old one is gone; null if there is no such scene.
		public static Func<string, Action> SceneBuilder;
		// The scenes of the asset bundles loaded in this run (a bundle holds the scene it is named after).
		public static readonly HashSet<string> BundleScenes = new HashSet<string>();
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool QuitRequested;
		public static Texture2D CursorTexture;	// the cursor Cursor.SetCursor set; null: the system's

		public static void Reset()
		{
			foreach (GameObject go in SceneObjects()) Kill(go);
			Resources.Forget();
			roots.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear(); loads.Clear(); BundleScenes.Clear();
			building = frameCount = 0;
			inFrame = QuitRequested = false;
			CursorTexture = null;
			pendingLevel = null;
			Application.loadedLevelName = "";
			InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Screen.fullScreen = true;
			Screen.sleepTimeout = 0;
			Input.Clear();
			PlayerPrefs.Forget();
			ResetGui();
		}

		static void Kill(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void Wait(float seconds) { Frames(Mathf.CeilToInt(seconds / DeltaTime - 0.01f)); }

		public static void Frame()
		{
			inFrame = true;
			try
			{
				Input.BeginFrame();
				foreach (Component c in Live())
					if (c.enableCalled && !c.started && !c.destroyed)
					{
						c.started = true;
						IEnumerator r = Call(c, "Start") as IEnumerator;
						if (r != null && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine(r);
					}
				Phase("Update");
				UpdateComponents();
				RunInvokes();
				RunCoroutines(false);
				Phase("LateUpdate");
				BeginGui();
				// OnGUI runs once a frame here, while Unity calls OnGUI once for each GUI event,
				// so usually several times a frame (layout and repaint at least).
				Phase("OnGUI");
				RunCoroutines(true);
				RunDestroys();
				if (pendingLevel != null)
				{
					string level = pendingLevel;
					pendingLevel = null;
					Load(level);
				}
				// An async load takes exactly three passes of this loop: progress 0.5, then 0.9 as
				// the scene is built, then 1 and done. In Unity the pace follows the real load.
				foreach (AsyncOperation op in loads.ToArray())
				{
					op.step++;
					if (op.step == 1) op.progress = 0.5f;
					else if (op.step == 2) { op.progress = 0.9f; Load(op.level); }
					else { op.progress = 1; op.isDone = true; loads.Remove(op); }
				}
				Input.EndFrame();
			}
			finally
			{
				frameCount++;
				inFrame = false;
			}
		}

		static void Phase(string method)
		{
			foreach (Component c in Live())
				if (c.enableCalled && c.started && !c.destroyed) Call(c, method);
		}

		static void RunInvokes()
		{
			float now = Time.time;
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || now + Eps < i.due) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.rate < 0) invokes.Remove(i);
				else i.due = i.rate > 0 ? i.due + i.rate : now + DeltaTime;
				Call(i.owner, i.method);
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && Ready(co, endOfFrame)) Step(co);
			coroutines.RemoveAll(co => co.done);
		}

		// A coroutine runs while its owner lives on an active object.
		static bool Running(Coroutine co) { return !co.owner.destroyed && co.owner.gameObject.activeInHierarchy; }

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (!Running(co)) { co.done = true; return false; }
			object w = co.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return frameCount > co.waitFrame && Time.time + Eps >= co.waitUntil;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			PropertyInfo p = w == null ? null : w.GetType().GetProperty("isDone"); // WWW and the like
			if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(w);
			return frameCount > co.waitFrame;
		}

		// Runs the coroutine to its next yield; a yielded enumerator runs nested.
		internal static void Step(Coroutine co)
		{
			while (co.stack.Count > 0)
			{
				IEnumerator e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
				if (!more) { co.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.wait = y;
				co.waitFrame = frameCount;
				if (y is WaitForSeconds) co.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
			co.done = true;
			// A coroutine waiting for this one goes on in the same frame.
			foreach (Coroutine w in coroutines.ToArray())
				if (w.wait == co && !w.done && Running(w)) Step(w);
		}

		static void RunDestroys()
		{
			float now = Time.time + Eps;
			Predicate<KeyValuePair<Object, float>> isDue = d => d.Value <= now;
			List<KeyValuePair<Object, float>> due;
			// An OnDestroy may queue more for now.
			while ((due = destroyQueue.FindAll(isDue)).Count > 0)
			{
				destroyQueue.RemoveAll(isDue);
				foreach (var d in due) DestroyNow(d.Key);
			}
		}

		// Destroys every root not kept by DontDestroyOnLoad, then has the host build the scene. A scene
		// that isn't there leaves the current one as it is.
		internal static void Load(string level)
		{
			Action build = SceneBuilder == null ? null : SceneBuilder(level);
			if (build == null)
			{
				Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in roots.ToArray())
				if (!go.keep) DestroyNow(go);
			destroyQueue.RemoveAll(d => d.Key == null);
			Application.loadedLevelName = level;
			BeginBuild();
			try { build(); }
			finally { EndBuild(); }
		}

		// While building, components are not awoken; EndBuild awakes the active objects (Awake all, then OnEnable all).
		public static void BeginBuild() { building++; }
		public static void EndBuild()
		{
			if (building > 0 && --building == 0)
				foreach (GameObject go in roots.ToArray())
					if (!go.destroyed) Activate(go);
		}

		// The scene's root objects, in order (a copy).
		public static List<GameObject> Roots() { return new List<GameObject>(roots); }

		// A GameObject by path from the roots, inactive ones too; "Name#2" is the second of that name.
		public static GameObject Find(string path) { return Find(roots.ConvertAll(g => g.transform), path); }

		internal static GameObject Find(List<Transform> level, string path)
		{
			Transform t = null;
			foreach (string part in path.Split('/'))
			{
				t = Pick(level, part);
				if (t == null) return null;
				level = t.children;
			}
			return t.gameObject;
		}

		internal static Transform Pick(List<Transform> list, string part)
		{
			int k = 1, h = part.LastIndexOf('#');
			if (h > 0 && int.TryParse(part.Substring(h + 1), out k)) part = part.Substring(0, h);
			else k = 1;
			foreach (Transform t in list)
				if (t.name == part && --k == 0) return t;
			return null;
		}

		// Sends to every active, enabled MonoBehaviour that has the method.
		public static void Broadcast(string method, params object[] args)
		{
			if (args == null) args = new object[] { null };
			foreach (Component c in Live())
			{
				if (!(c is MonoBehaviour) || !c.enableCalled || c.destroyed) continue;
				MethodInfo m = FindMethod(c.GetType(), method, args.Length) ?? FindMethod(c.GetType(), method, 0);
				if (m != null) Invoke(m, c, m.GetParameters().Length == 0 ? null : args);
			}
		}

		public static void AddTouch(int id, float x, float y, TouchPhase phase) { Input.queuedTouches.Add(new Touch { fingerId = id, position = new Vector2(x, y), phase = phase, tapCount = 1 }); }
		public static void PressKey(string keyName) { Input.queuedKeys.Add((KeyCode)Enum.Parse(typeof(KeyCode), keyName, true)); }
		public static void PressButton(string name) { Input.queuedButtons.Add(name); }
		public static void SetMouse(float x, float y) { Input.queuedMouse = new Vector3(x, y, 0); }
		public static void SetAxis(string name, float v) { Input.queuedAxes[name] = v; }

		// ---- objects and lifecycle ----

		// The scene's GameObjects, depth first, inactive ones too (a copy of the list).
		internal static List<GameObject> SceneObjects()
		{
			var l = new List<GameObject>();
			foreach (GameObject go in roots.ToArray()) AddTree(go.transform, l);
			return l;
		}
		internal static List<GameObject> Tree(GameObject go)
		{
			var l = new List<GameObject>();
			AddTree(go.transform, l);
			return l;
		}
		static void AddTree(Transform t, List<GameObject> l)
		{
			l.Add(t.gameObject);
			foreach (Transform c in t.children) AddTree(c, l);
		}
		static List<Component> Live() { return ActiveComponents(SceneObjects()); }
		static List<Component> ActiveComponents(List<GameObject> objects)
		{
			var l = new List<Component>();
			foreach (GameObject go in objects)
				if (go.activeInHierarchy) l.AddRange(go.components);
			return l;
		}

		/// <summary>
		/// Every Awake in the tree runs before any OnEnable here, whereas Unity calls each script's
		/// OnEnable right after that script's own Awake.
		/// </summary>
		internal static void Activate(GameObject root)
		{
			List<Component> list = ActiveComponents(Tree(root));
			foreach (Component c in list)
				if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy) { c.awoken = true; Call(c, "Awake"); }
			foreach (Component c in list)
				if (!c.enableCalled && c.awoken && c.isOn && !c.destroyed && c.gameObject.activeInHierarchy) { c.enableCalled = true; Call(c, "OnEnable"); }
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now) return;
			if (now) { if (building == 0) Activate(go); }
			else DisableAll(Tree(go));
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.awoken || !b.gameObject.activeInHierarchy) return;
			if (b.enabledField && !b.enableCalled) { b.enableCalled = true; Call(b, "OnEnable"); }
			else if (!b.enabledField && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
		}

		// OnDisable, and the object's coroutines stop.
		static void Disable(Component c)
		{
			if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
			if (c.enableCalled) { c.enableCalled = false; Call(c, "OnDisable"); }
		}
		static void DisableAll(List<GameObject> tree)
		{
			foreach (GameObject g in tree) foreach (Component c in g.components.ToArray()) Disable(c);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			Component comp = o as Component;
			if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			if (comp != null)
			{
				Disable(comp);
				if (comp.awoken) Call(comp, "OnDestroy");
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
				return;
			}
			GameObject go = o as GameObject;
			if (go == null) { o.destroyed = true; return; }
			if (go.dying) return;
			List<GameObject> tree = Tree(go);
			foreach (GameObject g in tree) g.dying = true;
			DisableAll(tree);
			foreach (GameObject g in tree) foreach (Component c in g.components.ToArray()) if (c.awoken) Call(c, "OnDestroy");
			Transform p = go.transform.parent;
			if (p != null) p.children.Remove(go.transform);
			else roots.Remove(go);
			foreach (GameObject g in tree) Kill(g);
		}

		// ---- methods by name ----

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// A method of the script's own classes (private too) by name and parameter count.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition) { found = m; break; }
			return methods[key] = found;
		}

		static object Call(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 0);
			return m == null ? null : Invoke(m, c, null);
		}

		// Exceptions are logged and the frame goes on, as in Unity.
		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogError("Failed to call " + m.Name + ": " + e.Message); }
			return null;
		}

		// SendMessage to one object's components (disabled ones too); parse reads a text argument for the method's parameter type.
		internal static int Send(GameObject go, string method, object value, Func<Type, object> parse = null)
		{
			bool hasValue = value != null || parse != null;
			int n = 0;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				MethodInfo m1 = FindMethod(c.GetType(), method, 1), m0 = FindMethod(c.GetType(), method, 0);
				MethodInfo m = hasValue ? m1 ?? m0 : m0 ?? m1;
				if (m == null) continue;
				n++;
				if (m == m0) { Invoke(m, c, null); continue; }
				Type pt = m.GetParameters()[0].ParameterType;
				object arg = parse != null ? parse(pt) : value;
				try
				{
					if (arg == null && pt.IsValueType)
						throw new FormatException("Calling function " + method + " with no parameters but the function requires 1.");
					if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible && (pt.IsPrimitive || pt.IsEnum))
						arg = pt.IsEnum ? Enum.ToObject(pt, arg) : Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
				{
					Debug.LogError("Failed to call function " + method + " of class " + c.GetType().Name + ". " + e.Message);
					continue;
				}
				Invoke(m, c, new[] { arg });
			}
			return n;
		}
	}
}
