/*
 * A data row that answers ICommonModel with its clearing data. The cost is RemoveCost of the
 * RemoveResource, the time is RemoveTimeS at any level, the XP is RemoveXP, and the size is Width
 * by Height. It has a single level, no upgrade costs, no production and no range. Of the effects,
 * only the pick-up effect is set; hit and placing effects are empty. isBig and isSmall split
 * obstacles by their cell area.
 */
using System;
using UnityEngine;

/// <summary>
/// Trees, rocks and water of the village and battle maps. Obstacles the player can clear cost
/// RemoveCost of RemoveResource; TownHallLevel is the town hall level clearing needs.
/// </summary>
[Serializable]
public class EnvironmentModel : BaseModel<EnvironmentModel>, ICommonModel, ICommonEffectModel
{
	/// <summary>
	/// More map cells than one hierarchical cell (4 x 4) makes an obstacle big.
	/// </summary>
	private const int SMALL_MAX_CELLS = 16;

	public string Name;
	public TID TID;
	public string NameTID;
	public string InfoTID;
	public int Width;
	public int Height;
	public bool Passable;
	public bool DynamicBlocking;
	public bool Interactuable;
	public int TownHallLevel;
	public string RemoveResource;
	public int RemoveCost;
	public int RemoveTimeS;
	public int RemoveXP;
	public string ExportName;
	public string ExportNameBase;
	public string IconExportName;
	public string PickUpEffect;

	public bool isBig()
	{
		// A 4x4 obstacle has 16 cells and counts as small; 5x4 has 20 cells and counts as big; 2x2
		// is small.
		return Width * Height > SMALL_MAX_CELLS;
	}

	public bool isSmall()
	{
		return !isBig();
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

	/// <summary>
	/// The text is upper-cased before parsing, so "gold" becomes EResource.GOLD; getResourceCostStr
	/// returns the text as written.
	/// </summary>
	public EResource getResourceCost() { return RemoveResource.ToUpper().parseEnum<EResource>(); }
	public EResource getResourceCost2() { return EResource.SIZE; }
	public string getResourceCostStr() { return RemoveResource; }
	public int getCost() { return RemoveCost; }
	public int getCost2() { return 0; }
	public int getUpgradeCost() { return 0; }
	public int getUpgradeCost2() { return 0; }
	public int getTotalUpgradeInSec() { return RemoveTimeS; }
	/// <summary>
	/// The level is ignored: clearing takes the same time at any level.
	/// </summary>
	public int getTotalUpgradeInSec(int level) { return RemoveTimeS; }
	public int getConstructionXP() { return RemoveXP; }
	public ICommonModel getNextLevel() { return null; }
	public ICommonModel getLastLevel() { return this; }
	/// <summary>
	/// Looks the same TID up again at the requested level.
	/// </summary>
	public ICommonModel getCMLevel(int level) { return getByTID(TID, level); }

	public EResource getResourceProduced() { return EResource.SIZE; }
	public int getResourcePerHour() { return 0; }
	public int getHousingSpace() { return 0; }
	public int getMaxRange() { return 0; }
	public int getMinRange() { return 0; }
	public Point getBlockSize() { return new Point(Width, Height); }
	/// <summary>
	/// Block size and total size are both Width by Height.
	/// </summary>
	public Point getTotalSize() { return new Point(Width, Height); }
	public float getDuration() { return 0f; }

	public string getExportName() { return ExportName; }
	public string getExportNameBase() { return ExportNameBase; }
	public string getExportNameDestroyed() { return ExportName; }
	/// <summary>
	/// The small icon comes from the GUI sprites by IconExportName, while the big picture uses the
	/// map sprite.
	/// </summary>
	public Sprite getUISprite() { return SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(IconExportName); }
	public Sprite getUIBigSprite() { return SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(ExportName, ExportNameBase); }
	#endregion

	#region ICommonEffectModel
	public string getHitEffect() { return string.Empty; }
	/// <summary>
	/// The only effect this model supplies; the other two are empty strings.
	/// </summary>
	public string getPickUpEffect() { return PickUpEffect; }
	public string getPlacingEffect() { return string.Empty; }
	#endregion
}
