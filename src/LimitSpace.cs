/// <summary>
/// A rectangle of cells, rows minRow..maxRow-1 and columns minCol..maxCol-1.
/// </summary>
public class LimitSpace
{
	public int minRow;
	public int minCol;
	public int maxRow;
	public int maxCol;

	public LimitSpace(int minRow, int minCol, int maxRow, int maxCol)
	{
		this.minRow = minRow;
		this.minCol = minCol;
		this.maxRow = maxRow;
		this.maxCol = maxCol;
	}
}
