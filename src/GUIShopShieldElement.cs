/// <summary>
/// A shield bought with gems: how long it protects and what it costs.
/// </summary>
public class GUIShopShieldElement : GUIShopElement
{
	protected override void fill()
	{
		_info.text = TimeUtils.getTimeString(_data.getTimeBuilt()) + "  " + _data.getCommonModel().getCost() + " " + _data.getCommonModel().getResourceCost();
	}
}
