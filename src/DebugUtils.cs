/*
 * Draws helper shapes with Debug.DrawLine; a duration of 0 shows a line for a single frame. A
 * circle is drawn as 16 straight segments in the XY plane at the centre's z.
 */
using UnityEngine;

/// <summary>
/// Debug drawing in world space (seen in the editor's scene view).
/// </summary>
public static class DebugUtils
{
	private const int CIRCLE_SEGMENTS = 16;

	public static void drawCircle(Vector3 center, float radius, Color color, float duration = 0f)
	{
		Vector3 previous = center + new Vector3(radius, 0f, 0f);
		for (int i = 1; i <= CIRCLE_SEGMENTS; i++)
		{
			// Segment 4 ends at angle π/2, the top of the circle; the last segment, i = 16, ends
			// at 2π, back at the starting point, which closes the loop.
			float angle = i * 2f * Mathf.PI / CIRCLE_SEGMENTS;
			Vector3 next = center + new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
			Debug.DrawLine(previous, next, color, duration);
			previous = next;
		}
	}

	public static void drawLine(Vector3 from, Vector3 to, Color color, float duration = 0f)
	{
		Debug.DrawLine(from, to, color, duration);
	}
}
