/*
 * Runs the in-game shop. It groups buildable buildings, traps, shields, resource packs and store
 * products into named categories, shows how many buildings can still be built in each category,
 * and turns clicks into building placement, gem-priced confirmation dialogs or store purchases.
 * init builds the building and shield categories and registers for store initialization and scene
 * loading. checkOffers fills the fixed offer slots only after the store reports success or
 * failure. Treasure items are loaded the first time that category is opened. Store purchases move
 * through a small state machine that is reported to the application on pause and resume, and input
 * is switched off while a purchase is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Warlanders.Networking;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using PelriTor.IAP;
using SimpleJSON;
using CodeStage.AntiCheat.ObscuredTypes;


public class GUIShop : GUIDialogContent {

    /// <summary>
    /// Compared against BillingShopModel.SpecialItem to recognise the builder package, both when
    /// deciding extra gems and when granting the builder after purchase.
    /// </summary>
    public const string SpecialOfferBuilder = "Builder";

    /// <summary>
    /// Maps a category name to the int total of buildings still allowed but not built. It is
    /// rebuilt on every count refresh, so updateShopButton always sums current values.
    /// </summary>
    private Hashtable _amountNotBuiltPerCategory = new Hashtable();
    /// <summary>
    /// Maps a category name to a List&lt;IShopElementData&gt;. Keys are "Defense", "Army",
    /// "Resource", the shield category and, once loaded, the treasure category.
    /// </summary>
    private Hashtable _shopItemsPerCategory;
    private Requirements _requirements;
    private BuildingManager _buildingManager;
    private GUIShopDialog _shopDialog;
    private Sprite[] _resourceSprite;
    private GUIShopButton _guiShopButton;
    public TID _tidClicked;
    /// <summary>
    /// Held as an ObscuredInt and read back through getGemsToBuild, which converts it implicitly to
    /// int.
    /// </summary>
    public ObscuredInt _gemsToBuild;
    public bool _canBuildAll;
    /// <summary>
    /// Allow-list of TIDs consulted by clickInShopElement only while _canBuildAll is false.
    /// </summary>
    public HashSet<TID> _buildingsCanBuild;
    private ShopResourceData _shopResourceData;
    /// <summary>
    /// Gem price of the confirmation dialog opened most recently. Both the resource flow and the
    /// shield flow write it, so the accept handler always charges the last dialog's price.
    /// </summary>
    private ObscuredInt _resourceGems;
    /// <summary>
    /// Shield model from the last clickInShield call. acceptButtonShieldSpendingGems reads its
    /// duration and TID.
    /// </summary>
    private ICommonModel _lastCommonModel;
    private EventSystem _eventSystem;
    /// <summary>
    /// Category keys that updateNumberBuildingNotBuilt skips, because their items are not buildings
    /// with a built count.
    /// </summary>
    private string _treasureCategory = "Treasure";
    private string _shieldCategory = "Shield";
    //For loading the Offers
    [Header("OfferPackages")]
    public List<GUIShopBillingElement> _offers;

    /// <summary>
    /// Store readiness. While it is WaitingForOffers, checkOffers does nothing. Success or failure
    /// of store initialization moves it on once.
    /// </summary>
    enum ShopProductState { WaitingForOffers, OffersInitialized, OffersFailed };
    ShopProductState shopProductState;

    /// <summary>
    /// Set when a category is opened and reset in show and onDisable, so repeated clicks cannot
    /// open the dialog twice before the shop is shown or disabled again.
    /// </summary>
    protected bool _clickInSomething;

	/// <summary>
	/// Purchase progress, reported to the application in handleOnAppPauseEvent.
	/// </summary>
	enum ShopPurchaceState { None, Purchasing, WaitForConfirmingPurchase}
	ShopPurchaceState purchaseState;


    /// <summary>
    /// Runs the setup in an order the rest of the class depends on. loadBuildingsCategories creates
    /// a new table, so loadShieldCategory must come after it. The store listeners are attached
    /// before vg_IAPManagers.Init so that neither outcome is missed. The battle-map callback is
    /// deferred while the game is still starting and runs at once otherwise.
    /// </summary>
    protected override void init() {
        base.init();
        _shopDialog = transform.parent.Find("GUIShopDialog").GetComponent<GUIShopDialog>();
        _requirements = Singleton<Requirements>.Instance;
        _buildingManager = Singleton<BuildingManager>.Instance;
        // The shop button may be absent, so _guiShopButton can stay null. updateShopButton checks
        // for that.
        GameObject button = GameObject.Find("ShopButton");

        if (button != null) {
            _guiShopButton = button.GetComponent<GUIShopButton>();
        }

        loadBuildingsCategories();
        loadShieldCategory();
        loadSpritesResources();
		loadOffers();
        _canBuildAll = true;
        _buildingsCanBuild = new HashSet<TID>();

		shopProductState = ShopProductState.WaitingForOffers;
		vg_IAPManagers.Instance.onInitializeSuccess.AddListener( vg_IAPManagerOnInitializeSuccess);
		vg_IAPManagers.Instance.onInitializeFail.AddListener( vg_IAPManagerOnInitializeFail);

		vg_IAPManagers.Instance.Init();

		GetComponent<IAPHandler>().init();


        if (SingletonMono<SceneManager>.Instance.isStartingTheGame()) {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
        } else {
            onBattleMapLoaded();
        }

		SingletonMono<GameApplication>.Instance.OnAppPauseEvent += handleOnAppPauseEvent;
    }


	/// <summary>
	/// Each store callback removes its own listener, so it reacts at most once, then updates the
	/// offers with the final store state.
	/// </summary>
	void vg_IAPManagerOnInitializeSuccess() {
		vg_IAPManagers.Instance.onInitializeSuccess.RemoveListener( vg_IAPManagerOnInitializeSuccess);
		shopProductState = ShopProductState.OffersInitialized;
		checkOffers();
	}

	void vg_IAPManagerOnInitializeFail(string error) {
		vg_IAPManagers.Instance.onInitializeFail.RemoveListener( vg_IAPManagerOnInitializeFail);
		shopProductState = ShopProductState.OffersFailed;
		checkOffers();	
	}

    #region Calculating when entered into village
    /// <summary>
    /// Counting and offer checks only happen in the village or big-map scenes. Removing the
    /// level-up handler before adding it keeps exactly one subscription when the scene is loaded
    /// repeatedly. In other scenes the handler is only removed.
    /// </summary>
    private void onBattleMapLoaded() {
        if (SingletonMono<SceneManager>.Instance.isVillage() || SingletonMono<SceneManager>.Instance.isBigMapScene()) {
            updateNumberBuildingNotBuilt();
			checkOffers();
            Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp -= onPlayerLevelUp;
            Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp += onPlayerLevelUp;
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.BUILDER, onBuildersChange);
        } else if (Singleton<DataPersistent>.Instance != null) {
            Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp -= onPlayerLevelUp;
        }


    }

    /// <summary>
    /// Offers can depend on player level and builder count, so both changes re-run checkOffers.
    /// </summary>
    private void onPlayerLevelUp(int level) {
		checkOffers();
    }

    private void onBuildersChange(int current, int max) {
		checkOffers();
    }
    #endregion


    #region Loading Shop
    /// <summary>
    /// Loads the Sprites of the icons of all the resources available.
    /// </summary>
    private void loadSpritesResources() {
        // Filled in enum order starting at GEMS and stopping before POBLATION, so that enum range
        // must fit in these 8 slots.
        _resourceSprite = new Sprite[8];
        int i = 0;
        for (EResource resource = EResource.GEMS; resource != EResource.POBLATION; resource++) {
            _resourceSprite[i++] = ResourceModel.getResourceIcon(resource);
        }
    }

    /// <summary>
    /// Loads the Categories and the items of them. (Defence, Resource and Army)
    /// </summary>
    public void loadBuildingsCategories() {
        // Replaces any previous table, which also drops shield and treasure entries added earlier.
        _shopItemsPerCategory = new Hashtable();

        List<IShopElementData> list;
		string category;

		IList<BuildingModel> buildings = BuildingModel.getAllExcelRowsFirstLevel();
        for (int i = 0; i < buildings.Count; i++) {
            BuildingModel buildingModel = buildings[i];
			if ( !buildingModel.AvailableInShop ) {
                continue;
            }
			// The building class is remapped before filtering. Walls join Defense, the mana
			// storage joins Army, and the two army buildings join Defense. The TID checks run
			// after the Wall rule, so they decide the final category. Only Defense, Army and
			// Resource are kept.
			category = buildingModel.BuildingClass;
			if (category == "Wall") {
				category = "Defense";
			}
            if (buildingModel.TID == TID.TID_BUILDING_MANA_STORAGE) {
                category = "Army";
            }
            if (buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY || buildingModel.TID == TID.TID_BUILDING_SUPPORT_ARMY) {
                category = "Defense";
            }
            if (category == "Defense" || category == "Army" || category == "Resource") {
                // The first item of a category creates its list. Later items append in spreadsheet
                // row order, which becomes the display order.
                if (!_shopItemsPerCategory.ContainsKey(category)) {
                    list = new List<IShopElementData>();
					list.Add( new ShopBuildingData( buildingModel));
                    _shopItemsPerCategory.Add(category, list);
                } else {
                    list = (List<IShopElementData>)_shopItemsPerCategory[category];
					list.Add( new ShopBuildingData( buildingModel));
                }
            }
        }

        // Every trap that is available in the shop goes into Defense, after the buildings already
        // placed there.
        IList<TrapModel> traps = TrapModel.getAllExcelRowsFirstLevel();
        for (int i = 0; i < traps.Count; i++) {
            if (!traps[i].AvailableInShop) {
                continue;
            }
            
            if (!_shopItemsPerCategory.ContainsKey("Defense")) {
                list = new List<IShopElementData>();
                list.Add(new ShopBuildingData(traps[i]));
                _shopItemsPerCategory.Add("Defense", list);
            } else {
                list = (List<IShopElementData>)_shopItemsPerCategory["Defense"];
                list.Add(new ShopBuildingData(traps[i]));
            }
        }
    }

    /// <summary>
    /// Uses Add, so it expects the treasure key to be absent. clickInShopButton calls it only when
    /// that category is missing or empty.
    /// </summary>
    public void loadResourceCategory() {
        List<IShopElementData> list = new List<IShopElementData>();
        foreach (ResourceShopModel data in ResourceShopModel.getAllExcelRows()) {
            list.Add(new ShopResourceData(data));
        }

        _shopItemsPerCategory.Add(_treasureCategory, list);
    }

    /// <summary>
    /// Keeps only billing rows whose Name matches a product known to the store, so the product list
    /// depends on store initialization having produced products. The rows are appended to treasure
    /// items already present.
    /// </summary>
    public void loadBillingCategory() {
        List<IShopElementData> list = new List<IShopElementData>();

		vg_IAPManagers.IAPProduct product;

        foreach (BillingShopModel data in BillingShopModel.getAllExcelRows()) {
			product = vg_IAPManagers.Instance.getProductByID(data.Name);
			if (product != null) {
				list.Add(new ShopBillingProductData(data, product));
			}
        }

        if (_shopItemsPerCategory.ContainsKey(_treasureCategory)) {
            List<IShopElementData> treaCat = (List<IShopElementData>)_shopItemsPerCategory[_treasureCategory];
            treaCat.AddRange(list);
        } else {
            _shopItemsPerCategory.Add(_treasureCategory, list);
        }
    }

    /// <summary>
    /// Only shield rows flagged ShowInShop are listed. An empty list is still stored under the
    /// shield key.
    /// </summary>
    public void loadShieldCategory() {
        List<IShopElementData> list = new List<IShopElementData>();
        foreach (ShieldModel data in ShieldModel.getAllExcelRows()) {
            if (data.ShowInShop) {
                list.Add(new ShopShieldData(data));
            }
        }

        _shopItemsPerCategory.Add(_shieldCategory, list);
    }
	#endregion Loading Shop


	#region Loading Offers

	/// <summary>
	/// Every offer slot is initialized once at startup, before checkOffers first updates any of
	/// them.
	/// </summary>
	public void loadOffers() {
		for( int iPos=0; iPos < _offers.Count; iPos++) {
			_offers[iPos].init();
		}
	}


	
    /// <summary>
    /// Checks the visibility of each one of the offers
    /// </summary>
    public void checkOffers() {
        // Returns early until the store has reported either outcome and a main player exists.
        bool playerExists = Singleton<DataPersistent>.Instance.getMainPlayer() != null;
        if (shopProductState == ShopProductState.WaitingForOffers || !playerExists) {
			return;
		}
		// Check for each of the offers, do I need to show them?
		List<bool> showOffer = new List<bool>( _offers.Count);
		for( int iPos=0; iPos < _offers.Count; iPos++) {
			showOffer.Add( false);
		}

		vg_IAPManagers.IAPProduct product;
		// Next free slot. Qualifying rows fill slots 0, 1, 2… in row order, so their number must
		// not exceed _offers.Count.
		int iPosOffers = 0;
        foreach( BillingShopModel data in BillingShopModel.getAllExcelRows()) {
            // Only rows with a SpecialItem are offers, and the model decides per row whether to
            // show it.
            if ( string.IsNullOrEmpty(data.SpecialItem) ) {
                continue;
            }

            // Do I have to show this offer?
            if ( !BillingShopModel.checkIfShowOffer( data.SpecialItem, data.TID)) {
                continue;
            }

			product = vg_IAPManagers.Instance.getProductByID(data.Name);
			// After a failed store initialization, rows without a store product are skipped. After
			// success, a row is still shown even when its product lookup returns null.
			if (shopProductState == ShopProductState.OffersFailed && product == null) {
				continue;
			}

			// Check is within the available baskets
            _offers[iPosOffers].updateData( new ShopBillingProductData(data, product) );
			showOffer[iPosOffers] = true;
			iPosOffers++;
        }

		// Check which HAVE to be SHOWN or HIDDEN
		for( int iPos=0; iPos < showOffer.Count; iPos++) {
			// SetActive is only called when the state differs, so slots that are already correct
			// are not touched.
			if ( _offers[iPos].gameObject.activeSelf != showOffer[iPos]) {
				_offers[iPos].gameObject.SetActive( showOffer[iPos]);
			}
		}
    }
	#endregion Loading Offers


    #region Updating Shop
    /// <summary>
    /// For each building category, adds up max minus built over its items. For example, items with
    /// max 4 and 1 built, and max 2 and 2 built, give 3 + 0 = 3. The badge under
    /// "CategoriesAdjust/Categories/&lt;key&gt;Category" is shown with that number, or hidden at 0.
    /// The totals then feed the shop button. Any exception leaves the work done so far in place.
    /// </summary>
    public void updateNumberBuildingNotBuilt() {

        try {
            //Shop Button
            _guiShopButton.updateData(0);

            //Categories
            _amountNotBuiltPerCategory = new Hashtable();
            int amountNotBuilt;

            TextMeshProUGUI txtNotification;
            GameObject notification;
            List<IShopElementData> items;

            foreach (DictionaryEntry category in _shopItemsPerCategory) {
                // Treasure and shield items are purchases rather than buildings, so they get no
                // badge.
                if ((category.Key as string).CompareTo(_treasureCategory) == 0 || (category.Key as string).CompareTo(_shieldCategory) == 0) {
                    continue;
                }

                amountNotBuilt = 0;
                items = (List<IShopElementData>)category.Value;

                for (int i = 0; i < items.Count; i++) {
                    int current = getCurrentAmount(items[i].getTID());
                    int max = getMaxAmount(items[i].getCommonModel());

                    amountNotBuilt += max - current;
                }

                _amountNotBuiltPerCategory.Add(category.Key, amountNotBuilt);
                // The transform path is built from the category key, so scene object names must
                // follow the "<key>Category" pattern.
                notification = transform.Find("CategoriesAdjust/Categories/" + (string)category.Key + "Category/NotificationBadge").gameObject;
                txtNotification = transform.Find("CategoriesAdjust/Categories/" + (string)category.Key + "Category/NotificationNumber").GetComponent<TextMeshProUGUI>();
                if (amountNotBuilt > 0) {
                    notification.SetActive(true);
                    txtNotification.gameObject.SetActive(true);
                    txtNotification.text = amountNotBuilt.ToString();
                } else {
                    notification.SetActive(false);
                    txtNotification.gameObject.SetActive(false);
                }
            }

            updateShopButton();
        } catch (Exception) {
        }
    }

    /// <summary>
    /// Shows the sum of all category totals on the shop button. For example, Defense 3, Army 0 and
    /// Resource 2 show 5.
    /// </summary>
    public void updateShopButton() {
        if (_guiShopButton != null) {
            int amountNotBuilt = 0;
            foreach (DictionaryEntry category in _amountNotBuiltPerCategory) {
                amountNotBuilt += (int)category.Value;
            }
            _guiShopButton.updateData(amountNotBuilt);
        }
    }
    #endregion


    /// <summary>
    /// Clears the click guard and refreshes the counts before the dialog becomes visible.
    /// </summary>
    public override void show() {
        _clickInSomething = false;
        updateNumberBuildingNotBuilt();
        base.show();
    }

    public void hideAll() {
        SingletonMono<GUIManager>.Instance.hideAllDialogs();
    }

    public override void hide() {
        SingletonMono<GUIManager>.Instance.hideShop();
        base.hide();
    }

    /// <summary>
    /// Turns the event system back on in case the shop closes while a store purchase had disabled
    /// it.
    /// </summary>
    public override void onDisable() {
        base.onDisable();
        _clickInSomething = false;
        if (_eventSystem) {
            _eventSystem.gameObject.SetActive(true);
        }
    }

    #region Click Methods
    /// <summary>
    /// Button objects are named after their category plus "Category". Removing that suffix gives
    /// the table key, so "DefenseCategory" opens "Defense".
    /// </summary>
    public void clickInShopButton(GameObject button) {
        string category = button.name.Replace("Category", string.Empty);
        clickInShopButton(category, true);
    }

    /// <summary>
    /// A category that is missing from a Hashtable yields null here, and so does an empty one.
    /// Either case loads the resource and billing items into the treasure category, then looks the
    /// key up again. The dialog gets the list and the category name before it opens.
    /// </summary>
    public void clickInShopButton(string category, bool fromShop = false) {
        if (_clickInSomething) {
            return;
        }

        _clickInSomething = true;

        string cat = category;

        List<IShopElementData> elements = _shopItemsPerCategory[cat] as List<IShopElementData>;
        if (elements == null || elements.Count <= 0) {
            loadResourceCategory();
            loadBillingCategory();
            elements = (List<IShopElementData>)_shopItemsPerCategory[cat];
        }
        _shopDialog.updateData(elements, category);

        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ShopDialog, null);
    }

    /// <summary>
    /// While _canBuildAll is false, any element whose TID is not in _buildingsCanBuild is ignored,
    /// whatever its kind. Otherwise the click is dispatched on the runtime type of the UI element.
    /// </summary>
    public void clickInShopElement(GUIShopElement elemnt, IShopElementData shopElement, bool block) {
        if (!_canBuildAll) {
            if ( !_buildingsCanBuild.Contains(shopElement.getTID())) {
                return;
            }
        }

        if (elemnt is GUIShopBuildingElement) {
			clickInBuilding(shopElement.getCommonModel(), block);
        } else if (elemnt is GUIShopResourceElement) {
            clickInResource(shopElement.getCommonModel());
        } else if (elemnt is GUIShopShieldElement) {
            clickInShield(shopElement.getCommonModel());
        } else if (elemnt is GUIShopBillingElement) {
            clickInBilling(shopElement);
        }
    }

    /// <summary>
    /// An unblocked building closes all dialogs and starts placement. A blocked one only shows a
    /// red message explaining why. If the town hall is too low, the message names the town hall
    /// level the building needs. If no later town hall level allows more copies, it reports the
    /// maximum. Otherwise it names the town hall level that allows another copy.
    /// </summary>
    private void clickInBuilding(ICommonModel commonModel, bool block) {
        if (!block) {
            hideAll();
            SingletonMono<GUIManager>.Instance.createBuilding(commonModel);
        } else {
            // If I dont have the town hall needed
            if (!_requirements.haveEnoughBuildingLevel(commonModel, TID.TID_BUILDING_TOWN_HALL)) {
                int levelTH = commonModel.getTHLevel();
                KeyValuePair<string, string> pair1 = new KeyValuePair<string, string>("<level>", levelTH.ToString() );
                string replaced1 = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL_TO_UNLOCK, new KeyValuePair<string, string>[] { pair1 });
                SingletonMono<BothGUIManager>.Instance.showMessage(replaced1, Color.red);
                return;
            }

            // Check max amount allowed for TownHall level
            int levelBuildingMore = _requirements.getNextTownHallLevelforBuildMore(commonModel);
            //if NEXT LEVEL of TownHall does not incorporate more of that buildings
            if (levelBuildingMore == 0) {
                string replaced1 = TextModel.findByNameAndReplaceLbs(TID.TID_YOU_HAVE_MAXIMUM_NUMBER_BUILDING, new KeyValuePair<string, string>[] { });
                SingletonMono<BothGUIManager>.Instance.showMessage(replaced1, Color.red);
                return;
            }

            // Upgrade Townhall to be able to build more
            KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<level>", levelBuildingMore.ToString());
            string replaced = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL_TO_BUILD_MORE, new KeyValuePair<string, string>[] { pair });
            SingletonMono<BothGUIManager>.Instance.showMessage(replaced, Color.red);
        }
    }

    /// <summary>
    /// Builds a one-button confirmation for a resource pack. The gem price comes from GlobalsModel,
    /// using the reward amount and whether the reward is stones. It is stored in _resourceGems, so
    /// the button label and the accept handler use the same value.
    /// </summary>
    public void clickInResource(ICommonModel commonModel) {
        ResourceShopModel data = ResourceShopModel.getByTID(commonModel.getTID());
        _shopResourceData = new ShopResourceData(data);

        _resourceGems = GlobalsModel.getGemsForResource(_shopResourceData.getReward(), _shopResourceData.getResourceReward() == EResource.STONES);

        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.headerText = TID.TID_TEXT_CONFIRMATION_BUY_RESOURCE_HEADER;
        KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<resource>", _shopResourceData.getResourceReward().ToString() );
        info.headerParameters.Add(pair);
        info.mainText = TID.TID_TEXT_CONFIRMATION_BUY_RESOURCE;
        KeyValuePair<string, string> pair1 = new KeyValuePair<string, string>("<count>", _shopResourceData.getReward().ToString() );
        KeyValuePair<string, string> pair2 = new KeyValuePair<string, string>("<resource>", _shopResourceData.getResourceReward().ToString() );
        info.mainTextParameters.Add(pair1);
        info.mainTextParameters.Add(pair2);

        info.oneButton = true;
        info.acceptMethod = acceptButtonResourceSpendingGems;
        info.buttonAmountMethod = getGemsRewardResource;

        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
    }

    private int getGemsRewardResource() {
        return _resourceGems;
    }

    /// <summary>
    /// Nothing happens unless spendGems succeeds. The resource is then added locally and the
    /// purchase is sent to the server as the resource TID in integer form plus the amount, after
    /// which all dialogs close.
    /// </summary>
    private void acceptButtonResourceSpendingGems() {
        if (SingletonMono<GUIManager>.Instance.spendGems(_resourceGems)) {
            KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<current>", _shopResourceData.getReward().ToString());
            KeyValuePair<string, string> pair1 = new KeyValuePair<string, string>("<resource>", _shopResourceData.getResourceReward().ToString());
            string replaced = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_ADD_RESOURCE, new KeyValuePair<string, string>[] { pair, pair1 });
            SingletonMono<BothGUIManager>.Instance.showMessage(replaced, Color.white);

            int reward = _shopResourceData.getReward();
            ResourceManager resourceManager = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            resourceManager.modifyCurrentValue(_shopResourceData.getResourceReward(), reward, null);

            TID tid = ResourceManager.EResourceToTID(_shopResourceData.getResourceReward());
            Client.sendCmd(CMD.BuyResources, this, new string[] { tid.ToStringAsInt(), reward.ToString() });

            hideAll();
        }
    }

    /// <summary>
    /// The confirmation shows the shield cost in both header and body, and its button amount is
    /// read live from the model. The price and model are stored for the accept handler, which reads
    /// them, so they must be set before it runs.
    /// </summary>
    public void clickInShield(ICommonModel commonModel) {
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.headerText = TID.TID_BUY_SHIELD_TEXT_HEADER;
        info.mainText = TID.TID_BUY_SHIELD_TEXT_HEADER;
        KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<current>", commonModel.getCost().ToString() );
        info.headerParameters.Add(pair);
        info.mainTextParameters.Add(pair);
        info.oneButton = true;
        info.acceptMethod = acceptButtonShieldSpendingGems;
        info.buttonAmountMethod = commonModel.getCost;

        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);

        _resourceGems = commonModel.getCost();
        _lastCommonModel = commonModel;
    }

    /// <summary>
    /// Extends any running shield rather than replacing it. End = now + max(0, remaining) +
    /// duration. For example, now 1000, remaining 300 and duration 3600 give 4900. With an expired
    /// shield, remaining is clamped to 0 and the end is 4600. The new end is set locally, sent with
    /// the player id and map cell in a node update, and the shield TID is also sent with BuyShield.
    /// </summary>
    public void acceptButtonShieldSpendingGems() {
        if (SingletonMono<GUIManager>.Instance.spendGems(_resourceGems)) {
            //go to Server, get all the info of the player and modify it.
            double shieldTime = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getShieldCT();
            double remaining = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(shieldTime);
            remaining = remaining < 0 ? 0 : remaining;
            double finishShieldUTCSeconds = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + remaining + _lastCommonModel.getDuration();
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setShieldCT(finishShieldUTCSeconds);
            Point pos = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();

            JSONNode data = JSON.Parse("{}").AsObject;
            data["i"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
            data["m"]["x"] = pos.x.ToString();
            data["m"]["y"] = pos.y.ToString();
            data["n"]["sct"] = finishShieldUTCSeconds.ToString();
            Client.emitCmd(CMD.NodeUpdate, data.ToString());

            string timeText = TimeUtils.getTimeString(_lastCommonModel.getDuration());
            KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<current>", timeText);
            string replaced = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_ADD_SHIELD, new KeyValuePair<string, string>[] { pair });
            SingletonMono<BothGUIManager>.Instance.showMessage( replaced, Color.white);

            //Update server part to sync the shield. It is reduntant, but this way it is simpler
            Client.sendCmd(CMD.BuyShield, _lastCommonModel.getTID().ToStringAsInt());

            hideAll();
        }
    }

	/// <summary>
	/// Marks the purchase as started and switches off the event system's object so the UI takes no
	/// input until purchaseFinish or onDisable turns it back on. If anything throws, the product
	/// lookup and the current event system are checked again, a descriptive exception is raised for
	/// whichever fails, and otherwise the purchase is attempted once more.
	/// </summary>
	public void clickInBilling(IShopElementData shopElement) {
        try {
			purchaseState = ShopPurchaceState.Purchasing;
            string idProduct = BillingShopModel.getByTID(shopElement.getTID()).Name;

            if (_eventSystem == null) {
                _eventSystem = EventSystem.current;
            }
            _eventSystem.gameObject.SetActive(false);
			vg_IAPManagers.Instance.BuyProduct( idProduct);
		} catch (Exception) {
			try {
				string id = BillingShopModel.getByTID(shopElement.getTID()).Name;
			} catch(Exception) {
				throw new Exception("clickInBilling  BillingShopModel.getByTID(shopElement.getTID()).Name is NULL");
			}
            _eventSystem = EventSystem.current;
            if (_eventSystem == null) {
                throw new Exception("clickInBilling Event System is NULL!");
            }

			try {
				string id = BillingShopModel.getByTID(shopElement.getTID()).Name;
				vg_IAPManagers.Instance.BuyProduct( id);
			} catch(Exception e) {
				throw new Exception("clickInBilling  PelriTor.IAP.vg_IAPManagers.Instance.BuyProduct is thowing exception"+ e);
			}
		}
    }

	/// <summary>
	/// Called with the store's result. Input is re-enabled first in either case. On success, the
	/// row's Diamonds are granted locally. Any builder-package extra is added only to the amount
	/// reported to the server, along with the transaction id, product name and USD price. The
	/// purchase event is logged, special items are granted, and the state moves to waiting for
	/// confirmation. On failure, an error is shown and the state returns to None.
	/// </summary>
	public void purchaseFinish(bool sucessful, vg_IAPManagers.IAPProduct product) {
		if (_eventSystem != null) { 
			_eventSystem.gameObject.SetActive(true);
		}

		if (sucessful) {
			BillingShopModel billingshopModel = BillingShopModel.FindByName( product.productID );

			int gems = billingshopModel.Diamonds;
			//Give gems first because buildings and traps will ned gems to be bought
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GEMS, gems, null);
			
			gems += checkIncreaseOfGemsSomethingSpecial( billingshopModel, gems);
			
			Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.BuyGems, new string[]{(string)vg_IAPManagers.Instance.getLastPurchaseEventArgs().purchasedProduct.transactionID, gems.ToString(), billingshopModel.Name, billingshopModel.USD.ToString()});

			Product purchasedProduct = vg_IAPManagers.Instance.getLastPurchaseEventArgs().purchasedProduct;

			// Log the purchase in Facebook log events
			SingletonMono<FacebookSDK>.Instance.FBEventPurchase(product.price, purchasedProduct.metadata.isoCurrencyCode, purchasedProduct);

			purchaseSomethingSpecial( billingshopModel);

            string replaced = TextModel.findByNameAndReplaceLbs(TID.TID_PURCHASE_SUCCESSFUL, new KeyValuePair<string, string>[] { });
            SingletonMono<BothGUIManager>.Instance.showMessage(replaced, Color.white);
            hideAll();
			purchaseState = ShopPurchaceState.WaitForConfirmingPurchase;
		} else {
            string replaced = TextModel.findByNameAndReplaceLbs(TID.TID_PURCHASE_ERROR, new KeyValuePair<string, string>[] { });
            SingletonMono<BothGUIManager>.Instance.showMessage(replaced, Color.red);
			// There was an error with the purchase.
			purchaseState = ShopPurchaceState.None;
		}
	}

    /// <summary>
    /// Check the amount of gems are going to get to buy some builder or special offer, according to level.
    /// </summary>
    private int checkIncreaseOfGemsSomethingSpecial(BillingShopModel model, int gems) {
        // Adds extra gems only for the builder package, based on the current builder maximum. For
        // example, a maximum of 2 picks BUILDER_PACKAGE_COST_3, 3 picks COST_4 and 4 picks COST_5.
        // At 5 or more, or for any other item, nothing is added.
        if (model.SpecialItem == SpecialOfferBuilder) {
            //check if we have all builders bought, so we just get gemsNeeded
            int builderMax = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.BUILDER);
            if (builderMax < 3) {
                return GlobalsModel.FindByName("BUILDER_PACKAGE_COST_3").NumberValue;
            } else if (builderMax < 4) {
                return GlobalsModel.FindByName("BUILDER_PACKAGE_COST_4").NumberValue;
            } else if (builderMax < 5) {
                return GlobalsModel.FindByName("BUILDER_PACKAGE_COST_5").NumberValue;
            }
		} else {
			return 0;
		}
		return 0;
    }

    /// <summary>
    /// After a purchase has been done correctrly (true) we perforn the special actions for that product
    /// </summary>
    private void purchaseSomethingSpecial(BillingShopModel model ) {
        // For the builder package, tells the server, then raises the builder maximum and current
        // count by 1 each. Any OfferSignal object is refreshed. Once the current count reaches
        // MAX_BUILDERS, the seen flag is saved locally and to the server and the signal is
        // refreshed again, and the shop's own offer slots are re-checked last.
        if (model.SpecialItem == SpecialOfferBuilder) {
            Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.BuyBuilder);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyMaxValue(EResource.BUILDER, 1);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.BUILDER, 1);

            string replaced = TextModel.findByNameAndReplaceLbs(TID.TID_BUILDER_BOUGHT, new KeyValuePair<string, string>[] {  });
            SingletonMono<BothGUIManager>.Instance.showMessage(replaced, Color.white);

            //Check again to hide builder offer if we have 5 builders or more
            GameObject offerSignal = GameObject.Find("OfferSignal");
            if (offerSignal != null) {
                offerSignal.GetComponent<GUIShopOfferSignal>().checkOffers();
            }

            //Save the seen flag if we have all builders bought
            int currentBuilders = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.BUILDER);
            if (GlobalsModel.FindByName("MAX_BUILDERS").NumberValue <= currentBuilders) {
                Singleton<SaveSys>.Instance.setString("OFFERS_BUILDER_SEEN", "1", SaveSys.Mode.LocalAndServer);
                GameObject offerSignal2 = GameObject.Find("OfferSignal");
                if (offerSignal2 != null) {
                    offerSignal2.GetComponent<GUIShopOfferSignal>().checkOffers();
                }
            }

			checkOffers();
		}
	}
    #endregion Click Methods

    
    #region Getters
    /// <summary>
    /// If the player has more than the resourceShop reward are available in resource
    /// </summary>
    /// <param name="resource"> This is the resource required</param>
    /// <param name="amount"> this is the amount required</param>
    public bool checkResource(EResource resource, int amount) {
        // Delegates to Requirements. The getters below are thin wrappers that let shop elements
        // query requirements and counts through the shop.
        return _requirements.haveEnoughResource(resource, amount);
    }

    public bool checkAmount(ICommonModel commonModel) {
        return _requirements.haveEnoughBuildingAmount(commonModel);
    }

    public bool checkLevel(ICommonModel commonModel) {
        return _requirements.haveEnoughBuildingLevel(commonModel, TID.TID_BUILDING_TOWN_HALL);
    }

    public int getCurrentAmount(TID tid) {
        return _buildingManager.getAmountBuilt(tid);
    }

    public int getMaxAmount(ICommonModel commonModel) {
        return _requirements.getMaxAmountOfBuilding(commonModel);
    }

    public Sprite getResourceSprite(EResource resource) {
        // Looks up the sprite by the enum's integer value, so it relies on the array having been
        // filled in enum order.
        return _resourceSprite[(int)resource];
    }
    #endregion Getters

    public int getGemsToBuild() {
        return _gemsToBuild;
    }

    public void canBuildAll(bool canBuild) {
        _canBuildAll = canBuild;
    }

    /// <summary>
    /// Adds or removes one TID from the allow-list used while _canBuildAll is false. Adding a TID
    /// that is already present, or removing one that is absent, changes nothing.
    /// </summary>
    public void modifyBuildingCanBuild(bool canBuild, TID tidBuilding) {
        if (canBuild) {
            if (!_buildingsCanBuild.Contains(tidBuilding)) {
                _buildingsCanBuild.Add(tidBuilding);
            }
        } else {
            if (_buildingsCanBuild.Contains(tidBuilding)) {
                _buildingsCanBuild.Remove(tidBuilding);
            }
        }
    }



	// This method helps in determining what actions are going to be performed 
	// according to the state of the application
	private void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e ) {
		// On pause, the application is told a purchase is in progress only while one is starting
		// or awaiting confirmation. On resume, the flag is cleared for None and
		// WaitForConfirmingPurchase but left as it was while still Purchasing.
		if (e.pause) {
			switch( purchaseState) {
				case ShopPurchaceState.Purchasing:
				case ShopPurchaceState.WaitForConfirmingPurchase:
					SingletonMono<GameApplication>.Instance.setPurchasing(true);
					break;
				default:
					SingletonMono<GameApplication>.Instance.setPurchasing(false);
					break;
			}
		} else {
			switch( purchaseState) {
				case ShopPurchaceState.None:
				case ShopPurchaceState.WaitForConfirmingPurchase:
					SingletonMono<GameApplication>.Instance.setPurchasing(false);
					break;
			}
		}
	}
}
