/*
 * Decides reach for small melee units with an adjacency test on footprints lined up with the grid,
 * not an ellipse, and attackRange is not read. The other parts match the big melee variant:
 * buildings judge attacks on themselves, defense-building owners never attack through this type,
 * and tactical positions come from the all-sides query or from the some-sides query with its sides
 * parameter set first.
 */
using UnityEngine;
using GarnoVik.Ai.TPS;

public class SmallMeleeCombatRange : CombatRangeBehavior
{


    //KERNEL módosult
    //VALUE
    public SmallMeleeCombatRange(BattleMap battleMap, string ownerName, int aggroRange, int attackRange) : base(battleMap,ownerName,attackRange)
    {
    }


    //GETTERS----------------------------------------------------------

    public override bool isTargetAttackable(Point cell, int width, int height, Point cellOther, int withOther, int heightOther)
    {
        return isTargetAttackable(cell.x, cell.y, width, height, cellOther.x, cellOther.y, withOther, heightOther);
    }

    public override bool isTargetAttackable(int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight)
    {
        // Absolute gaps along each axis between the two anchor cells.
        int dx = tx - cx;
        int dy = ty - cy;

        dx = dx < 0 ? -dx : dx;
        dy = dy < 0 ? -dy : dy;

        // On each axis the gap is limited by the span of whichever footprint has the smaller
        // coordinate. Example: owner (5,5) size 2x2 and target (7,4) size 1x1 give dx=2 <= width
        // 2, cy >= ty, dy=1 <= tHeight 1, so the result is true; a target at (8,5) gives dx=3 and
        // the result is false.
        if (cx <= tx)
        {
            // When cy equals ty this branch runs, so the target's height sets the vertical limit.
            if (cy >= ty)
            {
                if (dx <= width && dy <= tHeight)
                {
                    return true;
                }
            }
            else
            {
                if (dx <= width && dy <= height)
                {
                    return true;
                }

            }

        }
        else
        {
            if (cy >= ty)
            {
                if (dx <= tWidth && dy <= tHeight)
                {
                    return true;
                }
            }
            else
            {
                if (dx <= tWidth && dy <= height)
                {
                    return true;
                }

            }
        }

        return false;

    }

    /// <summary>
    /// Hides the base method of the same signature; calls through a CombatRangeBehavior reference
    /// reach the base version.
    /// </summary>
    public bool isTargetAttackable(Unit owner, BattleMapGameEntity target)
    {
		bool result = false;
		if (target.getCommonModel().getTID().isBuilding()){
			result = ((Building)target).isBuildingAttackable(this, owner);
		}else{
			result = isTargetAttackable(owner.cell.x,owner.cell.y,owner.cellsCollW,owner.cellsCollH,target.cell.x,target.cell.y,target.cellsCollW, target.cellsCollH);
		}

		return result;
    }

    public bool isTargetAttackable(DefenseBuilding owner, BattleMapGameEntity target)
    {
        // A defense building using this behaviour can never attack, when it is called through this
        // type.
        return false;
    }



    //KERNEL
    public override PointMetadata getTacticalPosition(BattleMapGameEntity owner, BattleMapGameEntity target, Side sides)
    {

        TacticalPositionSystem tps = owner.battleMap.getTPS();
        int queryID = 0;
        if (sides.isAllSides())
        {
            queryID = allSidesQueryID;
        }
        else
        {
            queryID = someSidesQueryID;
            // Writing the sides value onto the shared query must come before tps.query runs; the
            // value then stays set on that query.
            Query tQuery = tps.getQuery(queryID);
            tQuery.genericShortDic["sides_from_attentionTarget"] = (short)sides;
        }

        return tps.query(queryID, owner, target);
    }
}
