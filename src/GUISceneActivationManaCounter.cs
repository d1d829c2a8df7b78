/*
 * Shows the counter only where the base scene rules allow it and at least one spell house stands
 * on the battle map.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUISceneActivationManaCounter : GUISceneActivation
{
    protected override void Awake()
    {
		base.Awake();
		BattleMapGameEntity.BuildingSpawnEvent += this.onBuildingSpawn;
	}

	private new void OnDestroy()
	{
		BattleMapGameEntity.BuildingSpawnEvent -= this.onBuildingSpawn;
		base.OnDestroy();
	}

	public override void sceneLoaded()
	{
		base.sceneLoaded();

		if (this.gameObject.activeSelf)
		{
			List<Building> spell_houses = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE);
			this.gameObject.SetActive(spell_houses.Count>0);
		}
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
		// When a spell house finishes building, the counter is shown, the first spell house on the
		// map is registered for its next upgrade finish, and spawn events stop being watched.
		Building spell_house = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
		spell_house.getController().getListeners().addFinishUpgradeListener(this.onFinishBuildSpellHouse);

		BattleMapGameEntity.BuildingSpawnEvent -= onBuildingSpawn;
	}
}
