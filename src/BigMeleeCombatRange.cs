/*
 * Decides reach for large melee units with an ellipse test of fixed radius 2, whatever attackRange
 * was passed in. When the target is a building, the building itself decides through
 * isBuildingAttackable. Tactical positions use the all-sides query, or the some-sides query after
 * its sides_from_attentionTarget parameter is written onto the shared query object.
 */
using UnityEngine;
using GarnoVik.Ai.TPS;

public class BigMeleeCombatRange : CombatRangeBehavior
{

    //KERNEL módosult
    //VALUE
    public BigMeleeCombatRange(BattleMap battleMap, string ownerName, int aggroRange, int attackRange) : base(battleMap,ownerName,attackRange)
    {
    }


    ////GETTERS-------------------------------------------
    public override bool isTargetAttackable(Point cell, int width, int height, Point cellOther, int widthOther, int heightOther)
    {
        // The radius is the constant 2, not the attackRange field.
        return TileUtils.insideRangeEllipse(cell, width, height, cellOther, widthOther, heightOther, 2, Comparation.lessOrEqual);
    }

    public override bool isTargetAttackable(int cx, int cy, int width, int height , int tx, int ty, int tWidth, int tHeight)
    {
        return TileUtils.insideRangeEllipse(cx, cy, width, height, tx, ty, tWidth, tHeight, 2, Comparation.lessOrEqual);
    }

    /// <summary>
    /// These entity-level overloads hide the base-class methods of the same signature, so a caller
    /// holding only a CombatRangeBehavior reference runs the base versions instead.
    /// </summary>
    public bool isTargetAttackable(Unit owner, BattleMapGameEntity target)
    {
		bool result = false;
		if (target.getCommonModel().getTID().isBuilding()){
			// Passes this behaviour so the building can run its own test against the owner.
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
            // The parameter lives on the query object that the TPS returns, so the value stays set
            // for later callers of this query ID until it is written again.
            Query tQuery = tps.getQuery(queryID);
            tQuery.genericShortDic["sides_from_attentionTarget"] = (short)sides;
        }

        return tps.query(queryID, owner, target);
    }
}
