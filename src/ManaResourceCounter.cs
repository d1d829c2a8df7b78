/*
 * A resource counter shown only when at least one spell house stands on the battle map, checked
 * after each scene load.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManaResourceCounter : ResourceCounter
{
	protected override void Awake()
	{
		base.Awake();
		BattleMapGameEntity.BuildingSpawnEvent += this.onBuildingSpawn;
	}

	protected override void OnDestroy()
	{
		BattleMapGameEntity.BuildingSpawnEvent -= this.onBuildingSpawn;
		base.OnDestroy();
	}

	protected override void sceneloaded()
	{
		base.sceneloaded();

		List<Building> spell_houses = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE);
		this.gameObject.SetActive(spell_houses.Count>0);
	}

	private void onBuildingSpawn(Building building)
	{
		if (building.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
			building.getController().getListeners().addFinishUpgradeListener(this.onFinishBuildSpellHouse);
	}
	
	private void onFinishBuildSpellHouse(bool finishOk)
	{
		if (!this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}
		// After a spell house finishes building, the counter appears, the first spell house on the
		// map is registered for its next upgrade finish, and spawn events are no longer watched.
		Building spell_house = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
		spell_house.getController().getListeners().addFinishUpgradeListener(this.onFinishBuildSpellHouse);

		BattleMapGameEntity.BuildingSpawnEvent -= onBuildingSpawn;
	}
}
