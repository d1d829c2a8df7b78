/*
 * A data row that satisfies ICommonModel with fixed, neutral answers. It costs nothing, produces
 * nothing, has no upgrade time or XP, and occupies one cell. It has a single level, so there is no
 * next level and the last level is itself. getCMLevel looks the same TID up again at the level
 * asked for, and the sprites come from ExportName and ExportNameBase.
 */
using System;
using UnityEngine;

/// <summary>
/// Remains a unit leaves on the battle map (UnitModel.DeadBody names the row); some units and
/// spells raise them again.
/// </summary>
[Serializable]
public class DeadCharacterModel : BaseModel<DeadCharacterModel>, ICommonModel
{
	public string Name;
	public TID TID;
	public string NameTID;
	public string ExportName;
	public string ExportNameBase;

	#region ICommonModel
	public string getName() { return Name; }
	public string getNameTID() { return NameTID; }
	public TID getTID() { return TID; }
	/// <summary>
	/// The type TID is always TID_NONE.
	/// </summary>
	public TID getTIDType() { return TID.TID_NONE; }
	/// <summary>
	/// The description is built from NameTID, since the row has no separate info text.
	/// </summary>
	public string getDescription() { return TextModel.findByNameAndReplaceLbs(NameTID); }
	public int getLevel() { return Level; }
	public int getTHLevel() { return 0; }
	public int getResearchLevelReq() { return 0; }
	/// <summary>
	/// Returns EResource.SIZE, the same value this model uses for every cost and production
	/// resource it lacks.
	/// </summary>
	public EResource getResourceCost() { return EResource.SIZE; }
	public EResource getResourceCost2() { return EResource.SIZE; }
	public string getResourceCostStr() { return string.Empty; }
	public int getCost() { return 0; }
	public int getCost2() { return 0; }
	public int getUpgradeCost() { return 0; }
	public int getUpgradeCost2() { return 0; }
	public int getTotalUpgradeInSec() { return 0; }
	public int getTotalUpgradeInSec(int level) { return 0; }
	public int getConstructionXP() { return 0; }
	/// <summary>
	/// No next level, and the last level is the row itself, so level-walking code stops here.
	/// </summary>
	public ICommonModel getNextLevel() { return null; }
	public ICommonModel getLastLevel() { return this; }
	public ICommonModel getCMLevel(int level) { return getByTID(TID, level); }
	public EResource getResourceProduced() { return EResource.SIZE; }
	public int getResourcePerHour() { return 0; }
	public int getHousingSpace() { return 0; }
	public int getMaxRange() { return 0; }
	public int getMinRange() { return 0; }
	public Point getBlockSize() { return new Point(1, 1); }
	public Point getTotalSize() { return new Point(1, 1); }
	public float getDuration() { return 0f; }
	public string getExportName() { return ExportName; }
	public string getExportNameBase() { return ExportNameBase; }
	/// <summary>
	/// The destroyed look reuses the normal export name.
	/// </summary>
	public string getExportNameDestroyed() { return ExportName; }
	public Sprite getUISprite() { return SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(ExportName, ExportNameBase); }
	/// <summary>
	/// The big UI sprite is the same sprite as the small one.
	/// </summary>
	public Sprite getUIBigSprite() { return getUISprite(); }
	#endregion
}
