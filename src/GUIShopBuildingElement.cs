/// <summary>
/// A building or trap in the shop: its cost and building time, locked while the town hall is too low
/// or the maximum for the town hall level is built.
/// </summary>
public class GUIShopBuildingElement : GUIShopElement
{
	protected override void fill()
	{
		ICommonModel model = _data.getCommonModel();
		_info.text = model.getCost() + " " + model.getResourceCost() + "  " + TimeUtils.getTimeString(_data.getTimeBuilt());
	}

	protected override bool isBlocked()
	{
		Requirements requirements = Singleton<Requirements>.Instance;
		ICommonModel model = _data.getCommonModel();
		return !requirements.haveEnoughBuildingLevel(model) || !requirements.haveEnoughBuildingAmount(model);
	}
}
