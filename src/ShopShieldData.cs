/// <summary>
/// Wraps a ShieldModel as a shop entry with no reward. It is listed only when ShowInShop is set,
/// and its time is the shield's duration in seconds.
/// </summary>
public class ShopShieldData : IShopElementData
{
	private readonly ShieldModel model;

	public ShopShieldData(ShieldModel model)
	{
		this.model = model;
	}

	public ESHOP_TYPE_ELEMNT getType() { return ESHOP_TYPE_ELEMNT.SHIELD; }
	public TID getTID() { return model.TID; }
	public string getName() { return model.Name; }
	public ICommonModel getCommonModel() { return model; }
	public EResource getResourceReward() { return EResource.SIZE; }
	public int getReward() { return 0; }
	public float getTimeBuilt() { return model.getDuration(); }
	public bool needShow() { return model.ShowInShop; }
	public BillingShopModel getAsBillingShopModel() { return null; }
}
