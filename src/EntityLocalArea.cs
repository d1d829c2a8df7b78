/// <summary>
/// The cells a building covers, from lowerLeft to topRight (both included).
/// </summary>
public class EntityLocalArea
{
	public Point lowerLeft;
	public Point topRight;

	public static EntityLocalArea create(Building building)
	{
		EntityLocalArea area = new EntityLocalArea();
		area.lowerLeft = building.cell;
		area.topRight = building.cell + new Point(building.buildingModel.Width - 1, building.buildingModel.Height - 1);
		return area;
	}

	/// <summary>
	/// Where units coming from outside the village appear: the middle of the map's left edge.
	/// </summary>
	public static Point getOutsideCell()
	{
		return new Point(0, Constants.BATTLE_MAP_GRID_SPACE.numRows / 2);
	}
}
