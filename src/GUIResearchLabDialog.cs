/*
 * Runs the research lab dialog. On init it builds one element per researchable entry inside a
 * coroutine spread over frames, in this order: attack units, defense units, spells, then misc
 * research. updateData then refreshes every element from the lab's state and switches between the
 * in-progress panel and the no-production panel. A click on an element records the model and the
 * lab-level check that canResearch reads later, and it opens the upgrade dialog unless the element
 * is already at max level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GUIResearchLabDialog : GUIDialogContent
{
    public GUIResearchLabDialogElemnt _prefabElemnt;
    public List<GUIResearchLabDialogElemnt> _allElements;
    private UIList _list;
    private GUIResearchLabProduction _production;
    private GameObject _noProduction;
    private ResearchLab _researchLab;
    private EResource _res;
    private int _remainignCost;
    private int _gemsToResearch;
    private bool _researching;
    private bool _enoughtLabLevel;
    /// <summary>
    /// Defense units are held here during the unit pass, so that they are generated after all
    /// attack units.
    /// </summary>
    private List<UnitModel> _defenseUnit;
    
    /// <summary>
    /// A countdown shared by the four generation coroutines. When it reaches zero, the running
    /// coroutine yields a frame and the countdown is reset to _maxCo.
    /// </summary>
    private int _currentCo;
    /// <summary>
    /// Elements built per frame. It starts at 5 and is raised to 9999 once loading is finished,
    /// which in practice stops the frame splitting.
    /// </summary>
    private int _maxCo = 5;


    protected override void init()
    {
        base.init();
        _allElements = new List<GUIResearchLabDialogElemnt>();
        _list = transform.Find("Bot/Scroll/List").GetComponent<UIList>();
        _production = transform.Find("Top/Production").GetComponent<GUIResearchLabProduction>();
        _noProduction = transform.Find("Top/NoProduction").gameObject;

        // The coroutine runs on the BattleMap instance, so its lifetime follows that object rather
        // than this dialog's GameObject.
        BattleMap.Instance.StartCoroutine(generateItemsCo());

        // While the game is still starting, the larger batch size waits for the battle map
        // scene-loaded event. Otherwise it applies at once.
        if (SceneManager.Instance.isStartingTheGame())
        {
            SceneManager.Instance.OnBattleMapSceneWasLoaded += onFinishLoad;
        }
        else
        {
            onFinishLoad();
        }
    }

    private IEnumerator generateItemsCo()
    {
        _currentCo = _maxCo;
        yield return generateUnitsCo();
        yield return generateDefenseUnitsCo();
        yield return generateSpellsCo();
        yield return generateMiscCo();

        // Runs only after all four passes finish, so the list is repositioned and resized once,
        // with every element present.
        finishGeneration();
    }

    private void onFinishLoad()
    {
        _maxCo = 9999;
    }

    private void finishGeneration()
    {
        _list.Reposition(true);
        _list.resize(0, 0);
    }

    public IEnumerator generateUnitsCo()
    {
        _defenseUnit = new List<UnitModel>();

        foreach (var unit in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
        {
            // The counter is predecremented. Starting at 5, it reads 4, 3, 2, 1 and then 0, so the
            // fifth row yields before it is processed. After the yield, the counter is reset to
            // whatever _maxCo holds at that moment.
            if ((--_currentCo) <= 0)
            {
                yield return null;
                _currentCo = _maxCo;
            }

            if (unit.showInResearchLab())
            {
                if (unit.UnitType != null)
                {
                    // Only the exact types "Attack" and "Defense" are placed. An unknown type or a
                    // null type is logged and gets no element.
                    if (unit.UnitType.CompareTo("Attack") == 0)
                    {
                        generateElement(unit);
                    }
                    else if (unit.UnitType.CompareTo("Defense") == 0)
                    {
                        _defenseUnit.Add(unit);
                    }
                    else
                    {
                        Debug.Log(unit.TID + " is category " + unit.UnitType + " not found, we only chek if Attack or Defense");
                    }
                }
                else
                {
                    Debug.Log(unit.TID + " doesnt have unit type in character excel");
                }
            }
        }
    }

    public IEnumerator generateDefenseUnitsCo()
    {
        foreach (var unit in _defenseUnit)
        {
            if ((--_currentCo) <= 0)
            {
                yield return null;
                _currentCo = _maxCo;
            }

            // The defense list is filled by generateUnitsCo, so this pass must run after that one.
            generateElement(unit);
        }
    }

    public IEnumerator generateSpellsCo()
    {
        foreach (var spell in BaseModel<SpellModel>.getAllExcelRowsFirstLevel())
        {
            if ((--_currentCo) <= 0)
            {
                yield return null;
                _currentCo = _maxCo;
            }

            if (spell.ShowInResearchLab)
            {
                generateElement(spell);
            }
        }
    }

    public IEnumerator generateMiscCo()
    {
        foreach (var misc in BaseModel<ResearchesMiscModel>.getAllExcelRowsFirstLevel())
        {
            if ((--_currentCo) <= 0)
            {
                yield return null;
                _currentCo = _maxCo;
            }

            generateElement(misc);
        }
    }

    private GUIResearchLabDialogElemnt generateElement(ICommonModel model)
    {
        GUIResearchLabDialogElemnt element = Instantiate(_prefabElemnt);
        // SetParent keeps the world transform by default, which can change the local scale. The
        // scale is therefore reset to one after parenting.
        element.transform.SetParent(_list.transform);
        element.transform.localScale = Vector3.one;
        // Passing this dialog lets the element call clickInElement back with its own current
        // model.
        element.init(this, model);
        _allElements.Add(element);
        return element;
    }

    protected override void updateData()
    {
        _researchLab = _entity as ResearchLab;
        _researching = _researchLab.isResearchingOn();

        // Removing before adding keeps a single subscription when updateData runs more than once.
        _researchLab.OnResearchStart -= onResearchStart;
        _researchLab.OnResearchStart += onResearchStart;

        // TID_NONE is passed to the elements when nothing is being researched, so no element
        // treats itself as the one in progress.
        TID researching = TID.TID_NONE;

        if (_researching)
        {
            researching = _researchLab.getElementResearching().getTID();
        }

        for (int i = 0; i < _allElements.Count; i++)
        {
            _allElements[i].updateData(_researchLab, _researching, researching);
        }

        if (_researching)
        {
            _noProduction.SetActive(false);
            _production.gameObject.SetActive(true);
            int timeID = _researchLab.getTimePlanningID();

            // The in-progress panel gets the timer that the lab's time planning ID points to in
            // the global planner.
            TimePlanner time = GlobalTimePlanner.Instance.findTimePlanner(timeID);
            _production.init(this, _researchLab.getElementResearching());
            _production.updateData(time);
        }
        else
        {
            _noProduction.SetActive(true);
            _production.gameObject.SetActive(false);
        }

        (_list.transform.parent).GetComponent<UnityEngine.UI.ScrollRect>().horizontalNormalizedPosition = 0;
    }

    public override void hide()
    {
        base.hide();
        // Drops the lab subscription so that a closed dialog is not refreshed on a later research
        // start.
        _researchLab.OnResearchStart -= onResearchStart;
    }

    private void onResearchStart(TID tid, TimePlanner time)
    {
        // The event's TID and planner are not used here. The dialog is refreshed from the lab
        // through update.
        update(_researchLab, null);
    }

    public void clickInElement(ICommonModel model)
    {
        _model = model;
        // Stored for canResearch, which relies on this click having happened first for the same
        // model.
        _enoughtLabLevel = _model.getResearchLevelReq() <= _researchLab.buildingModel.Level;
        int maxLevel = _model.getLastLevel().getLevel();
        // For example, a last level of 5 with the model at level 5 shows the max-level message and
        // opens nothing.
        bool maxedLvl = maxLevel <= _model.getLevel();
        if (maxedLvl)
        {
            string messaage = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_MESSAGE_MAX_LEVEL);
            BothGUIManager.Instance.showMessage(messaage, Color.red);
            return;
        }
        // When no GUIManager instance exists, the click only updates the stored state.
        if (GUIManager.Instance != null)
        {

            GUIManager.Instance.openDialog(GUIManager.EDialogs.UpgradeDataDialog, _model);
        }
    }

    public void clickInFinishNow(int gemsSpended)
    {
        // The gems spent are passed to the lab, and the dialog is then refreshed so that the
        // elements and panels reflect the finished research.
        _researchLab.finishResearch(true, gemsSpended);
        update(_researchLab, null);
    }

    public bool canResearch()
    {
        // A running research blocks any new one before the lab level is checked.
        if (_researching)
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_MESSAGE_ALREADY_RESEARCHING);
            BothGUIManager.Instance.showMessage(message, Color.red);
            return false;
        }

        if (!_enoughtLabLevel)
        {
            int levelReq = _model.getResearchLevelReq();
            // The message shows the level the selected model requires. For example, 4 replaces
            // "<level>".
            KeyValuePair<string, string> levelPair = new KeyValuePair<string, string>("<level>", levelReq.ToString());
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_CANNOT_RESEARCH_NO_LEVEL, levelPair);
            BothGUIManager.Instance.showMessage(message, Color.red);
            return false;
        }

        return true;
    }
}
