using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// A "key=value" settings file of the streaming assets folder; a "; comment" line above a key
/// describes it.
/// </summary>
public class IniParser
{
	private class Entry
	{
		public string key;
		public string value;
		public string comment;
	}

	private readonly List<Entry> entries = new List<Entry>();

	public IniParser(string fileName)
	{
		string path = Path.Combine(Application.streamingAssetsPath, fileName);
		if (!File.Exists(path))
			return;

		string comment = string.Empty;
		foreach (string raw in File.ReadAllLines(path))
		{
			string line = raw.Trim();
			if (line.StartsWith(";"))
			{
				comment = line.Substring(1).Trim();
				continue;
			}
			int eq = line.IndexOf('=');
			if (eq <= 0)
				continue;
			entries.Add(new Entry { key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim(), comment = comment });
			comment = string.Empty;
		}
	}

	public void Set(string key, string value, string comment)
	{
		Remove(key);
		entries.Add(new Entry { key = key, value = value, comment = comment });
	}

	public void Remove(string key)
	{
		entries.RemoveAll(e => e.key == key);
	}

	/// <summary>
	/// Writes the settings where the game reads its streaming assets (through WWW on a device).
	/// </summary>
	public void saveWithWWW(string fileName)
	{
		StringBuilder sb = new StringBuilder();
		foreach (Entry e in entries)
		{
			if (!string.IsNullOrEmpty(e.comment))
				sb.Append("; ").Append(e.comment).Append('\n');
			sb.Append(e.key).Append('=').Append(e.value).Append('\n');
		}
		InputOutputString.saveFile(fileName, sb.ToString());
	}
}
