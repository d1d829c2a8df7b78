/// <summary>
/// A rows x cols table of ints; nodes is indexed [y, x].
/// </summary>
public class Grid
{
	public int[,] nodes;
	public int nRows;
	public int nCols;

	public Grid(int rows, int cols)
	{
		nRows = rows;
		nCols = cols;
		nodes = new int[rows, cols];
	}

	public int getValue(int x, int y)
	{
		return nodes[y, x];
	}

	public void setValue(int x, int y, int value)
	{
		nodes[y, x] = value;
	}
}
