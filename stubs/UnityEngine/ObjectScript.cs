// Stand-in for the Unity engine's scene and prefab files: a plain text format, one command a line, read by the host (scenes, typed commands) and Resources (prefabs).
//   new PATH | add PATH TYPE | set PATH TYPE.MEMBER VALUE... | call PATH METHOD [ARG]      (# starts a comment line)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class ObjectScript
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// A scene or command file; its objects are awoken when the whole file is read.
		public static void RunFile(string path, Transform root)
		{
			string[] lines = File.ReadAllLines(path);
			List<Transform> outer = built;
			built = new List<Transform>();
			Engine.BeginBuild();
			try { for (int i = 0; i < lines.Length; i++) Run(lines[i], root, path, i + 1); }
			finally { built = outer; Engine.EndBuild(); }
		}

		// The roots a file has made: its paths name them before a kept object of the same name (DontDestroyOnLoad).
		static List<Transform> built;

		// A prefab: its first command is "new NAME", the root; then paths are relative to it (the root is ".").
		internal static GameObject LoadPrefab(string file)
		{
			string[] lines = File.ReadAllLines(file);
			GameObject go = null;
			// Not Begin/EndBuild: a template wakes nothing, and a load from an Awake must not wake the rest early.
			Engine.building++;
			try
			{
				for (int i = 0; i < lines.Length; i++)
				{
					string rest = lines[i].Trim();
					if (rest.Length == 0 || rest[0] == '#') continue;
					if (go != null) { Run(rest, go.transform, file, i + 1); continue; }
					if (Word(ref rest) != "new" || rest.Length == 0) throw new FormatException(file + ":" + (i + 1) + ": a prefab starts with: new NAME");
					go = new GameObject(rest) { template = true };
					Engine.roots.Remove(go);
				}
			}
			finally { Engine.building--; }
			return go;
		}

		static void Run(string line, Transform root, string file, int n)
		{
			try { Run(line, root); }
			catch (Exception e) { throw new FormatException(file + ":" + n + ": " + e.Message, e); }
		}

		// One command; root null: paths start at the scene's roots.
		public static void Run(string line, Transform root)
		{
			string rest = line.Trim();
			if (rest.Length == 0 || rest[0] == '#') return;
			string cmd = Word(ref rest), path = Word(ref rest);
			switch (cmd)
			{
				case "new":
					int s = path.LastIndexOf('/');
					Transform parent = s < 0 ? root : Resolve(path.Substring(0, s), root).transform;
					var go = new GameObject(path.Substring(s + 1));
					if (parent != null) go.transform.SetParentRaw(parent);
					else if (built != null) built.Add(go.transform);
					break;
				case "add":
					Resolve(path, root).AddComponent(FindType(Word(ref rest)));
					break;
				case "set":
					string member = Word(ref rest);
					int dot = member.LastIndexOf('.');
					if (dot < 0) throw new FormatException("set needs TYPE.MEMBER: " + member);
					Set(Resolve(path, root), member.Substring(0, dot), member.Substring(dot + 1), rest, root);
					break;
				case "call":
					string method = Word(ref rest), arg = rest;
					Func<Type, object> parse = null;
					if (arg.Length > 0) parse = t => Parse(arg, t, root);
					if (Engine.Send(Resolve(path, root), method, null, parse) == 0) throw new MissingMethodException("no " + method + " on " + path);
					break;
				default:
					throw new FormatException("unknown command: " + cmd);
			}
		}

		static string Word(ref string rest)
		{
			int i = 0;
			while (i < rest.Length && !char.IsWhiteSpace(rest[i])) i++;
			string w = rest.Substring(0, i);
			rest = rest.Substring(i).TrimStart();
			return w;
		}

		static string[] Words(string text) { return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries); }

		static GameObject Resolve(string path, Transform root)
		{
			GameObject go = null;
			if (root == null) go = (built != null ? Engine.Find(built, path) : null) ?? Engine.Find(path);
			else
			{
				Transform t = root;
				foreach (string part in path.Split('/'))
					if (part != "." && !ReferenceEquals(t, null)) t = Engine.Pick(t.children, part);
				if (!ReferenceEquals(t, null)) go = t.gameObject;
			}
			if (go == null) throw new ArgumentException("no object at " + path);
			return go;
		}

		static void Set(GameObject go, string typeName, string member, string text, Transform root)
		{
			object target = go;
			if (typeName != "GameObject")
			{
				// TYPE#N: the Nth component of that type on the object (1-based), e.g. a second iTweenEvent.
				int k = typeName.IndexOf('#');
				Component[] cs = go.GetComponents(FindType(k < 0 ? typeName : typeName.Substring(0, k)));
				int nth = k < 0 ? 1 : int.Parse(typeName.Substring(k + 1));
				target = nth <= cs.Length ? cs[nth - 1] : null;
				if (target == null) throw new ArgumentException(go.name + " has no " + typeName);
			}
			if (target == go && member == "layer")
			{
				int l;
				go.layer = int.TryParse(text, out l) ? l : Layer(text);
				return;
			}
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, Members);
				if (f != null) { f.SetValue(target, Parse(text, f.FieldType, root)); return; }
				PropertyInfo p = t.GetProperty(member, Members);
				if (p != null && p.CanWrite) { p.SetValue(target, Parse(text, p.PropertyType, root)); return; }
			}
			throw new MissingMemberException(typeName, member);
		}

		static int Layer(string name)
		{
			int l = LayerMask.NameToLayer(name);
			if (l < 0) throw new ArgumentException("unknown layer " + name);
			return l;
		}

		// A value of the member's type read from the text (the forms are listed in README.md).
		internal static object Parse(string text, Type type, Transform root)
		{
			if (type == typeof(string)) return Text(text);
			if (text == "null" && !type.IsValueType) return null;
			if (type == typeof(object)) return Auto(text, root);
			if (type == typeof(bool)) return bool.Parse(text);
			if (type.IsEnum) return Enum.Parse(type, text.Replace('|', ','), true);
			if (type.IsPrimitive) return Convert.ChangeType(text, type, Inv);
			if (type == typeof(LayerMask))
			{
				int m;
				if (text == "Everything") m = -1;
				else if (!int.TryParse(text, out m))
					foreach (string n in text.Split('|')) if (n.Trim() != "Nothing") m |= 1 << Layer(n.Trim());
				return (LayerMask)m;
			}
			if (typeof(Object).IsAssignableFrom(type)) return Ref(text, type, root);
			if (type.IsArray)
			{
				string[] w = Words(text);
				Array a = Array.CreateInstance(type.GetElementType(), w.Length);
				for (int i = 0; i < w.Length; i++) a.SetValue(Parse(w[i], type.GetElementType(), root), i);
				return a;
			}
			if (typeof(IDictionary).IsAssignableFrom(type))
			{
				var d = (IDictionary)Activator.CreateInstance(type);
				Type[] g = type.IsGenericType ? type.GetGenericArguments() : null;
				foreach (string w in Words(text))
				{
					int e = w.IndexOf('=');
					if (e < 0) throw new FormatException("key=value expected: " + w);
					string k = w.Substring(0, e), v = w.Substring(e + 1);
					d[g == null ? k : Parse(k, g[0], root)] = g == null ? Auto(v, root) : Parse(v, g[1], root);
				}
				return d;
			}
			if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
			{
				var l = (IList)Activator.CreateInstance(type);
				foreach (string w in Words(text)) l.Add(Parse(w, type.GetGenericArguments()[0], root));
				return l;
			}
			if (type.IsValueType) return Numbers(text, type);
			// A [Serializable] object: field=value pairs joined by ',' (one word, so a list can hold several).
			if (type.IsDefined(typeof(SerializableAttribute), false))
			{
				object o = Activator.CreateInstance(type);
				foreach (string w in text.Split(','))
				{
					int e = w.IndexOf('=');
					FieldInfo f = e < 0 ? null : type.GetField(w.Substring(0, e));
					if (f == null) throw new FormatException("field=value expected for a " + type.Name + ": " + w);
					f.SetValue(o, Parse(w.Substring(e + 1), f.FieldType, root));
				}
				return o;
			}
			throw new FormatException("cannot read a " + type.Name + " from: " + text);
		}

		// Float if numeric, bool, an object or resource reference, else text.
		static object Auto(string text, Transform root)
		{
			float f;
			bool b;
			if (text.StartsWith("@") || text.StartsWith("$")) return Ref(text, typeof(Object), root);
			if (float.TryParse(text, NumberStyles.Float, Inv, out f)) return f;
			if (bool.TryParse(text, out b)) return b;
			return Text(text);
		}

		// "" stands for the empty text.
		static string Text(string text) { return text == "\"\"" ? "" : text; }

		// @PATH, @PATH:TYPE or $RESOURCE
		static Object Ref(string text, Type type, Transform root)
		{
			Object r;
			if (text.StartsWith("$"))
			{
				r = Resources.Load(text.Substring(1), type);
				if (r == null) throw new ArgumentException("no " + type.Name + " resource " + text.Substring(1));
				return r;
			}
			if (!text.StartsWith("@")) throw new FormatException("@PATH or $RESOURCE expected: " + text);
			string path = text.Substring(1), typeName = null;
			int c = path.LastIndexOf(':');
			if (c >= 0) { typeName = path.Substring(c + 1); path = path.Substring(0, c); }
			GameObject go = Resolve(path, root);
			if (typeName != null) r = go.GetComponent(FindType(typeName));
			else r = type.IsInstanceOfType(go) ? go : (Object)go.GetComponent(type);
			if (r == null || !type.IsInstanceOfType(r)) throw new ArgumentException("no " + (typeName ?? type.Name) + " at " + path);
			return r;
		}

		// x,y[,z[,w]] for vectors, quaternions, colours and rects.
		static object Numbers(string text, Type type)
		{
			string[] p = text.Split(',');
			var v = new object[p.Length];
			var types = new Type[p.Length];
			for (int i = 0; i < p.Length; i++) { v[i] = float.Parse(p[i], NumberStyles.Float, Inv); types[i] = typeof(float); }
			ConstructorInfo ctor = type.GetConstructor(types);
			if (ctor != null) return ctor.Invoke(v);
			object o = Activator.CreateInstance(type);
			FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
			if (fields.Length < p.Length) throw new FormatException("too many numbers for a " + type.Name + ": " + text);
			for (int i = 0; i < p.Length; i++) fields[i].SetValue(o, v[i]);
			return o;
		}

		// ---- types by name ----

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static bool loadedAll;

		// A component type (or GameObject) by name or full name, from any loaded assembly.
		internal static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			t = Search(name);
			if (t == null && !loadedAll)
			{
				loadedAll = true;
				LoadReferenced();
				t = Search(name);
			}
			if (t == null) throw new TypeLoadException("unknown component type " + name);
			return types[name] = t;
		}

		static Type Search(string name)
		{
			Type found = null;
			Assembly engine = typeof(Object).Assembly;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a != engine && Array.TrueForAll(a.GetReferencedAssemblies(), n => n.Name != engine.GetName().Name)) continue;
				Type[] ts;
				try { ts = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (Type t in ts)
					if (t != null && (t.FullName == name || t.Name == name) && (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)))
					{
						if (t.FullName == name) return t;
						if (found == null) found = t;
					}
			}
			return found;
		}

		// The game's assembly (Unity's name for it) may not be loaded yet when the host reads its first scene.
		static void LoadReferenced()
		{
			try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
		}
	}
}
