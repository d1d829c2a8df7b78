/*
 * Shows the upgrade dialog for a building or a research item, extending the info dialog with
 * upgrade time, XP, one or two resource costs, and a list of what the next level unlocks.
 * updateBot fills the cost button and then builds the unlock list according to the building type.
 * updateUpgradeButton sets the _buttonBlock and _noLevel flags, which clickInUpgradeButton reads
 * later. A click then hands a building upgrade to GUIManager, or, for a research item, checks both
 * costs, offers gems for any shortfall through a confirmation dialog, and starts research in the
 * research lab. The last cost, resource and gem price are kept in fields so the dialog callbacks
 * can act on them.
 */
using Warlanders.Networking;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using SimpleJSON;

public class GUIUpgradeDataDialog : GUIInfoDataDialog
{
    /// <summary>
    /// Controls for the first cost: the button image, which turns grey on a level block, and the
    /// amount text and icon.
    /// </summary>
    private Image _imageUpgradeButton;
    private TextMeshProUGUI _costUpgradeButton;
    private Image _imageUpgradeButtonResource;

    /// <summary>
    /// Controls for the second cost; they are hidden when the model has no second cost.
    /// </summary>
    private TextMeshProUGUI _costUpgradeButton2;
    private Image _imageUpgradeButtonResource2;
    private TextMeshProUGUI _timeTextToUpgrade;
    /// <summary>
    /// Set by any failed resource or level check. It only accumulates through |= and is reset at
    /// the start of updateUpgradeButton.
    /// </summary>
    private bool _buttonBlock;
    /// <summary>
    /// True only when the level requirement fails. The click shows the level message only when this
    /// and _buttonBlock are both set.
    /// </summary>
    private bool _noLevel;

    private TextMeshProUGUI _expAmount;
    private Transform _unlockElements;
    /// <summary>
    /// True when the model being upgraded is the research lab building itself, which is not the
    /// same as isFromResearchLab, since that one tests whether the model is a research item.
    /// </summary>
    private bool _isResearchLab;

    private GameObject _footer;
    private TextMeshProUGUI _footerText;
    /// <summary>
    /// The gem price, cost and resource from the last shortfall found by checkForResearch, read by
    /// the confirmation dialog callbacks.
    /// </summary>
    private int _gemsToResearch;
    private int _lastCost;
    private EResource _lastResource;
    private enum TypeCommonModel
    {
        UNIT,
        BUILDING,
        TRAP,
        SPELL
    }
    protected override void init()
    {
        base.init();
        // The children are found by fixed paths, so the prefab must contain each one. A missing
        // path makes Find return null and the GetComponent call throw.
        _imageUpgradeButton = transform.Find("Footer/Button").GetComponent<Image>();
        _costUpgradeButton = transform.Find("Footer/Button/Resources01/Text").GetComponent<TextMeshProUGUI>();
        _imageUpgradeButtonResource = transform.Find("Footer/Button/Resources01/Image").GetComponent<Image>();

        _costUpgradeButton2 = transform.Find("Footer/Button/Resources02/Text").GetComponent<TextMeshProUGUI>();
        _imageUpgradeButtonResource2 = transform.Find("Footer/Button/Resources02/Image").GetComponent<Image>();

        _timeTextToUpgrade = transform.Find("Footer/TimeText").GetComponent<TextMeshProUGUI>();
        _expAmount = transform.Find("Footer/Experience/ExpAmount").GetComponent<TextMeshProUGUI>();
        _unlockElements = transform.Find("Bot/UnlocksElements");
        _footerText = transform.Find("FooterText").GetComponent<TextMeshProUGUI>();
        _footer = transform.Find("Footer").gameObject;
    }

    /// <summary>
    /// Restores the footer, because checkTownHallLevel may have hidden it and shown the footer text
    /// during an earlier showing.
    /// </summary>
    protected override void updateData()
    {
        _isUpgrade = true;
        _isResearchLab = _model.getTID() == TID.TID_BUILDING_RESEARCH_LAB;
        if(!_footer.activeSelf)
        {
            _footer.SetActive(true);
        }
        if(_footerText.gameObject.activeSelf)
        {
            _footerText.gameObject.SetActive(false);
        }
        base.updateData();
    }

    public override void updateLeftTop()
    {
        // Shows the next level's sprite, so the image previews the upgraded item.
        Sprite levelImage = _model.getNextLevel().getUIBigSprite();
        _image.sprite = levelImage;
        setImageSize();
        checkIfStorageImage();
        checkIfAditinalImage();
    }

    public override void updateBot()
    {
        _description.text = string.Empty;
        updateUpgradeButton();
        updateDataByBuilding(_model.getTID());
    }

    public override void hide()
    {
        // Clears the unlock rows first so the next opening does not add rows on top of the old
        // ones.
        clear();
        base.hide();
    }

    private void clear()
    {
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();
        foreach (Transform child in list.transform)
        {
            // Destroy is deferred until the end of the frame, so removing children while this loop
            // runs does not disturb it.
            Destroy(child.gameObject);
        }
    }
    private void updateDataByBuilding(TID tid)
    {
        switch (tid)
        {
            case TID.TID_BUILDING_TOWN_HALL:
                updateDataTownHall();
                break;
            case TID.TID_BUILDING_BARRACK:
                updateDataBarrack();
                break;
            case TID.TID_BUILDING_DEFENSE_ARMY:
                updateDataDefenseArmy();
                break;
            case TID.TID_BUILDING_SPELL_HOUSE:
                updateDataSpellHouse();
                break;
            // Other building types hide the unlock panel entirely.
            default:
                _unlockElements.gameObject.SetActive(false);
                break;
        }
    }
    private void updateDataDefenseArmy()
    {
        newUnitUnlockedInDefArmy();
        reorderList();
    }
    private void updateDataBarrack()
    {
        newUnitUnlocked();
        reorderList();
    }

    private void updateDataSpellHouse()
    {
        newSpellUnlocked();
        reorderList();
    }

    private void updateDataTownHall()
    {
        newBuildingUnlocked();
        newTrapUnlocked();
        reorderList();
        // Runs after the list is built, so the footer swap does not depend on the list contents.
        checkTownHallLevel();
    }

    private void checkTownHallLevel()
    {
        // The row is looked up by the next level as text, so a town hall at level 4 reads row "5".
        // Its LevelReq is then compared with the player's level.
        int requirement = BaseModel<TownHallLevelModel>.FindByName((_model.getLevel() + 1).ToString(), 1).LevelReq;
        bool ok = requirement <= DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();

        if (!ok)
        {
            // When the player's level is too low, the footer with the button is replaced by a text
            // that states the required level.
            _footer.SetActive(false);
            _footerText.gameObject.SetActive(true);
            KeyValuePair<string, string> kvp2 = new KeyValuePair<string, string>("<level>", requirement.ToString());
            _footerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_TOWN_HALL_LEVEL_REQUIRED, new KeyValuePair<string, string>[] { kvp2 });
        }
    }

    /// <summary>
    /// Lists the building types whose maximum count grows at the next town hall level, along with
    /// how much it grows.
    /// </summary>
    private void newBuildingUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();
        string path = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade newItem = Resources.Load<GameObject>(path).GetComponent<GUINewItemAtUpgrade>();
        GUINewItemAtUpgrade newItemBuilding;
        int currentTHLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
        int amount;
        TID prevTID = TID.TID_NONE;
        Requirements requirements = Requirements.Instance;
        ICommonModel iCommon = null;
        foreach (BuildingModel item in BaseModel<BuildingModel>.getAllExcelRowsFirstLevel())
        {
            iCommon = item as ICommonModel;
            // Only consecutive rows with the same TID are skipped, so duplicate rows count as one
            // only when they sit next to each other.
            if (prevTID == iCommon.getTID() )
            {
                continue;
            }
            prevTID = iCommon.getTID();
            if (prevTID == TID.TID_BUILDING_TOWN_HALL || prevTID.ToString().ToLower().Contains("pve"))
                continue;
            // For example, a maximum of 3 at the next level and 2 now gives a row with amount 1,
            // while an unchanged maximum gives 0 and no row.
            amount = requirements.getMaxAmountOfBuildingByTownHallLevel(item, currentTHLevel + 1);
            amount -= requirements.getMaxAmountOfBuildingByTownHallLevel(item, currentTHLevel);
            if (amount > 0)
            {
                newItemBuilding = Instantiate(newItem.gameObject).GetComponent<GUINewItemAtUpgrade>();
                newItemBuilding.transform.SetParent(list.transform);
                newItemBuilding.transform.localScale = Vector3.one;
                newItemBuilding.name = item.getName();
                newItemBuilding.updateData(iCommon, amount);
            }
        }
        reorderList();
    }

    /// <summary>
    /// Lists traps the same way as buildings, using the same per-town-hall maximum counts.
    /// </summary>
    private void newTrapUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();
        string path = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade newItem = Resources.Load<GameObject>(path).GetComponent<GUINewItemAtUpgrade>();
        GUINewItemAtUpgrade newItemBuilding;
        int currentTHLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
        int amount;
        TID prevTID = TID.TID_NONE;
        Requirements requirements = Requirements.Instance;
        ICommonModel iCommon = null;
        foreach (TrapModel item in BaseModel<TrapModel>.getAllExcelRowsFirstLevel())
        {
            iCommon = item as ICommonModel;
            if (prevTID == iCommon.getTID())
            {
                continue;
            }
            prevTID = iCommon.getTID();
            if (prevTID == TID.TID_BUILDING_TOWN_HALL || prevTID.ToString().ToLower().Contains("pve"))
                continue;
            amount = requirements.getMaxAmountOfBuildingByTownHallLevel(item, currentTHLevel + 1);
            amount -= requirements.getMaxAmountOfBuildingByTownHallLevel(item, currentTHLevel);
            if (amount > 0)
            {
                newItemBuilding = Instantiate(newItem.gameObject).GetComponent<GUINewItemAtUpgrade>();
                newItemBuilding.transform.SetParent(list.transform);
                newItemBuilding.transform.localScale = Vector3.one;
                newItemBuilding.name = item.getName();
                newItemBuilding.updateData(iCommon, amount);
            }
        }
        reorderList();
    }

    /// <summary>
    /// Lists a spell when it cannot be built at the current level but can at the next one. The row
    /// amount is 0, and updateDataSpellHouse lays out the list afterwards.
    /// </summary>
    private void newSpellUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();
        string path = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade newItem = Resources.Load<GameObject>(path).GetComponent<GUINewItemAtUpgrade>();
        GUINewItemAtUpgrade newItemSpell;
        int nextLevel = _model.getLevel() + 1;
        Requirements requirements = Requirements.Instance;
        bool canCreate;
        TID tid;
        ICommonModel iCommon = null;
        foreach (SpellModel item in BaseModel<SpellModel>.getAllExcelRowsFirstLevel())
        {
            iCommon = item as ICommonModel;
            tid = iCommon.getTID();

            canCreate = !requirements.canBuildSpell(tid, nextLevel - 1);
            canCreate &= requirements.canBuildSpell(tid, nextLevel);
            if (canCreate)
            {
                newItemSpell = Instantiate(newItem.gameObject).GetComponent<GUINewItemAtUpgrade>();
                newItemSpell.transform.SetParent(list.transform);
                newItemSpell.transform.localScale = Vector3.one;
                newItemSpell.name = item.Name;
                newItemSpell.updateData(iCommon, 0);
            }
        }
    }
    /// <summary>
    /// Lists unit types whose UnitType is "Attack" that become buildable at the next level and were
    /// not buildable at the current one.
    /// </summary>
    private void newUnitUnlocked()
    {
        _unlockElements.gameObject.SetActive(true);
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();
        string path = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade newItem = Resources.Load<GameObject>(path).GetComponent<GUINewItemAtUpgrade>();
        GUINewItemAtUpgrade newItemUnit;
        int nextLevel = _model.getLevel() + 1;
        Requirements requirements = Requirements.Instance;
        bool canCreate;
        TID tid;
        ICommonModel iCommon;
        foreach (UnitModel item in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
        {
            iCommon = item as ICommonModel;
            if (((UnitModel)iCommon).UnitType != "Attack")
            {
                continue;
            }
            tid = item.TID;

            canCreate = !requirements.canBuildUnit(tid, TroopType.Troop, nextLevel - 1);
            canCreate &= requirements.canBuildUnit(tid, TroopType.Troop, nextLevel);
            if (canCreate)
            {
                newItemUnit = Instantiate(newItem.gameObject).GetComponent<GUINewItemAtUpgrade>();
                newItemUnit.transform.SetParent(list.transform);
                newItemUnit.transform.localScale = Vector3.one;
                newItemUnit.name = item.Name;
                newItemUnit.updateData(iCommon, 0);
            }
        }
    }
    /// <summary>
    /// Same test as newUnitUnlocked, but only for unit types whose UnitType is "Defense".
    /// </summary>
    private void newUnitUnlockedInDefArmy()
    {
        _unlockElements.gameObject.SetActive(true);
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();
        string path = "gui/Dialogs/UpgradeDialog/NewItemAtUpgrade";
        GUINewItemAtUpgrade newItem = Resources.Load<GameObject>(path).GetComponent<GUINewItemAtUpgrade>();
        GUINewItemAtUpgrade newItemUnit;
        int nextLevel = _model.getLevel() + 1;
        Requirements requirements = Requirements.Instance;
        bool canCreate;
        TID tid;
        ICommonModel iCommon;
        foreach (UnitModel item in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
        {
            iCommon = item as ICommonModel;
            if (((UnitModel)iCommon).UnitType != "Defense")
            {
                continue;
            }
            tid = item.TID;

            canCreate = !requirements.canBuildUnit(tid, TroopType.Troop, nextLevel - 1);
            canCreate &= requirements.canBuildUnit(tid, TroopType.Troop, nextLevel);
            if (canCreate)
            {
                newItemUnit = Instantiate(newItem.gameObject).GetComponent<GUINewItemAtUpgrade>();
                newItemUnit.transform.SetParent(list.transform);
                newItemUnit.transform.localScale = Vector3.one;
                newItemUnit.name = item.Name;
                newItemUnit.updateData(iCommon, 0);
            }
        }
    }
    public void reorderList()
    {
        UIList list = _unlockElements.Find("Scroll/List").GetComponent<UIList>();
        // Lays out the rows, resizes the list, and scrolls back to the start so each opening
        // begins at the first row.
        list.Reposition(update: true);
        list.resize(0, 0);

        ScrollRect scroll = list.transform.parent.GetComponent<ScrollRect>();
        scroll.normalizedPosition = Vector2.zero;
        // Scrolling is turned off when the content is narrower than the scroll area.
        if(list.GetComponent<RectTransform>().sizeDelta.x < scroll.GetComponent<RectTransform>().sizeDelta.x)
        {
            scroll.enabled = false;
        }
        else
        {
            scroll.enabled = true;
        }
    }
    private void updateUpgradeButton()
    {
        // Time, cost and XP all describe the level after the current one.
        int nextLevel = _model.getLevel() + 1;
        float upgradeTime = 0;
        if (isFromResearchLab(_model))
            upgradeTime = _model.getTotalUpgradeInSec(nextLevel);
        else
            upgradeTime = _model.getTotalUpgradeInSec(nextLevel);
        _timeTextToUpgrade.text = TimeUtils.getTimeString(upgradeTime, false, 1);

        Sprite resourceSprite = ResourceModel.getResourceIcon(_model.getResourceCost());
        _imageUpgradeButtonResource.sprite = resourceSprite;
        _costUpgradeButton.text = string.Empty + _model.getUpgradeCost();
        // Both flags are reset here, so block state never carries over from an earlier model.
        _buttonBlock = false;
        _noLevel = false;
        // A resource the player lacks turns its amount red and sets _buttonBlock but not _noLevel,
        // so the click still goes ahead and a research item can buy the shortfall.
        if (!correctResource(true))
        {
            blockResource(true, true);
            _noLevel = false;
        }
        else
        {
            blockResource(false, true);
        }

        // A second cost is shown and checked only when it is above zero.
        if (_model.getUpgradeCost2() > 0)
        {
            _costUpgradeButton2.gameObject.SetActive(true);
            _imageUpgradeButtonResource2.gameObject.SetActive(true);
            resourceSprite = ResourceModel.getResourceIcon(_model.getResourceCost2());
            _imageUpgradeButtonResource2.sprite = resourceSprite;
            _costUpgradeButton2.text = string.Empty + _model.getUpgradeCost2();
            
            if (!correctResource(false))
            {
                blockResource(true, false);
                _noLevel = false;
            }
            else
            {
                blockResource(false, false);
            }
        }
        else
        {
            _costUpgradeButton2.gameObject.SetActive(false);
            _imageUpgradeButtonResource2.gameObject.SetActive(false);
        }

        // A failed level check greys the button and sets _noLevel, which makes the click show the
        // requirement message instead.
        if (!correctLevel())
        {
            _noLevel = true;
            blockLevel(true);
        }
        else
        {
            blockLevel(false);
        }

        string expAmount = string.Empty;
        // A research item reports its own XP, while a building reports the XP of its next level.
        if (isFromResearchLab(_model))
            expAmount = _model.getConstructionXP().ToString();
        else
            expAmount = _model.getNextLevel().getConstructionXP().ToString();
        _expAmount.text = expAmount;

        if(_isResearchLab)
        {
            // Uses the first research lab on the map, so at least one must exist. While that lab
            // is researching, the button is greyed without setting _noLevel, and the click then
            // reaches the researching check.
            ResearchLab research = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB)[0] as ResearchLab;
            if (research != null && research.isResearchingOn())
                blockLevel(true);
        }
    }

    /// <summary>
    /// Checks the first or the second cost against the player's stock of that cost's resource.
    /// </summary>
    bool correctResource(bool mainResource = true)
    {
        if (mainResource)
            return Singleton<Requirements>.Instance.haveEnoughResource(_model.getResourceCost(), _model.getUpgradeCost());
        return Singleton<Requirements>.Instance.haveEnoughResource(_model.getResourceCost2(), _model.getUpgradeCost2());
    }

    /// <summary>
    /// Sets the block flag but never clears it, so any one failing check keeps the button blocked
    /// until the next refresh.
    /// </summary>
    void blockResource(bool block, bool mainResource = true)
    {
        _buttonBlock |= block;

        if (block)
        {
            if (mainResource)
                _costUpgradeButton.color = Color.red;
            else
                _costUpgradeButton2.color = Color.red;
        }
        else
        {
            if (mainResource)
                _costUpgradeButton.color = Color.white;
            else
                _costUpgradeButton2.color = Color.white;
        }
    }

    /// <summary>
    /// A research item is checked against the research lab's level using the model itself, while a
    /// building checks its next level against the town hall.
    /// </summary>
    bool correctLevel()
    {
        ICommonModel modelToCheck = null;
        TID thCheker = TID.TID_BUILDING_TOWN_HALL;
        if (isFromResearchLab(_model))
        {
            thCheker = TID.TID_BUILDING_RESEARCH_LAB;
            modelToCheck = _model;
        }
        else
        {
            modelToCheck = _model.getNextLevel();
        }

        return Singleton<Requirements>.Instance.haveEnoughBuildingLevel(modelToCheck, thCheker);
    }

    void blockLevel(bool block)
    {
        _buttonBlock |= block;

        if (block)
        {
            _imageUpgradeButton.color = Color.grey;
        }
        else
        {
            _imageUpgradeButton.color = Color.white;
        }
    }

    public void clickInUpgradeButton()
    {

        // The level message is shown only when the level check failed. The text and level come
        // from the model for a research item and from its next level for a building.
        if (_buttonBlock && _noLevel)
        {
            int levelTh = 0;
            TID messTID = TID.TID_NONE;
            if(isFromResearchLab(_model))
            {
                messTID = TID.TID_TEXT_RESEARCH_LAB_CANNOT_RESEARCH_NO_LEVEL;
                levelTh = _model.getTHLevel();
            }
            else
            {
                messTID = TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL;
                levelTh = _model.getNextLevel().getTHLevel();
            }
            KeyValuePair<string, string> kvp = new KeyValuePair<string, string>("<level>", levelTh.ToString());
            string message = TextModel.findByNameAndReplaceLbs(messTID, new System.Collections.Generic.KeyValuePair<string, string>[] { kvp });
            SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);
            return;
        }
        // Upgrading the lab itself is refused while it is researching.
        if(_isResearchLab)
        {
            ResearchLab research = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB)[0] as ResearchLab;
            if (research != null && research.isResearchingOn())
            {
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CANNOT_UPGRADE_RESEARCH_LAB_BECAUSE_RESEARCHING, Color.red);
                return;
            }
        }

        // A building upgrade is handed to GUIManager, and the dialog then closes.
        if (!isFromResearchLab(_model))
        {
            if (SingletonMono<GUIManager>.Instance != null)
                SingletonMono<GUIManager>.Instance.upgradeBuilding(true);
            hide();
        }
        else
        {
            checkForResearch();
        }
    }

    /// <summary>
    /// Checks the first cost and then the second. The first one that falls short opens a gem
    /// purchase; if neither does, research starts. For example, a cost of 1000 with 700 in stock
    /// gives a shortfall of 300, which gemsForResource prices in gems.
    /// </summary>
    private void checkForResearch()
    {
        ResearchLab research = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB)[0] as ResearchLab;
        if (research.isResearchingOn())
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_MESSAGE_ALREADY_RESEARCHING, new KeyValuePair<string, string>[] {});
            SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);
            return;
        }
        _lastCost = _model.getUpgradeCost();
        _lastResource = _model.getResourceCost();
        if (!Requirements.Instance.haveEnoughResource(_lastResource, _lastCost))
        {
            int cost = _lastCost - DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue(_lastResource);
            _gemsToResearch = DataPersistent.Instance.getMainPlayer().getResourceM().gemsForResource(_lastResource, cost);
            buyResourceForResearch();
        }
        else
        {
            _lastCost = _model.getUpgradeCost2();
            _lastResource = _model.getResourceCost2();
            if (!Requirements.Instance.haveEnoughResource(_lastResource, _lastCost))
            {
                int cost = _lastCost - DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue(_lastResource);
                _gemsToResearch = DataPersistent.Instance.getMainPlayer().getResourceM().gemsForResource(_lastResource, cost);
                buyResourceForResearch();
            }
            else
            {
                startResearch();
            }
        }
    }

    /// <summary>
    /// Shows a one-button confirmation naming the missing resource. The button amount is read from
    /// _gemsToResearch, and accepting calls spendGemsAndStartResearch.
    /// </summary>
    private void buyResourceForResearch()
    {
        GUIConfirmationDialogInfo cdi = new GUIConfirmationDialogInfo();
        cdi.oneButton = true;
        cdi.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;
        cdi.headerParameters.Add(new KeyValuePair<string, string>("<resource>", _lastResource.ToString()));

        cdi.mainText = TID.TID_BUY_MISSING_RESOURCE;
        cdi.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", _lastResource.ToString()));
        cdi.acceptMethod = spendGemsAndStartResearch;
        cdi.buttonAmountMethod = getGemsToResearch;
        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(cdi);
    }

    /// <summary>
    /// When the check fails, the max-storage message is shown and nothing is bought.
    /// </summary>
    private void spendGemsAndStartResearch()
    {
        if (Requirements.Instance.haveEnoughResourceMaximum(_lastResource, _lastCost))
        {
            if (SingletonMono<GUIManager>.Instance.spendGems(_gemsToResearch))
            {
                // The shortfall is computed again from the current stock, applied to the local
                // store, and sent to the server as a BuyResources command with the resource's TID
                // and the amount.
                int cost = _lastCost - DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue(_lastResource);
                DataPersistent.Instance.getMainPlayer().getResourceM().modifyCurrentValue(_lastResource, cost);
                Client.sendCmd(CMD.BuyResources, this, ResourceManager.EResourceToTID(_lastResource).ToStringAsInt(), cost.ToString());
                updateBot();
                // Checking again lets a second cost open its own purchase, or starts research once
                // both costs are covered.
                checkForResearch();
            }
            else
            {
                // If the gems cannot be spent, every dialog is closed.
                SingletonMono<GUIManager>.Instance.hideAllDialogs();
            }
        }
        else
        {
            string messageMaximum = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE, new KeyValuePair<string, string>[] { });
            SingletonMono<BothGUIManager>.Instance.showMessage(messageMaximum, Color.red);
        }
    }

    private int getGemsToResearch()
    {
        return _gemsToResearch;
    }

    /// <summary>
    /// Starts the research in the first research lab and then closes the dialog through its back
    /// action.
    /// </summary>
    private void startResearch()
    {
        ResearchLab research = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB)[0] as ResearchLab;
        research.startResearch(_model);
        _dialog.clickInBack();
    }

    /// <summary>
    /// A model is a research item when its TID type is unit, spell or misc research.
    /// </summary>
    private bool isFromResearchLab(ICommonModel model)
    {
        return model.getTIDType() == TID.TID_RESEARCH_TYPE_UNIT || model.getTIDType() == TID.TID_RESEARCH_TYPE_SPELL || model.getTIDType() == TID.TID_RESEARCH_TYPE_MISC;
    }
}
