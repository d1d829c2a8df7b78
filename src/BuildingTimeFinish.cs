/*
 * On timer completion, destroys the held building through its controller; with no building it does
 * nothing.
 */
using UnityEngine;

public class BuildingTimeFinish : TimePlanner.ITimePlannerComplete
{
	private Building _building;

    public BuildingTimeFinish(Building building)
    {
       _building = building;
    }

    public void onTimeComplete()
    {
        if(_building == null){
            return;
        }

        _building.getController().destroy();
    }
}
