using UnityEngine;

/// <summary>
/// Spreads slots evenly inside a rectangle: column i of n sits at (i + 1) / (n + 1) of the width,
/// row j of m at (j + 1) / (m + 1) of the height, rows counted from the bottom.
/// </summary>
public class SpaceDistribution
{
	public Vector2 bottomLeft;
	public Vector2 topRight;

	public SpaceDistribution(Vector2 bottomLeft, Vector2 topRight)
	{
		this.bottomLeft = bottomLeft;
		this.topRight = topRight;
	}

	public Vector2 getPos(int column, int numColumns, int row, int numRows)
	{
		Vector2 size = topRight - bottomLeft;
		return new Vector2(bottomLeft.x + size.x * (column + 1) / (numColumns + 1),
		                   bottomLeft.y + size.y * (row + 1) / (numRows + 1));
	}
}
