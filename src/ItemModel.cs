using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Row for an inventory item; rarity string constants match the quality values passed to
/// colorByQuality.
/// </summary>
[System.Serializable]
public class ItemModel : BaseModel<ItemModel>
{
    public const string NORMAL = "Normal";
    public const string RARE = "Rare";
    public const string EPIC = "Epic";
    public const string LEGENDARY = "Legendary";

    /// <summary>Item's name in the database.</summary>
    public string Name;

    /// <summary>Item's TID.</summary>
    public TID TID;

    /// <summary>Item's name TID.</summary>
    public string ItemName;

    /// <summary>Item's description TID.</summary>
    public string ItemDescription;

    /// <summary>Behavior enum.</summary>
    public string Behavior;

    /// <summary>SWF file where the card art is stored.</summary>
    public string CardTypeImage;

    /// <summary>Name of exportation in CardTypeImage SWF.</summary>
    public string InCardImage;

    /// <summary>Category of the item.</summary>
    public string ItemCategory;

    /// <summary>
    /// Tuning values read from the sheet; none are read in this file.
    /// </summary>
    public int CategoryCost;

    public string Type;

    public bool Valid;

    // true if this item has more infomration to show on the card
    public bool HasInfo;

    // if this item summon a unit.. sets the unit name and level.
    public string SummonUnit;
    public int UnitLevel;
    public int UnitCount;

    // same as above, but with the building
    public string SummonTower;
    public int TowerLevel;
    public int TowerDurationH;

    // buff
    public string ActivateBuff;

    // pa buffs------
    public int BuffValuePercentage;
    public int BuffDurationH;

    public int	PlayerLevelRequired;

    /// <summary>
    /// Se eh um chest, fala se nele contem outros itens. 
    /// </summary>
    public bool ContainsItem;

    /// <summary>
    /// Not read anywhere in this file.
    /// </summary>
    private static Dictionary<string, int> re;

    /// <summary>
    /// Item null constructor.
    /// </summary>
    public ItemModel()
    {
    }

    /// <summary>
    /// Gets the item name with localization applied.
    /// Ps: localizacao aplicada.
    /// </summary>
    /// <returns>Name with localization.</returns>
    public string getName()
    {
        return TextModel.findByNameAndReplaceLbs(ItemName);
    }

    /// <summary>
    /// Gets the item description with localization applied.
    /// Ps: localizacao aplicada.
    /// </summary>
    /// <returns>The description with localization.</returns>
    public string getDescription()
    {
        string description = string.Empty;
        // Only the unit description template gets placeholders filled: <count>, <current>
        // (localized unit name) and <level>.
        if (ItemDescription == TID.TID_ITEM_UNITS_DESC.ToString())
        {
            KeyValuePair<string, string> countPair = new KeyValuePair<string, string>("<count>", UnitCount.ToString());
            // Needs SummonUnit and UnitLevel to name an existing unit row.
            string unitName = TextModel.findByNameAndReplaceLbs(UnitModel.FindByName(SummonUnit, UnitLevel).getNameTID());
            KeyValuePair<string, string> currentPair = new KeyValuePair<string, string>("<current>", unitName);
            KeyValuePair<string, string> levelPair = new KeyValuePair<string, string>("<level>", UnitLevel.ToString());
            description = TextModel.findByNameAndReplaceLbs(ItemDescription, countPair, currentPair, levelPair);
        }
        else
            description = TextModel.findByNameAndReplaceLbs(ItemDescription);

        return description;
    }

    /// <summary>
    /// Gets the color of the text of the quality.
    /// </summary>
    /// <returns>The quality color.</returns>
    /// <param name="quality">Quality value.</param>
    public static Color colorByQuality(string quality)
    {
        // Unknown or null quality falls to the white default, same as Normal.
        switch(quality)
        {
        case NORMAL:
            return Color.white;
        case RARE:
            return new Color(0f, .67f, 1f);
        case EPIC:
            return new Color(0.85f, .36f, 1f);
        case LEGENDARY:
            return new Color(0.92f, 0.61f, 0.25f);
        default:
            return Color.white;
        }
    }

    /// <summary>
    /// True if item behavior is caracterized by CreateBuilding.
    /// use only if whants to know if a building generated is from this item.
    /// "This item gonna create this building?"
    /// </summary>
    public static bool isBuildingFromItem(TID tid)
    {
        // Scans every CreateBuilding item on each call, so cost grows with the item table.
        System.Collections.Generic.IList<ItemModel> allItemSpawners = ItemModel.FindAllByProperty("Behavior", "CreateBuilding");
        foreach (ItemModel maybeSpawnItem in allItemSpawners)
        {
            // Compares level 1 of the summoned building, so the match is by building type only,
            // not by TowerLevel.
            BuildingModel maybeSpawnedModel = BuildingModel.FindByName(maybeSpawnItem.SummonTower, 1);
            if (maybeSpawnedModel.TID == tid)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Por enquanto so da suporte para todo item que spawna um building ou unit..
    /// </summary>
    /// <returns>The model item spawn.</returns>
    public ICommonModel getModelItemSpawn()
    {
        // A unit wins if both SummonUnit and SummonTower are set; null when neither is.
        ICommonModel commonModel = null;
        if (!string.IsNullOrEmpty(SummonUnit))
            commonModel = UnitModel.FindByName(SummonUnit, UnitLevel);
        else if (!string.IsNullOrEmpty(SummonTower))
            commonModel = BuildingModel.FindByName(SummonTower, TowerLevel);
        return commonModel;
    }

    /// <summary>
    /// Discover if the item is caracterized by Chest
    /// </summary>
    /// <returns><c>true</c>, if its a chest, <c>false</c> otherwise.</returns>
    public bool isChestOrBox()
    {
        // Only these two TIDs count; ContainsItem plays no part here.
        return this.TID == TID.TID_ITEM_CHEST_UNITS || this.TID == TID.TID_ITEM_CHEST_BUILDINGS;
    }
}
