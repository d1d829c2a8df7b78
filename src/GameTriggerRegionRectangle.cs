using UnityEngine;

/// <summary>
/// An axis-aligned world-space rectangle between two corners.
/// </summary>
public class GameTriggerRegionRectangle
{
	private readonly Vector2 bottomLeft;
	private readonly Vector2 topRight;

	public GameTriggerRegionRectangle(Vector2 bottomLeft, Vector2 topRight)
	{
		this.bottomLeft = bottomLeft;
		this.topRight = topRight;
	}

	/// <summary>
	/// True when a circle of the given radius around pos overlaps the rectangle.
	/// </summary>
	public bool isTouching(Vector2 pos, float radius)
	{
		float x = Mathf.Clamp(pos.x, bottomLeft.x, topRight.x);
		float y = Mathf.Clamp(pos.y, bottomLeft.y, topRight.y);
		float dx = pos.x - x;
		float dy = pos.y - y;
		return dx * dx + dy * dy <= radius * radius;
	}
}
