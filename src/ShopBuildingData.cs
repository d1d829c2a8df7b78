/// <summary>
/// A building or trap of the shop (its level 1).
/// </summary>
public class ShopBuildingData : IShopElementData
{
	private readonly ICommonModel model;

	public ShopBuildingData(ICommonModel model)
	{
		this.model = model;
	}

	public ESHOP_TYPE_ELEMNT getType() { return ESHOP_TYPE_ELEMNT.BUILDING; }
	public TID getTID() { return model.getTID(); }
	public string getName() { return model.getName(); }
	public ICommonModel getCommonModel() { return model; }
	/// <summary>
	/// A building gives no reward: this returns SIZE, and getReward returns 0.
	/// </summary>
	public EResource getResourceReward() { return EResource.SIZE; }
	public int getReward() { return 0; }
	/// <summary>
	/// The time is the model's total upgrade seconds at its own level, so a level-1 model gives its
	/// first build time.
	/// </summary>
	public float getTimeBuilt() { return model.getTotalUpgradeInSec(model.getLevel()); }
	/// <summary>
	/// Always listed, unlike shields, which depend on ShowInShop.
	/// </summary>
	public bool needShow() { return true; }
	public BillingShopModel getAsBillingShopModel() { return null; }
}
