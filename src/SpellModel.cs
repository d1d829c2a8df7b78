/*
 * Holds one level's row of spell data and answers the shared ICommonModel queries that menus ask
 * of any game object. Upgrade questions (cost, time, XP, required lab level) read the next level's
 * row through getBMNextLevel. So a level-2 row's answers come from the level-3 row, and at the
 * last level they all return 0. Queries that mean nothing for a spell return fixed values: no
 * second resource (EResource.SIZE), no production or housing, and a 1x1 footprint. Range maps to
 * Radius and MinRadius, and duration maps to DurationActive.
 */
using System;
using UnityEngine;

/// <summary>
/// One level of a spell: cast in battle for mana, brewed in the spell house, researched in the
/// research lab. Research costs and times on a row are those of reaching that level.
/// </summary>
[Serializable]
public class SpellModel : BaseModel<SpellModel>, ICommonModel
{
	public string Name;
	public TID TID;
	public string NameTID;
	public string InfoTID;
	public bool ShowInResearchLab;
	public int SpellHouseLevel;
	public int ResearchLabLevel;
	public string UpgradeResource;
	public int UpgradeCost;
	public int UpgradeTimeH;
	public int UpgradeExp;

	public int ManaCost;
	public AffectToTeam AffectTeam;
	public AffectToEntities AffectEntities;
	public bool Shared;
	public float StartDelay;
	public float DurationActive;
	public float TriggerTargetPerSec;
	public int Radius;
	public int MinRadius;
	public int Damage;

	// Buffs
	public float BuffTime;
	public int DamageIncPC;
	public int DamageReducePC;
	public int MovSpeedIncPC;
	public int AttackSpeedIncPC;

	// Units the spell brings
	public string Unit;
	public int UnitLevel;
	public int MaxUnits;
	public float UnitDuration;
	public string UnitOnSpawn;
	public bool DestroyWhenSpawnUnitDies;
	public int HousingPerMana;
	public int ReviveHPPC;
	public float ReviveSec;

	public string IconExportName;
	public string ExportNameBase;
	public string BigPicture;

	#region ICommonModel
	public string getName() { return Name; }
	public string getNameTID() { return NameTID; }
	public TID getTID() { return TID; }
	public TID getTIDType() { return TID.TID_RESEARCH_TYPE_SPELL; }
	public string getDescription() { return TextModel.findByNameAndReplaceLbs(InfoTID); }
	public int getLevel() { return Level; }
	/// <summary>
	/// For a spell the gating building is the research lab, so this returns the next level's
	/// ResearchLabLevel rather than any town hall level.
	/// </summary>
	public int getTHLevel() { return getResearchLevelReq(); }

	/// <summary>
	/// Research lab level the next level needs; 0 at the last level.
	/// </summary>
	public int getResearchLevelReq()
	{
		SpellModel next = getBMNextLevel(TID);
		return next == null ? 0 : next.ResearchLabLevel;
	}

	/// <summary>
	/// Upper-cases the sheet's resource name before parsing it as an EResource; a null
	/// UpgradeResource throws a NullReferenceException here.
	/// </summary>
	public EResource getResourceCost() { return UpgradeResource.ToUpper().parseEnum<EResource>(); }
	public EResource getResourceCost2() { return EResource.SIZE; }
	public string getResourceCostStr() { return UpgradeResource; }
	/// <summary>
	/// Unlike getUpgradeCost, this is the price of reaching this level, read from this row itself.
	/// </summary>
	public int getCost() { return UpgradeCost; }
	public int getCost2() { return 0; }

	public int getUpgradeCost()
	{
		SpellModel next = getBMNextLevel(TID);
		return next == null ? 0 : next.UpgradeCost;
	}

	public int getUpgradeCost2() { return 0; }

	public int getTotalUpgradeInSec()
	{
		SpellModel next = getBMNextLevel(TID);
		// Hours become seconds: UpgradeTimeH of 2 on the next row gives 7200.
		return next == null ? 0 : next.UpgradeTimeH * 3600;
	}

	public int getTotalUpgradeInSec(int level)
	{
		// Looks up the row for the given level of the same spell rather than the next one; a level
		// with no row gives 0.
		SpellModel model = getByTID(TID, level);
		return model == null ? 0 : model.UpgradeTimeH * 3600;
	}

	public int getConstructionXP()
	{
		SpellModel next = getBMNextLevel(TID);
		return next == null ? 0 : next.UpgradeExp;
	}

	public ICommonModel getNextLevel() { return getBMNextLevel(TID); }
	public ICommonModel getLastLevel() { return getBMLastLevel(TID); }
	public ICommonModel getCMLevel(int level) { return getByTID(TID, level); }

	public EResource getResourceProduced() { return EResource.SIZE; }
	public int getResourcePerHour() { return 0; }
	public int getHousingSpace() { return 0; }
	public int getMaxRange() { return Radius; }
	public int getMinRange() { return MinRadius; }
	/// <summary>
	/// Fixed at one cell for every spell level, whatever the radius.
	/// </summary>
	public Point getBlockSize() { return new Point(1, 1); }
	public Point getTotalSize() { return new Point(1, 1); }
	public float getDuration() { return DurationActive; }

	public string getExportName() { return IconExportName; }
	public string getExportNameBase() { return ExportNameBase; }
	public string getExportNameDestroyed() { return IconExportName; }
	public Sprite getUISprite() { return SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(IconExportName); }
	public Sprite getUIBigSprite() { return SpriteCache<GarnoVikSpriteCache>.Instance.spriteByName(BigPicture, ExportNameBase); }
	#endregion
}
