/// <summary>
/// Categories of items (ItemModel.ItemCategory, upper-cased); each has its own active slots.
/// </summary>
public enum EItemCategory
{
	UNITS,
	BUILDINGS,
	SIZE
}
