using System;

/// <summary>
/// A caravan cart of the big map. Resource carts are picked by what they carry (Contains*);
/// LootItem names the item a treasure cart brings.
/// </summary>
[Serializable]
public class CartModel : BaseModel<CartModel>
{
	public string Name;
	public TID TID;
	public bool ContainsGold;
	public bool ContainsFood;
	public bool ContainsStones;
	public bool ContainsGem;
	public string LootItem;
	/// <summary>
	/// Hours the cart waits in the village to be collected.
	/// </summary>
	public int LifeTimeH;
	public string ExportName;
	public string ExportNameBase;

	public bool containsResource()
	{
		return ContainsGold || ContainsFood || ContainsStones || ContainsGem;
	}

	public int getLifeTimeSec()
	{
		return LifeTimeH * 3600;
	}
}
