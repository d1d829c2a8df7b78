/*
 * Parses up to three dot-separated integers and orders versions part by part, major first, so
 * 1.10.0 sorts after 1.9.0.
 */
using System;

namespace GarnoVik.Loading {
/// <summary>
/// A "major.minor.patch" version; missing or non-numeric parts count as 0.
/// </summary>
public class SemanticVersion : IComparable<SemanticVersion> {

	private readonly int[] parts = new int[3];

	public SemanticVersion(string version)
	{
		string[] split = (version ?? string.Empty).Trim().Split('.');
		for (int i = 0; i < parts.Length && i < split.Length; i++)
		{
			// TryParse leaves 0 on failure and parts after the third are ignored, so "2.x.5.9"
			// becomes 2.0.5.
			int.TryParse(split[i], out parts[i]);
		}
	}

	public int CompareTo(SemanticVersion other)
	{
		for (int i = 0; i < parts.Length; i++)
		{
			if (parts[i] != other.parts[i])
				return parts[i].CompareTo(other.parts[i]);
		}
		return 0;
	}

	public override string ToString()
	{
		return parts[0] + "." + parts[1] + "." + parts[2];
	}
}
}
