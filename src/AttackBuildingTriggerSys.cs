/*
 * Tracks the attack-building triggers that affect one unit. It keeps the trigger whose target
 * building is closest as current and holds the rest in a list. Closeness is the squared grid
 * distance between the owner's blocking center cell and the target's. addTrigger sorts each new
 * trigger into current or list. tryToSelectNewABTrigger and getCurABTriggerTarget dereference the
 * current trigger, so they need isAffectedByABTrigger to be true.
 * removeCurrentABTriggerAndSelectNext promotes the next valid trigger, drops invalid ones and
 * calls triggerAgain on those still active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AttackBuildingTriggerSys
{
	IList<AttackBuildingTrigger> triggersOthers;
	Unit owner;
	AttackBuildingTrigger clossestABTrigger;
	bool affectedByABTrigger;

	public AttackBuildingTriggerSys(Unit owner)
	{
		this.owner = owner;
		triggersOthers = new List<AttackBuildingTrigger>(1);
	}

	public void addTrigger(AttackBuildingTrigger triggerOther)
	{
		if(clossestABTrigger != null)
		{
			// On a tie (<=) the current trigger stays. The newcomer only replaces it when strictly
			// closer, and the old one then moves to the list.
			int costCurrABTrigger = owner.getBlockingCenterCell().distSq(clossestABTrigger.getTarget().getBlockingCenterCell());
			int costNewABTrigger = owner.getBlockingCenterCell().distSq(triggerOther.getTarget().getBlockingCenterCell());
			if(costCurrABTrigger <= costNewABTrigger)
			{
				triggersOthers.Add(triggerOther);
			}else{
				triggersOthers.Add(clossestABTrigger);
				clossestABTrigger = triggerOther;
			}
		}else{
			clossestABTrigger = triggerOther;
		}

		// Set even when the new trigger only goes into the list, because a current trigger always
		// exists after any add.
		affectedByABTrigger = true;
	}

	public void tryToSelectNewABTrigger() 
	{
		// Only retargets a unit that has no target or is already attacking a building. A unit
		// fighting something else keeps its target.
		bool isTargetingABuildingOrNullTarget = owner.getTargetSys().isTargetingABuilding() || owner.getTargetSys().getTarget() == null;
		if(isTargetingABuildingOrNullTarget)
		{
			Building newBuildTarget = clossestABTrigger.getTarget();
			if( newBuildTarget != owner.getTargetSys().getTarget())
			{
				// The old path is cleared before the target changes, so the planner does not keep
				// following the route to the previous building.
				owner.getPathPlanner().clearPath();
				owner.getTargetSys().setTarget(newBuildTarget, forceSetAsTarget:true);
			}
		}
	}

	public bool isAffectedByABTrigger()
	{
		return affectedByABTrigger;
	}

	public Building getCurABTriggerTarget()
	{
		return clossestABTrigger.getTarget();
	}

	/**
	 * return true if a valid ABTrigger is selected as the current one
	 */
	public bool removeCurrentABTriggerAndSelectNext()
	{
		if(triggersOthers.Count == 0)
		{
			affectedByABTrigger = false;
			clossestABTrigger = null;
		}
		else if(triggersOthers.Count == 1)
		{
			// With one candidate left there is no distance to compare, so it is only checked for
			// validity.
			clossestABTrigger = triggersOthers[0];
			triggersOthers.RemoveAt(0);
			if(validTrigger(clossestABTrigger))
			{
				affectedByABTrigger = true;
			}
			else
			{
				if(clossestABTrigger != null && clossestABTrigger.isActive()) clossestABTrigger.triggerAgain(owner.getID()); //even sure target is no longer valid, don't remove it!
				clossestABTrigger = null;
				affectedByABTrigger = false;
			}
		}
		else
		{
			// With several candidates, the search also prunes invalid entries from the list before
			// the closest valid one is promoted.
			int nextIndxCloserABTrigger = getIndxClossestAttackBuildingTrigger();
			if(nextIndxCloserABTrigger == -1)
			{
				clossestABTrigger = null;
				affectedByABTrigger = false;
			}
			else
			{
				clossestABTrigger = triggersOthers[nextIndxCloserABTrigger];
				triggersOthers.RemoveAt(nextIndxCloserABTrigger);
				affectedByABTrigger = true;
			}
		}

		return affectedByABTrigger;
	}

	/// returns the indx with minimum cost, -1 if not found the closse valid ABTrigger
	public int getIndxClossestAttackBuildingTrigger()
	{
		int min = int.MaxValue;
		Point ownerPoint = owner.getBlockingCenterCell();
		int idx = - 1;
		int i = 0;
		// After RemoveAt, i is not advanced because the next element shifts into slot i. For [A
		// invalid, B valid], A is removed and B is then checked at index 0.
		while(i < triggersOthers.Count)
		{
			if(validTrigger(triggersOthers[i]))
			{
				Point otherPoint = triggersOthers[i].getTarget().getBlockingCenterCell();
				int cost = ownerPoint.distSq(otherPoint);
				// A strict comparison means that on equal distances the earlier entry in the list
				// wins.
				if(cost < min)
				{
					idx = i;
					min = cost;
				}
			}
			else
			{
				if(triggersOthers[i] != null && triggersOthers[i].isActive()) triggersOthers[i].triggerAgain(owner.getID()); //even sure target is no longer valid, don't remove it!

				triggersOthers.RemoveAt(i);
				continue;
			}
			++i;
		}

		return idx;
	} 


	private bool validTrigger(AttackBuildingTrigger ABtrigger)
	{
		// The null check comes first and the target is dereferenced last, so a null or inactive
		// trigger never reaches getTarget.
		return 	ABtrigger != null &&
				ABtrigger.isActive() && 
				ABtrigger.isTouchingGameTrigger(owner.cell, owner.cellsCollW, owner.cellsCollH) && 
				!ABtrigger.getTarget().isDisabled();
	}
}
