/*
 * Coordinates the game's GUI as a scene singleton. On Awake it fills the GUI prefab pools, resets
 * the shared building HUD widgets to free slots, initializes the dialog manager and the other
 * listed elements, and subscribes to SceneManager load events, which OnDestroy removes again. It
 * tracks a current and a previous entity/model pair, which dialogs, header text and building
 * buttons read. A popup-open flag is set directly by the show methods and can be recomputed by
 * scanning registered elements, dialog-manager dialogs and the confirmation dialog. Most show
 * paths hide the injected building-buttons manager before a dialog appears, so
 * setGUIBuildingButtons must run before the methods that use it without a null check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using GarnoVik;
using GarnoVik.Loading;

public class GUIManager : SingletonMono<GUIManager>
{
    /// <summary>
    /// Values start at 1, so SIZE is 27, one more than the number of dialogs. The names matter:
    /// openDialog(string) parses them with Enum.Parse, and the reflection fallback builds a type
    /// name from ToString, so renaming a value changes both lookups.
    /// </summary>
    public enum EDialogs
    {
        DailyBountyDialog = 1,
        InfoDataDialog,
        UpgradeDataDialog,
        ArmyCampDataDialog,
        HonorPayoutDialog,
        ClanHonorPayoutDialog,
        ClanDialog,
        CreateClanDialog,
        SpellDialog,
        DonateTroopDialog,
        SupportCampDataDialog,
        RankDialog,
        ResearchLabDialog,
        GemsDialog,
        RepairDialog,
        BarrackDialog,
        DefArmyDialog,
        SettingsDialog,
        BattleLogDialog,
        AlertBattleLogDialog,
        LeagueDialog,
        AchievementDialog,
        Shop,
        ShopDialog,
        OfferDialog,
        ChapterInfoDialog,
        SIZE,
    }
    /// <summary>
    /// Each entry gets init() once in Awake, walking the list from the last index to the first.
    /// </summary>
    [Header("Other GUI Elements To Init")]
    public  List<GUIElement>        _others;
    [Header("DialogManager")]
    public  GUIDialogManager        _dialogManager;
    /// <summary>
    /// The inspector value is replaced in initGUIPools by a GameObject.Find lookup, so the pools
    /// always parent to that scene object.
    /// </summary>
    [Header("Pools")]
    public  Transform               _poolGUIContainer;
    public  GameObject              _prefabInventoryItem;
    public  GameObject              _prefabInventoryItemActive;
    public  GameObject              _prefabRouletteInventoryItem;
    public  GameObject              _prefabChatMessage;
    [Header("shopPrefabs")]
    public  GUIShopBuildingElement  _prefabShopBuildingElemnt;
    public  GUIShopResourceElement  _prefabShopResourceElemnt;
    public  GUIShopBillingElement   _prefabShopBillingElemnt;
    public  GUIShopShieldElement    _prefabShopShieldElemnt;
    public  GUIChatPositionButton   _prefabChatPositionButtonElement;
    public  CloudsController        _clouds;
    /// <summary>
    /// Each array element is a slot that can be lent to one entity. A slot whose
    /// getBattleMapEntity() returns null is free, and the showShared* methods claim and release
    /// slots on that basis.
    /// </summary>
    [Header("Share Building GUI")]
    public MoveArrowParent              _sharedBuildingArrow;
    public BHUDConstruction             _sharedConstructionButtons;
    public  BHUDUpgradeBarParent[]      _sharedUpgradeBar;
    public  BHUDRemoveBarParent[]       _sharedRemoveBar;
    public  BHUDNameParent[]            _sharedBHUDNameText;
    public  BHUDLevelParent[]           _sharedBHUDLevelText;
    public  BHUDRepairBarParent[]       _sharedRepairBar;
    [Header("GUI Info Bubble")]
    public  GUIAditionalGUIInfo          _guiInfo;
    private GUIBuildingButtonsManager   _buildingButtons;
    private GUIActiveItemDialog         _activeItemDialog;
    private GUIItemDialog               _itemDialog;
    private GUIChat                     _chat;
    /// <summary>
    /// Registry of GUI elements that checkSomePopUpOpen, closeAllGUI, the reflection openDialog and
    /// getGUIElementyByName scan. Entries arrive through setItemDialog, setActiveItemDialog and
    /// addGUIElement.
    /// </summary>
    private List<GUIElement>            _GUIElements;
    private bool                        _somePopUpOpen;
    /// <summary>
    /// Current/last pairs form a one-step history: setModel and setEntity shift the current value
    /// into the last one, and restoreLastData copies it back.
    /// </summary>
    private ICommonModel                _currentModel;
    private BattleMapGameEntity         _currentEntity;
    private ICommonModel                _lastModel;
    private BattleMapGameEntity         _lastEntity;

    /// <summary>
    /// Set when the battle map scene loads. Until then hideShop does nothing.
    /// </summary>
    private bool                        _finishLoad = false;

    private ScenesTransition            _transitions;
    /// <summary>
    /// When set, a showButtons call made within 0.2 seconds of avoidNextOpenButton is swallowed.
    /// </summary>
    private bool                        _avoidNextOpenButton;
    private double                      _timeSetAvoidNextButton;

    private RateAppLogic _rateAppLogic;

    public override void Awake()
    {
        // The registry list is created before any init step, so elements that register themselves
        // during the later calls have a list to add to.
        base.Awake();
        _GUIElements = new List<GUIElement>();
        initGUIPools();
        // Both handlers run on each battle map load: finishLoad marks loading done and refreshes
        // the shop, and onBattleMapWasLoaded resets the building HUD in an uncached village.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += finishLoad;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapWasLoaded;
        SingletonMono<SceneManager>.Instance.OnQuestGuySceneWasLoaded += onQuestGuySceneWasLoadedHandler;
        initSharedBuildingGUI();
        initDialogs();
        initOthers();
        initRateAppLogic();
    }

    /// <summary>
    /// Frees every remove-bar slot by setting it up with no entity.
    /// </summary>
    private void onBuildingsStartLoading()
    {
        foreach (BHUDRemoveBarParent bar in getAllSharedRemoveBar())
        {
            bar.setupWith(null, false);
        }
    }

    private void onBattleMapWasLoaded()
    {
        bool isVillage = SingletonMono<SceneManager>.Instance.isVillage();
        bool isCachedVillage = SingletonMono<SceneManager>.Instance.isMainPlayerBattleMapSceneCached();
        // Only a village scene that was not cached gets a clean HUD. Passing null with selected
        // false makes each show method pick the highest-index slot whose entity is already null.
        if (isVillage && !isCachedVillage)
        {
            hideButtons();
            showSharedBuildingMoveArrow(null, false);
            showSharedLevelText(null, false);
            showSharedNameText(null, false);
        }
        else
        {
        }
    }

    private void onQuestGuySceneWasLoadedHandler()
    {
    }

    private void initGUIPools()
    {
        // The path must exist in the scene. Otherwise Find returns null and reading .transform
        // throws before any pool is created.
        _poolGUIContainer = GameObject.Find("BothGUIManager/PoolsContainer").transform;
        PoolSystem.initGUIShopBuildingPrefabPool(_prefabShopBuildingElemnt.gameObject, _poolGUIContainer);
        PoolSystem.initGUIShopResourcePrefabPool(_prefabShopResourceElemnt.gameObject, _poolGUIContainer);
        PoolSystem.initGUIShopBillingPrefabPool(_prefabShopBillingElemnt.gameObject, _poolGUIContainer);
        PoolSystem.initGUIShopShieldPrefabPool(_prefabShopShieldElemnt.gameObject, _poolGUIContainer);
        PoolSystem.initGUIChatPosButtonPrefabPool(_prefabChatPositionButtonElement.gameObject, _poolGUIContainer);
        PoolSystem.initGUIInventoryItemPrefabPool(_prefabInventoryItem, _poolGUIContainer);
        PoolSystem.initGUIInventoryActiveItemPrefabPool(_prefabInventoryItemActive, _poolGUIContainer);
        PoolSystem.initGUIRouletteInventoryItemPrefabPool(_prefabRouletteInventoryItem, _poolGUIContainer);
        PoolSystem.initGUIChatMessagesPrefabPool(_prefabChatMessage, _poolGUIContainer);
    }

    private void initDialogs()
    {
        _dialogManager.init();
    }

    private void initOthers()
    {
        for (int i = _others.Count - 1; i >= 0; --i)
        {
            _others[i].init();
        }
    }

    private void initSharedBuildingGUI()
    {
        // Every shared widget is initialized and then set up with no entity, so all slots start
        // free for the showShared* methods.
        _sharedBuildingArrow.setupWith(null, false);
        _sharedConstructionButtons.init();
        _sharedConstructionButtons.setupWith(null, false);
        for (int i = _sharedUpgradeBar.Length - 1; i >= 0; --i)
        {
            _sharedUpgradeBar[i].init();
            _sharedUpgradeBar[i].setupWith(null, false);
        }
        for (int i = _sharedRemoveBar.Length - 1; i >= 0; --i)
        {
            _sharedRemoveBar[i].init();
            _sharedRemoveBar[i].setupWith(null, false);
        }
        for (int i = _sharedBHUDNameText.Length - 1; i >= 0; --i)
        {
            _sharedBHUDNameText[i].init();
            _sharedBHUDNameText[i].setupWith(null, false);
        }
        for (int i = _sharedBHUDLevelText.Length - 1; i >= 0; --i)
        {
            _sharedBHUDLevelText[i].init();
            _sharedBHUDLevelText[i].setupWith(null, false);
        }
        for (int i = _sharedRepairBar.Length - 1; i >= 0; --i)
        {
            _sharedRepairBar[i].init();
            _sharedRepairBar[i].setupWith(null, false);
        }
    }

    private void initRateAppLogic()
    {
        new RateAppLogic();
    }

    #region "Pop Ups"
    private void finishLoad()
    {
        _finishLoad = true;

        // Refreshes the shop's count of buildings not yet built now that the map is available.
        updateShopData();
    }

    public bool isSomePopUpOpen()
    {
        return _somePopUpOpen;
    }

    public void setSomePopUpOpen(bool open)
    {
        _somePopUpOpen = open;
    }

    /// <summary>
    /// Recomputes the popup flag from scratch, ignoring exclude, which lets a closing element ask
    /// whether anything else is still open. Registered elements are checked first, then the dialog
    /// manager's dialogs, then the confirmation dialog, and the first open one found sets the flag
    /// to true and returns.
    /// </summary>
    public void checkSomePopUpOpen(GUIElement exclude = null)
    {
        setSomePopUpOpen(false);

        foreach (GUIElement element in _GUIElements)
        {
            if (exclude != element)
            {
                if (element.isVisible())
                {
                    setSomePopUpOpen(true);
                    return;
                }
            }
        }

        GUIDialogContent excludeContent = null;
        // When exclude is the generic dialog, the content it currently shows is the entry to skip
        // among the dialog manager's dialogs.
        GUIGenericDialog dialog = exclude as GUIGenericDialog;
        if (dialog != null)
        {
            excludeContent = dialog.getActiveDialog();
        }
        foreach(KeyValuePair<EDialogs, GUIDialogContent> pair in _dialogManager.getAllDialogs())
        {
            if (pair.Value == excludeContent)
            {
                continue;
            }

            if (pair.Value.isActiveAndEnabled)
            {
                setSomePopUpOpen(true);
                return;
            }
        }

        if (SingletonMono<BothGUIManager>.Instance != null)
        {
            GUIElement confirmationWindow = SingletonMono<BothGUIManager>.Instance.getConfirmationDialog();
            if (exclude != confirmationWindow)
            {
                // This is reached only when nothing earlier was open, so the flag is false here
                // and ends up equal to the confirmation dialog's visibility.
                _somePopUpOpen |= confirmationWindow.isVisible();
                setSomePopUpOpen(_somePopUpOpen);
            }
        }
    }

    /// <summary>
    /// Hides only registered elements that are visible. Dialog-manager dialogs and the popup flag
    /// are left unchanged.
    /// </summary>
    public void closeAllGUI()
    {
        foreach(GUIElement element in _GUIElements)
        {
            if(element.isVisible())
            {
                element.hide();
            }
        }
    }
    #endregion

    #region "Shop"
    public void showShop(string categoryToOpen = "")
    {
        // Clicks during a scene transition are ignored.
        if(SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
        {
            return;
        }

        if(_buildingButtons != null && _buildingButtons.isShowingButtons())
        {
            _buildingButtons.hideButtons(false);
        }

        // With a category, the shop's own category button handler is used instead of the plain
        // open. For example, showShop("X") calls clickInShopButton("X", false) on the Shop dialog.
        if (!string.IsNullOrEmpty(categoryToOpen))
        {
            GUIShop shop = _dialogManager.getDialog(EDialogs.Shop) as GUIShop;
            shop.clickInShopButton(categoryToOpen, false);
        }
        else
        {
            openDialog(EDialogs.Shop);
        }

        setSomePopUpOpen(true);
        // Battle-map entity selection is switched off while the shop is open.
        SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().setBattleMapEntitySelection(false);
    }

    public void hideAllDialogs()
    {
        _dialogManager.hideAll();

        // Dialogs that cleared the selection get the previous entity and model back, so the check
        // that follows can re-show buttons for them.
        if (_currentEntity == null)
        {
            restoreLastData();
        }

        checkShowButtons();
    }

    public void hideShop()
    {
        // Calls that arrive before the battle map has loaded are ignored.
        if(!_finishLoad) return;

        checkShowButtons();
    }

    public void updateShopData()
    {
        // Skipped when a BuildingManager exists and the main base level is 0 or lower. When
        // BuildingManager is null, the check does not block the update.
        if(Singleton<BuildingManager>.Instance != null && Singleton<BuildingManager>.Instance.getMainBaseLevel() <= 0)
        {
            return;
        }

        // The shop count is only refreshed when no scene is loading.
        if (!SingletonMono<SceneManager>.Instance.isLoadingScene())
        {
            ((GUIShop)_dialogManager.getDialog(EDialogs.Shop)).updateNumberBuildingNotBuilt();
        }
    }
    #endregion

    #region "Buttons"
    /// <summary>
    /// Calling this twice in a row drops the older value: after setModel(A) then setModel(B), last
    /// is A and current is B.
    /// </summary>
    public void setModel(ICommonModel model)
    {
        _lastModel = _currentModel;
        _currentModel = model;
    }

    public void setEntity(BattleMapGameEntity entity)
    {
        _lastEntity = _currentEntity;
        _currentEntity = entity;
    }

    public void restoreLastData()
    {
        _currentEntity = _lastEntity;
        _currentModel = _lastModel;
    }

    public void showButtons(BattleMapGameEntity entity, bool force = false)
    {
        // The entity is recorded even when the call is then suppressed. The model is only replaced
        // when the entity is non-null, so showButtons(null) keeps the previous model as current.
        setEntity(entity);
        if (entity != null)
        {
            setModel(entity.getCommonModel());
        }

        if (_avoidNextOpenButton)
        {
            // Example: the flag is set at 10.0 s. A call at 10.1 s is swallowed and clears the
            // flag. A call at 10.5 s shows the buttons and leaves the flag set.
            if (Time.realtimeSinceStartup - _timeSetAvoidNextButton < 0.2f)
            {
                _avoidNextOpenButton = false;
                return;
            }
        }
        if (_buildingButtons != null)
        {
            _buildingButtons.showButtons(entity, force);
        }
    }
    
    public void hideButtons()
    {
        if (_buildingButtons != null && _buildingButtons.isShowingButtons())
        {
            _buildingButtons.hideButtons(true);
        }
    }

    public void resetButtons(bool force = false)
    {
        hideButtons();
        // The suppression flag is lifted only for this re-show, so a pending avoidNextOpenButton
        // still applies to the next outside call. Because showButtons calls setEntity with the
        // current entity, current and last become equal afterwards. For example, current A and
        // last B become A and A.
        bool avoidNext = _avoidNextOpenButton;
        _avoidNextOpenButton = false;
        showButtons(_currentEntity, force);
        _avoidNextOpenButton = avoidNext;
    }

    /// <summary>
    /// Only refreshes buttons that are already showing, rebuilding them for the current entity.
    /// Hidden buttons stay hidden.
    /// </summary>
    public void checkShowButtons()
    {
        if(_buildingButtons.isShowingButtons())
        {
            _buildingButtons.showButtons(_currentEntity, false);
        }
    }

    public void clickInBuildingButton(GUIBuildingButton buildingButton)
    {
        // Unless all buttons are allowed, a button type missing from the allowed list is ignored.
        if (!_buildingButtons.isAllowAllButtons() && !_buildingButtons.getButtonsAllowed().Contains(buildingButton.getTypeButton()))
        {
            return;
        }

        // If the dialog manager opens a dialog for this button, the buttons are hidden behind it.
        // Otherwise the button's action is handled by the buttons manager.
        if (_dialogManager.openDialog(buildingButton))
        {
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }
        }
        else
        {
            _buildingButtons.clickInButton(buildingButton.getTypeButton());
        }
    }
    #endregion

    public void handleFinishAnyProduction(int buildingID, Productions.Production production)
    {
        // Rebuilds the buttons only when they are showing for the building whose production
        // finished. The production argument is not read.
        if (_buildingButtons.isShowingButtons() && _currentEntity.getID() == buildingID)
        {
            resetButtons();
        }
    }
    #region "Dialog Window"
    public void hideDialog()
    {
        // Uses the stored popup flag rather than rescanning, so the buttons reappear only if that
        // flag was already cleared.
        if (_buildingButtons != null && _buildingButtons.isShowingButtons() && !isSomePopUpOpen())
        {
            showButtons(getCurrentEntity());
        }
    }

    public void showItemDialog()
    {
        // Does nothing until setItemDialog has supplied the dialog.
        if (_itemDialog != null)
        {
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }
            _itemDialog.show(true);
            setSomePopUpOpen(true);
        }
    }

    public void showActiveItemDialog()
    {
        // Does nothing until setActiveItemDialog has supplied the dialog.
        if (_activeItemDialog != null)
        {
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }
            _activeItemDialog.show(true);
            setSomePopUpOpen(true);
        }
    }

    public void openDialog(string dialog)
    {
        // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not an
        // EDialogs value.
        EDialogs typeDialog = (EDialogs)Enum.Parse(typeof(EDialogs), dialog);
        openDialog(typeDialog);
    }

    public void openDialog(EDialogs dialog, ICommonModel model = null, BattleMapGameEntity entity = null)
    {
        if(_dialogManager.hasDialog(dialog))
        {
            // The current entity is kept when it already belongs to the given model, so reopening
            // a dialog for the same model does not clear the selection. The model is replaced in
            // either case.
            if (_currentEntity == null || _currentEntity.getCommonModel() != model)
            {
                setEntity(entity);
            }
            setModel(model);
            // Building buttons are hidden only when the dialog manager reports that it opened the
            // dialog.
            if (_dialogManager.openDialog(dialog))
            {
                if (_buildingButtons.isShowingButtons())
                {
                    _buildingButtons.hideButtons(false);
                }
            }
        }
        else
        {
            // Dialogs the manager does not hold fall back to a lookup by type name among the
            // registered elements.
            setEntity(entity);
            setModel(model);
            openDialog(dialog.ToString(), model, entity);
        }
    }

    private void openDialog(String typeStr, ICommonModel model, BattleMapGameEntity entity)
    {
        // Undoing and redoing the pair keeps the previous values as they were before the public
        // openDialog call. For example, with current A and last B, the caller's setEntity(E) gives
        // current E and last A, the restore gives A and A, and setEntity(E) gives E and A.
        restoreLastData();
        setEntity(entity);
        setModel(model);

        // The prefix is skipped when "GUI" appears anywhere in the name. For example, OfferDialog
        // becomes "GUIOfferDialog".
        if (!typeStr.Contains("GUI"))
        {
            typeStr = "GUI" + typeStr;
        }
        // Type.GetType with a plain name searches only the executing assembly and mscorlib, and it
        // needs the namespace, so only global-namespace types match.
        Type type = Type.GetType(typeStr);
        if (type == null)
        {
            Debug.Log("Dialog Type: " + typeStr + ", not found");
            return;
        }
        GUIElement element = null;
        // Matches the exact runtime type, so a subclass of the looked-up type is not found. The
        // loop stops at the first match.
        for (int i = 0; element == null && i < _GUIElements.Count; ++i)
        {
            if (_GUIElements[i].GetType() == type)
            {
                element = _GUIElements[i];
            }
        }

        // If no registered element has the type, the call ends without any message.
        if (element != null)
        {
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }
            element.show(true);
            setSomePopUpOpen(true);
        }
    }

    public void showConfirmationDialog(GUIConfirmationDialogInfo info)
    {
        if (SingletonMono<BothGUIManager>.Instance.getConfirmationDialog() != null)
        {
            // The popup flag is set before the dialog is shown, so code running during the show
            // already sees a popup as open.
            setSomePopUpOpen(true);
            if (_buildingButtons.isShowingButtons())
            {
                _buildingButtons.hideButtons(false);
            }
            SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
        }
        else
        {
            Debug.Log("confirmation dialog disable");
        }
    }
    #endregion

    #region "GUI HUD Buttons"
    public void clickInHomekbutton()
    {
        // Ignored during a scene transition.
        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
        {
            return;
        }
        Point mainPlayerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
        SingletonMono<BigMap>.Instance.getBigMapRefresh().goingToBigMapTargetCell(mainPlayerCell);
        // The player's node is deselected and the camera stops following before the main player
        // game state loads.
        SingletonMono<TouchController>.Instance.getTouchOnBigMap().removeNodeSelection(mainPlayerCell);
        Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
        // During the tutorial, the tutorial director is told that the big map is finished, if that
        // object exists.
        if (SingletonMono<GameInfo>.Instance.playingTutorial)
        {
            GameObject tutorialDirector = GameObject.Find("TutorialDirector");
            if (tutorialDirector != null)
            {
                tutorialDirector.GetComponent<TutorialDirector>().onFinishBigMap();
            }
        }
        SingletonMono<SceneManager>.Instance.loadMainPlayerGameState();
    }

    public void clickInAttackbutton()
    {
    }

    public void clickInMapButton()
    {
        if(SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
        {
            return;
        }
        GameObject touchOnBattleMap = GameObject.Find("TouchOnBattleMapEntity");
        if (touchOnBattleMap != null)
        {
            // The battle-map selection is cleared and any building being placed is deleted before
            // leaving the scene, but only when the touch object is present.
            touchOnBattleMap.GetComponent<TouchOnBattleMapEntity>().unselectAll();
            Singleton<BuildingManager>.Instance.deleteBuildingIfCreating();
        }
        Point cellToGoTo = SingletonMono<BigMap>.Instance.getNodeCellToGoTo();
        // The target cell is queued before the scene load so the big map opens on it.
        SingletonMono<BigMap>.Instance.gotoCellWhenBigMapOpens(cellToGoTo);
        SingletonMono<SceneManager>.Instance.loadBigMapScene();
    }

    public void onQuestLogHandler()
    {
    }

    public void clickInGoToVillage()
    {
        if(SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
        {
            return;
        }
        Point mainPlayerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
        Point cameraCell = GridExtensions.worldSpaceToGridSpace(CSTransform.getPosition(Camera.main.transform), Constants.BIG_MAP_GRID_SPACE);
        // The camera position is converted to a big-map grid cell. If the camera is elsewhere, it
        // moves to the player's cell. If it is already there, that node is selected instead.
        if (cameraCell != mainPlayerCell)
        {
            SingletonMono<TouchController>.Instance.getTouchOnBigMap().removeNodeSelection(mainPlayerCell);
            mainPlayerCell.moveToCell();
        }
        else
        {
            SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectNodeAt(mainPlayerCell);
        }
    }

    public void clickInQuestButton()
    {
        // The sector rules come from the player of the battle map, while the quest comes from the
        // main player's current chapter area.
        Point pos = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getMapCell();
        BigMapSectorRulesModel rules = BigMapSectorRulesModel.getSectorRuleModel(pos);
        var curQuest = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().getCurQuest();
        var questModel = curQuest.getQuestModel();

        string text = null;
        // A quest whose volcano-boss setting does not match whether the sector is a volcano gets a
        // red error message and goes no further. The two conditions cannot both hold, so at most
        // one text is chosen.
        if (rules.IsVolcano && !questModel.IsVolcanoBoss)
        {
            text = TextModel.findByNameAndReplaceLbs(TID.TID_FIND_QUEST_NODE_BOSS_FAIL);
        }
        if (!rules.IsVolcano &&  questModel.IsVolcanoBoss)
        {
            text = TextModel.findByNameAndReplaceLbs(TID.TID_FIND_QUEST_NODE_VOLCANO_BOSS_FAIL);
        }
        if(text != null)
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(text, Color.red);
            return;
        }

        Point mainPlayerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
        // The player's cell is replaced by the cell that getClossestCellTo returns for it.
        mainPlayerCell = BigMapExtensions.getClossestCellTo(mainPlayerCell);
        // From the village, the target and its node selection are queued and applied when the big
        // map scene loads. On the big map, the camera moves right away.
        if (SingletonMono<SceneManager>.Instance.isVillage())
        {
            SingletonMono<BigMap>.Instance.gotoCellWhenBigMapOpens(mainPlayerCell);
            SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectNodeWhenLoads(mainPlayerCell);
            SingletonMono<SceneManager>.Instance.loadBigMapScene();
        }
        else
        {
            SingletonMono<BigMap>.Instance.getBigMapRefresh().goingToBigMapTargetCell(mainPlayerCell);
            mainPlayerCell.moveToCell();
        }
    }
    #endregion

    #region "Get/Set"
    public void setGUIChat(GUIChat chat)
    {
        _chat = chat;
    }

    public void setGUIBuildingButtons(GUIBuildingButtonsManager buildingButtons)
    {
        _buildingButtons = buildingButtons;
    }
    
    public void setItemDialog(GUIItemDialog itemDialog)
    {
        _itemDialog = itemDialog;
        // Registers the dialog so popup scans and type lookups include it. Calling this again adds
        // a second entry.
        _GUIElements.Add(_itemDialog);
    }
    
    public void setActiveItemDialog(GUIActiveItemDialog activeItemDialog)
    {
        _activeItemDialog = activeItemDialog;
        _GUIElements.Add(_activeItemDialog);
    }

    public void addGUIElement(GUIElement newElement)
    {
        _GUIElements.Add(newElement);
    }

    public void removeGUIElement(GUIElement newElement)
    {
        // List.Remove removes only the first matching entry and does nothing when the element is
        // absent.
        _GUIElements.Remove(newElement);
    }

    public GUIDialogContent getGUIDialogContent(EDialogs dialog)
    {
        return _dialogManager.getDialog(dialog);
    }

    /// <summary>
    /// Compares the Unity object name and returns the first match, or null if none matches.
    /// </summary>
    public GUIElement getGUIElementyByName(string name)
    {
        for(int i = 0; i < _GUIElements.Count; ++i)
        {
            if(_GUIElements[i].name == name)
            {
                return _GUIElements[i];
            }
        }
        return null;
    }

    public GUIChat getChat()
    {
        return _chat;
    }
    #endregion

    #region "Methods Dialog"
    public void createBuilding(ICommonModel commonModel)
    {
        Singleton<BuildingManager>.Instance.createNewEntity(commonModel);
        // Every visible registered element is hidden once the new entity has been created.
        closeAllGUI();
    }

    public void upgradeBuilding(bool upgrade = true)
    {
        if (upgrade)
        {
            // Only Building and Trap entities go through the upgrade check, and only when upgrade
            // is true.
            if (_currentEntity is Building || _currentEntity is Trap)
            {
                if(Singleton<BuildingManager>.Instance.checkUpgradeEntity(_currentEntity, false))
                {
                }
            }
        }
    }

    public bool spendGems(int amountGems, GUIElement element = null)
    {
        // Example: with 30 gems, spendGems(50) opens the gems dialog for the current model and
        // entity, hides element if one was given, and returns false. With 60 gems, it subtracts 50
        // and returns true.
        if (!Singleton<Requirements>.Instance.haveEnoughResource(EResource.GEMS, amountGems))
        {
            openDialog(EDialogs.GemsDialog, getCurrentModel(), getCurrentEntity());
            if (element != null)
            {
                element.hide();
            }
            return false;
        }
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GEMS, -amountGems, null);
        return true;
    }

    public BattleMapGameEntity getCurrentEntity()
    {
        return _currentEntity;
    }

    public ICommonModel getCurrentModel()
    {
        return _currentModel;
    }

    public void avoidNextOpenButton()
    {
        _avoidNextOpenButton = true;
        // Uses real time since startup, so the 0.2 s window in showButtons is measured
        // independently of Time.timeScale.
        _timeSetAvoidNextButton = Time.realtimeSinceStartup;
    }

    public void showSharedBuildingMoveArrow(BattleMapGameEntity battleMapEntity, bool selected)
    {
        _sharedBuildingArrow.setupWith(battleMapEntity, selected);
    }

    public void showSharedConfirmationButtons(BattleMapGameEntity battleMapEntity, bool selected)
    {
        _sharedConstructionButtons.setupWith(battleMapEntity, selected);
    }

    public void showSharedUpgradeBar(BattleMapGameEntity battleMapEntity, bool selected)
    {
        // Selecting claims the highest-index free slot and stops. An entity can be given a second
        // slot, and if no slot is free nothing is shown. Deselecting sets up the highest-index
        // slot holding the entity with false and stops.
        if (selected)
        {
            for (int i = _sharedUpgradeBar.Length - 1; i >= 0; --i)
            {
                if (_sharedUpgradeBar[i].getBattleMapEntity() == null)
                {
                    _sharedUpgradeBar[i].setupWith(battleMapEntity, true);
                    return;
                }
            }
        }
        else
        {
            for (int i = _sharedUpgradeBar.Length - 1; i >= 0; --i)
            {
                if (_sharedUpgradeBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedUpgradeBar[i].setupWith(battleMapEntity, false);
                    return;
                }
            }
        }
    }

    public void showSharedRemoveBar(BattleMapGameEntity battleMapEntity, bool selected)
    {
        if (selected)
        {
            // The scan runs from the last slot downward. It stops at the first free slot or at a
            // slot already holding the entity, whichever it reaches first. For example, with slot
            // 0 holding E and slot 1 free, E is placed in slot 1 as well.
            for (int i = _sharedRemoveBar.Length - 1; i >= 0; --i)
            {
                if (_sharedRemoveBar[i].getBattleMapEntity() == null)
                {
                    _sharedRemoveBar[i].setupWith(battleMapEntity, true);
                    return;
                }
                else if (_sharedRemoveBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    return;
                }
            }
        }
        else
        {
            for (int i = _sharedRemoveBar.Length - 1; i >= 0; --i)
            {
                if (_sharedRemoveBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedRemoveBar[i].setupWith(battleMapEntity, false);
                    return;
                }
            }
        }
    }

    public void showSharedRepairBar(BattleMapGameEntity battleMapEntity, bool selected)
    {
        if (selected)
        {
            // Uses the same claim rule as the remove bar: the downward scan stops at a free slot
            // or at a slot that already holds this entity.
            for (int i = _sharedRepairBar.Length - 1; i >= 0; --i)
            {
                if (_sharedRepairBar[i].getBattleMapEntity() == null)
                {
                    _sharedRepairBar[i].setupWith(battleMapEntity, true);
                    return;
                }
                else if (_sharedRepairBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    return;
                }
            }
        }
        else
        {
            for (int i = _sharedRepairBar.Length - 1; i >= 0; --i)
            {
                if (_sharedRepairBar[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedRepairBar[i].setupWith(battleMapEntity, false);
                    return;
                }
            }
        }
    }

    public void showSharedNameText(BattleMapGameEntity battleMapEntity, bool selected)
    {
        // Like the upgrade bar, a selected entity takes the highest-index free slot with no check
        // for a slot it already holds.
        if (selected)
        {
            for (int i = _sharedBHUDNameText.Length - 1; i >= 0; --i)
            {
                if (_sharedBHUDNameText[i].getBattleMapEntity() == null)
                {
                    _sharedBHUDNameText[i].setupWith(battleMapEntity, true);
                    return;
                }
            }
        }
        else
        {
            for (int i = _sharedBHUDNameText.Length - 1; i >= 0; --i)
            {
                if (_sharedBHUDNameText[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedBHUDNameText[i].setupWith(battleMapEntity, false);
                    return;
                }
            }
        }
    }

    public BHUDName getCurrentSharedName()
    {
        // Returns the name of the highest-index slot that is active and enabled, or null when none
        // is.
        for (int i = _sharedBHUDNameText.Length - 1; i >= 0; --i)
        {
            if (_sharedBHUDNameText[i].isActiveAndEnabled)
            {
                return _sharedBHUDNameText[i].getBHUDName();
            }
        }
        return null;
    }

    public void showSharedLevelText(BattleMapGameEntity battleMapEntity, bool selected)
    {
        // Uses the same slot rule as the name text: claim the highest-index free slot, or release
        // the slot that holds the entity.
        if (selected)
        {
            for (int i = _sharedBHUDLevelText.Length - 1; i >= 0; --i)
            {
                if (_sharedBHUDLevelText[i].getBattleMapEntity() == null)
                {
                    _sharedBHUDLevelText[i].setupWith(battleMapEntity, true);
                    return;
                }
            }
        }
        else
        {
            for (int i = _sharedBHUDLevelText.Length - 1; i >= 0; --i)
            {
                if (_sharedBHUDLevelText[i].getBattleMapEntity() == battleMapEntity)
                {
                    _sharedBHUDLevelText[i].setupWith(battleMapEntity, false);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// These getters return the arrays themselves, so changes made by callers affect the shared
    /// slots.
    /// </summary>
    public BHUDUpgradeBarParent[] getAllSharedUpgradeBar()
    {
        return _sharedUpgradeBar;
    }

    public BHUDRemoveBarParent[] getAllSharedRemoveBar()
    {
        return _sharedRemoveBar;
    }

    public BHUDRepairBarParent[] getAllSharedRepairBar()
    {
        return _sharedRepairBar;
    }

    public GUIAditionalGUIInfo getGuiInfoBubble()
    {
        return _guiInfo;
    }
    #endregion

    #region
    public string eDialogToString(EDialogs dialog)
    {
        switch(dialog)
        {
            // Most names match the enum member. GemsDialog returns "GemDialog", and values with no
            // case fall back to ToString after a debug log.
            case EDialogs.DailyBountyDialog:
                return "DailyBountyDialog";
            case EDialogs.InfoDataDialog:
                return "InfoDataDialog";
            case EDialogs.UpgradeDataDialog:
                return "UpgradeDataDialog";
            case EDialogs.ArmyCampDataDialog:
                return "ArmyCampDataDialog";
            case EDialogs.HonorPayoutDialog:
                return "HonorPayoutDialog";
            case EDialogs.ClanHonorPayoutDialog:
                return "ClanHonorPayoutDialog";
            case EDialogs.ClanDialog:
                return "ClanDialog";
            case EDialogs.CreateClanDialog:
                return "CreateClanDialog";
            case EDialogs.SpellDialog:
                return "SpellDialog";
            case EDialogs.DonateTroopDialog:
                return "DonateTroopDialog";
            case EDialogs.SupportCampDataDialog:
                return "SupportCampDataDialog";
            case EDialogs.RankDialog:
                return "RankDialog";
            case EDialogs.ResearchLabDialog:
                return "ResearchLabDialog";
            case EDialogs.GemsDialog:
                return "GemDialog";
            default:
                Debug.Log("using ToString");
                return dialog.ToString();
        }
    }

    public string eDialogToStringHeader(EDialogs dialogType, GUIDialogContent content)
    {
        switch(dialogType)
        {
            case EDialogs.RepairDialog:
                return TextModel.findByNameAndReplaceLbs(TID.TID_REPAIR_DIALOG_HEADER);
            case EDialogs.SettingsDialog:
                return TextModel.findByNameAndReplaceLbs(TID.TID_WORD_SETTINGS);
            case EDialogs.BattleLogDialog:
                return TextModel.findByNameAndReplaceLbs(TID.TID_BATTLE_LOG_HEADER);
            case EDialogs.AlertBattleLogDialog:
                return TextModel.findByNameAndReplaceLbs(TID.TID_ALERT_BATTLE_LOG_HEADER);
            // The header shows the next level: a model at level 4 puts "5" in place of "<level>".
            // This and the default case require a current model.
            case EDialogs.UpgradeDataDialog:
                KeyValuePair<string, string> level = new KeyValuePair<string, string>("<level>", (getCurrentModel().getLevel() + 1).ToString());
                return TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_DIALOG_HEADER, level);
            case EDialogs.CreateClanDialog:
                return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CREATE_A_CLAN);
            case EDialogs.DailyBountyDialog:
                return TextModel.findByNameAndReplaceLbs(TID.TID_DAILY_BOUNTY_HEADER);
            case EDialogs.AchievementDialog:
                return TextModel.findByNameAndReplaceLbs(TID.TID_WORD_OBJETIVES);
            case EDialogs.DonateTroopDialog:
                // The content passed in must be the donate-troop dialog, because its player name
                // fills "<target>".
                GUIDonateTroopDialog donateTroop = (content as GUIDonateTroopDialog);
                KeyValuePair<string, string> friendName = new KeyValuePair<string, string>("<target>", donateTroop.getPlayerName());
                return TextModel.findByNameAndReplaceLbs(TID.TID_DONATE_TROOP_DIALOG_HEADER, friendName);
            case EDialogs.Shop:
                return TextModel.findByNameAndReplaceLbs(TID.TID_WORD_SHOP);
            case EDialogs.ShopDialog:
                // The shop dialog's header is its current category text, not a localized header.
                return (content as GUIShopDialog).getCurrentCategory();
            case EDialogs.ChapterInfoDialog:
                return string.Empty;
            // Builds the model's localized name followed by the localized level word and the
            // level. For example, a level 3 model gives its name, then " (", the level word, "
            // 3)".
            default:
                string ret = TextModel.findByNameAndReplaceLbs(getCurrentModel().getNameTID());
                ret += " (" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_LEVEL) + " " + getCurrentModel().getLevel() + ")";
                return ret;
        }
    }
    #endregion

    #region "UnityFunctions"
    void OnDestroy()
    {
        // Unsubscribing is skipped while the game reloads or quits. Otherwise the same three
        // handlers added in Awake are removed.
        if (StartGameFlow.reLoading || GameApplication.quitting) return;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= finishLoad;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapWasLoaded;
        SingletonMono<SceneManager>.Instance.OnQuestGuySceneWasLoaded -= onQuestGuySceneWasLoadedHandler;
    }
    #endregion
}
