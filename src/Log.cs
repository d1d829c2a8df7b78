using UnityEngine;

public static class Log
{
	/// <summary>
	/// Info line: the message followed by the values.
	/// </summary>
	public static void i(string message, params object[] values)
	{
		Debug.Log(values.Length == 0 ? message : message + " " + string.Join(" ", values));
	}
}
