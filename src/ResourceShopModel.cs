/*
 * Prices a gem-bought resource pack against the main player's current storage. getAmount computes
 * what the pack would add right now, and getCost turns that amount into gems through GlobalsModel,
 * so both change as the player's stores fill. The ICommonModel members let shop code treat the
 * pack like other models, mostly with fixed zero or default values.
 */
using System;
using UnityEngine;

/// <summary>
/// A resource pack of the shop, bought with gems: it fills PercentOfStorage percent of the
/// storage of the resource named by TID (TID_GOLD, TID_FOOD, TID_STONES), at most up to full.
/// </summary>
[Serializable]
public class ResourceShopModel : BaseModel<ResourceShopModel>, ICommonModel
{
	public string Name;
	public TID TID;
	public string NameTID;
	public int PercentOfStorage;
	public string IconExportName;
	public string ExportNameBase;

	public EResource getResource()
	{
		return ResourceManager.TIDToEResource(TID);
	}

	/// <summary>
	/// The amount the pack gives the main player now.
	/// </summary>
	public int getAmount()
	{
		// Reads the live main player's resources, so the result holds only for the moment it is
		// computed.
		ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		long max = resources.getMaxValue(getResource());
		long free = max - resources.getCurrentValue(getResource());
		// Example: max 10000, current 9000 and PercentOfStorage 25 give 10000*25/100 = 2500
		// against 1000 free, so 1000. The multiply runs in long before the divide. Max clamps a
		// negative free amount, when current exceeds max, to 0.
		return (int)Math.Max(0, Math.Min(max * PercentOfStorage / 100, free));
	}

	#region ICommonModel
	public string getName() { return Name; }
	public string getNameTID() { return NameTID; }
	public TID getTID() { return TID; }
	public TID getTIDType() { return TID.TID_NONE; }
	public string getDescription() { return TextModel.findByNameAndReplaceLbs(NameTID); }
	public int getLevel() { return Level; }
	public int getTHLevel() { return 0; }
	public int getResearchLevelReq() { return 0; }
	public EResource getResourceCost() { return EResource.GEMS; }
	public EResource getResourceCost2() { return EResource.SIZE; }
	public string getResourceCostStr() { return "Gems"; }
	/// <summary>
	/// The price follows getAmount, so a pack gets cheaper as storage fills; the second argument is
	/// true only for stones.
	/// </summary>
	public int getCost() { return GlobalsModel.getGemsForResource(getAmount(), getResource() == EResource.STONES); }
	public int getCost2() { return 0; }
	public int getUpgradeCost() { return 0; }
	public int getUpgradeCost2() { return 0; }
	public int getTotalUpgradeInSec() { return 0; }
	public int getTotalUpgradeInSec(int level) { return 0; }
	public int getConstructionXP() { return 0; }
	public ICommonModel getNextLevel() { return null; }
	/// <summary>
	/// There is no next level, and the pack reports itself as its own last level.
	/// </summary>
	public ICommonModel getLastLevel() { return this; }
	public ICommonModel getCMLevel(int level) { return getByTID(TID, level); }
	public EResource getResourceProduced() { return getResource(); }
	public int getResourcePerHour() { return 0; }
	public int getHousingSpace() { return 0; }
	public int getMaxRange() { return 0; }
	public int getMinRange() { return 0; }
	public Point getBlockSize() { return new Point(1, 1); }
	public Point getTotalSize() { return new Point(1, 1); }
	public float getDuration() { return 0f; }
	public string getExportName() { return IconExportName; }
	public string getExportNameBase() { return ExportNameBase; }
	public string getExportNameDestroyed() { return IconExportName; }
	public Sprite getUISprite() { return SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(IconExportName); }
	public Sprite getUIBigSprite() { return getUISprite(); }
	#endregion
}
