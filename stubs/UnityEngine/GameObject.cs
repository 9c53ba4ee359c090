// Stand-in for the Unity engine (UnityEngine): GameObject, its components, activation and messages. Plain, no renderer, no physics engine, no network.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Builds a GameObject as a list of components headed by its Transform and adds each new one to
	/// Engine.roots. Its activity comes from its own flag, its parents and its prefab mark, and
	/// lookups, messages and Find walk that list or Engine's object tree.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum PrimitiveType { Sphere }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeField = true;
		internal bool template;	// a Resources prefab: never in the scene, never awoken
		internal bool keep;	// DontDestroyOnLoad
		internal bool dying;
		readonly Transform mTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			mTransform = new Transform();
			Attach(mTransform);
			Engine.roots.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool activeSelf { get { return activeField; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!activeField || destroyed) return false;
				Transform p = mTransform.parent;
				return p == null ? !template : p.gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeField == value) return;
			bool was = activeInHierarchy;
			activeField = value;
			Engine.ActiveChanged(this, was);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in r.types)
					if (GetComponent(req) == null) AddComponent(req);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (Engine.building == 0 && activeInHierarchy) Engine.Activate(this);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Components<T>(false, true).ToArray(); }
		public Component[] GetComponents(Type type) { return Components<Component>(false, true).FindAll(type.IsInstanceOfType).ToArray(); }

		// Unity's "in children" includes the object itself; inactive objects only when asked.
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> l = Components<T>(true, includeInactive);
			return l.Count > 0 ? l[0] : default(T);
		}
		public Component GetComponentInChildren(Type type)
		{
			return Components<Component>(true, false).Find(type.IsInstanceOfType);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Components<T>(true, includeInactive).ToArray(); }

		List<T> Components<T>(bool children, bool includeInactive)
		{
			var l = new List<T>();
			foreach (GameObject go in children ? Engine.Tree(this) : new List<GameObject> { this })
				if (includeInactive || go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T) l.Add((T)(object)c);
			return l;
		}

		// Reaches every method of that name, private ones too, on this active object's components.
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			int n = activeInHierarchy ? Engine.Send(this, methodName, value) : 0;
			if (n == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// By name or by path ("A/B", "/Root/B"), active objects only.
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != parts[0] || !go.activeInHierarchy || (name.StartsWith("/") && go.transform.parent != null)) continue;
				Transform t = go.transform;
				for (int i = 1; i < parts.Length && t != null; i++)
				{
					t = t.FindChild(parts[i]);
					if (t != null && !t.gameObject.activeInHierarchy) t = null;
				}
				if (t != null) return t.gameObject;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.SceneObjects().FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}

		// A unit box: a BoxCollider and a Renderer.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Unity gives a sphere primitive a SphereCollider, a MeshFilter and a MeshRenderer.
			// This stub adds a BoxCollider and a plain Renderer whatever the type.
			var go = new GameObject(type.ToString());
			go.AddComponent<BoxCollider>();
			go.AddComponent<Renderer>();
			return go;
		}
	}
}
