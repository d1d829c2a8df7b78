using System;

public static class ParseUtils
{
	/// <summary>
	/// The enum member named (or numbered) by value; the default when value names none.
	/// </summary>
	public static T parseEnum<T>(string value, T defaultValue) where T : struct
	{
		T result;
		return Enum.TryParse<T>(value, out result) ? result : defaultValue;
	}

	/// <summary>
	/// "GOLD".parseEnum&lt;EResource&gt;(): the member named by the string, default(T) when none.
	/// </summary>
	public static T parseEnum<T>(this string value) where T : struct
	{
		return parseEnum(value, default(T));
	}

	/// <summary>
	/// As above with the default given by name; default(T) when neither parses.
	/// </summary>
	public static T parseEnum<T>(string value, string defaultValue) where T : struct
	{
		T result;
		if (Enum.TryParse<T>(value, out result) || Enum.TryParse<T>(defaultValue, out result))
			return result;
		return default(T);
	}
}
