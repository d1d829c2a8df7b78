// Stand-in for Unity's PlayerPrefs: typed keys kept in PlayerPrefs.txt under Engine.DataPath (one "type<TAB>key<TAB>value" line each).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityStandIn;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error) { }
	}

	public class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;
		static bool s_Dirty;

		/// <summary>
		/// Keys live in one text file under Engine.DataPath, not in the registry or plist files
		/// Unity uses, and when DataPath changes the Values getter drops the cached keys, unsaved
		/// ones included, and reads the new file.
		/// </summary>
		static string FilePath => Path.Combine(Engine.DataPath, "PlayerPrefs.txt");

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null && s_LoadedFrom == FilePath) return s_Values;
				s_Values = new Dictionary<string, object>();
				s_LoadedFrom = FilePath;
				s_Dirty = false;
				if (File.Exists(s_LoadedFrom))
					foreach (var line in File.ReadAllLines(s_LoadedFrom, Encoding.UTF8))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unescape(p[1]), v = Unescape(p[2]);
						if (p[0] == "i") s_Values[key] = int.Parse(v, CultureInfo.InvariantCulture);
						else if (p[0] == "f") s_Values[key] = float.Parse(v, CultureInfo.InvariantCulture);
						else s_Values[key] = v;
					}
				return s_Values;
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		static void Set(string key, object value) { Values[key] = value; s_Dirty = true; }
		static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

		public static void SetInt(string key, int value) => Set(key, value);
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public static int GetInt(string key) => Get(key, 0);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
		public static float GetFloat(string key) => Get(key, 0f);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static string GetString(string key) => Get(key, "");
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { if (Values.Remove(key)) s_Dirty = true; }
		public static void DeleteAll() { Values.Clear(); s_Dirty = true; }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			Directory.CreateDirectory(Engine.DataPath);
			File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
			s_Dirty = false;
		}

		internal static void SaveIfDirty() { if (s_Dirty) Save(); }
		internal static void Reset() { s_Values = null; s_Dirty = false; }
	}
}
