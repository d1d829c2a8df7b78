using System.Collections.Generic;
using GarnoVik.Ai.TPS;
using UnityEngine;

/// <summary>
/// Brings the owner within reach of its target: plans a path on the hierarchy grid, follows it, then
/// walks to the nearest free tactical spot around the target (straight at the target when there is
/// none). A wall on the path makes the wall the owner's target. When even the last walk leaves a
/// building out of reach, it is remembered as unreachable and dropped.
/// </summary>
public class GoalMoveCloseToTarget : GoalComposite
{
	private const int WAITING_FOR_PATH = 0;
	private const int FOLLOWING_PATH = 1;
	private const int APPROACHING = 2;

	private BattleMapGameEntity target;
	private int phase;
	private Building wallOnPath;

	public GoalMoveCloseToTarget() : base(null, GoalType.goal_move_close_to_target)
	{
	}

	public void init(Unit owner, BattleMapGameEntity target)
	{
		this.owner = owner;
		this.target = target;
		wallOnPath = null;
		subGoal = null;
		status = GoalResults.inactive;
	}

	public BattleMapGameEntity getTarget()
	{
		return target;
	}

	private UnitTargetingSystem targSys()
	{
		return (UnitTargetingSystem)owner.getTargetSys();
	}

	public override void activate()
	{
		status = GoalResults.active;
		phase = WAITING_FOR_PATH;
		owner.getPathPlanner().requestPathToTarget(target);
	}

	public override GoalResults process()
	{
		activateIfInactive();
		if (status != GoalResults.active)
		{
			return status;
		}
		if (targSys().getTarget() != target)
		{
			status = GoalResults.completed;
			return status;
		}
		if (targSys().isTargetAttackable())
		{
			removeAllSubgoals();
			owner.getSteering().moveToOff();
			status = GoalResults.completed;
			return status;
		}
		switch (phase)
		{
			case WAITING_FOR_PATH:
				PathPlanner planner = owner.getPathPlanner();
				if (planner.isSearching())
				{
					break;
				}
				if (planner.pathFound() && planner.getTarget() == target)
				{
					Stack<PathEdge> path = planner.getPath();
					wallOnPath = planner.getObstructingWall();
					GoalFollowPathCheckingToAttack follow = PoolSystem.GFPathCheckAttackPool.newObject();
					follow.init(owner, path, false, target.getBlockingCenterCell());
					addSubgoal(follow);
					phase = FOLLOWING_PATH;
				}
				else
				{
					startApproach();
				}
				break;
			case FOLLOWING_PATH:
				GoalResults followed = processSubgoals();
				if (followed == GoalResults.completed && wallOnPath != null && !wallOnPath.isDisabled())
				{
					breakWall();
				}
				else if (followed == GoalResults.completed || followed == GoalResults.failed)
				{
					startApproach();
				}
				break;
			case APPROACHING:
				GoalResults approached = processSubgoals();
				if (approached == GoalResults.completed || approached == GoalResults.failed)
				{
					// A unit may just have moved on: the next arbitration plans again. A building
					// stays where it is, so it cannot be reached.
					if (target is Building)
					{
						((UnitSensorMemory)owner.getSensorMem()).setEntityUnReachable(target);
						targSys().clearTarget();
					}
					status = GoalResults.failed;
				}
				break;
		}
		return status;
	}

	private void breakWall()
	{
		status = GoalResults.completed;
		Building building = target as Building;
		if (building != null)
		{
			((UnitSensorMemory)owner.getSensorMem()).rememberWallBeforeEntity(wallOnPath, building);
		}
		MessageDispatcher.Instance.DispatchMsg(0, owner.getID(), owner.getID(), MessageType.Msg_wallObstructingMyPath, wallOnPath);
	}

	private void startApproach()
	{
		removeAllSubgoals();
		phase = APPROACHING;
		Vector2 dest = target.getCenter();
		CombatRangeBehavior range = owner.convatRangeBehavior;
		PointMetadata spot = range != null ? range.getTacticalPosition(owner, target, Side.ALL) : null;
		if (spot != null)
		{
			Point cell = owner.battleMap.getTPS().getCellOf(spot, target);
			dest = GridExtensions.gridSpaceToWorldSpace(cell, Constants.BATTLE_MAP_GRID_SPACE);
		}
		GoalTraverseEdge walk = new GoalTraverseEdge(owner);
		walk.init(owner, new PathEdge(owner.getPos(), dest), true);
		addSubgoal(walk);
	}

	public override void terminate()
	{
		PathPlanner planner = owner.getPathPlanner();
		if (planner.isSearching() && planner.getTarget() == target)
		{
			planner.clearPath();
		}
		removeAllSubgoals();
		owner.getSteering().moveToOff();
	}
}
