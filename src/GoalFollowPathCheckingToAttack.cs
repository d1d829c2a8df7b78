/*
 * Moves a unit along a stack of path edges, one edge at a time, through a single reused
 * traverse-edge subgoal. activate pops the next edge, turns the unit only when the direction
 * changes, and re-initialises that subgoal. process runs the subgoal, and each time an edge
 * completes it stops early if the targeting system reports an attackable target; otherwise it
 * activates the next edge. terminate hands the stack back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalFollowPathCheckingToAttack : GoalComposite
{

	const int STATE_WAITING_FOR_NEXT_CELL_EMPTY = 1;

	int state;

	//! ATTRIBUTES
	Stack<PathEdge>  path;
	PathEdge edge;					//!< current edge

	UnitTargetingSystem targSys;
	TID tidBlockPath;

	float lastDirX;
	float lastDirY;


	GoalTraverseEdge goalTraverseEdge ;


	public GoalFollowPathCheckingToAttack() : base (null, GoalType.goal_follow_path_checking_to_attack) {}

	public void init(Unit pUnit, Stack<PathEdge> path, bool checkByDist, Point targetCell) {

		status = GoalResults.inactive;
		subGoal = null;
		owner = pUnit;
		this.path = path;

		targetCell = targetCell.gridSpaceToGridSpace ( Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		targSys = (UnitTargetingSystem)  owner.getTargetSys ();


		if( path.Count == 0)
			status = GoalResults.completed;

		lastDirX = -1;
		lastDirY = -1;
		goalTraverseEdge = new GoalTraverseEdge (null);
		addSubgoal (goalTraverseEdge);

	}

	public override void activate()
	{

		if (path.Count != 0) 
		{
			status = GoalResults.active;

			edge = path.Pop();

			float x = edge.destination.x - edge.source.x;
			float y = edge.destination.y - edge.source.y;


			// Re-facing and resetting the animation only on a direction change keeps straight runs
			// of edges from restarting the animation.
			if (  ( x != lastDirX) || (y != lastDirY))  {
				owner.face (x, y);
				owner.getAnimSys().setAnim (owner.orientation, 0);

				lastDirX = x;
				lastDirY = y;
			}

			// The flag is true when the edge just popped was the final one.
			goalTraverseEdge.init(owner, edge, path.Count == 0);
		}
		else
		{
			this.status = GoalResults.completed;
		}
	}


	public override GoalResults process()
	{
		activateIfInactive();

		if (status != GoalResults.completed )
			status = processSubgoals();


		if (status == GoalResults.completed) {  //end path
			// Following ends as soon as a target becomes attackable, and any remaining edges stay
			// unpopped.
			if( targSys.isTargetAttackable())
				return status;


			//continue with the next edge if the path is not finished.
			if ( path.Count > 0  )
				activate();
		}

		return status;
	}

	public override void render() {
		base.render();
	}

	public override void terminate() {


		PoolSystem.stacksPool.free (path);

		if ( path == null )
			Debug.LogError ("Goal Follow pat puth a path NULL! to the stackPool!");
	}



}
