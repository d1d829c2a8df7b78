using PelriTor.IAP;

/// <summary>
/// A gem pack of the store with the store's product (its price); an offer shows only while
/// BillingShopModel.checkIfShowOffer allows it.
/// </summary>
public class ShopBillingProductData : IShopElementData
{
	private readonly BillingShopModel model;
	private readonly vg_IAPManagers.IAPProduct product;

	public ShopBillingProductData(BillingShopModel model, vg_IAPManagers.IAPProduct product)
	{
		this.model = model;
		this.product = product;
	}

	public vg_IAPManagers.IAPProduct getProduct() { return product; }

	public ESHOP_TYPE_ELEMNT getType() { return ESHOP_TYPE_ELEMNT.BILLING; }
	public TID getTID() { return model.TID; }
	public string getName() { return model.NameTID; }
	public ICommonModel getCommonModel() { return null; }
	public EResource getResourceReward() { return EResource.GEMS; }
	public int getReward() { return model.Diamonds; }
	public float getTimeBuilt() { return 0f; }
	public bool needShow() { return string.IsNullOrEmpty(model.SpecialItem) || BillingShopModel.checkIfShowOffer(model.SpecialItem, model.TID); }
	public BillingShopModel getAsBillingShopModel() { return model; }
}
