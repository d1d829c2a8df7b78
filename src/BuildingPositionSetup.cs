/// <summary>
/// Finds where a newly bought building or trap is first placed: beside the last wall built when a
/// wall follows a wall, otherwise the free place nearest the middle of the village.
/// </summary>
public class BuildingPositionSetup
{
	private const int STEP = 4;
	private static readonly Point VILLAGE_MIDDLE = new Point(80, 100);
	private bool hasLastWall;
	private Point lastWall;

	public void lastWallConstructedAt(Point cell)
	{
		lastWall = cell;
		hasLastWall = true;
	}

	public Point getAvaliableCell(ICommonModel commonModel)
	{
		Point size = footprint(commonModel);
		BuildingManager manager = Singleton<BuildingManager>.Instance;
		if (hasLastWall && commonModel.getTID() == TID.TID_BUILDING_WALL)
		{
			hasLastWall = false;
			Point[] sides = new Point[] { new Point(size.x, 0), new Point(0, size.y), new Point(-size.x, 0), new Point(0, -size.y) };
			for (int i = 0; i < sides.Length; i++)
			{
				if (manager.checkIfCanBuild(lastWall + sides[i], size))
				{
					return lastWall + sides[i];
				}
			}
		}
		for (int ring = 0; ring < 40; ring++)
		{
			for (int dy = -ring; dy <= ring; dy++)
			{
				for (int dx = -ring; dx <= ring; dx++)
				{
					if (System.Math.Max(System.Math.Abs(dx), System.Math.Abs(dy)) != ring)
					{
						continue;
					}
					Point cell = VILLAGE_MIDDLE + new Point(dx, dy) * STEP;
					if (manager.checkIfCanBuild(cell, size))
					{
						return cell;
					}
				}
			}
		}
		return VILLAGE_MIDDLE;
	}

	private static Point footprint(ICommonModel commonModel)
	{
		BuildingModel building = commonModel as BuildingModel;
		if (building != null)
		{
			return new Point(building.Width, building.Height);
		}
		TrapModel trap = commonModel as TrapModel;
		if (trap != null)
		{
			return new Point(trap.Width, trap.Height);
		}
		return commonModel.getBlockSize();
	}
}
