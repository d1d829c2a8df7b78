/*
 * Places a flag on a battle map cell and releases a squad's units from it one at a time. create
 * builds the object with its sprite, and init places it and schedules updates. Each update then
 * spawns at most one unit per 0.2 seconds, working through the squad's unit items from last to
 * first until all are out, and then unschedules.
 */
using UnityEngine;
using System.Collections;        
using System.Collections.Generic;
using GarnoVik.Loading;

public class ClanFlagSpawner : BattleMapGameEntity
{	
	const float SPAWN_TIME_INTERVAL = 0.2f;
	
	float coldDown;
	IList<UnitItem> sqItem;
	int indx;
	
	public static GameObject create(BattleMap world, SquadItem sq, Point cell)
	{
		GameObject go = new GameObject("ClanFlagSpawner");
        ClanFlagSpawner cfs = go.AddComponent<ClanFlagSpawner>();
        cfs.init(AdminID.getNextValidID(), world, sq, cell);
        SpriteRenderer rend = go.AddComponent<SpriteRenderer>();

        rend.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("support_army_lvl1", "textures/buildings");
        rend.sortingOrder = TileUtils.calculateLayerSortingOrder(cell, Constants.BATTLE_MAP_GRID_SPACE.numCols);
        rend.sortingLayerName = "BuildingGround";
        return go;
	}
	
	public bool init(int ID, BattleMap world, SquadItem sq, Point cell)
	{
        init(ID, world);
        setCell(cell);
        updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        scheduleUpdate();
		sqItem = sq.getUnitItems();
		// Spawning begins with the last unit item, and a zero cooldown lets the first unit appear
		// on the first update.
		indx = sqItem.Count - 1;
		coldDown = 0;
		return true;
	}

    public override void update(float dt)
	{
		coldDown -= dt;
		if (coldDown <= 0)
		{
			// Adding the interval, rather than resetting to it, keeps the average pace when frames
			// overshoot; still, only one unit comes out per update.
			coldDown += SPAWN_TIME_INTERVAL;
			int indRemain = sqItem[indx].getRemainingCount();
			if (indRemain > 0)
			{
				int id = sqItem [indx].getNextId ();
				battleMap.spawnUnitInBattle (id, cell);						
				sqItem [indx].spawn ();
				// The count was read before spawn, so 1 means this item is now empty. For items
				// holding 2 and then 1 unit, the 1-unit item goes first and the other follows,
				// giving three units at about 0, 0.2 and 0.4 seconds.
				if (indRemain == 1) 
				{
					if ((--indx) == -1)
					{
						unschedule();
					}
				}
			}
		}
	}
}
