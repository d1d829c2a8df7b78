using System;

/// <summary>
/// A treasure chest (battle loot, caravans). Collected, it becomes the inventory item
/// ItemAssociated; opened, it gives an item of ItemCategory whose quality is drawn with the
/// Prob* weights (see ChestProb).
/// </summary>
[Serializable]
public class ChestModel : BaseModel<ChestModel>
{
	public string Name;
	public TID TID;
	public string NameTID;
	public TID ItemAssociated;
	public string ItemCategory;
	public int ProbNormal;
	public int ProbRare;
	public int ProbEpic;
	public int ProbLegendary;
	public string InCardImage;
}
