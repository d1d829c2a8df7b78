using System.Collections.Generic;

/// <summary>
/// A unit sees the enemy units inside its aggro range and tells itself of every new one
/// (Msg_EntityDetected). It also remembers what it could not reach and which wall it was sent to break
/// on its way to what.
/// </summary>
public class UnitSensorMemory : SensorMemory
{
	private Unit unit;
	private List<BattleMapGameEntity> previousView = new List<BattleMapGameEntity>();
	private List<BattleMapGameEntity> reachables = new List<BattleMapGameEntity>();
	private List<BattleMapGameEntity> unreachables = new List<BattleMapGameEntity>();
	private Building targetedWall;
	private Building entityBeforeWall;
	private System.Action<float> batchUpdate;

	public UnitSensorMemory(Unit owner, CombatRangeBehavior combatRange) : base(owner, combatRange)
	{
		unit = owner;
	}

	/// <summary>
	/// The battle's batch update then refreshes the memory on the frames the unit allows it.
	/// </summary>
	public void scheduleUpdate()
	{
		if (batchUpdate == null)
		{
			batchUpdate = onBatchUpdate;
			SingletonMono<BattleBatchUpdate>.Instance.schedule(batchUpdate);
		}
	}

	private void onBatchUpdate(float dt)
	{
		if (allowUpdate)
		{
			update();
		}
	}

	public override void update()
	{
		List<BattleMapGameEntity> swap = previousView;
		previousView = fieldOfView;
		fieldOfView = swap;
		fieldOfView.Clear();
		reachables.Clear();
		if (!active || combatRange == null)
		{
			return;
		}
		var units = unit.getTeam().getOpponent().getUnits();
		int aggro = unit.unitModel.AggroRange;
		for (int i = 0; i < units.Count; i++)
		{
			Unit other = units[i];
			if (!other.isTargetable(false) || other.isSpawning() || unreachables.Contains(other))
			{
				continue;
			}
			if (combatRange.isTargetDetectable(unit.cell, unit.cellsCollW, unit.cellsCollH, other.cell, other.cellsCollW, other.cellsCollH, aggro))
			{
				fieldOfView.Add(other);
				if (isEntityAttacable(other))
				{
					reachables.Add(other);
				}
				if (!previousView.Contains(other))
				{
					MessageDispatcher.Instance.DispatchMsg(0, unit.getID(), unit.getID(), MessageType.Msg_EntityDetected, other);
				}
			}
		}
	}

	public override void setActive(bool active)
	{
		base.setActive(active);
		if (!active)
		{
			previousView.Clear();
			reachables.Clear();
		}
	}

	public override bool isEntityAttacable(BattleMapGameEntity entity)
	{
		return combatRange != null && combatRange.isTargetAttackable(unit, entity);
	}

	public int getUnitsFieldOfViewCount()
	{
		return fieldOfView.Count;
	}

	public bool isEntitytWithinFOV(BattleMapGameEntity entity)
	{
		return fieldOfView.Contains(entity);
	}

	/// <summary>
	/// The units of the view that could be hit without moving at the last update.
	/// </summary>
	public IList<BattleMapGameEntity> getReachables()
	{
		return reachables;
	}

	public void clearUnitsReachables()
	{
		reachables.Clear();
	}

	public void setEntityUnReachable(BattleMapGameEntity entity)
	{
		if (!unreachables.Contains(entity))
		{
			unreachables.Add(entity);
		}
		fieldOfView.Remove(entity);
		reachables.Remove(entity);
	}

	public bool isEntityUnReachable(BattleMapGameEntity entity)
	{
		return unreachables.Contains(entity);
	}

	/// <summary>
	/// True when the entity was in the unreachable list and left it.
	/// </summary>
	public bool checkRemoveFromUnreachables(BattleMapGameEntity entity)
	{
		return unreachables.Remove(entity);
	}

	/// <summary>
	/// The wall stands between the unit and the building it was heading for.
	/// </summary>
	public void rememberWallBeforeEntity(Building wall, Building entity)
	{
		targetedWall = wall;
		entityBeforeWall = entity;
	}

	/// <summary>
	/// When the unit was breaking this wall on its way to a building, gives that building.
	/// </summary>
	public bool tryGetEntityBeforeWall(Building wall, ref Building entity)
	{
		if (targetedWall != null && targetedWall == wall)
		{
			entity = entityBeforeWall;
			return true;
		}
		return false;
	}

	public void clearTargetedWallMemory()
	{
		targetedWall = null;
		entityBeforeWall = null;
	}

	public override void finalize()
	{
		base.finalize();
		if (batchUpdate != null)
		{
			SingletonMono<BattleBatchUpdate>.Instance.unschedule(batchUpdate);
			batchUpdate = null;
		}
		previousView.Clear();
		reachables.Clear();
		unreachables.Clear();
		clearTargetedWallMemory();
	}
}
