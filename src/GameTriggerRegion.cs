using UnityEngine;

/// <summary>
/// The cells a game trigger covers, around a source footprint (lower-left cell, width, height)
/// out to tileRange cells: a circle, a square ring, or a cone towards a direction.
/// </summary>
public class GameTriggerRegion
{
	public enum Shape
	{
		Circular,
		Cone,
		Rect
	}

	protected Shape shape;
	protected Point lowerLeft;
	protected int width;
	protected int height;
	protected int tileRange;
	private Vector2 dir;
	private float angleD;

	public GameTriggerRegion(Shape shape, Point lowerLeft, int width, int height, int tileRange, Vector2 dir = default(Vector2), float angleD = 0f)
	{
		this.shape = shape;
		this.lowerLeft = lowerLeft;
		this.width = width;
		this.height = height;
		this.tileRange = tileRange;
		this.dir = dir;
		this.angleD = angleD;
	}

	/// <summary>
	/// True when any cell of the footprint (cell, w x h) lies in the region. Distances are taken
	/// between the nearest cells of the two footprints.
	/// </summary>
	public bool isTouching(Point cell, int w, int h)
	{
		int dx = Mathf.Max(0, Mathf.Max(lowerLeft.x - (cell.x + w - 1), cell.x - (lowerLeft.x + width - 1)));
		int dy = Mathf.Max(0, Mathf.Max(lowerLeft.y - (cell.y + h - 1), cell.y - (lowerLeft.y + height - 1)));
		switch (shape)
		{
			case Shape.Rect:
				return dx <= tileRange && dy <= tileRange;
			case Shape.Cone:
				if (dx * dx + dy * dy > tileRange * tileRange)
				{
					return false;
				}
				Vector2 from = GridExtensions.gridSpaceToWorldSpace(lowerLeft + new Point(width / 2, height / 2), Constants.BATTLE_MAP_GRID_SPACE);
				Vector2 to = GridExtensions.gridSpaceToWorldSpace(cell + new Point(w / 2, h / 2), Constants.BATTLE_MAP_GRID_SPACE);
				Vector2 toTarget = to - from;
				return toTarget.sqrMagnitude == 0f || Vector2.Angle(dir, toTarget) <= angleD / 2f;
			default:
				return dx * dx + dy * dy <= tileRange * tileRange;
		}
	}
}
