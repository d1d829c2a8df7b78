using System.Collections.Generic;

/// <summary>
/// Collects the walls destroyed during a battle; on its (regulated) update it tells the attacking
/// units that still aim at a wall that the wall line has opened, so they look for a new target.
/// </summary>
public class WallDestroyedSystem
{
	private readonly BattleMap battleMap;
	private readonly List<Wall> destroyedWalls = new List<Wall>();

	public WallDestroyedSystem(BattleMap battleMap)
	{
		this.battleMap = battleMap;
	}

	public void addDestroyedWall(Wall wall)
	{
		if (!destroyedWalls.Contains(wall))
		{
			destroyedWalls.Add(wall);
		}
	}

	public void update()
	{
		if (destroyedWalls.Count == 0)
		{
			return;
		}
		IList<Unit> units = battleMap.getAttackerTeam().getUnits();
		for (int i = units.Count - 1; i >= 0; i--)
		{
			BattleMapGameEntity target = units[i].getTargetSys().getTarget();
			if (target != null && target.getCommonModel().getTID() == TID.TID_BUILDING_WALL && !units[i].isDead() && !units[i].isDisabled())
			{
				SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, units[i].getID(), MessageType.Msg_WallDestroyedHasLowDensity, destroyedWalls[0], true, true);
			}
		}
		destroyedWalls.Clear();
	}

	public void clear()
	{
		destroyedWalls.Clear();
	}
}
