using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Rows of one game table. A table is CSV text whose header names the row fields. Consecutive rows
/// with the same Name are the levels 1..n of that entry; a row with an empty Name continues the
/// entry above, and its empty cells keep the values of the level before.
/// </summary>
[Serializable]
public class BaseModel<T> where T : BaseModel<T>, new()
{
	public int Level;

	protected static T[] rowsDoc;

	/// <summary>
	/// Per key field ("Name", and "TID" when the row has one): key value -> the entry's levels.
	/// </summary>
	protected static Dictionary<string, Dictionary<object, T[]>> cacheSeqLevels;

	public static void loadTable(string csvText)
	{
		List<string[]> lines = readCSV(csvText);
		string[] header = lines[0];
		FieldInfo[] fields = new FieldInfo[header.Length];
		int nameCol = -1;
		for (int c = 0; c < header.Length; c++)
		{
			fields[c] = typeof(T).GetField(header[c].Trim(), BindingFlags.Public | BindingFlags.Instance);
			if (header[c].Trim() == "Name")
				nameCol = c;
		}

		List<T> rows = new List<T>(lines.Count);
		List<List<T>> entries = new List<List<T>>();
		T previous = null;
		for (int r = 1; r < lines.Count; r++)
		{
			string[] cells = lines[r];
			string name = nameCol >= 0 && nameCol < cells.Length ? cells[nameCol].Trim() : string.Empty;
			bool nextLevel = previous != null && nameCol >= 0 && (name.Length == 0 || name == getName(previous));
			T row = new T();
			for (int c = 0; c < fields.Length; c++)
			{
				if (fields[c] == null)
					continue;
				string cell = c < cells.Length ? cells[c].Trim() : string.Empty;
				if (cell.Length == 0 && nextLevel)
					fields[c].SetValue(row, fields[c].GetValue(previous));
				else
					fields[c].SetValue(row, parseCell(cell, fields[c].FieldType));
			}
			if (nextLevel)
			{
				row.Level = previous.Level + 1;
				entries[entries.Count - 1].Add(row);
			}
			else
			{
				row.Level = 1;
				entries.Add(new List<T> { row });
			}
			rows.Add(row);
			previous = row;
		}

		rowsDoc = rows.ToArray();
		cacheSeqLevels = new Dictionary<string, Dictionary<object, T[]>>(2);
		cacheSeqLevels.Add("Name", new Dictionary<object, T[]>(entries.Count));
		FieldInfo tidField = typeof(T).GetField("TID");
		if (tidField != null)
			cacheSeqLevels.Add("TID", new Dictionary<object, T[]>(entries.Count));
		foreach (List<T> entry in entries)
		{
			T[] levels = entry.ToArray();
			cacheSeqLevels["Name"][getName(levels[0])] = levels;
			if (tidField != null)
			{
				object key = keyOf(tidField.GetValue(levels[0]));
				if (!cacheSeqLevels["TID"].ContainsKey(key))
					cacheSeqLevels["TID"].Add(key, levels);
			}
		}

		MethodInfo onLoadComplete = typeof(T).GetMethod("OnLoadComplete", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
		if (onLoadComplete != null)
			onLoadComplete.Invoke(null, null);
	}

	/// <summary>
	/// Splits CSV text into rows of cells; a quoted cell may hold commas, line breaks and doubled
	/// quotes. Blank lines are skipped.
	/// </summary>
	private static List<string[]> readCSV(string text)
	{
		List<string[]> lines = new List<string[]>();
		List<string> cells = new List<string>();
		System.Text.StringBuilder cell = new System.Text.StringBuilder();
		bool quoted = false;
		for (int i = 0; i <= text.Length; i++)
		{
			char ch = i < text.Length ? text[i] : '\n';
			if (quoted)
			{
				if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
				else if (ch == '"') quoted = false;
				else cell.Append(ch);
			}
			else if (ch == '"') quoted = true;
			else if (ch == ',') { cells.Add(cell.ToString()); cell.Length = 0; }
			else if (ch == '\n')
			{
				cells.Add(cell.ToString());
				cell.Length = 0;
				if (cells.Count > 1 || cells[0].Trim().Length > 0)
					lines.Add(cells.ToArray());
				cells.Clear();
			}
			else if (ch != '\r') cell.Append(ch);
		}
		return lines;
	}

	private static string getName(T row)
	{
		FieldInfo nameField = typeof(T).GetField("Name");
		return nameField == null ? string.Empty : (string)nameField.GetValue(row);
	}

	private static object parseCell(string cell, Type type)
	{
		if (type == typeof(string))
			return cell;
		if (type == typeof(bool))
			return cell == "1" || cell.Equals("true", StringComparison.OrdinalIgnoreCase);
		if (cell.Length == 0)
			return Activator.CreateInstance(type);
		if (type.IsEnum)
		{
			long number;
			if (long.TryParse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				return Enum.ToObject(type, number);
			return Enum.Parse(type, cell);
		}
		return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Enums and whole numbers compare by number, so a TID matches its int value.
	/// </summary>
	private static object keyOf(object value)
	{
		if (value is Enum || value is int || value is short || value is long || value is byte || value is sbyte || value is ushort || value is uint)
			return Convert.ToInt64(value);
		return value;
	}

	public static T[] getAllExcelRows()
	{
		return rowsDoc;
	}

	public static T[] getAllExcelRowsFirstLevel()
	{
		return Array.FindAll(rowsDoc, row => row.Level == 1);
	}

	public static T FindByName(string name, int level = 1)
	{
		T[] levels;
		if (name == null || !cacheSeqLevels["Name"].TryGetValue(name, out levels))
			return null;
		return level >= 1 && level <= levels.Length ? levels[level - 1] : null;
	}

	public static T findByNameAndLevel(string name, int level)
	{
		return FindByName(name, level);
	}

	public static T getByTID(object tid, int level = 1)
	{
		T[] levels = findLevelsByTID(tid);
		return levels != null && level >= 1 && level <= levels.Length ? levels[level - 1] : null;
	}

	public static IList<T> getAllLevelsByTID(object tid)
	{
		T[] levels = findLevelsByTID(tid);
		return levels ?? new T[0];
	}

	/// <summary>
	/// Entries added to the Name cache after loading (see UnitModel.OnLoadComplete) are found by
	/// their TID too, and then kept in the TID cache.
	/// </summary>
	private static T[] findLevelsByTID(object tid)
	{
		Dictionary<object, T[]> byTID;
		if (tid == null || !cacheSeqLevels.TryGetValue("TID", out byTID))
			return null;
		object key = keyOf(tid);
		T[] levels;
		if (byTID.TryGetValue(key, out levels))
			return levels;
		FieldInfo tidField = typeof(T).GetField("TID");
		foreach (T[] entry in cacheSeqLevels["Name"].Values)
		{
			if (Equals(keyOf(tidField.GetValue(entry[0])), key))
			{
				byTID.Add(key, entry);
				return entry;
			}
		}
		return null;
	}

	public static int getLevelCount(object tid)
	{
		return getAllLevelsByTID(tid).Count;
	}

	/// <summary>
	/// First row whose field equals the value; with a level above 0 only rows of that level count.
	/// </summary>
	public static T findByProperty(string property, object value, int level = 0)
	{
		FieldInfo field = typeof(T).GetField(property);
		object wanted = keyOf(value);
		foreach (T row in rowsDoc)
		{
			if ((level <= 0 || row.Level == level) && Equals(keyOf(field.GetValue(row)), wanted))
				return row;
		}
		return null;
	}

	public static List<T> FindAllByProperty(string property, object value)
	{
		FieldInfo field = typeof(T).GetField(property);
		object wanted = keyOf(value);
		List<T> found = new List<T>();
		foreach (T row in rowsDoc)
		{
			if (Equals(keyOf(field.GetValue(row)), wanted))
				found.Add(row);
		}
		return found;
	}

	public T getBMFirstLevel(object tid)
	{
		return getByTID(tid, 1);
	}

	public T getBMLastLevel(object tid)
	{
		return getByTID(tid, getLevelCount(tid));
	}

	/// <summary>
	/// Null at the last level.
	/// </summary>
	public T getBMNextLevel(object tid)
	{
		return getByTID(tid, Level + 1);
	}

	public T getNextLevel(object tid)
	{
		return getBMNextLevel(tid);
	}
}
