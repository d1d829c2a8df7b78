/// <summary>
/// A resource pack of the shop; the amount depends on the player's storages when asked.
/// </summary>
public class ShopResourceData : IShopElementData
{
	private readonly ResourceShopModel model;

	public ShopResourceData(ResourceShopModel model)
	{
		this.model = model;
	}

	public ESHOP_TYPE_ELEMNT getType() { return ESHOP_TYPE_ELEMNT.RESOURCE; }
	public TID getTID() { return model.TID; }
	public string getName() { return model.Name; }
	public ICommonModel getCommonModel() { return model; }
	public EResource getResourceReward() { return model.getResource(); }
	public int getReward() { return model.getAmount(); }
	public float getTimeBuilt() { return 0f; }
	public bool needShow() { return true; }
	public BillingShopModel getAsBillingShopModel() { return null; }
}
