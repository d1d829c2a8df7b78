/*
 * Holds one level of a misc research and serves it through ICommonModel. Rows for the same TID
 * form a level chain. Most upgrade getters check that the current level is not the last one, then
 * read the next level's row, so each value describes the step to the next level. At the last level
 * they return 0.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ResearchesMiscModel : BaseModel<ResearchesMiscModel>, ICommonModel
{
	public string		Name;
	public TID		TID;
    public string NameTID;
	public float	ShowCaseInfo;
	public int			ResearchLabLevel;
	public float		TimeMultiplier;
    public string UpgradeResource;
    public int		UpgradeCost;
    public string UpgradeResource2;
    public int		UpgradeCost2;
	public int		UpgradeExp;
	public int		UpgradeTimeH;
	public string		IconSWF;
	public string		IconExportName;


    #region ICommonModel implementation
    public string getName()
    {
        return Name;
    }

    public string getNameTID()
    {
        return NameTID;
    }

    public TID getTID()
    {
        return TID;
    }

    /// <summary>
    /// Throws NotImplementedException when called.
    /// </summary>
    public string getDescription()
    {
        throw new NotImplementedException();
    }

    public int getLevel()
    {
        return Level;
    }

    /// <summary>
    /// Reports the research-lab level that the next level needs, through getResearchLevelReq.
    /// </summary>
    public int getTHLevel()
    {
        return getResearchLevelReq();
    }

    /// <summary>
    /// Reads UpgradeResource from the first level of this TID, not from this row. The value is
    /// upper-cased and parsed into EResource, falling back to FOOD when it does not parse.
    /// </summary>
    public EResource getResourceCost()
    {
        return ParseUtils.parseEnum(getBMFirstLevel(TID).UpgradeResource.ToUpper(), EResource.FOOD);
    }

    /// <summary>
    /// Works like getResourceCost, but for the second resource column.
    /// </summary>
    public EResource getResourceCost2()
    {
        return ParseUtils.parseEnum(getBMFirstLevel(TID).UpgradeResource2.ToUpper(), EResource.FOOD);
    }

    /// <summary>
    /// Unlike getResourceCost, this returns the raw text of this row's own column.
    /// </summary>
    public string getResourceCostStr()
    {
        return UpgradeResource;
    }

    public EResource getResourceProduced()
    {
        throw new NotImplementedException();
    }

    public EResource getManaResource()
    {
        throw new NotImplementedException();
    }

    public string getBuildResource()
    {
        throw new NotImplementedException();
    }

    public string getBuildResource2()
    {
        throw new NotImplementedException();
    }

    public int getResourcePerHour()
    {
        throw new NotImplementedException();
    }

    public int getCost()
    {
        return UpgradeCost;
    }

    public int getCost2()
    {
        return UpgradeCost2;
    }

    /// <summary>
    /// Compares the current level with the level count of this TID to detect the top level. Below
    /// the top, it returns the next row's UpgradeCost; at the top, it returns 0.
    /// </summary>
    public int getUpgradeCost()
    {
        if (getLevel() != getLevelCount(getTID()))
        {
            return getNextLevel().getCost();
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Same rule as getUpgradeCost, applied to UpgradeCost2.
    /// </summary>
    public int getUpgradeCost2()
    {
        if (getLevel() != getLevelCount(getTID()))
        {
            return getNextLevel().getCost2();
        }
        else
        {
            return 0;
        }
    }

    public int getHitPoints()
    {
        throw new NotImplementedException();
    }

    public int getHousingSpace()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Returns the icon export name, which getUISprite passes as the second argument to the sprite
    /// cache.
    /// </summary>
    public string getExportNameBase()
    {
        return IconExportName;
    }

    /// <summary>
    /// Returns the icon SWF, which the sprite lookups pass as the first argument.
    /// </summary>
    public string getExportName()
    {
        return IconSWF;
    }

    public string getExportNameDestroyed()
    {
        throw new NotImplementedException();
    }

    public Point getBlockSize()
    {
        throw new NotImplementedException();
    }

    public Point getTotalSize()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Converts the next level's UpgradeTimeH to seconds; for example, 2 hours gives 2 × 60 × 60 =
    /// 7200. At the top level it returns 0.
    /// </summary>
    public int getTotalUpgradeInSec()
    {
        if (getLevel() != getLevelCount(getTID()))
        {
            return (getNextLevel() as ResearchesMiscModel).UpgradeTimeH * 60 * 60;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Takes the row that getByTID returns for level - 1 and asks it for its time to the next
    /// level.
    /// </summary>
    public int getTotalUpgradeInSec(int level)
    {
        return getByTID(getTID(), level - 1).getTotalUpgradeInSec();
    }

    public int getTotalRemoveInSec()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Returns the next level's UpgradeExp, or 0 at the top level.
    /// </summary>
    public int getConstructionXP()
    {
        if (getLevel() != getLevelCount(getTID()))
        {
            return (getNextLevel() as ResearchesMiscModel).UpgradeExp;
        }
        else
        {
            return 0;
        }
    }

    public ICommonModel getNextLevel()
    {
        return getBMNextLevel(TID);
    }

    public ICommonModel getLastLevel()
    {
        return getBMLastLevel(TID);
    }

    public int getMinRange()
    {
        throw new NotImplementedException();
    }

    public int getMaxRange()
    {
        throw new NotImplementedException();
    }

    public bool isPassable()
    {
        throw new NotImplementedException();
    }

    public float getAttackSpeed()
    {
        throw new NotImplementedException();
    }

    public float getDamage()
    {
        throw new NotImplementedException();
    }

    public float getDuration()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The big and small sprites use the same SWF and export lookup.
    /// </summary>
    public Sprite getUIBigSprite()
    {
        return GarnoVikSpriteCache.Instance.spriteFrameByName(IconSWF, IconExportName);
    }

    public Sprite getUISprite()
    {
        return GarnoVikSpriteCache.Instance.spriteFrameByName(IconSWF, IconExportName);
    }

    /// <summary>
    /// Returns the next level's ResearchLabLevel, or 0 at the top level.
    /// </summary>
    public int getResearchLevelReq()
    {
        if (getLevel() != getLevelCount(getTID()))
        {
            return (getNextLevel() as ResearchesMiscModel).ResearchLabLevel;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Passes level to getByTID directly, unlike the level overload of getTotalUpgradeInSec.
    /// </summary>
    public ICommonModel getCMLevel(int level)
    {
        return getByTID(getTID(), level);
    }

    /// <summary>
    /// Always returns TID_RESEARCH_TYPE_MISC, whatever the row's own TID is.
    /// </summary>
    public TID getTIDType()
    {
        return TID.TID_RESEARCH_TYPE_MISC;
    }

	#endregion
}
