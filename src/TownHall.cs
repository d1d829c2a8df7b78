/*
 * Keeps the main base level in BuildingManager in step with this town hall. After an upgrade or a
 * load it sends the server an unlock command for each building or trap whose allowed count was
 * zero at the previous town hall level and above zero at the current one. It also holds the
 * current number of lives, refilled to the MAX_TOWN_HALL_LIVES global when set to zero or less,
 * and reports each change to onChangeLifes listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using Warlanders.Networking;

public class TownHall : BuildingResource
{
  [SerializeField]
  private int _currentLifes;

  public delegate void OnChangeLifes(int currentLifes, int maxLifes);

  public event OnChangeLifes onChangeLifes;

  public override bool init(BattleMap world, BuildingModel buildingExcelInfo, Team team, Point cell, int level, int id)
  {
    bool ok = base.init(world, buildingExcelInfo, team, cell, level, id);

    if (SingletonMono<SceneManager>.Instance.isVillage())
    {
      battleMapEntityController.getListeners().addFinishUpgradeListener(finishUpgrade);

      // The same handler runs when loading finishes, so the level and unlock checks are made then
      // too.
      battleMapEntityController.getListeners().addFinishLoadListener(finishUpgrade);

      Singleton<BuildingManager>.Instance.setMainBaseLevelUp(buildingModel.Level);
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

      IList<BuildingModel> buildingModels = BuildingModel.getAllExcelRowsFirstLevel();

      int currentLevel = buildingModel.Level;
      int previousLevel = buildingModel.Level - 1;
      // Example: at level 3 the previous level is 2, and a model allowed 0 at level 2 and 1 at
      // level 3 gets UnlockBuilding; at level 1 nothing is compared.
      if (previousLevel > 0)
      {
        for (int i = buildingModels.Count - 1; i >= 0; i--)
        {
          bool wasNotUnlocked = TownHallLevelModel.getMaxBuildingPerTHLevel(buildingModels[i], previousLevel) == 0f;
          if (wasNotUnlocked)
          {
            bool isUnlocked = TownHallLevelModel.getMaxBuildingPerTHLevel(buildingModels[i], currentLevel) > 0f;
            if (isUnlocked)
            {
              Client.sendCmd(Warlanders.Networking.CMD.UnlockBuilding, ((int)buildingModels[i].getTID()).ToString());
            }

          }
        }
      }

      IList<TrapModel> trapModels = TrapModel.getAllExcelRowsFirstLevel();
      if (previousLevel > 0)
      {
        for (int i = trapModels.Count - 1; i >= 0; i--)
        {
          bool wasNotUnlocked = TownHallLevelModel.getMaxBuildingPerTHLevel(trapModels[i], previousLevel) == 0f;
          if (wasNotUnlocked)
          {
            bool isUnlocked = TownHallLevelModel.getMaxBuildingPerTHLevel(trapModels[i], currentLevel) > 0f;
            if (isUnlocked)
            {
              Client.sendCmd(Warlanders.Networking.CMD.UnlockBuilding, ((int)trapModels[i].getTID()).ToString());
            }

          }
        }
      }
    }
  }

  public int getCurrentLifes()
  {
    return _currentLifes;
  }

  public void setCurrentLifes(int lifes)
  {
    // Zero or negative input refills the count to the maximum, so setting 0 stores
    // MAX_TOWN_HALL_LIVES.
    if (lifes <= 0)
    {
      lifes = BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES", 1).NumberValue;
    }
    _currentLifes = lifes;

    if (onChangeLifes != null)
    {
      // Listeners get both the new count and the maximum, read again from the globals.
      onChangeLifes(_currentLifes, BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES", 1).NumberValue);
    }
  }

  public bool isFullLifes()
  {
    return getCurrentLifes() >= BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES", 1).NumberValue;
  }

  public override void destroy()
  {
    base.destroy();

    onChangeLifes = null;
  }
}
