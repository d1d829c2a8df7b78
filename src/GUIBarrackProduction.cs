/*
 * Shows a barrack's unit training queue inside the barrack dialog: one element per queued unit
 * type, a progress bar and time for the unit in training, the total remaining time and gem cost to
 * finish, the barrack's queue capacity and the population expected after training. init caches
 * child objects once, and updateData binds a barrack, subscribes to production, population and
 * capacity events, then calls checkProducting. checkProducting either hides the panel or rebuilds
 * the element list through createProduction, and the event handlers re-run these same checks.
 * Update redraws bar, time and cost every frame while _producing is set. pauseProduction and the
 * population checks swap the finish-now area for the pause text.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.UI;
using Productions;
using static UnitProfiles;
using static TimePrototypeHelper;

public class GUIBarrackProduction : MonoBehaviour 
{

    //SV
    private GUIBarrackDialog                        _barrackDialog;
    /// <summary>
    /// Template that generateElement instantiates for each queued unit type.
    /// </summary>
    private GUIBarrackProductionElemnt              _prefabElemnt;
    private Barrack                                 _barrack;
    private UnitProductionManager                   _prodMan;
    private UIList                                  _prodList;
    /// <summary>
    /// Maps a unit TID to the element showing its queued count; createProduction keeps the keys in
    /// step with the production's unit prototypes.
    /// </summary>
    private Dictionary<TID, GUIBarrackProductionElemnt> _productonList;

    private Transform                               _finishElements;
    private TextMeshProUGUI                         _remainingTotalTime;
    private TextMeshProUGUI                         _costToFinish;

    private Transform                               _pauseProductionText;
    private TextMeshProUGUI                         _trainingQueue;
    private TextMeshProUGUI                         _housingSpaceAfterTrainingText;

    private GameObject                              _noProductionText;

    private GameObject                              _production;
    private Image                                   _bar;
    private TextMeshProUGUI                         _remainingTime;

    /// <summary>
    /// Gates the per-frame redraw in Update; checkProducting and pauseProduction set it.
    /// </summary>
    private bool                                    _producing = false;
    /// <summary>
    /// Countdown and per-unit total that checkTimeAndBar uses only when _readingAllFrames is false;
    /// otherwise both values are read from the production each frame.
    /// </summary>
    private ObscuredFloat                           _timeStamp;
    private ObscuredFloat                           _totalCurUnit;

    private UnitProduction                          _curProd;

    //UI
    private ObscuredInt _gemsToFinish;
    /// <summary>
    /// checkFinishNow tints this gray or white to match _canFinishNow.
    /// </summary>
    private UIButton _finishNowButton;

    //Logic
    private bool _canFinishNow;
    /// <summary>
    /// When true, timing comes from the production every frame; when false, createProduction and
    /// handleOnProduceAUnit snapshot it into _timeStamp and _totalCurUnit and checkTimeAndBar
    /// counts down locally.
    /// </summary>
    private bool _readingAllFrames = true;

    /// <summary>
    /// Finds every child by a fixed path, so the prefab hierarchy must use these names. Must run
    /// before updateData, because every later method relies on these references.
    /// </summary>
    public void init(GUIBarrackDialog barrackDialog, GUIBarrackProductionElemnt _prefab)
    {
        _barrackDialog = barrackDialog;
        _prefabElemnt = _prefab;
        _prodMan = SingletonMono<UnitProductionManager>.Instance;

        _productonList = new Dictionary<TID, GUIBarrackProductionElemnt>();
        _prodList = transform.Find("Production/UnitList").GetComponent<UIList>();

        _pauseProductionText = transform.Find("Production/PauseProductionText");
        _finishElements = transform.Find("Production/FinishElemnts");
        _remainingTotalTime = transform.Find("Production/FinishElemnts/RemainingTime").GetComponent<TextMeshProUGUI>();
        _costToFinish = transform.Find("Production/FinishElemnts/FinishButton/Text").GetComponent<TextMeshProUGUI>();
        _finishNowButton = transform.Find("Production/FinishElemnts/FinishButton").GetComponent<UIButton>();
        _trainingQueue = transform.Find("Production/TrainingQueue").GetComponent<TextMeshProUGUI>();
        _housingSpaceAfterTrainingText = transform.Find("Production/HousingAfterTraining").GetComponent<TextMeshProUGUI>();
        _noProductionText = transform.Find("NoProductionText").gameObject;
        _production = transform.Find("Production").gameObject;
        _bar = transform.Find("Production/Bar/bar").GetComponent<Image>();
        _remainingTime = transform.Find("Production/Bar/Text/Text").GetComponent<TextMeshProUGUI>();
    }
    /// <summary>
    /// The panel is reactivated on every call. Elements are destroyed only when a different barrack
    /// is bound, so rebinding the same barrack keeps them and createProduction updates their counts
    /// in place.
    /// </summary>
    public void updateData(BattleMapGameEntity entity)
    {
        gameObject.SetActive(true);
        if (_barrack != null && _barrack.getID() != entity.getID())
        {
            clearProduction();
        }
        _barrack = entity as Barrack;
        // addListeners unsubscribes first, so repeated updateData calls do not add the manager and
        // population handlers twice.
        addListeners();
        checkProducting();
    }
    /// <summary>
    /// Capacity text is refreshed in both branches. With no production for this barrack the list is
    /// emptied and Update stops; otherwise the list is rebuilt or updated and Update resumes.
    /// </summary>
    public void checkProducting() 
    {
        checkCapacity();
        if (!_prodMan.isProductionOn(_barrack.getID()))
        {
            _production.gameObject.SetActive(false);
            _noProductionText.gameObject.SetActive(true);
            _producing = false;
            clearProduction();
        }
        else
        {
            _producing = true;
            _production.gameObject.SetActive(true);
            _noProductionText.gameObject.SetActive(false);
            createProduction();
        }
    }
    /// <summary>
    /// Each element is detached before Destroy because Unity destroys objects only at the end of
    /// the frame; detaching removes it from the list layout at once.
    /// </summary>
    private void clearProduction()
    {
        foreach (var iter in _productonList)
        {
            iter.Value.transform.SetParent(null);
            Destroy(iter.Value.gameObject);
        }
        _productonList.Clear();
    }
    /// <summary>
    /// Reconciles the shown elements with the unit prototypes. removeList starts as every shown
    /// TID, each TID still queued is struck from it and then updated or created, and whatever
    /// remains is destroyed. Example: shown {A, B} and queued {B, C} means B is updated, C created
    /// and A destroyed. If two prototypes share a TID, the later count overwrites the earlier one
    /// in the same element.
    /// </summary>
    private void createProduction()
    {
        // A rebuild restores the finish area and hides any pause text that pauseProduction showed.
        _finishElements.gameObject.SetActive(true);
        _pauseProductionText.gameObject.SetActive(false);
        _curProd = (UnitProduction)_prodMan.getProduction(_barrack.getID());

        GUIBarrackProductionElemnt unitProdElem;
        List<UnitP> curUnits = _curProd.getUnitPrototypes();
        List<TID> removeList = new List<TID>(_productonList.Keys);

        for (int i=0;i< curUnits.Count;++i)
        {
            removeList.Remove(curUnits[i].tid);
            if (_productonList.TryGetValue(curUnits[i].tid, out unitProdElem))
            {
                unitProdElem.setAmount((int)curUnits[i].count);
            }
            else 
            {
                unitProdElem = generateElement(BaseModel<UnitModel>.getByTID(curUnits[i].tid, curUnits[i].level), _prodList.transform);
                unitProdElem.updateData((int)curUnits[i].count);
                _productonList.Add(curUnits[i].tid,unitProdElem);
            }
        }

        for (int i=0;i< removeList.Count;++i)
        {
            var elem = _productonList[removeList[i]].gameObject;
            elem.transform.SetParent(null);
            Destroy(elem);
            _productonList.Remove(removeList[i]);
        }

        // In snapshot mode only the timing values are captured here. In per-frame mode the bar,
        // totals and capacity are drawn immediately, so the panel is filled before the next
        // Update.
        if (!_readingAllFrames)
        {
            if (_curProd.getTimePrototypes().Count > 0)
            {
                _timeStamp = _curProd.getTimeProtoypeInProgress().remainingSecGroup;
                _totalCurUnit = _curProd.getTimeProtoypeInProgress().totalSecPerUnit;
            }
        }
        else if (_curProd.getTimePrototypes().Count > 0)
        {
            checkTimeAndBar();
            checkTotalTimeAndCost();
            checkCapacity();
        }
        // Layout runs after both additions and removals, so it reflects the final set of elements.
        _prodList.Reposition(true);
        checkFinishNowButton();
    }
    /// <summary>
    /// Checks only the first unit prototype. If the population has no free room for that unit's
    /// housing space, the pause text appears but _producing is left as is, so the timer keeps
    /// drawing.
    /// </summary>
    private void checkFinishNowButton()
    {
        if (_prodMan.isProductionOn(_barrack.getID())) 
        {
            _curProd = _prodMan.getProduction(_barrack.getID()) as UnitProduction;
            var unitsP =  _curProd.getUnitPrototypes()[0];
            var unit = BaseModel<UnitModel>.getByTID(unitsP.tid,unitsP.level);
            var neededPob = unit.HousingSpace;

            if (!Requirements.Instance.haveEnoughEmptyResource(EResource.POBLATION, neededPob))
            {
                pauseProduction(true,false);
            }
        }
    }
    /// <summary>
    /// stopProducing decides whether _producing changes. (true, false) only swaps the finish area
    /// for the pause text, (true, true) also stops Update, and (false, true) restarts it. Unpausing
    /// does not hide the pause text; createProduction does that on the next rebuild.
    /// </summary>
    public void pauseProduction(bool isPause,bool stopProducing=true)
    {
        if (isPause)
        {
            if (!_pauseProductionText.gameObject.activeSelf)
            {
                _finishElements.gameObject.SetActive(false);
                _pauseProductionText.gameObject.SetActive(true);
            }
            _producing = stopProducing ? false : _producing;
        }
        else 
        {
            _producing = stopProducing ? true : _producing;
        }
    }
    #region ManagerManagement
    private void addListeners()
    {
        removeListener();
        _prodMan.OnProductionStart += handleOnProductionStart;
        _prodMan.OnProductionFinish += handleOnProductionFinish;
        _prodMan.OnUnitPrototypeInProgressChanged += handleOnUnitPrototypeInProgressChanged;
        _prodMan.OnProduceAUnit += handleOnProduceAUnit;
        _prodMan.OnProductionChanged += handleOnProductionChanged;
        _prodMan.OnProductionPaused += handleOnProductionPaused;
        DataPersistent.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION, handleOnChangePoblation);
        _barrack.OnCapacityChange += checkCapacity;
    }
    /// <summary>
    /// Dereferences _barrack, so a barrack must already be bound through updateData.
    /// </summary>
    public void removeListener()
    {
        _prodMan.OnProductionStart -= handleOnProductionStart;
        _prodMan.OnProductionFinish -= handleOnProductionFinish;
        _prodMan.OnUnitPrototypeInProgressChanged -= handleOnUnitPrototypeInProgressChanged;
        _prodMan.OnProduceAUnit -= handleOnProduceAUnit;
        _prodMan.OnProductionChanged -= handleOnProductionChanged;
        _prodMan.OnProductionPaused -= handleOnProductionPaused;
        DataPersistent.Instance.getMainPlayer().getResourceM().removeListener(EResource.POBLATION, handleOnChangePoblation);
        _barrack.OnCapacityChange -= checkCapacity;
    }
    //Listeners

    #region UnitProductionManager
    /// <premise> Dynamic but generated by emmiter listeners </premise>
    /// <postmise> Nothing</postmise>
    /// <summary>
    ///   Check the emmiter capacity
    /// </summary>
    public void handleOnProductionPaused(int buildingID, Production production)
    {
        // Capacity is refreshed for events from any barrack, because the housing-after-training
        // total sums every barrack's queue; the rest reacts only to this barrack.
        checkCapacity();
        if (buildingID==_barrack.getID())
        {
            // Mirrors the production's paused flag; a resume passes false, which sets _producing
            // back to true.
            pauseProduction(_curProd.isPaused());
        }
    }
    public void handleOnProductionChanged(int buildingID, Production production)
    {
        checkCapacity();
        // Any change to this barrack's queue rebuilds or clears the list through checkProducting;
        // the finish, start and in-progress handlers do the same.
        if (buildingID == _barrack.getID())
        {
            checkProducting();
        }
    }
    /// <summary>
    /// When a unit of a shown type is produced, its count drops by one (x3 becomes x2) and the
    /// free-room check runs again. If the element already reads zero, the list is resynchronised
    /// from the manager instead. Events for other barracks or unknown TIDs only refresh capacity.
    /// </summary>
    public void handleOnProduceAUnit(int buildingID, TID tid, int level, int unitID)
    {
        checkCapacity();
        GUIBarrackProductionElemnt unitProdElem;
        if (buildingID == _barrack.getID() && _productonList.TryGetValue(tid, out unitProdElem))
        {
            if (unitProdElem.getAmount() > 0)
            {
                checkFinishNowButton();
                unitProdElem.modifyAmount(-1);
                if (!_readingAllFrames) 
                {
                    // In snapshot mode the countdown restarts from the in-progress unit's
                    // remaining seconds.
                    _timeStamp = _curProd.getTimeProtoypeInProgress().remainingSecPerUnit;
                }
            }
            else
            {
                checkProducting();
            }
        }
    }
    public void handleOnUnitPrototypeInProgressChanged(int buildingID, Production production)
    {
        checkCapacity();
        if (buildingID == _barrack.getID())
        {
            checkProducting();
        }
    }
    public void handleOnProductionFinish(int buildingID, Production production)
    {
        checkCapacity();
        if (buildingID == _barrack.getID())
        {
            checkProducting();
        }
    }
    public void handleOnProductionStart(int buildingID, Production production)
    {
        checkCapacity();
        if (buildingID == _barrack.getID())
        {
            checkProducting();
        }
    }
    //Sensor Listener
    public void handleOnChangePoblation(int current, int max) 
    {
        // Population at or above its maximum pauses only the display; the timer continues because
        // _producing is left unchanged.
        checkCapacity();
        if (current>=max)
        {
            pauseProduction(true,false);
        }
    }
    #endregion
    #endregion

    #region Generators
    /// <summary>
    /// localScale is reset because SetParent keeps the world scale by default, which could leave
    /// the new element scaled to offset its parent.
    /// </summary>
    private GUIBarrackProductionElemnt generateElement(UnitModel info, Transform parent)
    {
        GUIBarrackProductionElemnt elem = Instantiate(_prefabElemnt);
        elem.transform.SetParent(parent);
        elem.transform.localScale = Vector3.one;
        elem.init(_barrackDialog, info);

        return elem;
    }
    #endregion

    #region Time,Bar,Cost
    /// <summary>
    /// Fill is the finished fraction of the current unit: 30 s left of 120 s gives 1 - 30/120 =
    /// 0.75. In snapshot mode the field _timeStamp itself is reduced by the frame time, and only
    /// the shown value is clamped at zero.
    /// </summary>
    private void checkTimeAndBar() 
    {
        float time=0;
        float totalTimeCurUnit=0;

        if (_readingAllFrames) 
        {
            time = _curProd.getTimeProtoypeInProgress().remainingSecPerUnit;
            // This branch truncates the per-unit total to whole seconds.
            totalTimeCurUnit = (int)_curProd.getTimeProtoypeInProgress().totalSecPerUnit;
        }
        else
        {
            time = Mathf.Max(_timeStamp -= Time.deltaTime, 0);
            totalTimeCurUnit = _totalCurUnit;
        }

        _remainingTime.text = TimeUtils.getTimeString(time);
        _bar.fillAmount = 1 - time / totalTimeCurUnit;
    }
    /// <summary>
    /// Sums time for every queued unit. The first unit adds only the remaining seconds from the
    /// first time prototype, and each later unit adds its full TrainingTime. Example: A x2 at 20 s
    /// each plus B x1 at 30 s, with 5 s left on the current unit, gives 5 + 20 + 30 = 55 s.
    /// </summary>
    private void checkTotalTimeAndCost() 
    {
        float totalTime = 0;
        var timeProtos = _curProd.getTimePrototypes();
        var curUnits = _curProd.getUnitPrototypes();

        bool firstone=true;
        var resc = DataPersistent.Instance.getMainPlayer().getResourceM();
        int curPoblation = resc.getCurrentValue(EResource.POBLATION);

        for (int i=0;i<curUnits.Count;++i)
        {
            var unitModel = BaseModel<UnitModel>.getByTID(curUnits[i].tid, curUnits[i].level);
            for (int j = 0; j < curUnits[i].count; ++j)
            {
                curPoblation += unitModel.HousingSpace;

                if (firstone)
                {
                    totalTime += timeProtos[0].remainingSecPerUnit;
                    firstone = false;
                }
                else
                {
                    totalTime += unitModel.TrainingTime;
                }
            }
        }
        _remainingTotalTime.text = TimeUtils.getTimeString(totalTime);
        // The gem cost comes from the player's resource manager for the total remaining seconds.
        _gemsToFinish = DataPersistent.Instance.getMainPlayer().getResourceM().gemsForTime(totalTime);

        // The cost stays in _gemsToFinish, so clickInFinishNow spends the amount last shown.
        _costToFinish.text = string.Empty + _gemsToFinish;
    }
    public void checkCapacity()
    {
        // Queue text is this barrack's capacity as current/max.
        _trainingQueue.text = _barrack.getCapacity().getCapacity()+"/"+_barrack.getCapacity().getMaxCapacity();
        int maxPoblation = DataPersistent.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION);
        int curPoblation = DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION);

        foreach (Building iter in SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK))
        {
            // Every barrack's queue is counted, whether or not this panel's barrack is training.
            if (SingletonMono<UnitProductionManager>.Instance.isProductionOn(iter.getID()))
            {
                var production = (UnitProduction)SingletonMono<UnitProductionManager>.Instance.getProduction(iter.getID());
                foreach (var unitP in production.getUnitPrototypes()) 
                {
                    var unit = BaseModel<UnitModel>.getByTID(unitP.tid,unitP.level);
                    // Adds each queued unit's housing space to the current population: 20 current
                    // plus 3 queued units of space 2 shows 26/max.
                    curPoblation += (unit.HousingSpace * (int)unitP.count);
                }
            }
        }
        _housingSpaceAfterTrainingText.text = curPoblation+"/"+maxPoblation;

        // Runs on every capacity refresh, so the finish-now state follows each event.
        checkFinishNow();
    }
    /// <summary>
    /// Compares free population with the housing space of the whole production. With no production,
    /// the button colour and _canFinishNow keep their previous values.
    /// </summary>
    public void checkFinishNow()
    {
        var production = SingletonMono<UnitProductionManager>.Instance.getProduction(_barrack.getID()) as UnitProduction;
        if (production != null) 
        {
            if (!Requirements.Instance.haveEnoughEmptyResource(EResource.POBLATION, production.getUnitProfiles().getHousingSpace()))
            {
                // The colour is assigned only when it differs.
                if (_finishNowButton.image.color != Color.gray) {
                    _finishNowButton.image.color = Color.gray;
                }
                _canFinishNow = false;
            }
            else
            {
                if (_finishNowButton.image.color != Color.white) {
                    _finishNowButton.image.color = Color.white;
                }
                _canFinishNow = true;
            }
        }
    }
    #endregion
    /// <summary>
    /// Runs only while _producing is set. A paused production switches to the pause view and clears
    /// _producing, so later frames do nothing until a resume event or a rebuild sets it again.
    /// </summary>
    private void Update()
    {
        if (_producing)
        {
            if (!_curProd.isPaused())
            {
                if (_curProd.getTimePrototypes().Count > 0)
                {
                    checkTimeAndBar();
                    checkTotalTimeAndCost();
                }
            }
            else 
            {
                pauseProduction(true, true);
            }
           
        }
    }
    /// <summary>
    /// Does nothing without a GUIManager instance. When there is room, gems are spent first and the
    /// dialog finishes only if spendGems returns true. When there is no room, the dialog's
    /// full-population path runs and no gems are spent.
    /// </summary>
    public void clickInFinishNow() 
    {
        if (GUIManager.Instance != null)
        {
            if (_canFinishNow)
            {
                if (GUIManager.Instance.spendGems(_gemsToFinish, _barrackDialog.getDialog()))
                {
                    _barrackDialog.clickInFinishNow(_gemsToFinish);
                }
            }
            else
            {
                _barrackDialog.clickInFinishNowWithFull();
            }
        }
    }

}
