using UnityEngine;

/// <summary>
/// Conversions between cells, cell indexes and world positions of a GridSpace, and footprint
/// helpers on grids.
/// </summary>
public static class GridExtensions
{
	public static int cellToIndx(this Point cell, GridSpace gs)
	{
		return cell.y * gs.numCols + cell.x;
	}

	public static void indxToCell(ref Point cell, int indx, GridSpace gs)
	{
		cell.x = indx % gs.numCols;
		cell.y = indx / gs.numCols;
	}

	/// <summary>
	/// Index inside a footprint read row by row, e.g. index 7 of a width 3 footprint is (1, 2).
	/// </summary>
	public static Point indxToCell(int indx, int width)
	{
		return new Point(indx % width, indx / width);
	}

	public static Vector2 gridSpaceToWorldSpace(this Point cell, GridSpace gs)
	{
		return new Vector2(gs.leftPoint.x + (cell.x + cell.y) * gs.tileSize.x * 0.5f,
		                   gs.leftPoint.y + (cell.x - cell.y) * gs.tileSize.y * 0.5f);
	}

	/// <summary>
	/// The cell whose tile holds the position; each cell is the unit square around its centre once
	/// the isometric axes are undone.
	/// </summary>
	public static Point worldSpaceToGridSpace(this Vector2 pos, GridSpace gs)
	{
		float u = (pos.x - gs.leftPoint.x) / (gs.tileSize.x * 0.5f);
		float v = (pos.y - gs.leftPoint.y) / (gs.tileSize.y * 0.5f);
		return new Point(Mathf.FloorToInt((u + v) * 0.5f + 0.5f), Mathf.FloorToInt((u - v) * 0.5f + 0.5f));
	}

	public static Point worldSpaceToGridSpace(this Vector3 pos, GridSpace gs)
	{
		return worldSpaceToGridSpace(new Vector2(pos.x, pos.y), gs);
	}

	/// <summary>
	/// The cell of the other grid under this cell's centre, e.g. a battle map cell to the 4x4
	/// hierarchy cell holding it.
	/// </summary>
	public static Point gridSpaceToGridSpace(this Point cell, GridSpace from, GridSpace to)
	{
		return worldSpaceToGridSpace(gridSpaceToWorldSpace(cell, from), to);
	}

	public static Point gridSpaceToGridSpace(int x, int y, GridSpace from, GridSpace to)
	{
		return gridSpaceToGridSpace(new Point(x, y), from, to);
	}

	public static bool validCell(int x, int y, int numCols, int numRows)
	{
		return x >= 0 && y >= 0 && x < numCols && y < numRows;
	}

	public static bool validCell(int x, int y, LimitSpace limit)
	{
		return x >= limit.minCol && y >= limit.minRow && x < limit.maxCol && y < limit.maxRow;
	}

	/// <summary>
	/// Units may not spawn on the outer TILE_SPAWN_PROTECTION cells of the map.
	/// </summary>
	public static bool validSpawnCell(int x, int y, int numCols, int numRows)
	{
		int border = Constants.TILE_SPAWN_PROTECTION;
		return x >= border && y >= border && x < numCols - border && y < numRows - border;
	}

	/// <summary>
	/// Writes the value on every cell of the width x height footprint at (x, y) that lies on the grid.
	/// </summary>
	public static void setValuesAtCells(Grid grid, int x, int y, int width, int height, TPID value)
	{
		int maxX = Mathf.Min(x + width, grid.nCols);
		int maxY = Mathf.Min(y + height, grid.nRows);
		for (int cy = Mathf.Max(y, 0); cy < maxY; cy++)
		{
			for (int cx = Mathf.Max(x, 0); cx < maxX; cx++)
			{
				grid.nodes[cy, cx] = (int)value;
			}
		}
	}

	/// <summary>
	/// True when the whole footprint lies on the grid and every cell is free, holds a walking unit,
	/// or holds one of the extra TIDs.
	/// </summary>
	public static bool footprintFits(Grid grid, int x, int y, int height, int width, TID[] alsoFree)
	{
		if (x < 0 || y < 0 || x + width > grid.nCols || y + height > grid.nRows)
		{
			return false;
		}
		for (int cy = y; cy < y + height; cy++)
		{
			for (int cx = x; cx < x + width; cx++)
			{
				int v = grid.nodes[cy, cx];
				if (v == (int)TPID.PATH_ID_FREE || v == (int)TPID.PATH_ID_UNIT)
				{
					continue;
				}
				if (alsoFree == null || System.Array.IndexOf(alsoFree, (TID)v) < 0)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Moves the cell to the nearest place, in growing square rings, where a height x width footprint
	/// fits. The cell is left as it is when nothing fits within 10 cells.
	/// </summary>
	public static void fixCellGivenSizeAndPos(Grid grid, ref Point cell, int height, int width, TID[] alsoFree = null)
	{
		for (int r = 0; r <= 10; r++)
		{
			for (int dy = -r; dy <= r; dy++)
			{
				for (int dx = -r; dx <= r; dx++)
				{
					if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) != r)
					{
						continue;
					}
					if (footprintFits(grid, cell.x + dx, cell.y + dy, height, width, alsoFree))
					{
						cell.x += dx;
						cell.y += dy;
						return;
					}
				}
			}
		}
	}
}
