/// <summary>
/// Directed edge between two node indexes.
/// </summary>
public class GraphEdge
{
	protected int from;
	protected int to;

	public GraphEdge(int from, int to)
	{
		this.from = from;
		this.to = to;
	}

	public int getFrom()
	{
		return from;
	}

	public int getTo()
	{
		return to;
	}
}
