/*
 * Abstract base that decides whether one grid footprint can reach another and where the owner
 * should stand to attack. Subclasses supply the footprint test and the tactical-position lookup.
 * The constructor looks up two TPS query IDs from the owner name. The shared helpers send building
 * targets to Building.isBuildingAttackable and send other targets to the footprint test, using
 * each entity's cell and collision width and height. Detection is a separate ellipse test with a
 * range the caller passes in.
 */
using UnityEngine;
using GarnoVik.Ai.TPS;

public abstract class CombatRangeBehavior
{
    //KERNEL módosult
    public int attackRange;
    /// <summary>
    /// The base constructor never sets this, so it stays 0 unless a subclass assigns it.
    /// </summary>
    public int minAttackRange;
    /// <summary>
    /// Both query IDs stay 0 when ownerName is null or empty, because the lookups below are
    /// skipped.
    /// </summary>
    protected int allSidesQueryID;
    protected int someSidesQueryID;

    public abstract bool isTargetAttackable(int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight);

    public abstract bool isTargetAttackable(Point cell, int width, int height, Point cellOther, int withOther, int heightOther);

    public abstract PointMetadata getTacticalPosition(BattleMapGameEntity owner, BattleMapGameEntity target, Side side);

    //VALUE
    public CombatRangeBehavior(BattleMap battleMap, string ownerName, int attackRange)
    {
        if (!string.IsNullOrEmpty(ownerName))
        {
            // Each query name is built from the owner name and a template, so every entity type
            // needs its own pair of registered queries.
            allSidesQueryID = battleMap.getTPS().getQueryID(QueryNames.constructQueryOfEntity(ownerName, "Query_<entity_name>_Range_Spots_Of_Target"));
            someSidesQueryID = battleMap.getTPS().getQueryID(QueryNames.constructQueryOfEntity(ownerName, "Query_<entity_name>_Range_Side_Spots_Of_Target"));
        }
        this.attackRange = attackRange;
    }


    public bool isTargetAttackable(DefenseBuilding owner, BattleMapGameEntity target)
    {

        // A defense building is measured from its blocking pivot cell, not from its cell field as
        // units are.
        return isTargetAttackable(owner.getBlockingPivotCell().x, owner.getBlockingPivotCell().y, owner.cellsCollW, owner.cellsCollH, target.cell.x, target.cell.y, target.cellsCollW, target.cellsCollH);
    }

    public bool isTargetAttackable(Unit owner, BattleMapGameEntity target)
    {
		bool result = false;
		if (target.getCommonModel().getTID().isBuilding()){
			// The building gets this behaviour and the owner, so it can apply its own rules for
			// being attacked.
			result = ((Building)target).isBuildingAttackable(this, owner);
		}else{
			result = isTargetAttackable(owner.cell.x,owner.cell.y,owner.cellsCollW,owner.cellsCollH,target.cell.x,target.cell.y,target.cellsCollW, target.cellsCollH);
		}
		return result;
    }

    public bool isTargetDetectable(Point cell, int width, int height, Point cellOther, int widthOther, int heightOther, int aggroRange)
    {
        return TileUtils.insideRangeEllipse(cell, width, height, cellOther, widthOther, heightOther, aggroRange, Comparation.lessOrEqual);
    }

    public bool isTargetDetectable(int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight, int aggroRange)
    {
        // Wraps the coordinates in Points and runs the same ellipse test as the Point overload.
        return TileUtils.insideRangeEllipse(new Point(cx, cy), width, height, new Point(tx, ty), tWidth, tHeight, aggroRange, Comparation.lessOrEqual);
    }
}
