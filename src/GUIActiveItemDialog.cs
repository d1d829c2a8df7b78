/*
 * Shows the main player's active items in one scrollable UIList per item category, with a
 * "current/max" counter for each category. Awake builds both per-category lookups by turning each
 * enum value's lowercased name into a hierarchy path, then registers the dialog with GUIManager.
 * show fills the lists with pooled row elements and refreshes the counters, and hide destroys
 * every row. Destroying an item goes through a confirmation dialog: clickInDestroyItem stores the
 * item in _lastItem, and the accept callback removes it from the inventory and deletes its row.
 * Counters are also refreshed on inventory OnItemChange events once addListeners has subscribed.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TMPro;

public class GUIActiveItemDialog : GUIElement
{
    /// <summary>
    /// Maps every category from UNITS up to but not including SIZE to its "current/max" label.
    /// </summary>
    public Dictionary<EItemCategory, TextMeshProUGUI> _activeAmounts;
    public Dictionary<EItemCategory, UIList> _listActiveElement;

    /// <summary>
    /// Item waiting for confirmation. It is set by clickInDestroyItem and read by acceptDestroy and
    /// refreshListCat, because the confirmation callback takes no argument.
    /// </summary>
    private Item _lastItem;
    private EItemCategory _lastCat;

    protected override void Awake()
    {
        base.Awake();
        
        _activeAmounts = new Dictionary<EItemCategory, TextMeshProUGUI>();
        _listActiveElement = new Dictionary<EItemCategory, UIList>();
        // Must run after both dictionaries are created, because initElements writes into them.
        initElements();

        SingletonMono<GUIManager>.Instance.setActiveItemDialog(this);
    }

    public void initElements()
    {
        StringBuilder sb = new StringBuilder();
        // Steps through the enum's integer values from UNITS until it reaches SIZE. Each category
        // in between needs matching children, or Find returns null and the GetComponent call
        // fails.
        for (EItemCategory i = EItemCategory.UNITS; i != EItemCategory.SIZE; i++)
        {
            // For UNITS this builds "Dialog/Content/TopPanel/units/amount".
            sb.Append("Dialog/Content/TopPanel/").Append(i.ToString().ToLower()).Append("/amount");
            _activeAmounts[i] = transform.Find(sb.ToString()).GetComponent<TextMeshProUGUI>();
            // Setting Length to 0 empties the shared builder so the next path doesn't get appended
            // to this one.
            sb.Length = 0;

            sb.Append("Dialog/Content/BotPanel/").Append(i.ToString().ToLower()).Append("/Category/Scroll/List");
            _listActiveElement[i] = transform.Find(sb.ToString()).GetComponent<UIList>();
            sb.Length = 0;
        }
    }

    public void generateItemsList()
    {
        List<Item> active;
        // Every category key returned by the inventory must also exist in _listActiveElement, or
        // the indexer throws.
        foreach (KeyValuePair<EItemCategory, ItemCategory> pair in Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getAllActiveItems())
        {
            active = pair.Value.getActiveItems();
            for (int i = 0; i < active.Count; i++)
            {
                // Rows are appended without clearing first; the lists are emptied only by
                // clearList in hide.
                generateItemElement(active[i], _listActiveElement[pair.Key].transform);
            }

            // Layout and resize run once per category, after all of its rows are added.
            _listActiveElement[pair.Key].Reposition(false);
            _listActiveElement[pair.Key].resize(0f, 0f);
        }
    }

    private GUIActiveItemElement generateItemElement(Item item, Transform parent)
    {
        GUIActiveItemElement newItem = PoolSystem.guiInventoryActiveItemPrefabPool.newObject().GetComponent<GUIActiveItemElement>();
        // SetParent keeps the world scale by default, so localScale is reset to one to match the
        // list's own scale.
        newItem.transform.SetParent(parent);
        newItem.transform.localScale = Vector3.one;

        // init must run before updateData, because init caches the child components that
        // updateData writes to.
        newItem.init(this);
        newItem.updateData(item);

        return newItem;
    }

    public void updateItemList()
    {

    }

	public void clickInBack()
    {
        hide();
    }

    public void clickInDestroyItem(Item item)
    {
        _lastItem = item;
		// Open a dialog for destroy params
        GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo
        {
            oneButton = false,
            headerText = TID.TID_DELETE_ITEM_HEADER,
            mainText = TID.TID_DELETE_ITEM,
            acceptMethod = acceptDestroy,
        };
        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(dialogInfo);
	}

    public void addListeners()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange += onItemChange;
    }

    public void removeListeners()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange -= onItemChange;
    }

    private void acceptDestroy()
    {
        Debug.Log("acept to destory " + _lastItem.getName());
		Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().destroyItem(_lastItem);
        // The category comes from the item model's string, not from the list the row sits in.
        EItemCategory cat = ItemInventory.EItemCategoryFromString(_lastItem.getModel().ItemCategory);
        refreshListCat(cat);
	}

	private void refreshListCat(EItemCategory itemCat)
	{
		_lastCat = itemCat;
		GUIActiveItemElement itemElement = null;
		// Stops at the first row whose Item is the same reference as _lastItem.
		foreach (Transform t in _listActiveElement[itemCat].transform)
		{
			itemElement = t.GetComponent<GUIActiveItemElement>();
			if (itemElement.getItem() == _lastItem)
				break;
			
		}
        if(itemElement != null)
        {
            // Destroy is deferred to the end of the frame, so the row is unparented first to drop
            // it from the list's children before Reposition runs.
            itemElement.transform.SetParent(null);
            Destroy(itemElement.gameObject);
        }
		_listActiveElement[_lastCat].Reposition(false);
		_listActiveElement[_lastCat].resize(0f, 0f);
        updateActiveCounters();
	}

    private void onItemChange(int index, Item item)
    {
        updateActiveCounters();
	}

    private void clearList()
    {
		for (EItemCategory i = EItemCategory.UNITS; i != EItemCategory.SIZE; i++)
        {
            foreach (Transform t in _listActiveElement[i].transform)
            {
                Destroy(t.gameObject);
            }
        }
    }

    private void updateActiveCounters()
    {
        // The inventory recalculates its active values before they are read, so an item destroyed
        // a moment ago is already reflected; with 2 active out of a maximum of 5 the label reads
        // "2/5".
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().updateActiveValues();
        int currentActive = 0;
        int maxActive = 0;
        for (EItemCategory category = EItemCategory.UNITS; category != EItemCategory.SIZE; category++)
        {
            currentActive = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getCurActiveItem(category);
            maxActive = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getMaxActiveItem(category);
            _activeAmounts[category].text = currentActive + "/" + maxActive;
        }
	}

    public override void show(bool addToPopUpOpen = true)
    {
        generateItemsList();

        updateActiveCounters();
        // The addToPopUpOpen argument is ignored; the base class always receives true.
        base.show(true);
    }

    public override void hide()
    {
        // Rows are cleared on hide so the next show rebuilds them without duplicates.
        clearList();
        base.hide();
    }

    private void OnDisable()
    {
        // When the object is disabled, GUIManager closes its dialog and the OnItemChange handler
        // is detached.
        SingletonMono<GUIManager>.Instance.hideDialog();
        removeListeners();
    }

	protected override void OnDestroy()
	{
		// Listener removal is skipped while StartGameFlow.reLoading or GameApplication.quitting is
		// set.
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
			return;
        
        removeListeners();
	}

    public void clickInInfo(ItemModel itemModel)
    {
        // The info dialog receives the model from getModelItemSpawn rather than the ItemModel
        // itself.
        ICommonModel model = itemModel.getModelItemSpawn();

        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, model, null);
    }
}
