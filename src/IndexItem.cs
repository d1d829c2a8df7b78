/// <summary>
/// An inventory slot changed: its index and the item now in it.
/// </summary>
public delegate void IndexItem(int index, Item item);
