using System;
using System.Collections.Generic;
using Warlanders.Networking;

/// <summary>
/// The main player's items: getMaxNumStorages() slots, of which those from getIndexStartLocked()
/// on are locked until bought with gems; free slots hold empty items. Used items with a lasting
/// effect move to the active items of their category, whose total category cost the town hall
/// level limits.
/// </summary>
public class ItemInventory
{
	public event IndexItem OnItemChange;
	public event ActiveItem OnActiveItemChange;

	private readonly List<Item> slots = new List<Item>();
	private readonly Dictionary<EItemCategory, ItemCategory> activeItems = new Dictionary<EItemCategory, ItemCategory>();
	private int indexStartLocked;

	public ItemInventory()
	{
		for (EItemCategory category = EItemCategory.UNITS; category != EItemCategory.SIZE; category++)
		{
			activeItems.Add(category, new ItemCategory());
		}
		setIndexStartLocked(0);
	}

	public static EItemCategory EItemCategoryFromString(string category)
	{
		return ParseUtils.parseEnum(category.ToUpper(), EItemCategory.SIZE);
	}

	private static int getGlobal(string name)
	{
		return GlobalsModel.FindByName(name).NumberValue;
	}

	private static Item newSlotItem(TID tid)
	{
		return new Item(0, ItemModel.getByTID(tid), null);
	}

	public int getMaxNumStorages()
	{
		return getGlobal(GlobalsModel.ITEM_MAX_STORAGE);
	}

	/// <summary>
	/// 0 (a new player) means the initial storage. Slots are rebuilt: items kept in order, then
	/// empty slots, then locked ones.
	/// </summary>
	public void setIndexStartLocked(int index)
	{
		indexStartLocked = index > 0 ? index : getGlobal(GlobalsModel.ITEM_INITIAL_STORAGE);
		List<Item> items = slots.FindAll(item => item.isItem());
		slots.Clear();
		slots.AddRange(items);
		while (slots.Count < getMaxNumStorages())
		{
			slots.Add(newSlotItem(slots.Count < indexStartLocked ? TID.TID_ITEM_EMPTY : TID.TID_ITEM_LOCK));
		}
	}

	public int getIndexStartLocked()
	{
		return indexStartLocked;
	}

	/// <summary>
	/// Gems to unlock the first locked slot: ITEM_INCREMENT_TO_UNLOCK more for each slot already
	/// bought.
	/// </summary>
	public int getFirstUnlockAmount()
	{
		return getGlobal(GlobalsModel.ITEM_INCREMENT_TO_UNLOCK) * (indexStartLocked - getGlobal(GlobalsModel.ITEM_INITIAL_STORAGE) + 1);
	}

	public void unlockItem(int index)
	{
		indexStartLocked++;
		setSlot(index, newSlotItem(TID.TID_ITEM_EMPTY));
	}

	public Item getItemByPos(int index)
	{
		return slots[index];
	}

	/// <summary>
	/// A copy of the slots, so the caller may add to it.
	/// </summary>
	public List<Item> getAllItems()
	{
		return new List<Item>(slots);
	}

	public List<Item> getAllItemsByCategory(EItemCategory category)
	{
		return slots.FindAll(item => item.isItem() && EItemCategoryFromString(item.getCategory()) == category);
	}

	public bool isFull()
	{
		return !slots.Exists(item => item.isEmpty());
	}

	/// <summary>
	/// Into the first empty slot (nothing when full); with sort, items are then moved to the front.
	/// </summary>
	public void addNewItemToList(Item item, bool sort)
	{
		int index = slots.FindIndex(slot => slot.isEmpty());
		if (index == -1)
			return;
		setSlot(index, item);
		if (sort)
			compact();
	}

	public void setItemAtPos(int index, Item item)
	{
		setSlot(index, item);
	}

	public void removeItem(int index, bool sort)
	{
		setSlot(index, newSlotItem(TID.TID_ITEM_EMPTY));
		if (sort)
			compact();
	}

	public void destroyItem(int index)
	{
		Client.sendCmd(CMD.DestroyItem, slots[index].getID().ToString());
		removeItem(index, true);
	}

	/// <summary>
	/// Removes an item from the slots or from the active items.
	/// </summary>
	public void destroyItem(Item item)
	{
		Client.sendCmd(CMD.DestroyItem, item.getID().ToString());
		int index = slots.IndexOf(item);
		if (index != -1)
		{
			removeItem(index, true);
			return;
		}
		foreach (ItemCategory category in activeItems.Values)
		{
			if (category.getActiveItems().Remove(item))
			{
				item.setUsing(false);
				raiseActiveItemChange();
				return;
			}
		}
	}

	private void setSlot(int index, Item item)
	{
		slots[index] = item;
		if (OnItemChange != null)
			OnItemChange(index, item);
	}

	/// <summary>
	/// Items first, in their order, then the empty slots; locked slots stay at the end.
	/// </summary>
	private void compact()
	{
		List<Item> items = slots.FindAll(item => item.isItem());
		for (int i = 0; i < indexStartLocked && i < slots.Count; i++)
		{
			Item item = i < items.Count ? items[i] : (slots[i].isEmpty() ? slots[i] : newSlotItem(TID.TID_ITEM_EMPTY));
			if (slots[i] != item)
				setSlot(i, item);
		}
	}

	#region active items
	public Dictionary<EItemCategory, ItemCategory> getAllActiveItems()
	{
		return activeItems;
	}

	public void addItemToActive(Item item)
	{
		item.setUsing(true);
		activeItems[EItemCategoryFromString(item.getCategory())].getActiveItems().Add(item);
		raiseActiveItemChange();
	}

	public int getCurActiveItem(EItemCategory category)
	{
		return activeItems[category].getCost();
	}

	public int getMaxActiveItem(EItemCategory category)
	{
		TownHallLevelModel townHall = TownHallLevelModel.FindByName(Singleton<BuildingManager>.Instance.getMainBaseLevel().ToString());
		if (townHall == null)
			return 0;
		return category == EItemCategory.UNITS ? townHall.ActiveItemUnits : townHall.ActiveItemBuildings;
	}

	/// <summary>
	/// Active items whose time is over are dropped.
	/// </summary>
	public void updateActiveValues()
	{
		bool changed = false;
		foreach (ItemCategory category in activeItems.Values)
		{
			changed |= category.getActiveItems().RemoveAll(item => item.getBehavior().getTimePlanner() == null
				|| SingletonMono<GlobalTimePlanner>.Instance.isComplete(item.getBehavior().getTimePlanner().completeTimeSec)) > 0;
		}
		if (changed)
			raiseActiveItemChange();
	}

	/// <summary>
	/// The item's category has room for its cost.
	/// </summary>
	public bool canActivate(int index)
	{
		Item item = slots[index];
		if (!item.isItem() || item.getBehavior() == null)
			return false;
		EItemCategory category = EItemCategoryFromString(item.getCategory());
		return category != EItemCategory.SIZE && getCurActiveItem(category) + item.getBehavior().getCategoryCost() <= getMaxActiveItem(category);
	}

	public bool canUse(int index)
	{
		return slots[index].getBehavior().canUse();
	}

	/// <summary>
	/// Applies the item; an item used up at once leaves its slot now. True when the item stays
	/// active (then activateItem moves it).
	/// </summary>
	public bool useItem(int index)
	{
		bool staysActive = slots[index].getBehavior().use();
		if (!staysActive)
			removeItem(index, true);
		return staysActive;
	}

	public void activateItem(int index)
	{
		Item item = slots[index];
		removeItem(index, true);
		addItemToActive(item);
	}

	private void raiseActiveItemChange()
	{
		if (OnActiveItemChange != null)
			OnActiveItemChange();
	}
	#endregion

	public void dispose()
	{
		OnItemChange = null;
		OnActiveItemChange = null;
	}
}
