using UnityEngine;

/// <summary>
/// An item of the inventory. Empty and locked inventory slots hold items of TID_ITEM_EMPTY and
/// TID_ITEM_LOCK. A chest (ContainsItem) holds another item, chosen when it is first saved or
/// opened.
/// </summary>
public class Item
{
	public ItemModel _model;

	private readonly int id;
	private readonly IItemBehavior behavior;
	private ItemModel containsItemModel;
	private bool inUse;

	public Item(int id, ItemModel model, IItemBehavior behavior)
	{
		this.id = id;
		this._model = model;
		this.behavior = behavior;
	}

	public int getID() { return id; }
	public ItemModel getModel() { return _model; }
	public TID getTID() { return _model.TID; }
	public int getlevel() { return _model.Level; }
	public string getName() { return _model.getName(); }
	public string getCategory() { return _model.ItemCategory; }
	public IItemBehavior getBehavior() { return behavior; }

	public bool isEmpty() { return _model.TID == TID.TID_ITEM_EMPTY; }
	public bool isLock() { return _model.TID == TID.TID_ITEM_LOCK; }
	public bool isItem() { return !isEmpty() && !isLock(); }

	public bool isInUse() { return inUse; }
	public void setUsing(bool inUse) { this.inUse = inUse; }

	public ItemModel getContainsItemModel() { return containsItemModel; }
	public void setContainsItemModel(ItemModel model) { containsItemModel = model; }

	/// <summary>
	/// The chest this item is (the chest whose ItemAssociated it is); TID_NONE for other items.
	/// </summary>
	public TID getChestTID()
	{
		ChestModel chest = ChestModel.findByProperty("ItemAssociated", _model.TID);
		return chest == null ? TID.TID_NONE : chest.TID;
	}

	public Sprite getCategorySprite()
	{
		return SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_item_category_" + _model.ItemCategory.ToLower());
	}
}
