/// <summary>
/// The battle map's walkability grid: a cell holds TPID.PATH_ID_FREE when it can be walked, else the
/// TPID or TID of what stands on it.
/// </summary>
public class NavGrid : Grid
{
	public NavGrid(int rows, int cols) : base(rows, cols)
	{
	}

	public bool isFree(int x, int y)
	{
		return nodes[y, x] == (int)TPID.PATH_ID_FREE;
	}

	/// <summary>
	/// Whether a height x width footprint standing at (cy, cx) may move to (ty, tx): the new footprint
	/// lies on the grid and none of its cells, except the ones it already covers, holds the avoided
	/// value or a standing unit.
	/// </summary>
	public bool canMoveToTargetCell(int cy, int cx, int ty, int tx, int height, int width, int avoidedValue)
	{
		if (tx < 0 || ty < 0 || tx + width > nCols || ty + height > nRows)
		{
			return false;
		}
		for (int y = ty; y < ty + height; y++)
		{
			for (int x = tx; x < tx + width; x++)
			{
				if (x >= cx && x < cx + width && y >= cy && y < cy + height)
				{
					continue;
				}
				int v = nodes[y, x];
				if (v == avoidedValue || v == (int)TPID.PATH_ID_STATIC)
				{
					return false;
				}
			}
		}
		return true;
	}
}
