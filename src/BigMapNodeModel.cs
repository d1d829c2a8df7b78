using System;

/// <summary>
/// One level of a node of the big map. NodeType says what it is: "PVP" (a player's town), "PVE"
/// (an NPC base to attack), "QuestGuy", "Env" (scenery), "Flag" or "MoveBase".
/// </summary>
[Serializable]
public class BigMapNodeModel : BaseModel<BigMapNodeModel>
{
	public const string TYPE_PVP = "PVP";
	public const string TYPE_PVE = "PVE";
	public const string TYPE_QUEST_GUY = "QuestGuy";
	public const string TYPE_ENV = "Env";

	public string Name;
	public TID TID;
	public string NameTID;
	public string NodeType;
	public bool IsGenericNode;
	public bool Interactuable;
	public bool CanCapture;
	public int GoldCaptureH;
	public int FoodCaptureH;
	public bool ShowName;
	public bool ShowLevel;
	public bool UsePlayerName;
	public string ExportName;
	public string DestroyedExportName;
	public string ExportNameBase;

	public bool isPVE() { return NodeType == TYPE_PVE; }
	public bool isPVP() { return NodeType == TYPE_PVP; }
	public bool isQuestGuy() { return NodeType == TYPE_QUEST_GUY; }
	public bool isEnv() { return NodeType == TYPE_ENV; }

	/// <summary>
	/// Whether a player (or node) of this type is an NPC base.
	/// </summary>
	public static bool isPVE(TID type)
	{
		BigMapNodeModel model = getByTID(type);
		return model != null && model.isPVE();
	}
}
