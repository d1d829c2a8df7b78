// Stand-in for Unity's Resources and TextAsset: text assets read from files under Engine.ResourcesRoot, blank art, host-registered prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityStandIn;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
		public byte[] bytes => m_Bytes;
		public override string ToString() => text;
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset => m_Asset;
	}

	public sealed class Resources
	{
		static readonly string[] s_Extensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".tsv", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		/// <summary>
		/// Unity returns null when no asset sits at the path, but here a request for a concrete art
		/// or sound type always yields a blank cached placeholder, and text assets come from any
		/// file with a listed extension.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = path.Replace('\\', '/').TrimStart('/');
			GameObject prefab = Engine.GetPrefab(path);
			if (prefab == null && Engine.PrefabBuilder != null && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance)) && FindFile(path) == null)
			{
				prefab = Engine.PrefabBuilder(path);
				if (prefab != null && Engine.GetPrefab(path) == null) Engine.RegisterPrefab(path, prefab);
			}
			if (prefab != null)
			{
				if (systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
				if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null) return Cached(path, typeof(TextAsset), () => new TextAsset(File.ReadAllBytes(file)));
				if (systemTypeInstance == typeof(TextAsset)) return null;
			}
			// Art and sound that the caller asks for by type are blank placeholders.
			if (systemTypeInstance != typeof(Object) && typeof(Object).IsAssignableFrom(systemTypeInstance) && !typeof(Component).IsAssignableFrom(systemTypeInstance)
				&& systemTypeInstance != typeof(GameObject) && !systemTypeInstance.IsAbstract && systemTypeInstance.GetConstructor(Type.EmptyTypes) != null)
				return Cached(path, systemTypeInstance, () => (Object)Activator.CreateInstance(systemTypeInstance));
			return null;
		}

		static Object Cached(string path, Type type, Func<Object> make)
		{
			string key = type.FullName + ":" + path;
			if (s_Cache.TryGetValue(key, out var o) && o) return o;
			o = make();
			o.name = Path.GetFileName(path);
			s_Cache[key] = o;
			return o;
		}

		// Resources paths are not case-sensitive in Unity.
		static string FindFile(string path)
		{
			string dir = Engine.ResourcesRoot;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1 && dir != null; i++)
			{
				string next = Path.Combine(dir, parts[i]);
				dir = Directory.Exists(next) ? next : Directory.Exists(dir) ? Array.Find(Directory.GetDirectories(dir), d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
			}
			if (dir == null || !Directory.Exists(dir)) return null;
			string name = parts[parts.Length - 1];
			foreach (var ext in s_Extensions) if (File.Exists(Path.Combine(dir, name + ext))) return Path.Combine(dir, name + ext);
			foreach (var f in Directory.GetFiles(dir))
				if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase) && Array.IndexOf(s_Extensions, Path.GetExtension(f).ToLowerInvariant()) >= 0) return f;
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object => Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = path.Replace('\\', '/').Trim('/');
			var result = new List<Object>();
			string dir = Path.Combine(Engine.ResourcesRoot, path);
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir))
					if (Array.IndexOf(s_Extensions, Path.GetExtension(f).ToLowerInvariant()) >= 0)
						result.Add(Load(path + "/" + Path.GetFileNameWithoutExtension(f), typeof(TextAsset)));
			var one = Load(path, systemTypeInstance);
			if (one != null && !result.Contains(one)) result.Add(one);
			return result.ToArray();
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		/// <summary>
		/// The asset is loaded and the request completed before it is returned, where Unity
		/// finishes a LoadAsync over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest { m_Asset = Load(path, type) };
			r.Complete();
			return r;
		}

		/// <summary>
		/// Does nothing, so the cache keeps the asset; Unity frees it.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
		public static T[] FindObjectsOfTypeAll<T>() where T : Object => Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o);
		/// <summary>
		/// Only live scene objects and their components are gathered, while Unity's version also
		/// returns loaded assets and hidden objects.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var result = new List<Object>();
			foreach (var g in Engine.AllGameObjects())
			{
				if (type.IsInstanceOfType(g)) result.Add(g);
				foreach (var c in g.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
			}
			return result.ToArray();
		}

		internal static void Reset() { s_Cache.Clear(); }
	}
}
