// Stand-in for the Unity engine (UnityEngine): Resources, read from text files under Engine.ResourcesPath. Plain, no renderer, no physics engine, no network.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void Forget()
		{
			foreach (Object o in cache.Values) Engine.DestroyNow(o);
			cache.Clear();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// <path>.prefab: an inactive template that Instantiate copies; .mat: a Material; .png: a Texture2D; else null.
		public static Object Load(string path, Type type)
		{
			foreach (string ext in new[] { ".prefab", ".mat", ".png" })
			{
				string file = Path.Combine(Engine.ResourcesPath, path + ext);
				Object o;
				if (!cache.TryGetValue(file, out o) || o == null)
				{
					if (!File.Exists(file)) continue;
					cache[file] = o = Read(file, ext);
				}
				if (type.IsInstanceOfType(o)) return o;
				GameObject go = o as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(type) && go.GetComponent(type) != null) return go.GetComponent(type);
			}
			return null;
		}

		static Object Read(string file, string ext)
		{
			if (ext == ".prefab") return ObjectScript.LoadPrefab(file);
			string name = Path.GetFileNameWithoutExtension(file);
			if (ext == ".mat") return new Material { name = name };
			var t = new Texture2D(2, 2) { name = name };
			t.LoadImage(File.ReadAllBytes(file));
			return t;
		}
	}
}
