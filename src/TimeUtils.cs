using System;
using System.Text;

public static class TimeUtils
{
	private static readonly int[] UNIT_SECONDS = { 86400, 3600, 60, 1 };
	private static readonly string[] UNIT_NAMES = { "d", "h", "m", "s" };

	/// <summary>
	/// "2d 5h", "3h 0m", "45s": at most maxUnits units from the largest one that is not zero; with
	/// showZeroUnits false the zero units are left out ("3h"). A negative time (time ago) is shown
	/// as its size.
	/// </summary>
	public static string getTimeString(double seconds, bool showZeroUnits = true, int maxUnits = 2)
	{
		long left = (long)Math.Ceiling(Math.Abs(seconds));
		StringBuilder sb = new StringBuilder();
		int shown = 0;
		for (int i = 0; i < UNIT_SECONDS.Length && shown < maxUnits; i++)
		{
			long amount = left / UNIT_SECONDS[i];
			left %= UNIT_SECONDS[i];
			if (shown == 0 && amount == 0)
				continue;
			shown++;
			if (amount == 0 && !showZeroUnits)
				continue;
			if (sb.Length > 0)
				sb.Append(' ');
			sb.Append(amount).Append(UNIT_NAMES[i]);
		}
		return sb.Length == 0 ? "0s" : sb.ToString();
	}

	/// <summary>
	/// Every unit down to the seconds, e.g. "1h 0m 12s".
	/// </summary>
	public static string getFullTimeString(double seconds)
	{
		return getTimeString(seconds, true, UNIT_SECONDS.Length);
	}
}
