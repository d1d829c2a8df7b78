using UnityEngine;

public static class Vector2Utils
{
	public static float distanceSq(this Vector2 a, Vector2 b)
	{
		float dx = b.x - a.x;
		float dy = b.y - a.y;
		return dx * dx + dy * dy;
	}

	/// <summary>
	/// Angle in degrees of the direction from one point to the other, counter-clockwise from the x axis.
	/// </summary>
	public static float angleDegree(Vector2 from, Vector2 to)
	{
		return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
	}
}
