/*
 * Holds one level's row of trap data and answers the shared ICommonModel and ICommonEffectModel
 * queries. Cost, resource and XP come straight from this row. Upgrade cost and upgrade time read
 * the next level's row and give 0 at the last level. Build time is stored as separate hour, minute
 * and second fields and summed into seconds. Size comes from Width and Height, while range,
 * duration, production and housing are always 0.
 */
using System;
using UnityEngine;

/// <summary>
/// One level of a trap: hidden in the village, it sets off its Unit (a one-shot unit) when an
/// attacker comes near.
/// </summary>
[Serializable]
public class TrapModel : BaseModel<TrapModel>, ICommonModel, ICommonEffectModel
{
	public string Name;
	public TID TID;
	public string NameTID;
	public string InfoTID;
	public bool AvailableInShop;
	public int TownHallLevel;
	public string Unit;
	public int Width;
	public int Height;

	public string BuildResource;
	public int BuildCost;
	public int BuildTimeH;
	public int BuildTimeM;
	public int BuildTimeS;
	public int ConstructionXP;

	public string ExportName;
	public string ExportNameBase;
	public string IconExportName;
	public string BigPicture;
	public string PickUpEffect;
	public string PlacingEffect;

	private int getBuildTimeInSec()
	{
		// Example: 1 h, 30 m and 15 s give 3600 + 1800 + 15 = 5415 seconds.
		return BuildTimeH * 3600 + BuildTimeM * 60 + BuildTimeS;
	}

	#region ICommonModel
	public string getName() { return Name; }
	public string getNameTID() { return NameTID; }
	public TID getTID() { return TID; }
	/// <summary>
	/// A trap reports no research type, unlike a spell.
	/// </summary>
	public TID getTIDType() { return TID.TID_NONE; }
	public string getDescription() { return TextModel.findByNameAndReplaceLbs(InfoTID); }
	public int getLevel() { return Level; }
	/// <summary>
	/// Traps are gated by the town hall level on this row, not by the next level's row.
	/// </summary>
	public int getTHLevel() { return TownHallLevel; }
	public int getResearchLevelReq() { return 0; }

	/// <summary>
	/// A null BuildResource throws a NullReferenceException at ToUpper before any parsing.
	/// </summary>
	public EResource getResourceCost() { return BuildResource.ToUpper().parseEnum<EResource>(); }
	public EResource getResourceCost2() { return EResource.SIZE; }
	public string getResourceCostStr() { return BuildResource; }
	public int getCost() { return BuildCost; }
	public int getCost2() { return 0; }

	public int getUpgradeCost()
	{
		TrapModel next = getBMNextLevel(TID);
		return next == null ? 0 : next.BuildCost;
	}

	public int getUpgradeCost2() { return 0; }

	public int getTotalUpgradeInSec()
	{
		TrapModel next = getBMNextLevel(TID);
		// Calls the next row's own getBuildTimeInSec, so that row's hour, minute and second fields
		// are used, not this row's.
		return next == null ? 0 : next.getBuildTimeInSec();
	}

	public int getTotalUpgradeInSec(int level)
	{
		TrapModel model = getByTID(TID, level);
		return model == null ? 0 : model.getBuildTimeInSec();
	}

	/// <summary>
	/// Returns this row's XP, whereas SpellModel takes its XP from the next level's row.
	/// </summary>
	public int getConstructionXP() { return ConstructionXP; }
	public ICommonModel getNextLevel() { return getBMNextLevel(TID); }
	public ICommonModel getLastLevel() { return getBMLastLevel(TID); }
	public ICommonModel getCMLevel(int level) { return getByTID(TID, level); }

	public EResource getResourceProduced() { return EResource.SIZE; }
	public int getResourcePerHour() { return 0; }
	public int getHousingSpace() { return 0; }
	public int getMaxRange() { return 0; }
	public int getMinRange() { return 0; }
	public Point getBlockSize() { return new Point(Width, Height); }
	public Point getTotalSize() { return new Point(Width, Height); }
	public float getDuration() { return 0f; }

	public string getExportName() { return ExportName; }
	public string getExportNameBase() { return ExportNameBase; }
	public string getExportNameDestroyed() { return ExportName; }
	public Sprite getUISprite() { return SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(IconExportName); }
	public Sprite getUIBigSprite() { return SpriteCache<GarnoVikSpriteCache>.Instance.spriteByName(BigPicture, ExportNameBase); }
	#endregion

	#region ICommonEffectModel
	/// <summary>
	/// Traps have no hit effect; only pick-up and placing effects come from the row.
	/// </summary>
	public string getHitEffect() { return string.Empty; }
	public string getPickUpEffect() { return PickUpEffect; }
	public string getPlacingEffect() { return PlacingEffect; }
	#endregion
}
