using PelriTor.IAP;

/// <summary>
/// A gem pack of the store, in the shop list or as an offer: the gems it gives and the store price.
/// </summary>
public class GUIShopBillingElement : GUIShopElement
{
	public void init()
	{
		findChildren();
	}

	protected override void fill()
	{
		vg_IAPManagers.IAPProduct product = ((ShopBillingProductData)_data).getProduct();
		_info.text = _data.getReward() + " " + _data.getResourceReward() + (product != null ? "  " + product.price.ToString("0.00") : string.Empty);
	}
}
