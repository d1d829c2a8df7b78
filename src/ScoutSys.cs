/*
 * Sends a single scout unit to a node through UnitsSys, using its own movable-unit TID.
 */
using System;
using UnityEngine;

public class ScoutSys  : UnitsSys {
        
	public ScoutSys() : base(TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT){
	}

    public MovableItem sendUnitsTo(string nodeDestinationID) {
        // The added scouter stays in unitsInVillage if sendUnitsToDest returns null; the list is
        // cleared only after a move was created.
        this.unitsInVillage.addUnits(TID.TID_SCOUTER, 1, 1);
        MovableItem ret = this.sendUnitsToDest(nodeDestinationID, this.unitsInVillage, null, BigMapMoveInfo.Action.WaitThenReturn); 
        if (ret != null) {
            this.unitsInVillage.clear();
        }
        return ret;
    }

}
