using GarnoVik.MemStream;
using GarnoVik.Replay;
using UnityEngine;

/// <summary>
/// Walks a unit in a straight line to a point at the unit's speed (world units per second), keeping
/// its cell, its mark on the navigation grid and its bucket in the spatial grid up to date.
/// Stepped by SteeringBehaviorBBU once scheduled.
/// </summary>
public class SteeringBehavior2
{
	private Unit owner;
	private Vector2 targetPos;
	private bool seekOn;

	public SteeringBehavior2(Unit owner)
	{
		this.owner = owner;
	}

	public void init(Unit owner)
	{
		this.owner = owner;
		seekOn = false;
	}

	public void scheduleUpdate()
	{
		SteeringBehaviorBBU.Instance.register(this);
	}

	public void moveTo(Vector2 pos)
	{
		targetPos = pos;
		seekOn = true;
	}

	public void moveToOff()
	{
		seekOn = false;
	}

	public bool isMoving()
	{
		return seekOn;
	}

	/// <summary>
	/// Also keeps a standing unit in the spatial grid, and takes a dead one out of it.
	/// </summary>
	public void step(float dt)
	{
		SpatialHashGrid spatial = owner.battleMap.getSpatialHashGrid();
		if (owner.isDead() || owner.isDisabled())
		{
			spatial.removeUnit(owner);
			return;
		}
		if (seekOn && !owner.isAttacking())
		{
			walk(dt);
		}
		spatial.updateUnit(owner);
	}

	private void walk(float dt)
	{
		Vector2 pos = owner.getPos();
		Vector2 toTarget = targetPos - pos;
		float dist = toTarget.magnitude;
		float len = owner.speed * dt;
		if (dist <= len)
		{
			pos = targetPos;
			seekOn = false;
		}
		else
		{
			pos += toTarget * (len / dist);
		}
		owner.setPos(pos);

		Point oldCell = owner.cell;
		owner.updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
		if (owner.cell != oldCell)
		{
			NavGrid grid = owner.battleMap.map.navGrid;
			markFootprint(grid, oldCell, TPID.PATH_ID_UNIT, TPID.PATH_ID_FREE);
			markFootprint(grid, owner.cell, TPID.PATH_ID_FREE, TPID.PATH_ID_UNIT);
			owner.getAnimSys().updateSortingOrder();
		}
	}

	/// <summary>
	/// Only cells holding the expected value change, so a walking unit never wipes out a building or
	/// a standing unit.
	/// </summary>
	private void markFootprint(NavGrid grid, Point cell, TPID from, TPID to)
	{
		for (int y = Mathf.Max(cell.y, 0); y < Mathf.Min(cell.y + owner.cellsCollH, grid.nRows); y++)
		{
			for (int x = Mathf.Max(cell.x, 0); x < Mathf.Min(cell.x + owner.cellsCollW, grid.nCols); x++)
			{
				if (grid.nodes[y, x] == (int)from)
				{
					grid.nodes[y, x] = (int)to;
				}
			}
		}
	}

	public void finalize()
	{
		seekOn = false;
		SteeringBehaviorBBU.Instance.unRegister(this);
		owner.battleMap.getSpatialHashGrid().removeUnit(owner);
	}

	/// <summary>
	/// Same order as AssertState: seeking flag, then target x and y.
	/// </summary>
	public void SaveState(TMemoryStream memStream)
	{
		memStream.WriteInt(seekOn ? 1 : 0);
		memStream.WriteFloat(targetPos.x);
		memStream.WriteFloat(targetPos.y);
	}

	public void AssertState(TMemoryStream memStream)
	{
		memStream.LogAssertValue(seekOn ? 1 : 0, "SteeringBehavior2::seekOn", MediaReplay.sb);
		memStream.LogAssertValue(targetPos.x, "SteeringBehavior2::targetPos.x", MediaReplay.sb);
		memStream.LogAssertValue(targetPos.y, "SteeringBehavior2::targetPos.y", MediaReplay.sb);
	}
}
