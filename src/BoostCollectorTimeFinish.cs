/*
 * When its timer completes, calls boost on every held building with the negated buff percentage of
 * the held item's model.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoostCollectorTimeFinish : TimePlanner.ITimePlannerComplete
{
	private Item _item;
    private List<BuildingResource> _buildings;

    public BoostCollectorTimeFinish(Item item, List<BuildingResource> buildings)
    {
        _item = item;
        _buildings = buildings;
    }

    public void onTimeComplete()
    {
        // A null building list makes completion do nothing.
        if(_buildings == null){
            return;
        }

        for(int i = 0; i < _buildings.Count; i++){
            _buildings[i].boost(-_item.getModel().BuffValuePercentage);
        }
    }
}
