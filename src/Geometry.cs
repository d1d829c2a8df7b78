/*
 * Tests whether a point lies inside or on a circle by comparing squared distances.
 */
using UnityEngine;

public static class Geometry
{
	public static bool circleOverlapPoint(Vector2 center, float radius, Vector2 point)
	{
		return Vector2Utils.distanceSq(center, point) <= radius * radius;
	}
}
