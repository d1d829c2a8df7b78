using UnityEngine;

/// <summary>
/// Describes one isometric grid laid over world space: cell (x, y) has its centre at
/// leftPoint + ((x + y) * tileSize.x / 2, (x - y) * tileSize.y / 2), so x runs up-right and y down-right.
/// lowerLeft is the lower left corner of the grid's bounding box.
/// </summary>
public class GridSpace
{
	public TID tid;
	public Vector2 leftPoint;
	public Vector2 lowerLeft;
	public Vector2 tileSize;
	public int numRows;
	public int numCols;

	public GridSpace(TID tid, float leftPointX, float leftPointY, float lowerLeftX, float lowerLeftY, float tileSizeX, float tileSizeY, int tilesPerCol, int tilesPerRow)
	{
		this.tid = tid;
		leftPoint = new Vector2(leftPointX, leftPointY);
		lowerLeft = new Vector2(lowerLeftX, lowerLeftY);
		tileSize = new Vector2(tileSizeX, tileSizeY);
		numRows = tilesPerCol;
		numCols = tilesPerRow;
	}
}
