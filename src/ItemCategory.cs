using System.Collections.Generic;

/// <summary>
/// The active items of one category.
/// </summary>
public class ItemCategory
{
	private readonly List<Item> activeItems = new List<Item>();

	public List<Item> getActiveItems()
	{
		return activeItems;
	}

	/// <summary>
	/// Sum of the category costs of the active items.
	/// </summary>
	public int getCost()
	{
		int cost = 0;
		foreach (Item item in activeItems)
		{
			cost += item.getBehavior().getCategoryCost();
		}
		return cost;
	}
}
