using GarnoVik.Ai;
using UnityEngine;
using GarnoVik.Ai.TPS;
/// <summary>  
/// <para>  
/// Unit melee based search termination polices. When the bot hill reach the end of this stage, the fight happens between it and a detected unit of the enemy's army.
/// </para> 
/// </summary> 
public class MeleeUnitSearchTerminationPolices : IUnitSearchTerminationPolices
{
    private Unit owner;

    public MeleeUnitSearchTerminationPolices(Unit owner)
    {
        this.owner = owner;
    }

    /// <summary>  
    /// Verifies whether the reached building is between the sensor memory or tactical position system of the Unit owner.
    /// </summary> 
    public bool satisfiesBuilding(NavGrid grid, Building building, int height, int width, bool includeCorners, Side sides)
    {
        // Only attacking units accept a building. They take it when sensor memory already marks it
        // attackable, or when a tactical spot exists.
        return owner.getTeamAction() == TeamAction.attack && (owner.getSensorMem().isEntityAttacable(building) || owner.convatRangeBehavior.getTacticalPosition(owner, building, sides) != null);
    }

    /// <summary>  
    /// It is not necessary to examine the position, because it has already done in the satisfiesBuilding method.
    /// </summary> 
    public bool takeAccountRanges()
    {
        // Melee does not check ranges because satisfiesBuilding already decided.
        return false;
    }

    /// <summary>  
    /// It is not necessary to examine the position, because it has already done in the satisfiesBuilding method.
    /// </summary> 
    public bool satisfiesRange(int range)
    {
        return false;
    }

}
