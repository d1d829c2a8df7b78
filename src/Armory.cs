/*
 * A plain building type whose init only forwards to Building.init and returns its result.
 */
using UnityEngine;

public class Armory : Building
{

	//--------------------------------------------------------------------
	public Armory() {}


	//--------------------------------------------------------------------
	public override bool init (BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id)
	{
		bool res = base.init (world, buildingModel, team, cell, level, id);

		return res;
	}
}
