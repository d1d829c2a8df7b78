using System.Collections.Generic;

/// <summary>
/// The selected wall and the walls that continue it in a straight line (the longer of its row and
/// its column), moved and upgraded together.
/// </summary>
public class MultipleWallsSelection
{
	private readonly Wall firstWall;
	private readonly List<Wall> walls = new List<Wall>();
	private readonly List<Wall> wallsCanBeUpgraded = new List<Wall>();

	public MultipleWallsSelection(Wall firstWall)
	{
		this.firstWall = firstWall;
		List<Wall> allWalls = SingletonMono<BattleMap>.Instance.getAllBuidingsByType<Wall>(TID.TID_BUILDING_WALL);
		List<Wall> row = line(allWalls, new Point(firstWall.getWidth(), 0));
		List<Wall> column = line(allWalls, new Point(0, firstWall.getHeight()));
		walls.AddRange(row.Count >= column.Count ? row : column);
		updateWallsCanBeUpgraded();
	}

	private List<Wall> line(List<Wall> allWalls, Point step)
	{
		List<Wall> result = new List<Wall>() { firstWall };
		addWhileFound(allWalls, result, step);
		addWhileFound(allWalls, result, new Point(-step.x, -step.y));
		return result;
	}

	private void addWhileFound(List<Wall> allWalls, List<Wall> result, Point step)
	{
		Point next = firstWall.getCell() + step;
		for (Wall w = wallAt(allWalls, next); w != null; w = wallAt(allWalls, next))
		{
			result.Add(w);
			next = next + step;
		}
	}

	private static Wall wallAt(List<Wall> allWalls, Point cell)
	{
		for (int i = 0; i < allWalls.Count; i++)
		{
			if (allWalls[i].getCell() == cell)
			{
				return allWalls[i];
			}
		}
		return null;
	}

	public Wall getFirtsWall()
	{
		return firstWall;
	}

	public List<Wall> getWallsSelected()
	{
		return walls;
	}

	public IList<BattleMapGameEntity> getWallsSelectedGameEntities()
	{
		return walls.ConvertAll<BattleMapGameEntity>(w => w);
	}

	public List<Wall> getWallsSelectedCanBeUpgraded()
	{
		return wallsCanBeUpgraded;
	}

	/// <summary>
	/// A wall can be upgraded when it is below its last level and the town hall allows its next
	/// level.
	/// </summary>
	public void updateWallsCanBeUpgraded()
	{
		wallsCanBeUpgraded.Clear();
		int townHallLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
		for (int i = 0; i < walls.Count; i++)
		{
			ICommonModel model = walls[i].getCommonModel();
			if (model.getLastLevel().getLevel() != model.getLevel() && model.getNextLevel().getTHLevel() <= townHallLevel)
			{
				wallsCanBeUpgraded.Add(walls[i]);
			}
		}
	}

	/// <summary>
	/// Moves every wall by gridDelta cells of the coarse grid (4 map cells each); returns whether
	/// all of them can stand there.
	/// </summary>
	public bool moveWalls(Point gridDelta)
	{
		moveBy(gridDelta * Constants.SMALL_TILE_PER_BIG_TILE);
		return checkCanBuild();
	}

	public bool moveWallsRelease()
	{
		return checkCanBuild();
	}

	/// <summary>
	/// On deselection the walls go back by delta to the last valid place (unless the selection was
	/// refused) and are blocked on the map again.
	/// </summary>
	public bool finishMovementAndRotation(bool deselected, Point delta)
	{
		if (!deselected)
		{
			moveBy(delta);
			blockGrid(true);
		}
		return checkCanBuild();
	}

	public void blockGrid(bool block)
	{
		Map map = SingletonMono<BattleMap>.Instance.map;
		for (int i = 0; i < walls.Count; i++)
		{
			if (block)
			{
				map.blockFromCenter(walls[i], true);
			}
			else
			{
				map.unblockFromCenter(walls[i], true);
			}
		}
		if (block)
		{
			SingletonMono<BattleMap>.Instance.recreateSpawnProtectionArea();
		}
	}

	public void cancel()
	{
		walls.Clear();
		wallsCanBeUpgraded.Clear();
	}

	private void moveBy(Point delta)
	{
		for (int i = 0; i < walls.Count; i++)
		{
			walls[i].setCell(walls[i].getCell() + delta);
			walls[i].updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
			walls[i].updateCenter();
		}
	}

	private bool checkCanBuild()
	{
		bool canBuild = true;
		for (int i = 0; i < walls.Count; i++)
		{
			bool wallCanBuild = checkIfCanBuildBesidesSelection(walls[i]);
			walls[i].getController().setCanBuild(wallCanBuild);
			canBuild &= wallCanBuild;
		}
		return canBuild;
	}

	/// <summary>
	/// BuildingManager.checkIfCanBuild's rule (inside the building area, over nobody's footprint),
	/// except that the other selected walls move along and are not obstacles.
	/// </summary>
	private bool checkIfCanBuildBesidesSelection(Wall wall)
	{
		Point cell = wall.getCell();
		int w = wall.getWidth();
		int h = wall.getHeight();
		if (cell.x < 8 || cell.y < 28 || cell.x > 160 - w - 8 || cell.y > 180 - h - 8)
		{
			return false;
		}
		IList<BattleMapGameEntity> all = BattleMapGameEntity.getAllEntities();
		for (int i = 0; i < all.Count; i++)
		{
			Wall other = all[i] as Wall;
			if (other != null && walls.Contains(other))
			{
				continue;
			}
			Point c = all[i].getCell();
			if (TileUtils.cellGroupInCellGroup(cell.x, cell.y, w, h, c.x, c.y, all[i].getWidth(), all[i].getHeight()))
			{
				return false;
			}
		}
		return true;
	}
}
