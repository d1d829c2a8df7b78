/*
 * Classifies TID values and builds integer range codes from them. Each category check is either an
 * inclusive numeric range or an explicit list of building TIDs. getRangeCodeOf adds a range to a
 * category base, and the other range helpers split a code back into category and range using
 * hundreds and remainder arithmetic. Building class strings map to generic building TIDs through a
 * small lookup table.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TIDExtensions
{
    /// <summary>
    /// Lookup keys use the dictionary's default, case-sensitive string comparison.
    /// buildingClassToTID reads from this table.
    /// </summary>
    public static IDictionary<string, TID> buildingClassToTIDCache = new Dictionary<string, TID>()
    {
        {"Building", TID.ANY_BUILDING},
        {"Resource", TID.ANY_RESOURCE},
        {"Defense", TID.ANY_DEFENSE},
        {"Wall", TID.TID_BUILDING_WALL}
    };
    
    /// <summary>
    /// The order of checks decides the category: resource is tested before defense, and wall is
    /// tested last. Any TID that matches none of them uses TID_RANGE_ANY. The result is the base's
    /// integer value plus the range.
    /// </summary>
    public static int getRangeCodeOf(this TID tid, int range)
    {
        TID tidBase;

        if(isBuildingResource(tid))
        {
            tidBase = TID.TID_RANGE_ANY_RESOURCE;
        }
        else if(isBuildingDefense(tid))
        {
            tidBase = TID.TID_RANGE_ANY_DEFENSE;
        }
        else if(PathFinderExtensions.isTid(tid, TID.TID_BUILDING_WALL))
        {
            tidBase = TID.TID_RANGE_ANY_WALL;
        }
        else
        {
            tidBase = TID.TID_RANGE_ANY;
        }

        return (int)tidBase + range;
    }

    public static int getOverlapRangeCode(int range)
    {
        // Example: range 5 gives 205, which isOverlapRangeCode accepts because 205 / 100 * 100 is
        // 200.
        return 200 + range;
    }

    public static bool isRangeCode(int rangeCode)
    {
        // Both bounds are exclusive, so 100 and 1000 are not range codes.
        return 100 < rangeCode && rangeCode < 1000;
    }

    public static bool isOverlapRangeCode(int rangeCode)
    {
        // Integer division drops the last two digits, so every code from 200 to 299 counts as an
        // overlap code.
        return (rangeCode / 100) * 100 == 200;
    }

    public static int getRangeOfRangeCode(int rangeCodeFound)
    {
        // Takes the remainder after dividing by 100. Example: 205 gives 5. Only ranges from 0 to
        // 99 come back unchanged.
        return rangeCodeFound % 100;
    }
    
    public static TID buildingClassToTID(string buildingClass)
    {
        TID tid = TID.TID_NONE;
        // A null string, an empty string and any class missing from the table all fall back to
        // ANY_BUILDING. Example: "Wall" gives TID_BUILDING_WALL, while "Tower" gives ANY_BUILDING.
        if(string.IsNullOrEmpty(buildingClass) || !buildingClassToTIDCache.TryGetValue(buildingClass, out tid))
        {
            tid = TID.ANY_BUILDING;
        }
        return tid;
    }
    
    /*Check if tid is actually a building tid. 
     */
    public static bool isBuilding(this TID tid)
    {
        // Both bounds are inclusive, as in the other numeric category checks below.
        return (int)tid >= 9999 && (int)tid <= 19998;
    }

    /*Check if tid is actually a unit tid. 
     */
    public static bool isUnit(this TID tid)
    {
        return (int)tid >= 89999 && (int)tid <= 99998;
    }
    
    public static bool isDeadCharacter(this TID tid)
    {
        return (int)tid >= 350000 && (int)tid <= 359999;
    }
    
    /*Check if tid is actually a speel tid.
     */
    public static bool isSpellTid(this TID tid)
    {
        return (int)tid >= 29999 && (int)tid <= 39998;
    }

    public static bool isTrap(this TID tid)
    {
        return (int)tid >= 209999 && (int)tid <= 219998;
    }
    
    public static bool isEnvirorment(this TID tid)
    {
        return (int)tid >= 19999 && (int)tid <= 29998;
    }

    public static bool isBuildingResource(this TID tidFound)
    {
        // Every TID on this list, including the town hall and the army camp, uses the resource
        // range base in getRangeCodeOf.
        return tidFound == TID.TID_BUILDING_GOLD_MINE           ||
               tidFound == TID.TID_BUILDING_GOLD_STORAGE        ||
               tidFound == TID.TID_BUILDING_FOOD_COLLECTOR      ||
               tidFound == TID.TID_BUILDING_FOOD_STORAGE        ||
               tidFound == TID.TID_BUILDING_STONE_STORAGE       ||
               tidFound == TID.TID_BUILDING_TOWN_HALL           ||
               tidFound == TID.TID_BUILDING_ARMY_CAMP           ||
               tidFound == TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR ||
               tidFound == TID.TID_BUILDING_ANCIENT_GOLD_MINE      ||
               tidFound == TID.TID_BUILDING_MANA_STORAGE;
    }
    
    /// <summary>
    /// Membership here also decides, in Team.addBuilding, whether a building goes into the defense
    /// list and is cast to DefenseBuilding.
    /// </summary>
    public static bool isBuildingDefense(this TID tidFound)
    {
        return      tidFound == TID.TID_BUILDING_ANCIENT_ICE_TOWER   ||
                tidFound == TID.TID_BUILDING_ARCHER_TOWER        || tidFound == TID.TID_BUILDING_WAVE_TOWER            ||
                tidFound == TID.TID_BUILDING_BALLISTA_TOWER            || tidFound == TID.TID_BUILDING_MORTAR            ||
                tidFound == TID.TID_BUILDING_CANNON              || tidFound == TID.TID_BUILDING_PVE_DEFENSE_ARMY    || tidFound == TID.TID_BUILDING_DEFENSE_ARMY        ||
            tidFound == TID.TID_BUILDING_SUPPORT_ARMY            || tidFound == TID.TID_BUILDING_ARCHER_TOWER_TUT      ||
            tidFound == TID.TID_BUILDING_ANCIENT_DART_TOWER      || tidFound == TID.TID_BUILDING_MINI_ARCHER_TOWER      || tidFound == TID.TID_BUILDING_POISON_TOWER        ||
            tidFound == TID.TID_BUILDING_ANTI_MAGIC_TOWER        || tidFound == TID.TID_BUILDING_CHAIN_LIGHTING_TOWER   || tidFound == TID.TID_BUILDING_MANA_CHARGE_TOWER  ||
            tidFound == TID.TID_BUILDING_BOOSTER_TOWER;
    }
    
    public static bool isAnyBuildingButWall(TID tidFound)
    {
        // Excludes the wall by exact equality and then applies the numeric building range.
        return tidFound != TID.TID_BUILDING_WALL && isBuilding(tidFound);
    }
    
    public static string ToStringAsInt(this TID tid)
    {
        return ((int)tid).ToString();
    }
}
