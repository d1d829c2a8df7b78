using System;
using System.Text;
using UnityEngine;
using Warlanders.Networking;

/// <summary>
/// Shared helpers.
/// </summary>
public partial class Utils
{
	/// <summary>
	/// Facing of a unit on the map, clockwise from north. Sprites exist for N to S; the west side
	/// is drawn mirrored (see setOrientation).
	/// </summary>
	public enum Orientation
	{
		Or_N,
		Or_NE,
		Or_E,
		Or_SE,
		Or_S,
		Or_SW,
		Or_W,
		Or_NW
	}

	public static StringBuilder sharedSB = new StringBuilder(256);

	/// <summary>
	/// "0" to "999", so that levels and small counters need no new string.
	/// </summary>
	public static readonly string[] stringsFrom0ToXXX = buildNumberStrings(1000);

	private static System.Random deterministicRandom = new System.Random(0);

	private static string[] buildNumberStrings(int count)
	{
		string[] numbers = new string[count];
		for (int i = 0; i < count; i++)
		{
			numbers[i] = i.ToString();
		}
		return numbers;
	}

	public static string CMDToString(CMD cmd)
	{
		return cmd.CMDToString();
	}

	public static float fastMagnitude(float x, float y)
	{
		return Mathf.Sqrt(x * x + y * y);
	}

	public static float fastMagnitude(float sqrMagnitude)
	{
		return Mathf.Sqrt(sqrMagnitude);
	}

	/// <summary>
	/// Battle randomness comes from this seeded sequence, so a replay repeats the battle.
	/// </summary>
	public static void initDeterministicRandom(int seed)
	{
		deterministicRandom = new System.Random(seed);
	}

	/// <summary>
	/// The next number of the seeded sequence, from 0 to max - 1.
	/// </summary>
	public static int genNextDeterministicRandNum(int max)
	{
		return deterministicRandom.Next(max);
	}

	public static string getIntAsStringFromTID(TID tid)
	{
		return ((int)tid).ToString();
	}

	/// <summary>
	/// The west-facing orientations are drawn with the east sprites mirrored: for those the
	/// transform is flipped on x and the orientation becomes its east twin.
	/// </summary>
	public static void setOrientation(ref Orientation orientation, Transform transform)
	{
		bool mirrored = orientation == Orientation.Or_SW || orientation == Orientation.Or_W || orientation == Orientation.Or_NW;
		switch (orientation)
		{
			case Orientation.Or_SW: orientation = Orientation.Or_SE; break;
			case Orientation.Or_W: orientation = Orientation.Or_E; break;
			case Orientation.Or_NW: orientation = Orientation.Or_NE; break;
		}
		Vector3 scale = transform.localScale;
		scale.x = mirrored ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		transform.localScale = scale;
	}
}
