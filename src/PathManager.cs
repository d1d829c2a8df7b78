using System.Collections.Generic;

/// <summary>
/// Runs the pending path searches a few node expansions at a time, in turns, so that many units
/// searching at once do not stall a frame. Units are kept apart by their steering, not by the
/// searches, so the spatial grid is not consulted here.
/// </summary>
public class PathManager
{
	private List<PathPlanner> searches = new List<PathPlanner>();
	private int numCyclesPerUpdate;
	private Map map;
	private int cursor;
	private bool attackOrReplayMode;
	private bool useBattleMapLimits;

	public PathManager(int numCyclesPerUpdate, Map map, SpatialHashGrid spatialGrid)
	{
		this.numCyclesPerUpdate = numCyclesPerUpdate;
		this.map = map;
	}

	public Map getMap()
	{
		return map;
	}

	public void register(PathPlanner planner)
	{
		if (!searches.Contains(planner))
		{
			searches.Add(planner);
		}
	}

	public void unRegister(PathPlanner planner)
	{
		searches.Remove(planner);
	}

	/// <summary>
	/// At most numCyclesPerUpdate expansions, shared in turns by the searches; finished ones leave.
	/// </summary>
	public void updateSearches(int iterations)
	{
		iterations = System.Math.Min(iterations, numCyclesPerUpdate);
		while (iterations-- > 0 && searches.Count > 0)
		{
			if (cursor >= searches.Count)
			{
				cursor = 0;
			}
			if (searches[cursor].cycleOnce() != PathPlanner.SEARCH_INCOMPLETE)
			{
				searches.RemoveAt(cursor);
			}
			else
			{
				cursor++;
			}
		}
	}

	/// <summary>
	/// In attack and replay walls may be broken through, so searches may cross them at a cost; in
	/// other scenes they are obstacles.
	/// </summary>
	public void setAttackOrReplayMode(bool attackOrReplay)
	{
		attackOrReplayMode = attackOrReplay;
	}

	public bool isAttackOrReplayMode()
	{
		return attackOrReplayMode;
	}

	/// <summary>
	/// With the limits on, searches keep off the outer ring of hierarchy cells.
	/// </summary>
	public void setUseBattleMapLimits(bool use)
	{
		useBattleMapLimits = use;
	}

	public bool isUsingBattleMapLimits()
	{
		return useBattleMapLimits;
	}

	public void clear()
	{
		searches.Clear();
		cursor = 0;
	}
}
