/*
 * Describes one level of a unit as a serializable BaseModel record and exposes it through
 * ICommonModel, ICommonEffectModel and IUnitTransform. Most getters return a field directly. The
 * upgrade getters read the model from getNextLevel and return 0 once getLevel equals getLevelCount
 * for the TID. Effect names are read from the level-1 model of the same TID, and OnLoadComplete
 * adds five hand-built level-1 units to the Name cache.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitModel : BaseModel<UnitModel>, ICommonEffectModel, ICommonModel, IUnitTransform
{
	/// <summary>
	/// These are the string values that UnitType is compared against, and the comparison is
	/// case-sensitive.
	/// </summary>
	public class UnitTypeStr
	{
		public const string Attack  = "Attack";
		public const string Defense = "Defense";
		public const string Monster = "Monster";		
		public const string Spell   = "Spell";
	}

    /// <summary>
    /// Acts as a wildcard in isPreferedTarget: a unit with this value prefers every target.
    /// </summary>
    public const string PREFERED_TARGET_BUILDING = "Building";

    public string Name;
    public TID TID;

    public string CharacterNameTID;
    public string InfoTID;

    public string SWF;
    /// <summary>
    /// Checked by showInResearchLab against the UnitTypeStr values.
    /// </summary>
    public string UnitType;

    public int HousingSpace;
    public int BuildingUnlockLevel;     // Building that spawns that unit  needs to be at least this level
    public int ResearchLabLevel;
    public float Speed;
    public int Hitpoints;

    public int TrainingTime;
    public string TrainingResource; // train if you have RESOURCE
    public int TrainingCost;

    //Upgrade description
    public int UpgradeTimeH;
    /// <summary>
    /// getResourceCost upper-cases this value and parses it into EResource, while
    /// getResourceCostStr returns it as stored.
    /// </summary>
    public string UpgradeResource;
    public int UpgradeCost;
    /// <summary>
    /// Parsed the same way by getResourceCost2.
    /// </summary>
    public string UpgradeResource2;
    public int UpgradeCost2;

    public string ExportNameBaseTarget;

    /// <summary>
    /// The model one level below returns this as its construction XP.
    /// </summary>
    public int UpgradeExp;
    public int AggroRange;
    public int CorpseAggroRange;
    public int FriendAggroRange;
    public int AttackRange;
    public float AttackSpeed;
	public int Damage;
    public int DamageRadius;
    public bool SelfAsAoeCenter;
    public string MeleeCombatRange;
    public int PreferedTargetDamageMod;

    // Animations and bitmaps shared attributes
    public string ExportNameBase;
    /// <summary>
    /// Used by getExportNameBase, and through it by getUISprite, in place of ExportNameBase.
    /// </summary>
    public string IconExportName;
    /// <summary>
    /// getUIBigSprite looks this up together with ExportNameBase.
    /// </summary>
    public string BigPicture;

    public string Projectile;
    public string Projectile2;
    public int Projectile2Damage;
    public int Projectile2MaxShots;
    public float Projectile2LoadAmmoSec;

    public string PreferedTargetBuildingClass;

    //Effects
    public string DeployEffect;
    public string AttackEffect;
    public string HitEffect;
    public string PossessedEffect;
    public bool IsFlying;
    public bool AirTargets;
    public bool GroundTargets;
    public bool DeadTargets;
    public int AttackCount;
    public string DieEffect;

    //Collision
    public int Width;
    public int Height;

    public float Red;
    public float Green;
    public float Blue;

    public int MapRepresentation;
    public bool CanDonate;
    public string DeadBody;
    public string ReviveUnit;
    public int ReviveUnitLevel;
    public int ReviveCount;

    public bool CanSeeThroughWall;
    public float HealDuration;
    public float HealTriggerPerSec;
    public bool DetectsWhileAttack;

    public int HealDamageDoneInc;
    public float PossesDuration;
    public bool AttackerOnlyTargetBuilding;
    public bool SkippedByMineController;

    public bool ImMineController;
    public float EffectDuration;
    public int MovementIncPC;
    public bool JumpWalls;
    public int ExtraManaPerHit;

    public string PreAttackEffect;
    /// <summary>
    /// Compared by isPreferedTarget and must be set, since Equals is called on it.
    /// </summary>
    public string PreferedTargetBuildingClassDamage;
    public float PoisonInterval;

    /// <summary>
    /// Adds five hand-built level-1 models (Worker, Villager, Scout, Donkey, Flag Carrier), each
    /// stored under its Name as a one-element array, so a lookup by one of those names finds a
    /// single level.
    /// </summary>
    public static void OnLoadComplete()
    {
        UnitModel unitM1 = new UnitModel();
        unitM1.Name = "Worker";
        unitM1.Level = 1;
        unitM1.TID = TID.TID_WORKER;
        unitM1.ExportNameBase = "units_projectiles_carts";
        unitM1.ExportNameBaseTarget = "units_projectiles_carts";
        unitM1.UnitType = string.Empty;
        unitM1.Red = 1.0f;
        unitM1.Width = 1;
        unitM1.Height = 1;

        unitM1.Green = 0.0f;
        unitM1.Blue = 1.0f;

        unitM1.Speed = 1.0f;
        unitM1.MeleeCombatRange = string.Empty;

        unitM1.MapRepresentation = 1;
        // Fields not set here keep their defaults; for example, Villager gets no Speed or Width.
        cacheSeqLevels["Name"].Add(unitM1.Name, new UnitModel[] { unitM1 });

        UnitModel unitM2 = new UnitModel();
        unitM2.Name = "Villager";
        unitM2.UnitType = string.Empty;
        unitM2.Level = 1;
        unitM2.TID = TID.TID_VILLAGER;
        unitM2.MeleeCombatRange = string.Empty;
        unitM2.ExportNameBase = "units_projectiles_carts";
        cacheSeqLevels["Name"].Add(unitM2.Name, new UnitModel[] { unitM2 });

        UnitModel unitM3 = new UnitModel();
        unitM3.Name = "Scout";
        unitM3.UnitType = string.Empty;
        unitM3.TID = TID.TID_SCOUTER;
        unitM3.ExportNameBase = "units_projectiles_carts";
        unitM3.MapRepresentation = 1;
        unitM3.Level = 1;
        unitM3.MeleeCombatRange = string.Empty;
        cacheSeqLevels["Name"].Add(unitM3.Name, new UnitModel[] { unitM3 });

        UnitModel unitM4 = new UnitModel();
        unitM4.Name = "Donkey";
        unitM4.UnitType = string.Empty;
        unitM4.TID = TID.TID_DONKEY;
        unitM4.ExportNameBase = "units_projectiles_carts";
        unitM4.ExportNameBaseTarget = "units_projectiles_carts";
        unitM4.MapRepresentation = 1;
        unitM4.Level = 1;
        unitM4.MeleeCombatRange = string.Empty;
        cacheSeqLevels["Name"].Add(unitM4.Name, new UnitModel[] { unitM4 });

        UnitModel unitM5 = new UnitModel();
        unitM5.Name = "Flag Carrier";
        unitM5.Level = 1;
        unitM5.TID = TID.TID_FLAG_CARRIER;
        unitM5.ExportNameBase = "units_projectiles_carts";
        unitM5.ExportNameBaseTarget = "units_projectiles_carts";
        unitM5.UnitType = string.Empty;
        unitM5.Red = 1.0f;
        unitM5.Width = 1;
        unitM5.Height = 1;
        unitM5.Green = 0.0f;
        unitM5.Blue = 1.0f;
        unitM5.Speed = 1.0f;
        unitM5.MeleeCombatRange = string.Empty;

        unitM5.MapRepresentation = 1;
        cacheSeqLevels["Name"].Add(unitM5.Name, new UnitModel[] { unitM5 });
    }

    public bool isPreferedTarget(string targetName)
    {
        // With Building set, any targetName returns true; with Wall set, only a targetName of Wall
        // does.
        return PreferedTargetBuildingClassDamage.Equals(PREFERED_TARGET_BUILDING)
            || targetName.Equals(PreferedTargetBuildingClassDamage);
    }

    public bool showInResearchLab()
    {
        // Monster or Spell return false, as does an empty or null UnitType.
        return  !string.IsNullOrEmpty(this.UnitType) &&
               (this.UnitType.Equals(UnitTypeStr.Attack) || this.UnitType.Equals(UnitTypeStr.Defense));
    }

	#region ICommonModel implementation
	//---------------------------------------------------------------------
	public string getName(){return Name;}
	public TID getTID ()
	{
		return this.TID;
	}

	public string getDescription ()
	{
		return TextModel.findByNameAndReplaceLbs(InfoTID);
	}

	public int getLevel ()
	{
		return Level;
	}

	public int getTHLevel ()
	{
		// getTHLevel returns the research lab level required for the next level.
		return getResearchLevelReq();
	}

	public  EResource     getResourceCost ()
	{
		// UpgradeResource must be set, since ToUpper is called on it.
		return ParseUtils.parseEnum<EResource>(this.UpgradeResource.ToUpper(),"");
	}

	public  EResource     getResourceCost2 ()
	{
		return ParseUtils.parseEnum<EResource>(this.UpgradeResource2.ToUpper(),"");
	}

	public  string     getResourceCostStr ()
	{
		return this.UpgradeResource;
	}

	public EResource getResourceProduced ()
	{
		throw new NotImplementedException ();
	}

	public EResource getManaResource()
	{
		throw new System.NotImplementedException();
	}

	public string getBuildResource ()
	{
		throw new NotImplementedException ();
	}

	public string getBuildResource2 ()
	{
		throw new NotImplementedException ();
	}

	public int getResourcePerHour ()
	{
		throw new NotImplementedException ();
	}
	public int getCost ()
	{
		return this.UpgradeCost;
	}

	public int getCost2 ()
	{
		return this.UpgradeCost2;
	}

	public int     	   getUpgradeCost   ()
	{
		// If getLevelCount gives 5, a level-3 model returns getNextLevel's UpgradeCost and a
		// level-5 model returns 0.
		if (getLevel () != 
            getLevelCount(getTID()))
            return getNextLevel().getCost();
		else return 0;
	}

	public int     	   getUpgradeCost2 ()
	{
		if (getLevel() !=  getLevelCount(getTID()))
			return getNextLevel().getCost2();
		else return 0;
	}

	public int getHitPoints ()
	{
		return this.Hitpoints;
	}

	public int getHousingSpace ()
	{
		return this.HousingSpace;
	}

	public string getExportNameBase ()
	{
		// Returns IconExportName, so UI sprites use the icon name rather than ExportNameBase.
		return this.IconExportName;
	}

	public string getExportName ()
	{
		throw new NotImplementedException ();
	}

	public Point getBlockSize ()
	{
		throw new NotImplementedException ();
	}

	public Point getTotalSize ()
	{
		throw new NotImplementedException ();
	}

	public int     	   getTotalUpgradeInSec ()
	{
		// Hours become seconds: an UpgradeTimeH of 2 on the next level gives 7200.
		if (getLevel() != getLevelCount(getTID()))
		    return ((UnitModel) getNextLevel()).UpgradeTimeH * 3600;
		else 
            return 0;
	}

	public int     	   getTotalUpgradeInSec (int level)
	{
		// Reads the model stored for level - 1 and asks it, so the time comes from that model's
		// getNextLevel; passing 4 queries the level-3 model.
		return  BaseModel<UnitModel>.getByTID(getTID(), level - 1).getTotalUpgradeInSec();
	}

	public int getTotalRemoveInSec ()
	{
		throw new NotImplementedException ();
	}

	public int getConstructionXP ()
	{
		// Follows the same last-level rule as getUpgradeCost and returns the next level's
		// UpgradeExp.
		if (getLevel() !=  getLevelCount(getTID()))
			return ((UnitModel) getNextLevel()).UpgradeExp;
		else return 0;
	}

	public ICommonModel getNextLevel ()
	{
		return getBMNextLevel(this.TID);
	}

	public ICommonModel getLastLevel ()
	{
		return getBMLastLevel(this.TID);
	}

	public int getMinRange ()
	{
		throw new NotImplementedException ();
	}

	public int getMaxRange ()
	{
		return this.AttackRange;
	}

	public bool isPassable ()
	{
		throw new NotImplementedException ();
	}

	public string getExportNameDestroyed ()
	{
		throw new NotImplementedException ();
	}

	public float getDamage()
	{
		// Damage is stored as an int and widened to float.
		return (float) this.Damage;
	}

	public float getDuration ()
	{
		throw new NotImplementedException ();
	}

	public Sprite getUISprite ()
	{
		return SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite (getExportNameBase ());
	}

	public float getAttackSpeed()
	{
		return AttackSpeed;
	}
		
	public Sprite getUIBigSprite ()
	{
        // BigPicture names the sprite, and ExportNameBase is passed alongside it to the cache
        // lookup.
        Sprite ret = SpriteCache<GarnoVikSpriteCache>.Instance.spriteByName(this.BigPicture, this.ExportNameBase);
        return ret;
	}

    public string getAttackEffect()
    {
        //This should return the level one one, but the attack should be always the same for all levels
        //and we should be sure to access the prefab to avoid serialization errors
        return getByTID(TID, 1).AttackEffect;
    }

    public string getHitEffect()
    {
        // Read from the level-1 model, like getAttackEffect.
        return getByTID(TID, 1).HitEffect;
    }	

    public string getDieEffect()
    {
        return getByTID(TID, 1).DieEffect;
    }

    public string getPickUpEffect ()
	{
		throw new NotImplementedException ();
	}

	public string getPlacingEffect ()
	{
		throw new NotImplementedException ();
	}

	public string getAppearEffect ()
	{
		throw new NotImplementedException ();
	}

	public string getDestroyEffect ()
	{
		throw new NotImplementedException ();
	}

	public string getTravelingEffect ()
	{
		throw new NotImplementedException ();
	}



	public string getNameTID ()
	{
		return this.CharacterNameTID;
	}

	public string getUnitName ()
	{
		return this.Name;
	}

	public int getUnitLevel ()
	{
		return this.Level;
	}

	public float getTransfDuration ()
	{
		throw new NotImplementedException ();
	}

	public int getMaxUnits ()
	{
		throw new NotImplementedException ();
	}

	public int getResearchLevelReq()
	{
		// Returns the next level's ResearchLabLevel, or 0 once the unit is at its last level.
		if (getLevel() != getLevelCount(getTID()))
			return ((UnitModel)getNextLevel()).ResearchLabLevel;
		else return 0;
	}

	public ICommonModel getCMLevel(int level)
	{
		// Returns any level of the same TID, fetched through getByTID.
		return getByTID(this.TID, level);
	}

	public TID	getTIDType()
	{
		// Every unit reports the same research type, whatever its own TID.
		return  TID.TID_RESEARCH_TYPE_UNIT;
	}

	#endregion
}
