// Stand-in for the Unity engine (UnityEngine): Object, its null test and Instantiate's copy. Plain, no renderer, no physics engine, no network.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Makes a destroyed object compare equal to null and sends Destroy to Engine's queue.
	/// Instantiate goes to Copier, which rebuilds a GameObject tree and then copies component
	/// fields through a map, so references inside the tree point at the copies.
	/// </summary>
	public class Object
	{
		static int lastId;
		readonly int id = ++lastId;
		string mName;
		internal bool destroyed;

		public virtual string name { get { return mName; } set { mName = value; } }
		/// <summary>
		/// Unity prints the full type name, as in "Cube (UnityEngine.GameObject)", while this stub
		/// uses the short name.
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		// A destroyed object reads as null, as in Unity.
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o == null ? destroyed : ReferenceEquals(this, o); }
		public override int GetHashCode() { return id; }

		public static Object Instantiate(Object original)
		{
			return Copier.Instantiate(original, null, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Copier.Instantiate(original, position, rotation);
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}


		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			// Unity applies this only to root objects and warns for any other, while this stub
			// marks the root of whatever object is passed.
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		// Active objects only; the array's element type is the type asked for.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}
	}

	// Instantiate: copies a GameObject tree as Unity's serialisation would, remapping inner references.
	static class Copier
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject go = comp != null ? comp.gameObject : original as GameObject;
			if (go == null)
			{
				Object o = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, o, new Dictionary<Object, Object>(), 0);
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			Engine.building++;
			GameObject copy;
			try
			{
				copy = CopyTree(go, null, map);
				foreach (var pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
				copy.name = go.name + "(Clone)";
				Transform t = copy.transform;
				if (position.HasValue) { t.localPosition = position.Value; t.localRotation = rotation; }
				else { t.localPosition = go.transform.position; t.localRotation = go.transform.rotation; }
			}
			finally { Engine.building--; }
			if (Engine.building == 0) Engine.Activate(copy);
			return comp != null ? map[comp] : copy;
		}

		static GameObject CopyTree(GameObject o, Transform parent, Dictionary<Object, Object> map)
		{
			var c = new GameObject(o.name);
			c.tag = o.tag;
			c.layer = o.layer;
			c.activeField = o.activeField;
			map[o] = c;
			map[o.transform] = c.transform;
			c.transform.lp = o.transform.lp;
			c.transform.lr = o.transform.lr;
			c.transform.ls = o.transform.ls;
			if (parent != null) c.transform.SetParentRaw(parent);
			foreach (Component oc in o.components)
			{
				if (oc is Transform) continue;
				Component nc = (Component)Activator.CreateInstance(oc.GetType(), true);
				c.Attach(nc);
				map[oc] = nc;
			}
			foreach (Transform child in o.transform.children.ToArray())
				CopyTree(child.gameObject, c.transform, map);
			return c;
		}

		// Engine types keep all their fields; script types their public and [SerializeField] ones.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(All))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					object v = f.GetValue(src);
					if (!engine && v != null && !Copyable(v.GetType())) continue;
					f.SetValue(dst, CopyValue(v, map, depth));
				}
			}
		}

		static bool Copyable(Type t)
		{
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
				|| typeof(IList).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t) || Serializable(t);
		}

		static bool Serializable(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

		internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type t = v.GetType();
			Array a = v as Array;
			if (a != null)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return na;
			}
			if (v is IList)
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth));
				return nl;
			}
			if (v is IDictionary)
			{
				// Unity's serialiser does not carry Dictionary fields over to a clone, while this
				// stub copies them entry by entry.
				IDictionary nd = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v) nd[e.Key] = CopyValue(e.Value, map, depth);
				return nd;
			}
			if (!Serializable(t) || depth > 7) return v;
			object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, n, map, depth + 1);
			return n;
		}
	}
}
