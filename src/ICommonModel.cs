using UnityEngine;

/// <summary>
/// What the dialogs, the shop and the village need from any level row of a thing the player owns
/// (building, trap, unit, spell, research...).
/// </summary>
public interface ICommonModel
{
	string getName();
	string getNameTID();
	TID getTID();
	/// <summary>Research kind (TID_RESEARCH_TYPE_*); TID_NONE for what is not researched.</summary>
	TID getTIDType();
	string getDescription();
	int getLevel();
	/// <summary>Level the town hall (for research: the research lab) needs for this level.</summary>
	int getTHLevel();
	int getResearchLevelReq();

	EResource getResourceCost();
	EResource getResourceCost2();
	string getResourceCostStr();
	int getCost();
	int getCost2();
	/// <summary>Cost of the next level; 0 at the last level.</summary>
	int getUpgradeCost();
	int getUpgradeCost2();
	int getTotalUpgradeInSec();
	int getTotalUpgradeInSec(int level);
	int getConstructionXP();
	ICommonModel getNextLevel();
	ICommonModel getLastLevel();
	ICommonModel getCMLevel(int level);

	EResource getResourceProduced();
	int getResourcePerHour();
	int getHousingSpace();
	int getMaxRange();
	int getMinRange();
	/// <summary>Cells that block movement.</summary>
	Point getBlockSize();
	/// <summary>Cells the entity covers.</summary>
	Point getTotalSize();
	float getDuration();

	string getExportName();
	string getExportNameBase();
	string getExportNameDestroyed();
	Sprite getUISprite();
	Sprite getUIBigSprite();
}
