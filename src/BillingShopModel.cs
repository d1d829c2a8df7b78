using System;

/// <summary>
/// A gem pack of the store; Name is the store's product id. A row with a SpecialItem is an offer
/// that also grants that item (a "Builder") and shows only while checkIfShowOffer allows it.
/// </summary>
[Serializable]
public class BillingShopModel : BaseModel<BillingShopModel>
{
	public const string SPECIAL_BUILDER = "Builder";

	public string Name;
	public TID TID;
	public string NameTID;
	public int Diamonds;
	public float USD;
	public string SpecialItem;
	public string IconExportName;

	/// <summary>
	/// The builder offer shows while the main player has fewer builders than MAX_BUILDERS. The TID
	/// names the offer row asking (TID_NONE: any builder offer); all builder rows follow the same
	/// rule.
	/// </summary>
	public static bool checkIfShowOffer(string specialItem, TID tid)
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		if (player == null || specialItem != SPECIAL_BUILDER)
			return false;
		return player.getResourceM().getMaxValue(EResource.BUILDER) < GlobalsModel.FindByName(GlobalsModel.MAX_BUILDERS).NumberValue;
	}
}
