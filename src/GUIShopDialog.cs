/*
 * Fills a horizontally scrolling shop list with pooled element views for one category, and returns
 * them to their pools when the dialog is disabled. updateData stores the data and header text,
 * then loadElements takes one pooled view per shown entry, orders the views, parents them under
 * the Categories/List UIList and decides whether scrolling is needed. If the first entry is a
 * billing or resource offer, the views are grouped by reward; otherwise they are sorted by TH
 * level. onDisable detaches each shown view and frees it to the pool for its type, so the next
 * loadElements starts from an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class GUIShopDialog : GUIDialogContent
{
	public GUIShopBuildingElement _prefabBuildingElemnt;
	public GUIShopResourceElement _prefabResourceElemnt;
	public GUIShopBillingElement _prefabBillingElemnt;
    public GUIShopShieldElement _prefabShieldElemnt;

    private string _currentCategory;

	/// <summary>
	/// _datas is the unfiltered input; _datasShowing holds the views actually placed in the list,
	/// in display order.
	/// </summary>
	private List<IShopElementData> _datas;
	private List<GUIShopElement> _datasShowing;   
    private List<GUIShopElement> _dataToDelete;

    private UIList _list;
    private ScrollRect _scroll;

	/// <summary>
	/// True when the player has less current gold than food; it decides whether gold or food offers
	/// come right after the billing offers.
	/// </summary>
	private bool _lessGold;

    protected override void init()
	{
		base.init ();
        // onDisable and loadElements use _scroll directly, so init has to run before either of
        // them.
        _list = this.transform.Find("Categories/List").GetComponent<UIList>();
        _scroll = this.transform.Find("Categories").GetComponent<ScrollRect>();
    }

    public void updateData(List<IShopElementData> datas, string headerText)
	{
		if (datas == null)
			datas = new List<IShopElementData> ();

        _currentCategory = headerText;
        setData (datas);
		// An exception while building the list is logged, and the scroll reset below still runs.
		try {
			loadElements (); 
		}
		catch (Exception e)
		{
			Debug.Log("FIXME: " + e);
		}     

        //Put the scroll back to the start.
        if (_list != null)
        {
            ScrollRect scroll = _list.GetComponentInParent<ScrollRect>();
            if (scroll != null)
            {
                // 0 is the left end of a horizontal scroll, so a new category opens at its first
                // entry.
                scroll.horizontalNormalizedPosition = 0;
            }
        }
	}

    public void hideAndOpenShop()
    {
        SingletonMono<GUIManager>.Instance.showShop(string.Empty);
        this.hide();
    }

    public override void onDisable()
    {
        base.onDisable();

        // _dataToDelete refers to the same list object as _datasShowing, so the Clear at the end
        // empties both.
        _dataToDelete = _datasShowing;
        _scroll.horizontalNormalizedPosition = 0f;

        if (_dataToDelete != null && _dataToDelete.Count > 0)
        {
            for (int i = 0; i < _dataToDelete.Count; i++)
            {
                //We remove from where it is
                _dataToDelete[i].transform.SetParent(null);

                // Each view leaves the list and is then freed to the pool it came from in
                // createGUIShopElement, picked by the same element type.
                switch (_dataToDelete[i].getData().getType())
                {
                    case ESHOP_TYPE_ELEMNT.BILLING:
                        PoolSystem.guiGUIShopBillingPrefabPool.free(_dataToDelete[i].gameObject);
                        break;

                    case ESHOP_TYPE_ELEMNT.BUILDING:
                        PoolSystem.guiGUIShopBuildingPrefabPool.free(_dataToDelete[i].gameObject);
                        break;

                    case ESHOP_TYPE_ELEMNT.RESOURCE:
                        PoolSystem.guiGUIShopResourcePrefabPool.free(_dataToDelete[i].gameObject);
                        break;
                    
                    case ESHOP_TYPE_ELEMNT.SHIELD:
                        PoolSystem.guiGUIShopShieldPrefabPool.free(_dataToDelete[i].gameObject);
                        break;
                }
            }
            _dataToDelete.Clear();
        }

        // Also forwards the disable to the shop dialog content held by GUIManager.
        SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.Shop).onDisable();
    }

	private void loadElements()
    {
        UIList uiList =  this.transform.Find("Categories/List").GetComponent<UIList>();
		_datasShowing = new List<GUIShopElement> ();
		GUIShopElement obj;

		bool haveStones = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue( EResource.STONES ) > 0;

		List<GUIShopElement> datasGold = null;
		List<GUIShopElement> datasFood = null;
		List<GUIShopElement> datasStones = null;
		List<GUIShopElement> datasCash = null;
		
		// The shop kind comes from the first entry alone; the four bucket lists exist only for
		// offer shops and stay null otherwise.
		bool isOfferShop = _datas[0].getType() == ESHOP_TYPE_ELEMNT.BILLING || _datas[0].getType() == ESHOP_TYPE_ELEMNT.RESOURCE;
		if(isOfferShop)
		{
			datasGold = new List<GUIShopElement> ();
			datasFood = new List<GUIShopElement>();
			datasStones = new List<GUIShopElement> ();
			datasCash = new List<GUIShopElement>();
		}
		
		foreach (IShopElementData data in _datas) 
        {
			//We skip the stones offers while the player can't store stones
			if(data is ShopResourceData && data.getResourceReward() == EResource.STONES && !haveStones)continue;
			
			// Entries whose needShow is false get no pooled view.
			if(!data.needShow()) continue;

            obj = createGUIShopElement(data);
			obj.name = data.getName ();
			obj.updateData(data);

			if(isOfferShop && obj.getData().getType() == ESHOP_TYPE_ELEMNT.BILLING)
			{
				
				// The builder special offer sets OFFERS_BUILDER_SEEN only while the local value is
				// empty, saving it locally and to the server. It then asks the OfferSignal object
				// and the GUIShop to re-check their offers.
				BillingShopModel bdata = data.getAsBillingShopModel();
				
				if(bdata != null && bdata.SpecialItem == "Builder" && String.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("OFFERS_BUILDER_SEEN", String.Empty, SaveSys.Mode.Local)))
				{
					Singleton<SaveSys>.Instance.setString("OFFERS_BUILDER_SEEN", "1", SaveSys.Mode.LocalAndServer);
					GameObject go = GameObject.Find ("OfferSignal");
					if(go != null) go.GetComponent<GUIShopOfferSignal>().checkOffers();
					SingletonMono<GUIManager>.Instance.getGUIDialogContent (GUIManager.EDialogs.Shop).GetComponent<GUIShop>().checkOffers();
				}

			}
			
			if(!isOfferShop)
			{
						_datasShowing.Add (obj);
			}
			else
			{
				// The checks are independent, so one view can land in more than one bucket; for
				// example, a billing offer whose reward is gold is added to both datasCash and
				// datasGold.
				if(obj.getData().getType() == ESHOP_TYPE_ELEMNT.BILLING)
				{      
					datasCash.Add (obj);
				}

				if(obj.getData().getResourceReward() == EResource.GOLD)
				{
					datasGold.Add(obj);
				}

				if(obj.getData().getResourceReward() == EResource.FOOD)
				{
					datasFood.Add(obj);
				}
				
				if(obj.getData().getResourceReward() == EResource.STONES)
				{
					datasStones.Add (obj);
				}
			}            
		} 
		
		ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		_lessGold = rm.getCurrentValue(EResource.GOLD) < rm.getCurrentValue(EResource.FOOD);
		
		if(isOfferShop)
		{        
			// Each reward bucket is sorted by reward amount, smallest first; the billing bucket
			// keeps its input order.
			datasGold.Sort (checkOrderRewardSmallToBigAmount);
            datasFood.Sort (checkOrderRewardSmallToBigAmount);
			datasStones.Sort (checkOrderRewardSmallToBigAmount);

			//we need to show: "Sponsored Offer" - "Gold" - "Food" - "Stones" IF the player has less gold than food. Otherwise:
			//"Sponsored Offer" - "Food" - "Gold" - "Stones"
			if(_lessGold)
			{
				// Each AddRange appends a list that the step before has already extended, so
				// datasCash ends up holding every bucket.
				datasFood.AddRange (datasStones);
				datasGold.AddRange (datasFood);
				datasCash.AddRange (datasGold);
			}
			else
			{
				datasGold.AddRange(datasStones);
				datasFood.AddRange(datasGold);
				datasCash.AddRange(datasFood);
			}

			_datasShowing = datasCash;
		}
		else
			_datasShowing.Sort (checkOrderByTHLevel);
		
        for (int i = 0; i < _datasShowing.Count; i++)
        {
			_datasShowing[i].transform.SetParent(uiList.transform);
			// SetParent keeps the world transform by default, which can leave a changed local
			// scale, so the scale is reset after reparenting.
			_datasShowing[i].transform.localScale = Vector3.one;
		}
		
		// Lays out the children and resizes the list before its width is compared with the scroll
		// view below.
		uiList.Reposition (true);
        uiList.resize(0, 0);
        
        // Horizontal scrolling is turned off when the scroll view is wider than the list; for
        // example, a view 1000 wide and a list 800 wide give no scrolling.
        if (_scroll.GetComponent<RectTransform>().sizeDelta.x > uiList.GetComponent<RectTransform>().sizeDelta.x)
        {
            _scroll.horizontal = false;
        }
        else
        {
            _scroll.horizontal = true;
        }
    }
    

	/// <summary>
	/// Returns -1 when e1's reward is smaller and 1 otherwise, so the list comes out ascending by
	/// reward.
	/// </summary>
	int checkOrderRewardSmallToBigAmount (GUIShopElement e1,GUIShopElement e2)
	{
		if(e1.getData().getReward() < e2.getData().getReward())
			return -1;
		
		return 1;
	}
	
	/// <summary>
	/// Ascending by TH level; at equal levels a BuildingModel goes before any other model, and two
	/// of the same kind compare equal.
	/// </summary>
	int checkOrderByTHLevel (GUIShopElement e1,GUIShopElement e2)
	{
		if(e1.getData().getCommonModel().getTHLevel() < e2.getData().getCommonModel().getTHLevel())
			return -1;
		else
			if(e1.getData().getCommonModel().getTHLevel() > e2.getData().getCommonModel().getTHLevel())
				return 1;
		
		
		//At the same level, the buildings go first.
		if(e1.getData().getCommonModel() is BuildingModel)
		{
			if(e2.getData().getCommonModel() is BuildingModel)
				return 0;
			else
				return -1;
		}
		
		if(e2.getData().getCommonModel() is BuildingModel)
			return 1;

		return 0;
	}
	
    /// <summary>
    /// Only shield entries are compared, by getTimeBuilt ascending; if e1 is not a shield, the pair
    /// counts as equal.
    /// </summary>
    int checkOrder (GUIShopElement e1,GUIShopElement e2)
    {
        if (e1.getData().getType() == ESHOP_TYPE_ELEMNT.SHIELD)
        {
            if (e1.getData().getTimeBuilt() < e2.getData().getTimeBuilt())
                return -1;
            else if (e1.getData().getTimeBuilt() > e2.getData().getTimeBuilt())
                return 1;
            else
                return 0;

        }

        return 0;
    }
    
	/// <summary>
	/// Both the exit click and the background click close every dialog through GUIManager, not just
	/// this one.
	/// </summary>
	public override void clickInExit()
	{
        SingletonMono<GUIManager>.Instance.hideAllDialogs();
	}

	public override void clickInBackgrond()
	{
        SingletonMono<GUIManager>.Instance.hideAllDialogs();
	}

    public string getCurrentCategory()
    {
        return _currentCategory;
    }
    
    public void setData(List<IShopElementData> datas)
    {
        this._datas = datas;
    }

    /// <summary>
    /// Takes an instance from the pool that matches the element type; any other type yields null.
    /// </summary>
    private GUIShopElement createGUIShopElement(IShopElementData data)
    {
        switch(data.getType())
        {
            case ESHOP_TYPE_ELEMNT.BILLING:
                return PoolSystem.guiGUIShopBillingPrefabPool.newObject().GetComponent<GUIShopElement>();
            case ESHOP_TYPE_ELEMNT.BUILDING:
                return PoolSystem.guiGUIShopBuildingPrefabPool.newObject().GetComponent<GUIShopElement>();
            case ESHOP_TYPE_ELEMNT.RESOURCE:
                return PoolSystem.guiGUIShopResourcePrefabPool.newObject().GetComponent<GUIShopElement>();
            case ESHOP_TYPE_ELEMNT.SHIELD:
                return PoolSystem.guiGUIShopShieldPrefabPool.newObject().GetComponent<GUIShopElement>();
        }
        return null;
    }

	/// <summary>
	/// Returns the serialized prefab for the type, matching the pool choice in
	/// createGUIShopElement, or null for any other type.
	/// </summary>
	public GUIShopElement getPrefab(IShopElementData data)
	{
		switch(data.getType())
		{
		case ESHOP_TYPE_ELEMNT.BILLING:
			return _prefabBillingElemnt;
		case ESHOP_TYPE_ELEMNT.BUILDING:
			return _prefabBuildingElemnt;
		case ESHOP_TYPE_ELEMNT.RESOURCE:
			return _prefabResourceElemnt;
		case ESHOP_TYPE_ELEMNT.SHIELD:
			return _prefabShieldElemnt;
		}
		return null;
	}
}
