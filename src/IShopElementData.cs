/// <summary>
/// What the shop shows for one element: a building or trap to place, a resource pack, a shield
/// or a gem pack of the store.
/// </summary>
public interface IShopElementData
{
	ESHOP_TYPE_ELEMNT getType();
	TID getTID();
	string getName();
	/// <summary>The model the shop acts on; null for store products.</summary>
	ICommonModel getCommonModel();
	/// <summary>What the element gives (gems for store products); SIZE when it gives no resource.</summary>
	EResource getResourceReward();
	int getReward();
	/// <summary>Building time, or shield duration, in seconds.</summary>
	float getTimeBuilt();
	bool needShow();
	/// <summary>Null unless a store product.</summary>
	BillingShopModel getAsBillingShopModel();
}
