using GarnoVik.Ai;
using UnityEngine;
using GarnoVik.Ai.TPS;

/// <summary>  
/// <para>  
/// Unit range based search termination polices. When the bot hill reach the end of this grid, the fight happens between it and a detected unit of the enemy's army.
/// </para> 
/// </summary> 
public class RangeUnitSearchTerminationPolices : IUnitSearchTerminationPolices
{
    Unit owner;
    int range;

    public RangeUnitSearchTerminationPolices(Unit owner, int range)
    {
        this.owner = owner;
        this.range = range;
    }

    /// <summary>  
    /// Verifies whether the reached building is between the sensor memory or tactical position system of the Unit owner.
    /// </summary> 
    public bool satisfiesBuilding(NavGrid grid, Building building, int height, int width, bool includeCorners, Side sides)
    {
        bool attackableBuilding = owner.getSensorMem().isEntityAttacable(building);
        return attackableBuilding || owner.convatRangeBehavior.getTacticalPosition(owner, building, sides) != null;

    }

    /// <summary>  
    /// It is necessary to examine the position then the grid range because the point must be visted and second, it also must be in range of the unit to attack it.
    /// </summary> 
    public bool takeAccountRanges()
    {
        return true;
    }

    /// <summary>  
    /// It is necessary to examine whether the current range is bigger or equal with the unit range.
    /// </summary> 
    public bool satisfiesRange(int range)
    {
        // Passes while the search range is no larger than the unit's own range.
        return this.range >= range;
    }
}
