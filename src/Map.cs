using System.Collections.Generic;

/// <summary>
/// The battle map's occupancy: the fine path grid (navGrid), the 4x4-cell hierarchy grid used by
/// the path search and the range maps, the cells where attackers may not deploy, and the game
/// triggers of the battle.
/// </summary>
public class Map
{
	public NavGrid navGrid;
	public Grid hrchyNavGrid;
	public Grid hrchyRangeGrid;
	public IDictionary<Point, List<Building>> rangeHrchCellToBuildings;
	public IDictionary<Point, Building> hrchCellToBuilding;

	// How many buildings keep each hierarchy cell out of reach of a deploy.
	private Grid spawnProtectionGrid;
	private HashSet<Point> extraProtectionCells;
	private IList<GameTrigger> gameTriggers = new List<GameTrigger>();
	private TriggerFactory triggerFactory;

	public Map(BattleMap battleMap)
	{
		triggerFactory = new TriggerFactory(battleMap, battleMap.transform.Find("SwapActive/Pools/TriggersPool"));
	}

	public void init()
	{
		GridSpace fine = Constants.BATTLE_MAP_GRID_SPACE;
		GridSpace hrchy = Constants.BATTLE_MAP_HRCHY_GRID_SPACE;
		navGrid = new NavGrid(fine.numRows, fine.numCols);
		hrchyNavGrid = new Grid(hrchy.numRows, hrchy.numCols);
		hrchyRangeGrid = new Grid(hrchy.numRows, hrchy.numCols);
		spawnProtectionGrid = new Grid(hrchy.numRows, hrchy.numCols);
		rangeHrchCellToBuildings = new Dictionary<Point, List<Building>>();
		hrchCellToBuilding = new Dictionary<Point, Building>();
		extraProtectionCells = new HashSet<Point>();
	}

	private static Point toHrchy(Point cell)
	{
		return cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
	}

	private static void fill(Grid grid, int x0, int y0, int x1, int y1, int value)
	{
		for (int y = System.Math.Max(y0, 0); y <= y1 && y < grid.nRows; y++)
		{
			for (int x = System.Math.Max(x0, 0); x <= x1 && x < grid.nCols; x++)
			{
				grid.nodes[y, x] = value;
			}
		}
	}

	/// <summary>
	/// Blocks the entity's collision part, centred in its footprint. Placed village entities
	/// (registerBuilding) also claim their hierarchy cells and, for buildings other than walls, keep
	/// attackers from deploying on and next to them.
	/// </summary>
	public void blockFromCenter(BattleMapGameEntity entity, bool registerBuilding)
	{
		setFromCenter(entity, registerBuilding, true);
	}

	public void unblockFromCenter(BattleMapGameEntity entity, bool registerBuilding)
	{
		setFromCenter(entity, registerBuilding, false);
	}

	private void setFromCenter(BattleMapGameEntity entity, bool registerBuilding, bool block)
	{
		TID tid = entity.getCommonModel().getTID();
		Point from = entity.cell + new Point(entity.width / 2 - entity.cellsCollW / 2, entity.height / 2 - entity.cellsCollH / 2);
		Point to = from + new Point(entity.cellsCollW - 1, entity.cellsCollH - 1);
		fill(navGrid, from.x, from.y, to.x, to.y, block ? (int)tid : (int)TPID.PATH_ID_FREE);
		if (entity.cellsCollW <= 0 || entity.cellsCollH <= 0) return;

		Point hFrom = toHrchy(from);
		Point hTo = toHrchy(to);
		int hrchyValue = tid == TID.TID_BUILDING_WALL ? (int)TID.TID_BUILDING_WALL : (int)TID.TID_BLOCKED;
		fill(hrchyNavGrid, hFrom.x, hFrom.y, hTo.x, hTo.y, block ? hrchyValue : 0);

		Building building = entity as Building;
		if (!registerBuilding || building == null) return;
		for (int y = hFrom.y; y <= hTo.y; y++)
		{
			for (int x = hFrom.x; x <= hTo.x; x++)
			{
				Point h = new Point(x, y);
				if (block) hrchCellToBuilding[h] = building;
				else if (hrchCellToBuilding.ContainsKey(h) && hrchCellToBuilding[h] == building) hrchCellToBuilding.Remove(h);
			}
		}
		if (tid == TID.TID_BUILDING_WALL) return;
		for (int y = hFrom.y - 1; y <= hTo.y + 1; y++)
		{
			for (int x = hFrom.x - 1; x <= hTo.x + 1; x++)
			{
				if (!GridExtensions.validCell(x, y, spawnProtectionGrid.nCols, spawnProtectionGrid.nRows)) continue;
				int count = spawnProtectionGrid.getValue(x, y) + (block ? 1 : -1);
				spawnProtectionGrid.setValue(x, y, System.Math.Max(count, 0));
			}
		}
	}

	/// <summary>
	/// Writes navTID on the path grid over the area and, with setHrchy, hrchyTID on the hierarchy
	/// cells it covers (TID_NONE frees them).
	/// </summary>
	public void blockOrUnblockEnvEntity(Point cell, int width, int height, TID navTID, TID hrchyTID, bool setHrchy)
	{
		Point to = cell + new Point(width - 1, height - 1);
		fill(navGrid, cell.x, cell.y, to.x, to.y, (int)navTID);
		if (setHrchy)
		{
			Point hFrom = toHrchy(cell);
			Point hTo = toHrchy(to);
			fill(hrchyNavGrid, hFrom.x, hFrom.y, hTo.x, hTo.y, (int)hrchyTID);
		}
	}

	public void addExtraProtectionSpawnArea(Point hrchyCell)
	{
		extraProtectionCells.Add(hrchyCell);
	}

	/// <summary>
	/// Cells off the map count as protected.
	/// </summary>
	public bool isSpawnProtectionArea(Point hrchyCell)
	{
		if (!GridExtensions.validCell(hrchyCell.x, hrchyCell.y, spawnProtectionGrid.nCols, spawnProtectionGrid.nRows)) return true;
		return spawnProtectionGrid.getValue(hrchyCell.x, hrchyCell.y) > 0 || extraProtectionCells.Contains(hrchyCell);
	}

	public bool isHrchCellBlocked(Point hrchyCell)
	{
		if (!GridExtensions.validCell(hrchyCell.x, hrchyCell.y, hrchyNavGrid.nCols, hrchyNavGrid.nRows)) return true;
		return hrchyNavGrid.getValue(hrchyCell.x, hrchyCell.y) != 0;
	}

	public TriggerFactory getTriggerFactory()
	{
		return triggerFactory;
	}

	public void registerGameTrigger(GameTrigger gameTrigger)
	{
		gameTriggers.Add(gameTrigger);
	}

	public void updateGameTriggerSystem(IList<Unit> defenderUnits, IList<Building> defenderBuildings, IList<Unit> attackerUnits, IList<DeadCharacter> deadCharacters, float dt)
	{
		for (int i = gameTriggers.Count - 1; i >= 0; i--)
		{
			GameTrigger trigger = gameTriggers[i];
			trigger.update(dt, defenderUnits, defenderBuildings, attackerUnits, deadCharacters);
			if (trigger.isToBeRemovedFromGame())
			{
				gameTriggers.RemoveAt(i);
				trigger.removeFromGame();
			}
		}
	}

	public void onGameClose()
	{
		for (int i = 0; i < gameTriggers.Count; i++)
		{
			gameTriggers[i].removeFromGame();
		}
		gameTriggers.Clear();
	}
}
