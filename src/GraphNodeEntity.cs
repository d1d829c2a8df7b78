/// <summary>
/// An entity standing on a cell of a map graph, such as a big map node.
/// </summary>
public class GraphNodeEntity : BaseGameEntity
{
	public Point cell;
	protected float boundingRadius;

	public void init(BigMap world, float boundingRadius, int id)
	{
		init(id);
		this.boundingRadius = boundingRadius;
	}

	public Point getCell()
	{
		return cell;
	}
}
