using System.Collections.Generic;
using GarnoVik.Ai.TPS;
using UnityEngine;

/// <summary>
/// A* for one unit on the hierarchy grid (4x4 battle cells per node), run a step at a time by the
/// PathManager. A building target is reached when the search touches it from a side its termination
/// polices accept, or, for ranged units, at a cell whose range code for it is within their range; a
/// unit target when next to its cell. Walls may be crossed in battle at a cost; the path then stops
/// before the first wall and getObstructingWall names it.
/// </summary>
public class PathPlanner
{
	public const int SEARCH_INCOMPLETE = 0;
	public const int TARGET_FOUND = 1;
	public const int TARGET_NOT_FOUND = 2;

	private const float WALL_COST = 6f;
	private static readonly int[] DX = { 1, -1, 0, 0, 1, 1, -1, -1 };
	private static readonly int[] DY = { 0, 0, 1, -1, 1, -1, 1, -1 };

	private Unit owner;
	private IUnitSearchTerminationPolices policies;
	private BattleMapGameEntity target;
	private int status = TARGET_NOT_FOUND;

	private int cols;
	private int rows;
	private float[] cost;
	private int[] parent;
	private int[] seenStamp;
	private int[] closedStamp;
	private int stamp;
	private PriorityQueue<int, float> open = new PriorityQueue<int, float>();
	private int start;
	private int goal;
	private Point targetHrchCell;
	private Building obstructingWall;

	public PathPlanner(Unit owner, IUnitSearchTerminationPolices policies)
	{
		this.owner = owner;
		this.policies = policies;
	}

	private Map map()
	{
		return owner.battleMap.map;
	}

	private PathManager manager()
	{
		return owner.battleMap.getPathManager();
	}

	/// <summary>
	/// Starts a search from the unit's cell; the PathManager carries it on.
	/// </summary>
	public void requestPathToTarget(BattleMapGameEntity newTarget)
	{
		Grid grid = map().hrchyNavGrid;
		if (cost == null || cols != grid.nCols || rows != grid.nRows)
		{
			cols = grid.nCols;
			rows = grid.nRows;
			cost = new float[cols * rows];
			parent = new int[cols * rows];
			seenStamp = new int[cols * rows];
			closedStamp = new int[cols * rows];
		}
		stamp++;
		open.Clear();
		target = newTarget;
		obstructingWall = null;
		goal = -1;
		targetHrchCell = GridExtensions.gridSpaceToGridSpace(newTarget.getBlockingCenterCell(), Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		Point s = GridExtensions.gridSpaceToGridSpace(owner.cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		s.x = Mathf.Clamp(s.x, 0, cols - 1);
		s.y = Mathf.Clamp(s.y, 0, rows - 1);
		start = s.y * cols + s.x;
		cost[start] = 0f;
		parent[start] = -1;
		seenStamp[start] = stamp;
		open.Enqueue(start, heuristic(s));
		status = SEARCH_INCOMPLETE;
		manager().register(this);
	}

	public bool isSearching()
	{
		return status == SEARCH_INCOMPLETE;
	}

	public bool pathFound()
	{
		return status == TARGET_FOUND;
	}

	public BattleMapGameEntity getTarget()
	{
		return target;
	}

	/// <summary>
	/// Expands one node.
	/// </summary>
	public int cycleOnce()
	{
		if (status != SEARCH_INCOMPLETE)
		{
			return status;
		}
		if (open.Count == 0 || target == null)
		{
			status = TARGET_NOT_FOUND;
			return status;
		}
		int idx = open.Dequeue();
		if (closedStamp[idx] == stamp)
		{
			return status;
		}
		closedStamp[idx] = stamp;
		Point c = new Point(idx % cols, idx / cols);
		if (isGoal(c))
		{
			goal = idx;
			status = TARGET_FOUND;
			return status;
		}
		for (int d = 0; d < 8; d++)
		{
			Point n = new Point(c.x + DX[d], c.y + DY[d]);
			float step;
			if (!walkable(n, out step))
			{
				continue;
			}
			int nIdx = n.y * cols + n.x;
			float g = cost[idx] + (d < 4 ? 1f : 1.4142f) * step;
			if (closedStamp[nIdx] == stamp || (seenStamp[nIdx] == stamp && cost[nIdx] <= g))
			{
				continue;
			}
			seenStamp[nIdx] = stamp;
			cost[nIdx] = g;
			parent[nIdx] = idx;
			open.Enqueue(nIdx, g + heuristic(n));
		}
		return status;
	}

	private float heuristic(Point c)
	{
		int dx = Mathf.Abs(c.x - targetHrchCell.x);
		int dy = Mathf.Abs(c.y - targetHrchCell.y);
		return Mathf.Max(dx, dy) + 0.4142f * Mathf.Min(dx, dy);
	}

	private bool isWall(int value)
	{
		return value == (int)TID.TID_BUILDING_WALL;
	}

	/// <summary>
	/// Free cells cost 1 a step, walls WALL_COST in battle (1 for units that jump them); anything
	/// else on the hierarchy grid blocks.
	/// </summary>
	private bool walkable(Point c, out float step)
	{
		step = 1f;
		int border = manager().isUsingBattleMapLimits() ? 1 : 0;
		if (c.x < border || c.y < border || c.x >= cols - border || c.y >= rows - border)
		{
			return false;
		}
		int v = map().hrchyNavGrid.getValue(c.x, c.y);
		if (v == 0)
		{
			return true;
		}
		if (isWall(v) && manager().isAttackOrReplayMode())
		{
			step = owner.unitModel.JumpWalls ? 1f : WALL_COST;
			return true;
		}
		return false;
	}

	private bool isGoal(Point c)
	{
		Building building = target as Building;
		if (building == null)
		{
			return Mathf.Max(Mathf.Abs(c.x - targetHrchCell.x), Mathf.Abs(c.y - targetHrchCell.y)) <= 1;
		}
		Map m = map();
		if (policies != null && policies.takeAccountRanges())
		{
			List<Building> inRange;
			if (m.rangeHrchCellToBuildings.TryGetValue(c, out inRange) && inRange.Contains(building)
				&& policies.satisfiesRange(TIDExtensions.getRangeOfRangeCode(m.hrchyRangeGrid.getValue(c.x, c.y))))
			{
				return true;
			}
		}
		for (int d = -1; d < 8; d++)
		{
			Point n = d < 0 ? c : new Point(c.x + DX[d], c.y + DY[d]);
			Building b;
			if (m.hrchCellToBuilding.TryGetValue(n, out b) && b == building)
			{
				Side side = SideExtensions.sideOf(c - n, 1, 1);
				if (side == Side.NONE)
				{
					side = Side.ALL;
				}
				return policies == null || policies.satisfiesBuilding(m.navGrid, building, owner.cellsCollH, owner.cellsCollW, true, side);
			}
		}
		return false;
	}

	/// <summary>
	/// The path found, first leg on top, from the unit's position through the hierarchy cell centres;
	/// it ends before the first wall. The stack comes from PoolSystem.stacksPool.
	/// </summary>
	public Stack<PathEdge> getPath()
	{
		List<int> cells = new List<int>();
		for (int idx = goal; idx != -1; idx = parent[idx])
		{
			cells.Add(idx);
		}
		cells.Reverse();
		int end = cells.Count;
		if (!owner.unitModel.JumpWalls)
		{
			for (int i = 1; i < cells.Count; i++)
			{
				Point c = new Point(cells[i] % cols, cells[i] / cols);
				if (isWall(map().hrchyNavGrid.getValue(c.x, c.y)))
				{
					map().hrchCellToBuilding.TryGetValue(c, out obstructingWall);
					end = i;
					break;
				}
			}
		}
		Stack<PathEdge> path = PoolSystem.stacksPool.newObject();
		path.Clear();
		for (int i = end - 1; i >= 1; i--)
		{
			Vector2 to = centre(cells[i]);
			Vector2 from = i == 1 ? owner.getPos() : centre(cells[i - 1]);
			path.Push(new PathEdge(from, to));
		}
		return path;
	}

	private Vector2 centre(int idx)
	{
		return GridExtensions.gridSpaceToWorldSpace(new Point(idx % cols, idx / cols), Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
	}

	/// <summary>
	/// The wall the last path stopped at, null when it was not blocked by one.
	/// </summary>
	public Building getObstructingWall()
	{
		return obstructingWall;
	}

	/// <summary>
	/// Drops the search and what it found.
	/// </summary>
	public void clearPath()
	{
		if (status == SEARCH_INCOMPLETE)
		{
			manager().unRegister(this);
		}
		status = TARGET_NOT_FOUND;
		target = null;
		goal = -1;
		obstructingWall = null;
		open.Clear();
	}
}
