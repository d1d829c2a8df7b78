// Stand-in for the game's server: reads the client's own enums (CMD numbers, TID numbers) from its source files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace GameServer
{
	/// <summary>
	/// The command numbers and type ids the client sends are the values of its enums CMD and TID, so the
	/// server takes them from the same source files (re-read when a file changes).
	/// </summary>
	public class SourceEnums
	{
		public readonly string srcDir;
		readonly Dictionary<string, (DateTime, Dictionary<string, long>)> cache = new Dictionary<string, (DateTime, Dictionary<string, long>)>();

		string cmdPath;

		public SourceEnums(string srcDir)
		{
			this.srcDir = srcDir;
		}

		public Dictionary<string, long> tids()
		{
			return read(Path.Combine(srcDir, "TID.cs"), "TID");
		}

		public long tid(string name)
		{
			if (tids().TryGetValue(name, out long v))
				return v;
			Console.WriteLine("[server] " + name + " is not in src/TID.cs");
			return -1;
		}

		/// <summary>Command name for the number the client posts; a name is accepted as is.</summary>
		public string cmdName(string c)
		{
			if (!long.TryParse(c, out long n))
				return c;
			if (cmdPath == null || !File.Exists(cmdPath))
				cmdPath = cmdFile();
			string file = cmdPath;
			var cmds = file == null ? new Dictionary<string, long>() : read(file, "CMD");
			foreach (var p in cmds)
				if (p.Value == n)
					return p.Key;
			return null;
		}

		string cmdFile()
		{
			if (!Directory.Exists(srcDir))
				return null;
			string any = null;
			foreach (string f in Directory.EnumerateFiles(srcDir, "*.cs", SearchOption.AllDirectories))
			{
				string text = File.ReadAllText(f);
				if (!Regex.IsMatch(text, @"\benum\s+CMD\b"))
					continue;
				if (text.Contains("namespace Warlanders.Networking"))
					return f;
				any = any ?? f;
			}
			return any;
		}

		Dictionary<string, long> read(string file, string enumName)
		{
			if (!File.Exists(file))
				return new Dictionary<string, long>();
			DateTime stamp = File.GetLastWriteTimeUtc(file);
			if (cache.TryGetValue(file, out var hit) && hit.Item1 == stamp)
				return hit.Item2;
			var values = parse(File.ReadAllText(file), enumName);
			cache[file] = (stamp, values);
			return values;
		}

		static Dictionary<string, long> parse(string text, string enumName)
		{
			var values = new Dictionary<string, long>();
			text = Regex.Replace(text, @"//[^\n]*|/\*.*?\*/", "", RegexOptions.Singleline);
			Match m = Regex.Match(text, @"\benum\s+" + enumName + @"\b[^{]*\{(?<body>[^}]*)\}");
			if (!m.Success)
				return values;
			long next = 0;
			foreach (string raw in m.Groups["body"].Value.Split(','))
			{
				string entry = Regex.Replace(raw, @"\[[^\]]*\]", "").Trim();
				if (entry.Length == 0)
					continue;
				string[] parts = entry.Split('=', 2);
				string name = parts[0].Trim();
				if (parts.Length == 2)
				{
					string expr = parts[1].Trim();
					if (expr.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
						next = Convert.ToInt64(expr.Substring(2), 16);
					else if (!long.TryParse(expr, out next) && !values.TryGetValue(expr, out next))
						Console.WriteLine("[server] can't read " + enumName + "." + name + " = " + expr);
				}
				values[name] = next++;
			}
			return values;
		}
	}
}
