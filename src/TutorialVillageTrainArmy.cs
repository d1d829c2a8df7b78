/*
 * Runs the step-by-step tutorial that leads the player to train troops in a barrack. Each frame
 * Update reads game state (population against its cap, barrack selection, barrack dialog
 * visibility, the production queue), keeps some GUI objects hidden, and picks the first eligible
 * step from a fixed priority chain. checkEvents then runs the finish handler of the old step and
 * the start handler of the new one whenever the step changes. Per-step boolean flags gate
 * eligibility, and several start handlers retire their step by clearing its flag. Several handlers
 * also schedule delayed or retried callbacks through GlobalTimePlanner. Update needs init (for
 * _tutDir) and setGUIObjects (for the hidden-object list) to have run first, and startTrainArmy
 * arms every flag and enables the component.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Cocos2D;

public class TutorialVillageTrainArmy : MonoBehaviour 
{
    #region Variables
    // Tutorial Director
    private TutorialDirector _tutDir;

    [Header("battle info")]
    // Caravan objetive
    public Vector3 _arrowWorldOffset;
    /// <summary>
    /// Screen offset shared by the barbarian-button arrow (event 14) and the finish-now arrow
    /// (event 16); it is used both for the initial position and as the follow offset.
    /// </summary>
    public Vector3 _arrowScreenOffset;
    [Header("Caravan offsets")]
    public Vector3 _arrowPosOnCaravanOffset;
    /// <summary>
    /// Applied only when its x or y is non-zero; a zero vector leaves the arrow's current world
    /// movement untouched.
    /// </summary>
    public Vector3 _arrowMovOnCaravanOffset;

    [Header("Barrack offsets")]
    public Vector3 _arrowPosOnBarrackOffset;
    public Vector3 _arrowMovOnBarrackOffset;
    /// <summary>
    /// Added to the unit button position to place the animated hand in startEvent14Delayed.
    /// </summary>
    public Vector3 _handScreenOffsetOnBarrackOffset;

    [Header("Text over Barbarian button offsets")]
    public Vector3 _posTextBarbarianButtonOffset;
    /// <summary>
    /// Assigned directly as the floating text font size in startEvent14; finishEvent14 sets the
    /// size back to 45.
    /// </summary>
    public float _sizeTextBarbarianButton;

    [Header("Barbarian button offsets")]
    public Vector3 _arrowPosOnBarbarianButton;
    public Vector3 _arrowMovBarbarianButtonOffset;
    /// <summary>
    /// Multiplies the arrow's sizeDelta in startEvent14, and finishEvent14 divides by it to restore
    /// the size, so it must be non-zero.
    /// </summary>
    public float _arrowSizeBarbarianButton;

    [Header("Finish Now offsets")]
    public Vector3 _arrowPosOnFinishNowButton;

    // Exit button offsets
    [Header("Exit button rotatoin")]
    public Vector3 _arrowOffSetExitButton;
    /// <summary>
    /// Applied in startEvent17 and reset to zero in finishEvent17.
    /// </summary>
    public Vector3 _arrowRotationExitButton;
    public Vector3 _arrowMovingExitButton;
    /// <summary>
    /// Holds the arrow's screen movement from before event 17, so that finishEvent17 can restore
    /// it.
    /// </summary>
    private Vector3 _temp;

    // Events control
    private bool _event09;
    private bool _event10;
    private bool _event11;
    private bool _event12;
    private bool _event13;
    private bool _event14;
    private bool _event15;
    private bool _event16;
    private bool _event17;

    /// <summary>
    /// checkEvents compares it against _currentEvent, and Update copies _currentEvent into it after
    /// that comparison, so each transition fires its handlers once.
    /// </summary>
    public Events _lastEvent;
    public Events _currentEvent;
               
    /// <summary>
    /// Supplied by setGUIObjects. Holds objects that are currently hidden; Update and startEvent14
    /// append what they hide, and showObjectHiddenWithName reactivates an entry and removes it.
    /// </summary>
    private List<GameObject> _objectsToEnable;

    // Buttons disables control
    private GUIBuildingButtonsManager _buttonsManager;

    // Barrack data
    private Barrack _barrack;
    private GUIBarrackDialog _barrackDialog;
    private GameObject _barrackFinishNowButton;
    private GameObject _barrackBarbarianButton;
    private GameObject _barrackRemoveOneBarbarianButton;
    /// <summary>
    /// Set by finishEvent11; EVENT12 cannot be chosen until then.
    /// </summary>
    private bool _barrackButtonsEnabled;

    // Text
    private string _lastText;

    // Hide
    private bool _hideForPopUp;

    // Unit which we use in tutorial
    private string unitNameBtn;

    // Already sent event to analytic
    private bool _alreadySentEvent;

    // TimePlanner id variables
    private int _invokeId;

    /// <summary>
    /// Set once HousingAfterTrainingText and HousingAfterTraining are found and hidden, so Update
    /// stops searching for them.
    /// </summary>
    public bool _trainingQueueDisable;
    /// <summary>
    /// Set once TrainingQueueText and TrainingQueue are found and hidden.
    /// </summary>
    public bool _unitCountDisable;

    //Texto "No production"
    public GameObject _noProductionText;
    #endregion


    // Step completed events
    public enum Events
    {
        /// <summary>
        /// Chosen when no step qualifies; its start handler is noEvent.
        /// </summary>
        NONE = 0,
        EVENT09,
        EVENT10,
        EVENT11,
        EVENT12,
        EVENT13,
        EVENT14,
        EVENT15,
        EVENT16,
        EVENT17
    }

    #region BaseEvents
    /// <summary>
    /// Must run before the first Update, because Update and every handler use _tutDir.
    /// </summary>
    public void init()
    {
        _tutDir = GetComponent<TutorialDirector>();
        setupUnitUseInBarrack();
    }

    /// <summary>
    /// Scans the unit rows in table order and stops at the first one whose UnitType equals
    /// "Attack"; if no row matches, unitNameBtn stays unset.
    /// </summary>
    private void setupUnitUseInBarrack()
    {
        // Set Barbarian because is easier for user for use in tutorial
        IList<UnitModel> allUnits = UnitModel.getAllExcelRows();
        for (int i = 0; i < allUnits.Count; ++i)
        {
            UnitModel unit = allUnits[i];
            if (!string.IsNullOrEmpty(unit.UnitType) && unit.UnitType.CompareTo("Attack") == 0)
            {
                // For example, a row named Barbarian yields the button name "Unit Barbarian".
                unitNameBtn = "Unit " + unit.Name;
                break;
            }
        }
    }

    private void onBattleMapSceneWasLoaded()
    {

    }
    #endregion

    #region Event Control
    /// <summary>
    /// Re-arms all steps, including ones already retired, and relocks the barrack buttons until
    /// finishEvent11 runs again.
    /// </summary>
    public void startTrainArmy()
    {
        enabled = true;
        _event09 = true;
        _event10 = true;
        _event11 = true;
        _event12 = true;
        _event13 = true;
        _event14 = true;
        _event15 = true;
        _event16 = true;
        _event17 = true;
        _barrackButtonsEnabled = false;
    }

    private void Update()
    {
        bool enoughRoomForTroops = true;
        bool buildingSelected = false;
        bool barrackDialogOpen = false;
        bool queueFillsHousing = false;
        bool slotOccupied = false;
        // Controll state
        if (_event10)
        {
            if (Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM() != null)
            {
                List<Caravan> caravans = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getCaravans();
                if (caravans.Count > 0)
                {

                }
            }
        }
        // Uses a strict comparison: at 20 of 20 population this is false, which both allows
        // EVENT17 and triggers the finish check further down.
        enoughRoomForTroops = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION) < Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION);

        if (_barrack != null)
        {
            buildingSelected = _barrack.getController().isSelected();
            int unitsInProduction = 0;
            // A slot counts as occupied only while more than one second remains. The queued count
            // is taken from the first unit prototype only.
            if (UnitProductionManager.Instance.isProductionOn(_barrack.getID()))
            {
                Productions.UnitProduction prod = (Productions.UnitProduction)UnitProductionManager.Instance.getProduction(_barrack.getID());
                slotOccupied = prod.remainingSec > 1.0f;
                unitsInProduction = (int)prod.getUnitPrototypes()[0].count;
            }
            // Example: 3 units queued plus 17 population against a cap of 20 gives 20 >= 20, so
            // EVENT15 is chosen instead of EVENT14.
            queueFillsHousing = (unitsInProduction + Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION)) >= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION);
        }
        else
        {
            // Until a barrack with a controller exists, this looks up the first barrack again
            // every frame; index 0 requires at least one barrack.
            _barrack = (Barrack)BattleMap.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK)[0];
            if (_barrack.getController() == null)
            {
                _barrack = null;
            }
        }

        if (_barrackDialog != null)
        {
            barrackDialogOpen = _barrackDialog.getDialog().isVisible();
        }
        else
        {
            // The dialog is located by name once and then cached; its info button is disabled as
            // soon as it is found.
            GameObject gui = GameObject.Find("BarrackDialog");
            if (gui != null)
            {
                _barrackDialog = gui.GetComponent<GUIBarrackDialog>();
                barrackDialogOpen = _barrackDialog.getDialog().isVisible();
                _barrackDialog.enableInfoButton(false);
            }
        }
        if(!_unitCountDisable)
        {
            // Retried each frame until both objects exist; they are hidden and queued in
            // _objectsToEnable for later reveal.
            GameObject go = GameObject.Find("TrainingQueueText");
            GameObject go1 = GameObject.Find("TrainingQueue");
            if(go != null && go1 != null)
            {
                go.SetActive(false);
                _objectsToEnable.Add(go);

                go1.SetActive(false);
                _objectsToEnable.Add(go1);

                _unitCountDisable = true;
            }
        }
        if(!_trainingQueueDisable)
        {
            GameObject go = GameObject.Find("HousingAfterTrainingText");
            GameObject go1 = GameObject.Find("HousingAfterTraining");
            if(go != null && go1 != null)
            {
                go.SetActive(false);
                _objectsToEnable.Add(go);

                go1.SetActive(false);
                _objectsToEnable.Add(go1);
                _trainingQueueDisable = true;
            }
        }

        //Show "No production" text false
        if (_noProductionText != null && _noProductionText.activeSelf)
        {
            // Kept hidden every frame because the dialog may turn the label on again.
            _noProductionText.SetActive(false);
        }
        // Controll state
        if (_event09)
        {
            // The first true branch wins, so order matters. Example: right after startEvent09
            // clears _event09, EVENT11 is chosen and holds every later step back until its delay
            // clears _event11.
            _currentEvent = Events.EVENT09;
        }
        else if (_event11)
        {
            _currentEvent = Events.EVENT11;
        }
        else if (_event12 && _barrackButtonsEnabled && enoughRoomForTroops && !buildingSelected)
        {
            // The branches for EVENT12 and EVENT13 differ on whether the barrack is selected, so
            // selecting and deselecting it toggles between them and reruns their handlers.
            _currentEvent = Events.EVENT12;
        }
        else if (_event13 && !barrackDialogOpen && enoughRoomForTroops && buildingSelected)
        {
            _currentEvent = Events.EVENT13;
        }
        else if (_event14 && barrackDialogOpen && !queueFillsHousing)
        {
            _currentEvent = Events.EVENT14;
        }
        else if (_event15 && barrackDialogOpen && queueFillsHousing)
        {
            // EVENT14 and EVENT15 split on queueFillsHousing. Once startEvent15 clears _event15
            // and the queue still fills housing, the chain falls through to EVENT16 if a slot is
            // occupied.
            _currentEvent = Events.EVENT15;
        }
        else if (_event16 && barrackDialogOpen && slotOccupied)
        {
            _currentEvent = Events.EVENT16;
        }
        else if (_event17 && barrackDialogOpen && !enoughRoomForTroops)
        {
            // Reached only when the population is already at its cap and the dialog is open.
            _currentEvent = Events.EVENT17;
        }
        else
        {
            _currentEvent = Events.NONE;
        }

        // Must run before _lastEvent is updated. A start handler may overwrite _currentEvent
        // (startEvent09 sets NONE), and that overwritten value is what gets stored.
        checkEvents();
        _lastEvent = _currentEvent;
        // Check if we have finish for whole capacity
        if (!enoughRoomForTroops)
        {
            if (_barrackDialog != null)
            {
                if (!_barrackDialog.getDialog().isVisible())
                {
                    finishTutorialTrainArmy();
                }
            }
            else
            {
                finishTutorialTrainArmy();
            }
        }
        var guiMgr = GUIManager.Instance;
        if (guiMgr != null)
        {
            // Hides the text box and portrait once when a popup opens, then restores them once it
            // closes; _hideForPopUp prevents repeating either action.
            if (guiMgr.isSomePopUpOpen() && !_hideForPopUp)
            {
                if (_tutDir.getTextBox().isVisible())
                {
                    _tutDir.showTextBox(false);
                    _tutDir.showOldGuyImage(false);
                }
                _hideForPopUp = true;
            }
            else if (!guiMgr.isSomePopUpOpen() && _hideForPopUp)
            {
                if (!_tutDir.getTextBox().isVisible())
                {
                    _tutDir.showTextBox(true);
                    _tutDir.showOldGuyImage(true);
                }
                _hideForPopUp = false;
            }
        }
    }

    /// <summary>
    /// Runs nothing when the step is unchanged. NONE has no finish handler, and its start handler
    /// noEvent does nothing.
    /// </summary>
    public void checkEvents()
    {
        if (_lastEvent != _currentEvent)
        {
            switch (_lastEvent)
            {
                case Events.EVENT09:
                    finishEvent09();
                    break;
                case Events.EVENT10:
                    finishEvent10();
                    break;
                case Events.EVENT11:
                    finishEvent11();
                    break;
                case Events.EVENT12:
                    finishEvent12();
                    break;
                case Events.EVENT13:
                    finishEvent13();
                    break;
                case Events.EVENT14:
                    finishEvent14();
                    break;
                case Events.EVENT15:
                    finishEvent15();
                    break;
                case Events.EVENT16:
                    finishEvent16();
                    break;
                case Events.EVENT17:
                    finishEvent17();
                    break;
            }
            switch (_currentEvent)
            {
                case Events.EVENT09:
                    startEvent09();
                    break;
                case Events.EVENT10:
                    startEvent10();
                    break;
                case Events.EVENT11:
                    startEvent11();
                    break;
                case Events.EVENT12:
                    startEvent12();
                    break;
                case Events.EVENT13:
                    startEvent13();
                    break;
                case Events.EVENT14:
                    startEvent14();
                    break;
                case Events.EVENT15:
                    startEvent15();
                    break;
                case Events.EVENT16:
                    startEvent16();
                    break;
                case Events.EVENT17:
                    startEvent17();
                    break;
                case Events.NONE:
                    noEvent();
                    break;
            }
        }
    }
    #endregion

    #region Event09, Show caravan arrow inn battle map
    public void startEvent09()
    {
        // On either early return the step becomes NONE while _event09 stays true, so the next
        // Update selects EVENT09 again and retries.
        if (GUIManager.Instance == null)
        {
            _currentEvent = Events.NONE;
            return;
        }
        var barracks = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK);
        if (barracks.Count == 0)
        {
            _currentEvent = Events.NONE;
            return;
        }

        // Hides all building buttons and turns off all their functions except finish-now, barrack
        // troops and spells; the barrack's own buttons are enabled later in finishEvent11.
        _buttonsManager = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
        _buttonsManager.showButtonsForAllBuildings(false);
        _buttonsManager.enableAllButtonFuncionality(false);
        _buttonsManager.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);
        _buttonsManager.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.BARRACK_TROOPS);
        _buttonsManager.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.SPELLS);

        // Each name is revealed only if it is still in _objectsToEnable.
        showObjectHiddenWithName("GoldCounter");
        showObjectHiddenWithName("FoodCounter");
        showObjectHiddenWithName("GemsCounter");

        _event09 = false;
    }

    public void finishEvent09()
    {

    }
    #endregion
        
    #region Event10, caravan arrow
    public void startEvent10()
    {
        // The arrow is placed after 0.5 s, while the portrait and text boxes fade in with their
        // own delays.
        _invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.5f, new InvokeTimeFinish(startEvent10Delayed), 0.5f).id;
        _tutDir.showOldGuyImage(true, 0.2f);
        _tutDir.showTextBox(true, 0.4f);
        _tutDir.showText(true, 0.4f);
        nextText();
    }

    /// <summary>
    /// If no caravans exist, nothing is shown. If the first caravan is moving, this retries every
    /// 0.02 s until it stops, then points the arrow at it.
    /// </summary>
    public void startEvent10Delayed()
    {
        List<Caravan> caravans = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().getCaravans();
        if (caravans != null &&
            caravans.Count > 0)
        {
            Caravan caravan = caravans[0];
            if (caravan.isMoving() == false)
            {
                Vector3 pos = caravan.transform.position;
                _tutDir.setArrowWorldPosition(pos + _arrowWorldOffset + _arrowPosOnCaravanOffset);
                if (_arrowMovOnCaravanOffset.x != 0.0f || _arrowMovOnCaravanOffset.y != 0.0f)
                {
                    _tutDir.setArrowWorldMovement(_arrowMovOnCaravanOffset);
                }
                _tutDir.showArrowWorld(true);
            }
            else
            {
                _invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.02f, new InvokeTimeFinish(startEvent10Delayed), 0.020f).id;
            }
        }
    }

    public void finishEvent10()
    {
        // Hides the arrow without waiting, then clears the rest of the director's visuals.
        _tutDir.showArrowWorld(false, 0.0f, true);
        _tutDir.hideAll();
    }
    #endregion

    #region Event11, building arrow
    public void startEvent11()
    {
        TutorialEventModel finishTutorialTrain1 = TutorialEventModel.FindByName("Finish tutorial 1");
        // The delay is the StartDelay of the tutorial row named "Finish tutorial 1"; when the
        // timer fires, _event11 is cleared and the next Update leaves EVENT11, which calls
        // finishEvent11.
        _invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), (float)finishTutorialTrain1.StartDelay, new InvokeTimeFinish(startEvent11Delayed), (float)finishTutorialTrain1.StartDelay).id;
    }

    public void startEvent11Delayed()
    {
        _event11 = false;
    }

    public void finishEvent11()
    {
        // Reveals the population counter and the barrack buttons, and sets the flag that lets
        // EVENT12 be chosen.
        showObjectHiddenWithName("PoblationCounter");
        _buttonsManager.enableButtonForBuilding(TID.TID_BUILDING_BARRACK);
        _barrackButtonsEnabled = true;
    }
    #endregion

    #region Event 12, Arrow on barrack button on battle map
    public void startEvent12()
    {
        // Clearing _event10 first makes nextText pick the train-army text instead of the caravan
        // text.
        _event10 = false;
        var barrackNameList = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK);
        var barrackBuilding = barrackNameList[0];
        Vector3 pos = barrackBuilding.getCenter();

        // The arrow follows the barrack by GameObject name; an explicit position is also set so it
        // starts at the building centre plus the offset.
        _tutDir.setArrowWorldFollow(true, barrackBuilding.name, _arrowPosOnBarrackOffset);
        if (_arrowMovOnBarrackOffset.x != 0.0f || _arrowMovOnBarrackOffset.y != 0.0f)
        {
            _tutDir.setArrowWorldMovement(_arrowMovOnBarrackOffset);
        }
        _tutDir.setArrowWorldPosition(pos + _arrowPosOnBarrackOffset);
        if (!_tutDir.getTextBox().isVisible())
        {
            _tutDir.showOldGuyImage(true);
            _tutDir.showTextBox(true);
        }
        _tutDir.showArrowWorld(true);
        _tutDir.showText(true);
        nextText();
    }

    public void finishEvent12()
    {
        _tutDir.getArrowWorld().finishAnimation();
        _tutDir.showArrowWorld(false, 0.0f, true);
    }
    #endregion

    #region Event13, Arrow on button for train army
    public void startEvent13()
    {
        // Fixed offset 0.8 units above the troops button.
        Vector3 offset = new Vector3(0.0f, 0.8f, 0.0f);
        _tutDir.setArrowWorldFollow(true, "BarrackTroopsButton", offset);
        _tutDir.showArrowWorld(true);
        
        if (!_tutDir.getTextBox().isVisible())
        {
            _tutDir.showOldGuyImage(true);
            _tutDir.showTextBox(true);
            // The text is refreshed only when both the text box and the text were hidden.
            if (!_tutDir.getText().isVisible())
              nextText();
        }
    }

    public void finishEvent13() 
    {
        _tutDir.showArrowWorld(false, 0.0f, true);
    }
    #endregion

    #region 14, Arrow on barbarian spell to train from barrack
    public void startEvent14()
    {
        // The hand animation is delayed one second; the arrow and floating text are placed at
        // once.
        _invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1.0, new InvokeTimeFinish(startEvent14Delayed), 1.0f).id;
        _tutDir.showOldGuyImage(false);
        _tutDir.showTextBox(false);

        if (_noProductionText == null)
        {
            // Found and hidden only the first time, then queued in _objectsToEnable so it can be
            // revealed later by name.
            _noProductionText = GameObject.Find("NoProductionText");
            _noProductionText.SetActive(false);
            _objectsToEnable.Add(_noProductionText);
        }
        RectTransform unitButton = GameObject.Find(unitNameBtn).GetComponent<RectTransform>();
        Vector3 posBtn = unitButton.position;
        Vector3 offset = _arrowPosOnBarbarianButton;

        // Scales the arrow up for this step; finishEvent14 divides the same factor back out.
        _tutDir.getArrow().GetComponent<RectTransform>().sizeDelta *= _arrowSizeBarbarianButton;
        _tutDir.setArrowScreenMovement(_arrowMovBarbarianButtonOffset);
        _tutDir.setArrowPosition(posBtn + _arrowScreenOffset + offset);
        _tutDir.setArrowFollow(true, unitNameBtn, _arrowScreenOffset + offset);
        _tutDir.showArrow(true);
        _tutDir.showFloatingText(true);
        _tutDir.getFloatingText().GetComponent<TMPro.TextMeshProUGUI>().fontSize = _sizeTextBarbarianButton;
        _tutDir.setFloatingTextPosition(posBtn + _posTextBarbarianButtonOffset);
    }

    public void startEvent14Delayed()
    {
        // Retries every 0.1 s while actions are still running on the dialog's CanvasGroup, so the
        // hand is placed only after those actions end.
        if (_barrackDialog != null && CCActionManager.Instance.NumberOfRunningActionsInTarget(_barrackDialog.GetComponent<CanvasGroup>()) > 0)
        {
            _invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.1f, new InvokeTimeFinish(startEvent14Delayed), 0.1f).id;
            return;
        }

        Vector3 handScreenOffsetOnBarrackOffset = _handScreenOffsetOnBarrackOffset;

        Transform unitButton = GameObject.Find(unitNameBtn).transform;
        Vector3 handScreenPos = unitButton.position;
        handScreenPos += handScreenOffsetOnBarrackOffset;

        _tutDir.showHandScreen(false);
        _tutDir.setHandScreenPosition(handScreenPos);
        _tutDir.startHandScreenAnimation();

        // Starts refreshing the floating text every 0.05 s with the queued-versus-capacity counts.
        InvokeRepeating("updateText", 0.0f, 0.05f);

        _tutDir.showHandScreen(true);
    }

    public void finishEvent14()
    {
        // Undoes the scaling and screen movement from startEvent14 and sets the font size back to
        // 45.
        _tutDir.getArrow().GetComponent<RectTransform>().sizeDelta /= _arrowSizeBarbarianButton;
        _tutDir.setArrowScreenMovement(Vector2.up * 30.0f);
        _tutDir.getFloatingText().GetComponent<TMPro.TextMeshProUGUI>().fontSize = 45.0f;
        // Cancels the most recently scheduled timer, which stops a pending startEvent14Delayed
        // retry if that was the last one registered.
        GlobalTimePlanner.Instance.unRegisterPlanner(_invokeId);
        _tutDir.showFloatingText(false, 0.0f, true);
        _tutDir.showArrow(false, 0.0f, true);
        _tutDir.setArrowFollow(false, unitNameBtn, _arrowScreenOffset);
        _tutDir.showHandScreen(false);
    }
    #endregion

    #region Event15, disable click on action buttons
    public void startEvent15()
    {
        _tutDir.showOldGuyImage(false);
        _tutDir.showTextBox(false);

        // Makes the unit button and the "Remove" button unclickable so the queue cannot change;
        // finishAllTutorial makes them clickable again.
        _barrackBarbarianButton = GameObject.Find(unitNameBtn);
        _barrackBarbarianButton.GetComponent<GUIHoldElement>().setClickable(false);

        _barrackRemoveOneBarbarianButton = GameObject.Find("Remove");
        _barrackRemoveOneBarbarianButton.GetComponent<GUIHoldElement>().setClickable(false);

        _event15 = false;
    }

    public void finishEvent15()
    {

    }
    #endregion

    #region Event16, finish now button
    public void startEvent16()
    {
        _tutDir.showOldGuyImage(false);
        _tutDir.showTextBox(false);
        // Called at once rather than through a timer; it schedules itself only if the button is
        // not yet present.
        startEvent16Delayed();
    }

    public void startEvent16Delayed()
    {
        if (_barrackFinishNowButton == null)
        {
            // Polls every 0.017 s until FinishButton exists, then caches it so later calls skip
            // the search.
            _barrackFinishNowButton = GameObject.Find("FinishButton");
            if(_barrackFinishNowButton == null)
            {
                _invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.017f, new InvokeTimeFinish(startEvent16Delayed), 0.017f).id;
                return;
            }
        }
        Vector3 posBtn = _barrackFinishNowButton.transform.position;
        Vector3 offset = _arrowPosOnFinishNowButton;

        _tutDir.setArrowPosition(posBtn + _arrowScreenOffset + offset);
        _tutDir.setArrowFollow(true, _barrackFinishNowButton.transform.name, _arrowScreenOffset + offset);
        _tutDir.showArrow(true);
    }

    public void finishEvent16()
    {
        _tutDir.showArrow(false, 0.0f, true);
    }
    #endregion

    #region Event17, Arrow to back
    public void startEvent17()
    {
        _tutDir.showOldGuyImage(false);
        _tutDir.showTextBox(false);

        GameObject gui = GameObject.Find("Exit");
        Vector3 posBtn = GameObject.Find("Exit").transform.position;
        // Moves the arrow left by half the Exit button's scaled width. Example: width 100 at
        // lossyScale 0.5 gives 25 units, and _arrowOffSetExitButton is added to that.
        Vector3 offset = Vector3.left * gui.GetComponent<RectTransform>().sizeDelta.x * gui.transform.lossyScale.x * 0.5f;
        offset += _arrowOffSetExitButton;

        _tutDir.setArrowRotation(_arrowRotationExitButton);
        // Saves the current screen movement so finishEvent17 can restore it; this requires the
        // screen arrow to be a TutorialGUIArrowScreen.
        _temp = (Vector3)(_tutDir.getArrow() as TutorialGUIArrowScreen).getMovement();
        _tutDir.setArrowScreenMovement(_arrowMovingExitButton);
        _tutDir.setArrowPosition(posBtn + offset);
        _tutDir.setArrowFollow(true, "Exit", offset);
        _tutDir.getArrow().transform.localScale = Vector3.one * 1.5f;
        _tutDir.showArrow(true);
    }

    /// <summary>
    /// Restores rotation, movement and scale, then ends the train-army tutorial.
    /// </summary>
    public void finishEvent17()
    {
        _tutDir.showArrow(false);
        _tutDir.setArrowRotation(Vector3.zero);
        _tutDir.setArrowScreenMovement(_temp);
        _tutDir.getArrow().transform.localScale = Vector3.one;

        finishTutorialTrainArmy();
    }
    #endregion

    #region General functions
    /// <summary>
    /// Can run every frame from Update. The director is notified only while this component is
    /// enabled.
    /// </summary>
    public void finishTutorialTrainArmy()
    {
        _hideForPopUp = false;      
        if (this.enabled == true)
        {
            _tutDir.showArrow(false, 0.0f, true);
            _tutDir.onFinishTrainArmy();
        }
        if (_alreadySentEvent)
        {
            return;
        }
        _alreadySentEvent = true;
    }

    public void noEvent()
    {

    }

    /// <summary>
    /// Picks text from the flags: the caravan text while _event10 is set, otherwise the train-army
    /// text while _event12 or _event13 is set, and no change when neither applies.
    /// </summary>
    public void nextText()
    {
        if (_event10)
        {
            _tutDir.setText("Village old guy 1 collect caravan");
        }
        else if (_event12 || _event13)
        {
            _tutDir.setText("Village old guy 2 train army");
        }
    }
    #endregion

    #region Getters/Setters
    public Events getCurrentEvent()
    {
        return _currentEvent;
    }

    /// <summary>
    /// Must be called before Update, which appends to this list.
    /// </summary>
    public void setGUIObjects(List<GameObject> guiObjects)
    {
        _objectsToEnable = guiObjects;
    }

    public List<GameObject> getGUIObjects()
    {
        return _objectsToEnable;
    }

    /// <summary>
    /// Reveals only the first entry with a matching name and removes it, so a later call with the
    /// same name does nothing; no match leaves everything unchanged.
    /// </summary>
    public void showObjectHiddenWithName(string name)
    {
        bool finish = false;
        for (int i = 0; !finish && i < _objectsToEnable.Count; ++i)
        {
            if (_objectsToEnable[i].name == name)
            {
                _objectsToEnable[i].SetActive(true);
                finish = true;
                _objectsToEnable.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Restores the info button and the two unit buttons if this tutorial ever found them.
    /// </summary>
    public void finishAllTutorial()
    {
        if(_barrackDialog != null)
        {
            _barrackDialog.enableInfoButton(true);
        }
        if(_barrackBarbarianButton != null)
        {
            _barrackBarbarianButton.GetComponent<GUIHoldElement>().setClickable(true);
        }
        if(_barrackRemoveOneBarbarianButton != null)
        {
            _barrackRemoveOneBarbarianButton.GetComponent<GUIHoldElement>().setClickable(true);
        }
    }
    #endregion

    /// <summary>
    /// Does nothing until Update has cached the barrack.
    /// </summary>
    private void updateText()
    {
        if (_barrack == null)
        {
            return;
        }
        int unitsInProduction = 0;
        if (UnitProductionManager.Instance.isProductionOn(_barrack.getID()))
        {
            Productions.UnitProduction prod = (Productions.UnitProduction)UnitProductionManager.Instance.getProduction(_barrack.getID());
            unitsInProduction = (int)prod.getUnitPrototypes()[0].count;
        }
        // Same total as queueFillsHousing. Example: 3 queued plus 17 population with a cap of 25
        // fills "<current>" with 20 and "<count>" with 25.
        unitsInProduction += Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION);
        int maxPoblation = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION);

        KeyValuePair<string, string> currentTrained = new KeyValuePair<string, string>("<current>", unitsInProduction.ToString());
        KeyValuePair<string, string> canTrain = new KeyValuePair<string, string>("<count>", maxPoblation.ToString());

        string text = TextModel.findByNameAndReplaceLbs("TID_TUTORIAL_VILLAGE_TRAIN_ARMY_TEXT", currentTrained, canTrain);
        if (string.Compare(_lastText, text) != 0)
        {
            _tutDir.setFloatingTextText(text);
            _lastText = text;
        }
    }
}
