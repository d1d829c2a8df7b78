/// <summary>
/// A graph node identified by an integer index fixed at construction.
/// </summary>
public class GraphNode
{
	protected int index;

	public GraphNode(int index)
	{
		this.index = index;
	}

	public int getIndex()
	{
		return index;
	}
}
