using System;

/// <summary>
/// Map obstacle row; Width and Height are footprint size.
/// </summary>
[System.Serializable]
public class ObstacleModel : BaseModel<ObstacleModel>
{

    /// <summary>The name of the model as written in Excel</summary>
    public string		    Name;

    /// <summary>The TID of the model in the spreadsheet</summary>
    public TID			    TID;

    /// <summary>The swf being used by this model</summary>
    public string		    SWF;

    /// <summary>The name of the Export of this model</summary>
    public string		    ExportName;

    /// <summary>The alternative export name of the model</summary>
    public string		    ExportNameBase;

    /// <summary>
    /// Variant export name used for NPC bases, beside ExportNameBase.
    /// </summary>
    public string		    ExportNameBaseNpc;

    /// <summary>Time in seconds to clear this obstacle</summary>
    public int			    ClearTimeSeconds;

    /// <summary>Obstacle width</summary>
    public int			    Width;

    /// <summary>Obstacle height</summary>
    public int			    Height;

    /// <summary>The resource used to buy this obstacle. ex: gold</summary>
    public string		    Resource;

    /// <summary>True if the unit can go throught the obstacle</summary>
    public bool			    Passable;


    /// <summary>The resource used to clear the obstacle</summary>
    public string		    ClearResource;

    /// <summary>Ammount for destroying the obstacle</summary>
    public int			    ClearCost;

    /// <summary>The resource given after the obstacle is cleared</summary>
    public string		    LootResource;

    /// <summary>Amount of resource given</summary>
    public int			    LootCount;

    /// <summary>Effect shown while clearing the obstacle</summary>
    public string		    ClearEffect;

    /// <summary>Effect shown when picking up the obstacle</summary>
    public string		    PickUpEffect;

    /// <summary>Weight used when respawning the obstacle</summary>
    public int			    RespawnWeight;

    /// <summary>
    /// Parameterless constructor, kept for creating rows from the sheet.
    /// </summary>
    public ObstacleModel()
    {
    }
}
