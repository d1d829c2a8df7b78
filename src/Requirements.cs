/*
 * Answers whether the main player can afford, place or unlock something. It compares amounts
 * against the player's ResourceManager, the first building of a type on the BattleMap,
 * BuildingManager's counts, and the per-level data in the unit, building, spell and town hall
 * models.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class Requirements : Singleton<Requirements> 
{
	public enum ERequisites
	{
		PERFECT = 0,
		NO_RESOURCE = 1,
		NO_MAIN_BASE_LEVEL = 2,
		NO_BUILDER_FREE = 3,
	};

	public Requirements(){}
	


	public bool haveEnoughResourceMaximum(EResource resource, int amount)
	{
		return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(resource) >= amount;
	}

	public bool haveEnoughEmptyResource(EResource resource, int currentResource)
	{
		// Checks free capacity: with a cap of 1000 and 800 held, 200 fits and 201 does not.
		return currentResource <= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(resource) - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resource);
	}

	public bool haveEnoughResource(EResource resource, int currentResource)
	{
		return currentResource <= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(resource);
	}
	
	public bool haveEnoughBuildingLevel(ICommonModel model, TID tidBuilding = TID.TID_BUILDING_TOWN_HALL)
	{

		// The town hall itself always passes, whatever tidBuilding is, and a map without that
		// building passes too. Otherwise the level of the first building found is compared.
		if(model.getTID() == TID.TID_BUILDING_TOWN_HALL)
			return true;

		var townhall = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(tidBuilding);
		if(townhall.Count == 0)
			return true;

		int townhallLevel = townhall[0].getCommonModel().getLevel();
		
		if(model.getTHLevel() <= townhallLevel)		
			return true;
		else		
			return false;

	}

	public bool haveEnoughBuildingAmount(ICommonModel commonModel)
	{
		
		int maxNumber = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, Singleton<BuildingManager>.Instance.getMainBaseLevel());


		// Needs room for one more: an allowance of 3 passes with 2 built and fails with 3.
		if (maxNumber >= Singleton<BuildingManager>.Instance.getAmountBuilt(commonModel.getTID()) + 1)
			return true;
		return false;
	}

	public bool thereAreFreeBuilder()
	{
		bool haveFree = Singleton<BuildingManager>.Instance.getWorkersManager().hasFreeBuilder();
		return haveFree;
	}

	public bool haveEnoughUnitLevel()
	{
		return true;
	}

	/// <summary>
	/// Steps up one town hall level at a time until this model's allowance rises above the current
	/// one or the last level is reached. From level 4 with 2 allowed, where level 5 allows 2 and
	/// level 6 allows 3, it returns 6. If no higher level raises the allowance, it returns 0.
	/// </summary>
	public int getNextTownHallLevelforBuildMore(ICommonModel commonModel)
	{
		
		int pmbLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
		int maxBuildings = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, pmbLevel);
		int numOfBuildingWillBuilt = maxBuildings;
		
		// Level 1 is fetched only to reach the model's last level.
		ICommonModel commonTH = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_TOWN_HALL, 1);
		int maxTH_level = commonTH.getLastLevel().getLevel();
		for(int i = pmbLevel; numOfBuildingWillBuilt <= maxBuildings && i < maxTH_level; i++){
			pmbLevel++;
			numOfBuildingWillBuilt = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, pmbLevel);
		}
		
		if(numOfBuildingWillBuilt == maxBuildings && pmbLevel == maxTH_level){
			pmbLevel = 0;
		}
		
		
		return pmbLevel;
	}

	public int getMaxAmountOfBuildingByTownHallLevel(ICommonModel commonModel, int townHallLevel)
	{
		int maxBuildings = 0; 
		maxBuildings = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, townHallLevel);
		
		return maxBuildings;
	}

	public int getMaxAmountOfBuilding(ICommonModel commonModel)
	{
		int maxBuildings = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, Singleton<BuildingManager>.Instance.getMainBaseLevel());
		return maxBuildings;
	}

	public int getLevelRequiredToUnit(TID tid, int level)
	{
		UnitModel m = BaseModel<UnitModel>.getByTID(tid, level);
		return m.BuildingUnlockLevel;

	}

	public int getTownHallLevelRequired(TID tidBuilding, int level)
	{
		var building = BaseModel<BuildingModel>.getByTID(tidBuilding, level);
		return building.TownHallLevel;
		
	}

	public bool canBuildUnit(TID tid, int unitLevel, int buildingLevel)
	{
		UnitModel m = BaseModel<UnitModel>.getByTID(tid, unitLevel);
		return m.BuildingUnlockLevel <= buildingLevel;
	}

	public bool canBuildSpell(TID tid, int buildingLevel)
	{
		// The spell model is looked up at the player's research level for that spell, and its
		// SpellHouseLevel is then compared with the given building level.
		int townHallLevel = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);
		SpellModel m = BaseModel<SpellModel>.getByTID(tid, townHallLevel);
		return m.SpellHouseLevel <= buildingLevel;
	}

	public bool canRemoveEntityForestFull(BattleMapGameEntity battleMapEntity)
	{
		bool canDelete = true;
		
		// Only the three forest types are checked: they are cast to EnvironmentEntity and cannot
		// be removed while in the Middle state. Any other entity may be removed.
		if(battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_1 ||
		   battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_2 ||
		   battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_3 )
		{
			EnvironmentEntity entity = (EnvironmentEntity)battleMapEntity;
			canDelete = entity.entityState != EntityProcessor.EntityState.Middle;
		}
		
		return canDelete;
	}

	public bool canRemoveEntityForestTHLevel(BattleMapGameEntity battleMapEntity, int townHallLevel)
	{
		bool canDelete = true;
		
		if(battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_1 ||
		   battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_2 ||
		   battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_3 )
		{
			EnvironmentEntity entity = (EnvironmentEntity)battleMapEntity;
			// A forest needs a town hall level of at least its model's TownHallLevel.
			canDelete = entity.envModel.TownHallLevel <= townHallLevel;
		}
		
		return canDelete;
	}

}
