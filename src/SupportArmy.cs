using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 	Logic for Support Army Buildings
/// </summary>
public partial class SupportArmy : HouseBuilding
{
  /// <summary>
  /// 	Units in load to be spawned
  /// </summary>
  private IList<UnitModel> unitModels;

  /// <summary>
  /// The unit list exists only in attack or replay scenes, so addUnitModelForBattle needs one of
  /// those scenes.
  /// </summary>
  public override bool init(BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
  {
    bool ok = base.init(world, buildingInfo, team, cell, level, id);

    // unit must be be spawned, only in battle
    if (SingletonMono<SceneManager>.Instance.isAttackOrReplay())
    {
      unitModels = new List<UnitModel>(5);

      SingletonMono<JSONManager>.Instance.OnSupportUnitsWereLoaded +=
          new JSONManager.Loading(onUnitsWhereLoaded);
    }
    return ok;
  }

  protected override void finishUpgrade(bool finishOk)
  {
    base.finishUpgrade(finishOk);

    Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().onSupportChange();
  }

  /// <summary>
  /// 	add unitModel, unique
  /// </summary>
  /// <param name="unitM"></param>
  public void addUnitModelForBattle(UnitModel unitM)
  {
    if (!unitModels.Contains(unitM))
    {
      unitModels.Add(unitM);
    }
  }

  public IList<UnitModel> getUnitModels()
  {
    return unitModels;
  }

  public override void destroy()
  {
    base.destroy();

    if (SingletonMono<SceneManager>.Instance.isAttackOrReplay())
    {
      SingletonMono<JSONManager>.Instance.OnSupportUnitsWereLoaded -= onUnitsWhereLoaded;
    }
  }
}
