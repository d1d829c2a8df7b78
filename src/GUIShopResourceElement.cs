/// <summary>
/// A pack of gold, food or stones bought with gems.
/// </summary>
public class GUIShopResourceElement : GUIShopElement
{
	protected override void fill()
	{
		_info.text = _data.getReward() + " " + _data.getResourceReward();
	}
}
