/// <summary>
/// One reward a treasure chest holds: an item (its model row) or an amount of a resource.
/// </summary>
public interface ITreasureChestElement
{
	object getModel();
	string getResourceName();
}
