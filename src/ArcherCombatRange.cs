/*
 * Decides reach for a shooter whose target must lie inside an ellipse of attackRange and, when
 * minAttackRange is positive, outside an ellipse of minAttackRange, which leaves a ring. The
 * minimum range is kept on the base-class field. Tactical positions always come from the all-sides
 * query, whatever side is requested.
 */
using UnityEngine;
using GarnoVik.Ai.TPS;

public class ArcherCombatRange : CombatRangeBehavior
{
    //KERNEL módosult
    //VALUE
    public ArcherCombatRange(BattleMap battleMap, string ownerName, int aggroRange, int attackRange, int minAttackRange) : base(battleMap, ownerName, attackRange)
    {
        this.minAttackRange = minAttackRange;
    }

    //GETTERS------------------------------------------------
    public override bool isTargetAttackable(int cx, int cy, int width, int height, int tx, int ty, int widthOther, int heightOther)
    {
        bool ret = TileUtils.insideRangeEllipse(cx, cy, width, height, tx, ty, widthOther, heightOther, this.attackRange, Comparation.lessOrEqual);
        // With minAttackRange 0 only the outer test counts. With a positive value, a target that
        // also passes the inner lessOrEqual test is excluded, so a target exactly at
        // minAttackRange cannot be attacked.
        if (minAttackRange > 0)
        {
            ret &= !TileUtils.insideRangeEllipse(cx, cy, width, height, tx, ty, widthOther, heightOther, minAttackRange, Comparation.lessOrEqual);
        }
        return ret;
    }

    public override bool isTargetAttackable(Point cell, int width, int height, Point cellOther, int widthOther, int heightOther)
    {
        // Unpacks the points and uses the ring test above, so both overloads give the same answer.
        return isTargetAttackable(cell.x, cell.y, width, height, cellOther.x, cellOther.y, widthOther, heightOther);
    }

    public override PointMetadata getTacticalPosition(BattleMapGameEntity owner, BattleMapGameEntity target, Side side)
    {
        TacticalPositionSystem tps = owner.battleMap.getTPS();
        // The side argument is not used here; only allSidesQueryID, resolved by the base
        // constructor from the owner name, is queried.
        return tps.query(allSidesQueryID, owner, target);

    }
}
