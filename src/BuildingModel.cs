using System;
using UnityEngine;

/// <summary>
/// One level of a building. Costs, times and the town hall level on a row are those of building
/// (or upgrading to) that level.
/// </summary>
[Serializable]
public class BuildingModel : BaseModel<BuildingModel>, ICommonModel, ICommonEffectModel
{
	public string Name;
	public TID TID;
	public string NameTID;
	public string InfoTID;
	/// <summary>Category: Resource, Army, Defense or Wall (shop tabs, preferred targets).</summary>
	public string BuildingClass;
	/// <summary>The Building subclass the factory adds (TownHall, BuildingResource, Barrack, ...).</summary>
	public string EntityClass;
	public bool AvailableInShop;
	public int TownHallLevel;

	public string BuildResource;
	public int BuildCost;
	public string BuildResource2;
	public int BuildCost2;
	public int BuildTimeH;
	public int BuildTimeM;
	public int BuildTimeS;
	public int ConstructionXP;
	public int RepairCost;

	// Size in map cells (Width x Height) and the blocking part of it (BuildingW x BuildingH)
	public int Width;
	public int Height;
	public int BuildingW;
	public int BuildingH;

	public string ExportName;
	public string ExportNameBase;
	public string HalfDestroyedImg;
	public string DestroyedExportName;
	public string IconExportName;
	public string BigPicture;

	public int Hitpoints;

	// Resources
	public string ProducesResource;
	public int ResourcePerHour;
	public int ResourceMax;
	public int MaxStoredGold;
	public int MaxStoredFood;
	public int MaxStoredStone;
	public int MaxMana;
	public int HousingSpace;
	public int UnitProduction;
	public string ManaResource;
	public int ManaTrainingCost;
	public int ManaTrainingTime;
	public string DefaultUnit;

	// Defense
	public int AttackRange;
	public int MinAttackRange;
	public float AttackSpeed;
	public int Damage;
	public int DamageAfter3Hits;
	public int DamageAfter9Hits;
	public bool DamageOnDestroy;
	public bool DeadTargets;
	public bool DetectSmokeUnits;
	public string Projectile;
	public int ConeAngleD;
	public int ChainLightingRad;
	public float IceTime;
	public int IceSpeedInc;
	public int IceAttackSpeedInc;
	public bool CanBeBoosted;
	public int BoosterTowerInc;
	public int ManaChargeManaThreshold;
	public int ManaChargeMaxPhases;
	/// <summary>
	/// Damage multiplier of each mana charge phase, from phase 1, separated by ';'.
	/// </summary>
	public string ManaChargeMultipliers;

	// Effects
	public string AttackEffect;
	public string HitEffect;
	public string DestroyEffect;
	public string PickUpEffect;
	public string PlacingEffect;

	/// <summary>
	/// Phase 0 (not charged) does no damage.
	/// </summary>
	public int getManaChargeMultiplier(int phase)
	{
		if (phase <= 0)
			return 0;
		string[] multipliers = ManaChargeMultipliers.Split(';');
		return int.Parse(multipliers[Math.Min(phase, multipliers.Length) - 1]);
	}

	public BuildingModel getBMFirstLevel()
	{
		return getBMFirstLevel(TID);
	}

	private int getBuildTimeInSec()
	{
		return BuildTimeH * 3600 + BuildTimeM * 60 + BuildTimeS;
	}

	#region ICommonModel
	public string getName() { return Name; }
	public string getNameTID() { return NameTID; }
	public TID getTID() { return TID; }
	public TID getTIDType() { return TID.TID_NONE; }
	public string getDescription() { return TextModel.findByNameAndReplaceLbs(InfoTID); }
	public int getLevel() { return Level; }
	public int getTHLevel() { return TownHallLevel; }
	public int getResearchLevelReq() { return 0; }

	public EResource getResourceCost() { return BuildResource.ToUpper().parseEnum<EResource>(); }
	public EResource getResourceCost2() { return BuildResource2.ToUpper().parseEnum<EResource>(); }
	public string getResourceCostStr() { return BuildResource; }
	public int getCost() { return BuildCost; }
	public int getCost2() { return BuildCost2; }

	public int getUpgradeCost()
	{
		BuildingModel next = getBMNextLevel(TID);
		return next == null ? 0 : next.BuildCost;
	}

	public int getUpgradeCost2()
	{
		BuildingModel next = getBMNextLevel(TID);
		return next == null ? 0 : next.BuildCost2;
	}

	/// <summary>
	/// Time to upgrade to the next level; 0 at the last level.
	/// </summary>
	public int getTotalUpgradeInSec()
	{
		BuildingModel next = getBMNextLevel(TID);
		return next == null ? 0 : next.getBuildTimeInSec();
	}

	/// <summary>
	/// Time to build the given level.
	/// </summary>
	public int getTotalUpgradeInSec(int level)
	{
		BuildingModel model = getByTID(TID, level);
		return model == null ? 0 : model.getBuildTimeInSec();
	}

	public int getConstructionXP() { return ConstructionXP; }
	public ICommonModel getNextLevel() { return getBMNextLevel(TID); }
	public ICommonModel getLastLevel() { return getBMLastLevel(TID); }
	public ICommonModel getCMLevel(int level) { return getByTID(TID, level); }

	public EResource getResourceProduced() { return ProducesResource.ToUpper().parseEnum<EResource>(); }
	public int getResourcePerHour() { return ResourcePerHour; }
	public int getHousingSpace() { return HousingSpace; }
	public int getMaxRange() { return AttackRange; }
	public int getMinRange() { return MinAttackRange; }
	public Point getBlockSize() { return new Point(BuildingW, BuildingH); }
	public Point getTotalSize() { return new Point(Width, Height); }
	public float getDuration() { return 0f; }

	public string getExportName() { return ExportName; }
	public string getExportNameBase() { return ExportNameBase; }
	public string getExportNameDestroyed() { return DestroyedExportName; }
	public Sprite getUISprite() { return SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(IconExportName); }
	public Sprite getUIBigSprite() { return SpriteCache<GarnoVikSpriteCache>.Instance.spriteByName(BigPicture, ExportNameBase); }
	#endregion

	#region ICommonEffectModel
	public string getHitEffect() { return HitEffect; }
	public string getPickUpEffect() { return PickUpEffect; }
	public string getPlacingEffect() { return PlacingEffect; }
	#endregion
}
