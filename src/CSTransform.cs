/*
 * Static functions that forward to the Transform extension methods of the same names, for callers
 * that want to invoke them as plain functions rather than as extensions.
 */
using UnityEngine;

/// <summary>
/// 2D transform helpers that keep the z coordinate (position, scale) untouched.
/// </summary>
public static class CSTransform
{
	public static Vector2 getPosition(Transform t)
	{
		return t.getPosition();
	}

	public static void setPosition(Transform t, Vector2 pos)
	{
		t.setPosition(pos);
	}

	public static void setPosition(Transform t, float x, float y)
	{
		// Packs the two floats into a Vector2 and uses the same extension as the Vector2 overload.
		t.setPosition(new Vector2(x, y));
	}

	public static void setLocalPosition(Transform t, float x, float y)
	{
		t.setLocalPosition(x, y);
	}

	public static void setLocalScaleXY(Transform t, float scale)
	{
		t.setLocalScaleXY(scale);
	}

	public static void setScale(Transform t, float x, float y)
	{
		t.setScale(x, y);
	}

	public static void setRotationZ(Transform t, float degrees)
	{
		t.setRotationZ(degrees);
	}
}
