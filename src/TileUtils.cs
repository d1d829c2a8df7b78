using UnityEngine;

public static class TileUtils
{
	/// <summary>
	/// Cells nearer the bottom of the screen draw over the ones behind them: the order grows as the
	/// cell's world y (x - y) falls. numCols keeps the result positive.
	/// </summary>
	public static int calculateLayerSortingOrder(int x, int y, int numCols)
	{
		return y - x + numCols;
	}

	public static int calculateLayerSortingOrder(Point cell, int numCols = Constants.BIG_MAP_TILES_PER_ROW)
	{
		return calculateLayerSortingOrder(cell.x, cell.y, numCols);
	}

	/// <summary>
	/// World offset spanned by a cell offset on the battle map grid.
	/// </summary>
	public static Vector2 convertCellInUnitDist(Point cells)
	{
		return new Vector2((cells.x + cells.y) * Constants.HALF_TILE_SIZE_X, (cells.x - cells.y) * Constants.HALF_TILE_SIZE_Y);
	}

	/// <summary>
	/// Size on screen of a rows x cols block of tiles.
	/// </summary>
	public static Vector2 convertCellInUnitDist(int rows, int cols)
	{
		return new Vector2(cols * Constants.BATTLE_MAP_TILE_SIZE_X, rows * Constants.BATTLE_MAP_TILE_SIZE_Y);
	}

	/// <summary>
	/// Whether the cell lies in the group that starts at (gx, gy) and extends extW and extH more cells.
	/// </summary>
	public static bool cellInCellGroupEqual(int cx, int cy, int gx, int gy, int extW, int extH)
	{
		return cx >= gx && cx <= gx + extW && cy >= gy && cy <= gy + extH;
	}

	/// <summary>
	/// Whether two groups given by a start cell and their extents (size - 1) share a cell.
	/// </summary>
	public static bool cellGroupInCellGroupEqual(int x1, int y1, int extW1, int extH1, int x2, int y2, int extW2, int extH2)
	{
		return x1 <= x2 + extW2 && x2 <= x1 + extW1 && y1 <= y2 + extH2 && y2 <= y1 + extH1;
	}

	/// <summary>
	/// Whether two groups given by a start cell and their sizes share a cell.
	/// </summary>
	public static bool cellGroupInCellGroup(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
	{
		return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
	}

	/// <summary>
	/// Measures the gap between the two footprints in cells (0 when they touch or overlap) and
	/// compares it with the range. A circle in cell space shows as an ellipse on the isometric map.
	/// </summary>
	public static bool insideRangeEllipse(int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight, int range, Comparation comparation = Comparation.lessOrEqual)
	{
		float gapX = Mathf.Max(0f, Mathf.Abs((cx + width * 0.5f) - (tx + tWidth * 0.5f)) - (width + tWidth) * 0.5f);
		float gapY = Mathf.Max(0f, Mathf.Abs((cy + height * 0.5f) - (ty + tHeight * 0.5f)) - (height + tHeight) * 0.5f);
		float distSq = gapX * gapX + gapY * gapY;
		float rangeSq = range * range;
		switch (comparation)
		{
			case Comparation.less: return distSq < rangeSq;
			case Comparation.equal: return distSq == rangeSq;
			case Comparation.greaterOrEqual: return distSq >= rangeSq;
			case Comparation.greater: return distSq > rangeSq;
			default: return distSq <= rangeSq;
		}
	}

	public static bool insideRangeEllipse(Point cell, int width, int height, Point other, int widthOther, int heightOther, int range, Comparation comparation = Comparation.lessOrEqual)
	{
		return insideRangeEllipse(cell.x, cell.y, width, height, other.x, other.y, widthOther, heightOther, range, comparation);
	}

	/// <summary>
	/// A random free cell of the rectangle from lowerLeft to topRight (both included); lowerLeft
	/// when none is free.
	/// </summary>
	public static Point getRandEmptyCell(NavGrid grid, Point lowerLeft, Point topRight)
	{
		int w = topRight.x - lowerLeft.x + 1;
		int h = topRight.y - lowerLeft.y + 1;
		int start = Random.Range(0, Mathf.Max(1, w * h));
		for (int i = 0; i < w * h; i++)
		{
			Point p = lowerLeft + GridExtensions.indxToCell((start + i) % (w * h), w);
			if (GridExtensions.validCell(p.x, p.y, grid.nCols, grid.nRows) && grid.isFree(p.x, p.y))
			{
				return p;
			}
		}
		return lowerLeft;
	}
}
