/*
 * Shows the main player's item inventory as one pooled element per storage slot. show runs
 * initElements, which builds or refreshes the elements, subscribes to inventory events and
 * preselects slot 0 if it holds an item. Clicks go through selectItemPos, which highlights an
 * element and fills the selection panel; use, destroy, info and unlock then act on the selected
 * index. Opening a chest removes it, stores the prize in the same slot and sends OpenItem before
 * the roulette plays, and openRouletteInfo reveals the prize afterwards. Slot-based actions either
 * convert the index with slotOf or call leaveFilter first, because the filtered list has its own
 * indices.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Inventory dialog: the full slot list, a category-filtered list, a selection panel and the chest
/// slot machine. _indexSelected points into the full list or the filtered list, depending on
/// _filterOpened; slotOf turns it into the inventory slot.
/// </summary>
public class GUIItemDialog : GUIElement
{
    public GUIItemSelectionPanel _selectionPanel;
    /// <summary>
    /// Chest roulette view. Awake passes this dialog to it, and openChest builds and spins it.
    /// </summary>
    public GUIChestSlotMachine _roullette;
    public GUIChestItemInfoPanel _rouletteInfo;


    /// <summary>
    /// Full list, holding one element per inventory slot in slot order.
    /// </summary>
    [Header("Item Info Dialog")]
    private UIList _list;
    /// <summary>
    /// -1 means nothing is selected. initElements, unselectAll and openFilter set it back to -1.
    /// </summary>
    private int _indexSelected;
    /// <summary>
    /// Entry i is always the element for slot i. setEmptyAtPos replaces entries in place and never
    /// reorders them.
    /// </summary>
    private List<GUIItemElement> _elemnts;

    /// <summary>
    /// Cleared by initElements and by a successful unlock, set by setFirstLock, and read through
    /// isFirstLock.
    /// </summary>
    private bool _showFirstLock;

    /// <summary>
    /// Despite its name, this shows the population current/max from the resource manager, not an
    /// item count.
    /// </summary>
    private TextMeshProUGUI _activeAttackItemAmount;
    private TextMeshProUGUI _activeDefenseItemAmount;



    private GameObject _botPanel;
    private GameObject _botPanelFiltered;

    /// <summary>
    /// _itemsFiltered and _elementsFiltered share indices. Both are rebuilt on each openFilter.
    /// </summary>
    private List<Item> _itemsFiltered;
    private List<GUIItemElement> _elementsFiltered;
    private UIList _listFiltered;
    private bool _filterOpened;

    /// <summary>
    /// Slot machine from the last openChest. Its selected element is the prize.
    /// </summary>
    private ChestSlotMachine _slotMachine;

    public GUIItemDialog()
    {
    }

    protected override void Awake()
    {
        //data 
        this._list = this.transform.Find("Dialog/Content/BotPanel/Scroll/List").GetComponent<UIList>();
        this._listFiltered = this.transform.Find("Dialog/Content/BotPanelFiltered/Scroll/List").GetComponent<UIList>();

        this._botPanel = this.transform.Find("Dialog/Content/BotPanel").gameObject;
        this._botPanelFiltered = this.transform.Find("Dialog/Content/BotPanelFiltered").gameObject;
        // The dialog starts on the full list.
        this._botPanelFiltered.SetActive(false);
        //updateMain counter
        _activeAttackItemAmount = this.transform.Find("Dialog/Content/TopPanel/Units/amount").GetComponent<TextMeshProUGUI>();
        _activeDefenseItemAmount = this.transform.Find("Dialog/Content/TopPanel/Defense/amount").GetComponent<TextMeshProUGUI>();

        base.Awake();

        GUIManager.Instance.setItemDialog(this);
        _elemnts = new List<GUIItemElement>();
        _elementsFiltered = new List<GUIItemElement>();

        // The lists must exist before generateEmptyItemsList appends to _elemnts.
        _roullette.init(this);



        // Placeholders for every slot are built once here, and initElements fills them with
        // content.
        this.generateEmptyItemsList();
    }

    public void initElements()
    {
        // Rebuilds only when no elements exist, so repeated show calls reuse the same pooled
        // elements.
        if (this._elemnts == null || _elemnts.Count <= 0)
        {
            this.generateEmptyItemsList();
            this.updateItemList();
        }


        this._showFirstLock = false;
        // Reset before the preselection below, so selectItemPos does not try to unhighlight a
        // stale index.
        this._indexSelected = -1;
        this._selectionPanel.hideItem();
        this.updateActiveCounters();


        // Subscribed on every show; OnDisable removes the subscriptions again.
        this.addListeners();
        this.updateItemList();

        // Slot 0 is selected, with its panel filled, only when it holds a real item.
        if (DataPersistent.Instance.getMainPlayer().getItemInventory().getItemByPos(0).isItem())
        {
            this.selectItemPos(0, true);
        }

    }


    /// <summary>
    /// Elements here get only their index. Their content comes later from updateItemList.
    /// </summary>
    public void generateEmptyItemsList()
    {
        for (int i = 0; i < DataPersistent.Instance.getMainPlayer().getItemInventory().getMaxNumStorages(); i++)
        {
            GUIItemElement newElelment = PoolSystem.guiInventoryItemPrefabPool.newObject().GetComponent<GUIItemElement>();

            newElelment.transform.SetParent(_list.transform);
            newElelment.transform.localScale = Vector3.one;

            newElelment.init(this, i);
            this._elemnts.Add(newElelment);
        }

        this._list.Reposition(false);
        this._list.resize();

    }

    /// <summary>
    /// Builds elements with content in one pass through generateItemElement, appending them to
    /// _elemnts.
    /// </summary>
    public void generateItemsList()
    {
        //spawn
        Item itemCheck;
        for (int i = 0; i < DataPersistent.Instance.getMainPlayer().getItemInventory().getMaxNumStorages(); i++)
        {
            itemCheck = DataPersistent.Instance.getMainPlayer().getItemInventory().getItemByPos(i);
            _elemnts.Add(this.generateItemElement(itemCheck, i, _list.transform));
        }

        this._list.Reposition(false);
        this._list.resize();

    }

    private GUIItemElement generateItemElement(Item item, int index, Transform parent)
    {
        // Only the empty and lock TIDs get special types; any other TID shows as NORMAL.
        GUIItemElement.ItemElementType elemType = GUIItemElement.ItemElementType.NORMAL;
        switch (item.getTID())
        {
            case TID.TID_ITEM_EMPTY: elemType = GUIItemElement.ItemElementType.EMPTY; break;
            case TID.TID_ITEM_LOCK: elemType = GUIItemElement.ItemElementType.LOCK; break;
        }

        //instanciate with pool
        GUIItemElement newElelment = PoolSystem.guiInventoryItemPrefabPool.newObject().GetComponent<GUIItemElement>();

        newElelment.transform.SetParent(parent);
        newElelment.transform.localScale = Vector3.one;

        newElelment.init(this, index);
        newElelment.updateData(item.getModel(), elemType);

        return newElelment;
    }

    public void updateItemList()
    {

        //update all
        List<Item> inventory = DataPersistent.Instance.getMainPlayer().getItemInventory().getAllItems();

        GUIItemElement.ItemElementType elemType;
        Item itemCheck;
        for (int i = 0; i < inventory.Count; i++)
        {
            // Inventory entries past the storage count are logged and not shown.
            if (i >= DataPersistent.Instance.getMainPlayer().getItemInventory().getMaxNumStorages())
            {
                UnityEngine.Debug.LogError("no item index " + i);
                break;
            }

            itemCheck = inventory[i];

            // Lock is checked before empty, so a locked slot shows as LOCK even if it is also
            // empty.
            if (itemCheck.isLock())
            {
                elemType = GUIItemElement.ItemElementType.LOCK;
            }
            else if (itemCheck.isEmpty())
            {
                elemType = GUIItemElement.ItemElementType.EMPTY;
            }
            else
            {
                elemType = GUIItemElement.ItemElementType.NORMAL;
            }

            this._elemnts[i].updateData(inventory[i].getModel(), elemType);

        }

        // A value of 1 scrolls the ScrollRect back to the top.
        this._list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    public void refreshList()
    {
        bool isLock = false;
        Item itemCheck;
        // Items are updated in place up to the first slot that is empty or locked. That slot is
        // rebuilt and the loop stops. With slots [item, item, empty, item], slots 0 and 1 are
        // updated, slot 2 is rebuilt and slot 3 is left alone.
        for (int i = 0; i < this._elemnts.Count && !isLock; i++)
        {
            itemCheck = DataPersistent.Instance.getMainPlayer().getItemInventory().getItemByPos(i);
            if (!itemCheck.isLock() && !itemCheck.isEmpty())
            {
                this._elemnts[i].updateData(itemCheck.getModel(), GUIItemElement.ItemElementType.NORMAL);
                continue;
            }

            this.setEmptyAtPos(i);
            isLock = true;
        }
    }

    public int getFirstUnlockAmount()
    {
        return (DataPersistent.Instance.getMainPlayer().getItemInventory().getFirstUnlockAmount());
    }


    public void setRoulleteValues(ItemModel item)
    {
        //remove container from inventory and inventory
        Item chest = DataPersistent.Instance.getMainPlayer().getItemInventory().getItemByPos(this._indexSelected);
        DataPersistent.Instance.getMainPlayer().getItemInventory().removeItem(this._indexSelected, false);

        // The prize is decided and stored before the roulette animation plays; the spin only
        // reveals it. The server stores it under the id the client gave it.
        Item prize = BattleMap.Instance.createItemAtPosition(AdminID.getNextValidID(), this._indexSelected, item.TID, item.Level, false);
        Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.OpenItem, chest.getID().ToString(), prize.getID().ToString(), ((int)item.TID).ToString(), item.Level.ToString());

        // Highlights the slot without filling the selection panel, so the prize stays hidden until
        // openRouletteInfo.
        this.selectItemPos(this._indexSelected, false);

    }

    public void openRouletteInfo()
    {
        this._roullette.hide();

        // By now this slot holds the prize created in setRoulleteValues.
        Item item = DataPersistent.Instance.getMainPlayer().getItemInventory().getItemByPos(this._indexSelected);

        this._rouletteInfo.updateData(item.getModel());
        this._rouletteInfo.show();
        refreshList();
        // The slot is highlighted again after the refresh, and only now does the selection panel
        // show the prize.
        this._elemnts[_indexSelected].setSelected(true);

        this.updateSelectionPanel(this._indexSelected);
        EffectManager.Instance.addEffectAndPlay("Win Item");
    }

    public bool isFirstLock()
    {
        return (this._showFirstLock);
    }

    public void setFirstLock()
    {
        this._showFirstLock = true;
    }


    private void setEmptyAtPos(int index)
    {

        Item item = DataPersistent.Instance.getMainPlayer().getItemInventory().getItemByPos(index);

        // The new element's type comes from the slot's TID. It takes the old element's world
        // position so the layout does not jump.
        GUIItemElement elem = this.generateItemElement(item, index, this._list.transform);

        Vector3 pos = this._elemnts[index].transform.position;
        elem.transform.position = pos;

        // The old element goes back to the pool, as the filtered ones do in clearFilter.
        PoolSystem.guiInventoryItemPrefabPool.free(this._elemnts[index].gameObject);

        this._elemnts[index] = elem;

    }

    public void clickInItem(int index)
    {
        this.selectItemPos(index);
    }

    public void unselectAll()
    {
        if (this._indexSelected >= 0)
        {
            // The flag tells which list the index points into.
            if (!_filterOpened)
                this._elemnts[this._indexSelected].setSelected(false);
            else
                this._elementsFiltered[this._indexSelected].setSelected(false);
            this._indexSelected = -1;
        }

        this._selectionPanel.hideItem();
    }


    public void clickInUnlockItem(int index)
    {
        // Stored without highlighting; acceptUnlock reads it as the slot to unlock.
        this._indexSelected = index;

        GUIConfirmationDialogInfo newDialogInfo = new GUIConfirmationDialogInfo();
        newDialogInfo.headerText = TID.TID_TEXT_UNLOCK_ITEM_INVENTORY_SLOT_HEADER;
        newDialogInfo.mainText = TID.TID_TEXT_UNLOCK_ITEM_INVENTORY_SLOT;
        newDialogInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<current>", DataPersistent.Instance.getMainPlayer().getItemInventory().getFirstUnlockAmount().ToString()));
        newDialogInfo.oneButton = true;
        newDialogInfo.acceptMethod = this.acceptUnlock;
        // The button reads its amount through this method, so it shows the current price.
        newDialogInfo.buttonAmountMethod = DataPersistent.Instance.getMainPlayer().getItemInventory().getFirstUnlockAmount;
        GUIManager.Instance.showConfirmationDialog(newDialogInfo);





    }

    private void acceptUnlock()
    {
        int amount = DataPersistent.Instance.getMainPlayer().getItemInventory().getFirstUnlockAmount();
        // Gems are spent first, and nothing is unlocked if spending fails.
        if (GUIManager.Instance.spendGems(amount))
        {
            DataPersistent.Instance.getMainPlayer().getItemInventory().unlockItem(this._indexSelected);
            this.setEmptyAtPos(this._indexSelected);
            // The next slot, if one exists, is redrawn as locked and becomes the next one offered
            // for unlock.
            if (this._indexSelected + 1 < DataPersistent.Instance.getMainPlayer().getItemInventory().getMaxNumStorages())
            {
                this._showFirstLock = false;
                this._elemnts[_indexSelected + 1].updateData(DataPersistent.Instance.getMainPlayer().getItemInventory().getItemByPos(this._indexSelected + 1).getModel(), GUIItemElement.ItemElementType.LOCK);
            }
        }
    }



    public void clickUseToken()
    {
        bool canUseItem = false;
        // Leaving the filter first makes _indexSelected a real slot for the calls below.
        this.leaveFilter();

        Item item = DataPersistent.Instance.getMainPlayer().getItemInventory().getItemByPos(this._indexSelected);
        // A chest opens the roulette and keeps the dialog open. Any other item closes the dialog
        // only when useItem reports success.
        if (item._model.ContainsItem)
        {
            this.openChest(item);
        }
        else
        {

            canUseItem = this.useItem(item);
        }

        if (canUseItem)
        {
            this.hide();
        }
    }

    public void clickInInfoItem()
    {
        // Converted through slotOf, because this can run while the filter is open.
        ItemModel model = DataPersistent.Instance.getMainPlayer().getItemInventory().getItemByPos(this.slotOf(this._indexSelected)).getModel();

        ICommonModel common = model.getModelItemSpawn();

        GUIManager.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, common);

    }

    public void clickInDestroyItem()
    {

        GUIConfirmationDialogInfo newDialogInfo = new GUIConfirmationDialogInfo();
        newDialogInfo.oneButton = false;
        newDialogInfo.headerText = TID.TID_DELETE_ITEM_HEADER;
        newDialogInfo.mainText = TID.TID_DELETE_ITEM;
        newDialogInfo.acceptMethod = this.acceptDestroy;

        BothGUIManager.Instance.showConfirmationDialog(newDialogInfo);
    }

    #region filters

    public void clickInCategoryGeneral()
    {
        // Shows the full panel and drops the filtered elements.
        this._botPanel.SetActive(true);
        this._botPanelFiltered.SetActive(false);
        clearFilter();
    }

    public void clickInCategoryAttack()
    {
        openFilter(EItemCategory.UNITS);

    }

    public void clickInCategoryDefense()
    {
        openFilter(EItemCategory.BUILDINGS);


    }

    private void openFilter(EItemCategory cat)
    {
        // This runs before clearFilter while _filterOpened still names the list the old index
        // belongs to.
        unselectAll();
        clearFilter();

        this._filterOpened = true;
        _indexSelected = -1;
        this._itemsFiltered = DataPersistent.Instance.getMainPlayer().getItemInventory().getAllItemsByCategory(cat);

        for (int i = 0; i < this._itemsFiltered.Count; i++)
        {
            // Filtered elements are indexed by their position in the filtered list (see slotOf).
            this._elementsFiltered.Add(this.generateItemElement(_itemsFiltered[i], i, this._listFiltered.transform));
        }

        // The filtered list gets Reposition(true), unlike the full list's Reposition(false).
        this._listFiltered.Reposition(true);
        this._listFiltered.resize();
        this._botPanel.SetActive(false);
        this._botPanelFiltered.SetActive(true);
    }

    /// <summary>
    /// The inventory slot of a position in the list showing.
    /// </summary>
    private int slotOf(int index)
    {
        // With filtered [A, B] and inventory [X, A, Y, B], slotOf(1) returns 3. IndexOf gives -1
        // if the item is no longer in the inventory.
        return _filterOpened ? DataPersistent.Instance.getMainPlayer().getItemInventory().getAllItems().IndexOf(_itemsFiltered[index]) : index;
    }

    /// <summary>
    /// The selected item is selected again in the full list, so _indexSelected is its slot.
    /// </summary>
    private void leaveFilter()
    {
        if (!_filterOpened)
            return;
        // The slot is computed before clickInCategoryGeneral, which clears the filter, resets
        // _indexSelected and turns off _filterOpened.
        int slot = this.slotOf(this._indexSelected);
        this.clickInCategoryGeneral();
        // _filterOpened is false now, so this selects in the full list.
        this.selectItemPos(slot);
    }

    private void clearFilter()
    {
        unselectAll();
        this._filterOpened = false;
        if (this._elementsFiltered != null)
        {
            for (int i = 0; i < this._elementsFiltered.Count; i++)
            {
                // Filtered elements go back to the pool before the list is cleared.
                PoolSystem.guiInventoryItemPrefabPool.free(this._elementsFiltered[i].gameObject);

            }
            this._elementsFiltered.Clear();

        }

    }

    #endregion

    private void acceptDestroy()
    {
        this.leaveFilter();
        // After leaveFilter, _indexSelected is a slot.
        DataPersistent.Instance.getMainPlayer().getItemInventory().destroyItem(_indexSelected);
        this.unselectAll();

        // refreshList rebuilds the first empty slot, which is the destroyed one when every earlier
        // slot is full.
        this.refreshList();
    }

    public void addListeners()
    {
        if (DataPersistent.Instance.getMainPlayer().getItemInventory() != null)
        {
            // Removing with a new delegate for the same method in removeListeners detaches this
            // subscription.
            DataPersistent.Instance.getMainPlayer().getItemInventory().OnItemChange += new IndexItem(this.onItemChange);
            DataPersistent.Instance.getMainPlayer().getItemInventory().OnActiveItemChange += new ActiveItem(this.onActiveItemChange);
        }
    }

    public void removeListeners()
    {
        DataPersistent.Instance.getMainPlayer().getItemInventory().OnItemChange -= new IndexItem(this.onItemChange);
        DataPersistent.Instance.getMainPlayer().getItemInventory().OnActiveItemChange -= new ActiveItem(this.onActiveItemChange);

    }

    /// <summary>
    /// Both events only recount the active items.
    /// </summary>
    private void onItemChange(int index, Item item)
    {
        this.updateActiveCounters();
    }

    public void onActiveItemChange()
    {
        this.updateActiveCounters();
    }

    private void openChest(Item item)
    {
        this._slotMachine = this._roullette.generateSlotMachine(item, DataPersistent.Instance.getMainPlayer().getItemInventory());
        // The prize is decided and stored before the roulette elements are built and spun.
        setRoulleteValues(_slotMachine.getElementSelected());
        this._roullette.generateRoulletteElements();
        this._roullette.initRoullette();

        this._roullette.show();

        EffectManager.Instance.addEffectAndPlay("Open treasure Box");
        EffectManager.Instance.addEffectAndPlay("Roulette Spin");
    }

    private bool useItem(Item item)
    {
        bool canUseItem = false;

        // The first check covers the item's category. If it fails, the message names the category.
        if (DataPersistent.Instance.getMainPlayer().getItemInventory().canActivate(_indexSelected))
        {
            IItemBehavior newBeha = item.getBehavior();

            if (DataPersistent.Instance.getMainPlayer().getItemInventory().canUse(_indexSelected))
            {
                // This is true once canUse passes, whatever useItem returns next.
                canUseItem = true;

                // The item is activated only when useItem succeeds.
                if (DataPersistent.Instance.getMainPlayer().getItemInventory().useItem(_indexSelected))
                {
                    DataPersistent.Instance.getMainPlayer().getItemInventory().activateItem(_indexSelected);
                }

                //HUD
                string txt = newBeha.getUseSuccessfulText();
                BothGUIManager.Instance.showMessage(txt, Color.white);


            }
            else
            {
                string txt = newBeha.getCannotUseText();
                BothGUIManager.Instance.showMessage(txt, Color.red);

            }


        }
        else
        {
            KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("<current>", item.getCategory());
            string txt = TextModel.findByNameAndReplaceLbs(TID.TID_ITEM_CANNOT_ITEM, keyValuePair);
            BothGUIManager.Instance.showMessage(txt, Color.red);
        }

        return canUseItem;
    }

    /// <summary>
    /// The old highlight is cleared in the list now showing, and the panel gets a slot, converted
    /// through slotOf when filtered.
    /// </summary>
    private void selectItemPos(int index, bool updateSelection = true)
    {
        if (!_filterOpened)
        {


            if (_indexSelected >= 0)
                this._elemnts[this._indexSelected].setSelected(false);

            this._indexSelected = index;
            this._elemnts[this._indexSelected].setSelected(true);

            if (updateSelection)
                this.updateSelectionPanel(index);
        }
        else
        {
            if (_indexSelected >= 0)
                this._elementsFiltered[this._indexSelected].setSelected(false);

            this._indexSelected = index;
            this._elementsFiltered[this._indexSelected].setSelected(true);

            if (updateSelection)
                this.updateSelectionPanel(this.slotOf(index));
        }
    }

    /// <summary>
    /// Expects a slot index, not a list position.
    /// </summary>
    private void updateSelectionPanel(int index)
    {
        bool canActive = DataPersistent.Instance.getMainPlayer().getItemInventory().canActivate(index);
        this._selectionPanel.showItem(DataPersistent.Instance.getMainPlayer().getItemInventory().getItemByPos(index), canActive);

    }

    private void updateActiveCounters()
    {
        // Refreshed first so the counts below are current.
        DataPersistent.Instance.getMainPlayer().getItemInventory().updateActiveValues();
        //in game
        int cur = DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION);
        int max = DataPersistent.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION);

        this._activeAttackItemAmount.text = cur + "/" + max;

        cur = DataPersistent.Instance.getMainPlayer().getItemInventory().getCurActiveItem(EItemCategory.BUILDINGS);
        max = DataPersistent.Instance.getMainPlayer().getItemInventory().getMaxActiveItem(EItemCategory.BUILDINGS);

        // Shown as current/max, for example "3/10".
        this._activeDefenseItemAmount.text = cur + "/" + max;
    }

    public override void show(bool addToPopUpOpen = true)
    {
        // Elements are filled before the dialog appears, and both roulette panels start hidden.
        this.initElements();
        this._roullette.hide();
        this._rouletteInfo.hide();
        base.show(true);
    }

    public override void hide()
    {
        if (this._indexSelected >= 0)
        {
            // Clears only the full-list highlight.
            this._elemnts[this._indexSelected].setSelected(false);
        }
        base.hide();
    }

    private void clearElements()
    {
    }

    private void OnDisable()
    {
        // Returns to the full panel without freeing the filtered elements. _indexSelected is reset
        // on the next initElements.
        this._botPanel.SetActive(true);
        this._botPanelFiltered.SetActive(false);
        this._filterOpened = false;

        GUIManager.Instance.hideDialog();
        removeListeners();
        this.clearElements();
        this._list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        this._listFiltered.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    protected override void OnDestroy()
    {
        // During a reload or quit this returns without touching DataPersistent.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        removeListeners();
    }
}
