/*
 * After a village upgrade or load with finishOk set, pushes this building's level to
 * BuildingManager as the main base level and refreshes the shop when a GUIManager exists.
 */
using UnityEngine;

public class TownHallOld : Building
{
    public override bool init(BattleMap world, BuildingModel buildingExcelInfo, Team team, Point cell, int level, int id)
    {
        bool ok = base.init(world, buildingExcelInfo, team, cell, level, id);

        if (SingletonMono<SceneManager>.Instance.isVillage())
        {
            battleMapEntityController.getListeners().addFinishUpgradeListener(finishUpgrade);

            // Load completion reuses the upgrade handler.
            battleMapEntityController.getListeners().addFinishLoadListener(finishUpgrade);
        }

        return ok;
    }

    private void finishUpgrade(bool finishOk)
    {
        if (finishOk)
        {
            Singleton<BuildingManager>.Instance.setMainBaseLevelUp(buildingModel.Level);
            if (SingletonMono<GUIManager>.Instance != null)
            {
                SingletonMono<GUIManager>.Instance.updateShopData();
            }
        }
    }
}
