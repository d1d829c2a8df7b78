/*
 * Shows a level label above a building and lifts it by _movingOffsetY while the building is being
 * created, upgraded, removed or repaired, is producing units, or is researching, then lowers it
 * afterwards. setPositionInMiddleTop stores the resting spot in _position. setUp and setDown
 * switch between that spot and the lifted one, and _setted records which state was last applied.
 * Lowering is delayed: moveDown schedules setDown on GlobalTimePlanner and keeps the id in
 * _invokeIdLevel, and moveUp cancels that id so a lift in the meantime wins. Listeners go on the
 * building controller and, for production buildings and the research lab, on the production
 * manager or the lab through the building's own register and unregister events.
 */
using GarnoVik.Loading;
using UnityEngine;

public class BHUDLevel : BHUD
{
    /// <summary>
    /// Resting position at the building's middle top; the lifted position is this plus
    /// _movingOffsetY upward, so every lift and drop is measured from here.
    /// </summary>
    private Vector3 _position;
    /// <summary>
    /// True after setUp and false after setDown; walls are marked true even though setUp does not
    /// move them. The production and research start handlers read it to skip a lift when one is
    /// already applied.
    /// </summary>
    private bool _setted;
    private int _idEntity;
    /// <summary>
    /// Id of the pending timer that will call setDown. Each moveDown replaces it, and moveUp and
    /// OnDestroy cancel it.
    /// </summary>
    private int _invokeIdLevel;
    public Color _defaultColor = Color.white;
    public float _movingOffsetY = 0.2f;

    public override void init()
    {
        base.init();
        TMPro.TextMeshProUGUI text = GetComponent<TMPro.TextMeshProUGUI>();
        text.color = _defaultColor;
        // The name is written first, and setLevel on the next call replaces it with the level
        // text.
        text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());
        setLevel();
        _idEntity = _bmEntity.getID();
        setPositionInMiddleTop();
        _position = transform.position;
        TID tid = _bmEntity.getCommonModel().getTID();
        // For these three types the starting height is applied directly with setUp or setDown,
        // without moveDown's delay. Barracks and all other types get their starting lift only from
        // show() below.
        if(tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR || tid == TID.TID_BUILDING_SPELL_HOUSE)
        {
            bool productiononthisbuilding = UnitProductionManager.Instance.isProductionOn(_idEntity);
            if(productiononthisbuilding)
            {
                setUp();
            }
            else
            {
                setDown();
            }
        }else if(tid == TID.TID_BUILDING_RESEARCH_LAB)
        {
            // The as cast relies on the TID check, since a research lab TID is expected to come
            // with a ResearchLab entity.
            ResearchLab lab = _bmEntity as ResearchLab;
            bool researchingon = lab.isResearchingOn();
            if(researchingon)
            {
                setUp();
            }
            else
            {
                setDown();
            }
        }
        // show may lift the label again through checkRequiredMoveAndMove if the controller reports
        // creating, upgrading, removing or repairing.
        show();
    }
    public override void setPositionInMiddleTop()
    {
        // Height above the building center is totalSize.y * 0.5 * 0.16375 * 0.5 +
        // _offsetYPosition. For totalSize.y = 4 that is 2 * 0.16375 * 0.5 = 0.16375, plus the
        // offset. transform.position holds only this vertical offset until the next step adds the
        // center.
        Point totalSize = _bmEntity.getCommonModel().getTotalSize();
        transform.position = (totalSize.y * 0.5f * Vector3.up) * 0.16375f * 0.5f + Vector3.up * _offsetYPosition;
        float centerx = _bmEntity.getCenter().x;
        float centery = _bmEntity.getCenter().y;
        CSTransform.setPosition(transform,centerx,centery + transform.position.y);
        // Resets the resting position to the plain, unlifted spot, so any lift applied before is
        // lost until checkRequiredMoveAndMove reapplies it.
        _position = transform.position;
    }
    protected override void registerAllListeners ()
    {
        IListener listenerscontroller = _bmEntity.getListenersInterface();
        // Moving the building fires moveBuilding, which re-anchors the label to the new center.
        listenerscontroller.addCanBuildListener(new BuildingControllerListeners.CanBuildListener(moveBuilding),1);
        // Two finish-upgrade handlers are added, upgradeLevel and moveDown. Both end in moveDown,
        // and each moveDown cancels the timer of the one before, so only one setDown stays
        // pending.
        listenerscontroller.addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(upgradeLevel));
        listenerscontroller.addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(moveUp));
        listenerscontroller.addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(moveDown));
        listenerscontroller.addStartRemoveListener(new BuildingControllerListeners.StartRemoveListener(moveUp));
        listenerscontroller.addFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(moveDownSingle));
        listenerscontroller.addStartRepairListener(new BuildingControllerListeners.StartRepairListener(moveUp));
        listenerscontroller.addFinishRepairListener(new BuildingControllerListeners.FinishRepairListener(moveDownSingle));
        TID tid = _bmEntity.getCommonModel().getTID();
        // For buildings with production or research, the label follows the building's own register
        // and unregister events. It also subscribes at once, because the building's registration
        // may already have happened.
        if(tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR)
        {
            DefenseArmy defensearmy = _bmEntity as DefenseArmy;
            defensearmy.OnRegisterListenersHandler += onRegisterListenersHandler;
            defensearmy.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            onRegisterListenersHandler();
        }
        else if(tid == TID.TID_BUILDING_BARRACK)
        {
            Barrack barrack = _bmEntity as Barrack;
            barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
            barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            onRegisterListenersHandler();
        }
        else if(tid == TID.TID_BUILDING_SPELL_HOUSE)
        {
            SpellHouse spell = _bmEntity as SpellHouse;
            spell.OnRegisterListenersHandler += onRegisterListenersHandler;
            spell.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            onRegisterListenersHandler();
        }
        else if(tid == TID.TID_BUILDING_RESEARCH_LAB)
        {
            ResearchLab lab = _bmEntity as ResearchLab;
            lab.OnRegisterListenersHandler += onRegisterListenersHandler;
            lab.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            onRegisterListenersHandler();
        }

    }
    /// <summary>
    /// Mirrors registerAllListeners but runs only when a building is still bound. It ends with
    /// onRemoveListenersHandler for every type; removing a handler that was never attached from a
    /// C# event does nothing.
    /// </summary>
    public override void unRegisterAllListeners ()
    {
        base.unRegisterAllListeners();
        if(_bmEntity != null)
        {
            _bmEntity.getListenersInterface().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener(moveBuilding));
            _bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(moveUp));
            _bmEntity.getListenersInterface().removeStartRemoveListener(new BuildingControllerListeners.StartRemoveListener(moveUp));
            _bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(moveDown));
            _bmEntity.getListenersInterface().removeFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(moveDownSingle));
            _bmEntity.getListenersInterface().removeStartRepairListener(new BuildingControllerListeners.StartRepairListener(moveUp));
            _bmEntity.getListenersInterface().removeFinishRepairListener(new BuildingControllerListeners.FinishRepairListener(moveDownSingle));
            TID tid = _bmEntity.getCommonModel().getTID();
            if(tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR)
            {
                DefenseArmy defensearmy = _bmEntity as DefenseArmy;
                defensearmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
                defensearmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            else if(tid == TID.TID_BUILDING_BARRACK)
            {
                Barrack barrack = _bmEntity as Barrack;
                barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
                barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            else if(tid == TID.TID_BUILDING_SPELL_HOUSE)
            {
                SpellHouse spell = _bmEntity as SpellHouse;
                spell.OnRegisterListenersHandler -= onRegisterListenersHandler;
                spell.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            else if(tid == TID.TID_BUILDING_RESEARCH_LAB)
            {
                ResearchLab lab = _bmEntity as ResearchLab;
                lab.OnRegisterListenersHandler -= onRegisterListenersHandler;
                lab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            onRemoveListenersHandler();
        }
    }
    /// <summary>
    /// For the lab it subscribes to research start and finish and syncs to the current state at
    /// once: research running lifts the label, otherwise a delayed drop is scheduled. Other types
    /// subscribe to the production manager's events for all buildings, and the handlers filter by
    /// _idEntity.
    /// </summary>
    private void onRegisterListenersHandler()
    {
        if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
        {
            ResearchLab lab = _bmEntity as ResearchLab;
            lab.OnResearchStart += onResearchStart;
            lab.OnResearchFinish += onResearchFinish;
            if(lab.isResearchingOn())
            {
                onResearchStart(TID.TID_BUILDING_RESEARCH_LAB,null);
            }
            else
            {
                onResearchFinish();
            }
        }
        else if(UnitProductionManager.Instance != null)
        {
            UnitProductionManager.Instance.OnProductionStart += onProductionStart;
            UnitProductionManager.Instance.OnProductionFinish += onProductionFinishHandler;
        }
    }
    /// <summary>
    /// Undoes onRegisterListenersHandler. It also removes onResearchPause from the lab, which is
    /// harmless because C# event removal tolerates absent handlers.
    /// </summary>
    private void onRemoveListenersHandler()
    {
        if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
        {
            ResearchLab lab = _bmEntity as ResearchLab;
            lab.OnResearchStart -= onResearchStart;
            lab.OnResearchPause -= onResearchPause;
            lab.OnResearchFinish -= onResearchFinish;
        }
        else if(UnitProductionManager.Instance != null)
        {
            UnitProductionManager.Instance.OnProductionStart -= onProductionStart;
            UnitProductionManager.Instance.OnProductionFinish -= onProductionFinishHandler;
        }
    }
    /// <summary>
    /// moveDown itself keeps the label up while the manager still reports production on for this
    /// building.
    /// </summary>
    private void onProductionFinishHandler(int buildingID,Productions.Production production)
    {
        if(buildingID == _idEntity)
        {
            moveDown(true);
        }
    }
    /// <summary>
    /// Production events arrive for every building, so the id check limits them to this one.
    /// _setted skips a lift that is already applied.
    /// </summary>
    private void onProductionStart(int buildingID,Productions.Production production)
    {
        if(buildingID == _idEntity && !_setted)
        {
            moveUp();
        }
    }
    private void onResearchStart(TID tid,TimePlanner plan)
    {
        if(!_setted)
        {
            moveUp();
        }
    }
    /// <summary>
    /// A pause while research is on goes to moveDown. Any other case, including an unpause, lifts
    /// the label.
    /// </summary>
    private void onResearchPause(bool paused)
    {
        bool researching = (_bmEntity as ResearchLab).isResearchingOn();
        if(paused && researching)
        {
            moveDown(true);
        }
        else{
            moveUp();
        }
    }
    private void onResearchFinish()
    {
        moveDown(true);
    }
    /// <summary>
    /// Called when the building is moved. It re-anchors the label, which resets it to the resting
    /// spot, and then reapplies any lift the building's state needs. It always returns true.
    /// </summary>
    private bool moveBuilding(bool selected)
    {
        setPositionInMiddleTop();
        checkRequiredMoveAndMove();
        return true;
    }
    /// <summary>
    /// Only ever lifts, never lowers. Controller activity takes priority; otherwise running
    /// research, or production that is on and not paused, lifts. Calling moveUp twice just cancels
    /// the timer again and sets the same position.
    /// </summary>
    public void checkRequiredMoveAndMove()
    {
        if(_bmEntity.getController().isCreating() || _bmEntity.getController().isUpgrading() || _bmEntity.getController().isRemoving() || _bmEntity.getController().isRepairing())
        {
            moveUp();
        }
        else
        {
            // The as cast gives null for any building that is not a ResearchLab, which skips the
            // research check.
            ResearchLab researchlab = (_bmEntity as ResearchLab);
            if(researchlab != null && researchlab.isResearchingOn())
            {
                moveUp();
            }
            // This lifts only when this building has production running that is not paused.
            if(UnitProductionManager.Instance.isProductionOn(_bmEntity.getID()) && !UnitProductionManager.Instance.isProductionPaused(_bmEntity.getID()))
            {
                moveUp();
            }
        }
    }
    public override void show()
    {
        // A building still being placed gets neither the lift check nor a visible label.
        if(!_bmEntity.getController().isPreCreating())
        {
            checkRequiredMoveAndMove();
            base.show();
        }
    }
    private void setLevel()
    {
        int level = _bmEntity.getCommonModel().getLevel();
        // For example, level 3 gives "Level 3".
        GetComponent<TMPro.TextMeshProUGUI>().text = "Level " + level;
    }
    /// <summary>
    /// After an upgrade the level number is refreshed before the label is scheduled to drop.
    /// </summary>
    private void upgradeLevel(bool finishOk = true)
    {
        setLevel();
        moveDown(true);
    }
    private void moveUp()
    {
        // The pending drop is cancelled first; otherwise a setDown scheduled earlier would pull
        // the label back down after this lift.
        GlobalTimePlanner.Instance.unRegisterPlanner(_invokeIdLevel);
        setUp();
    }
    private void setUp()
    {
        // Walls keep their label at the resting spot.
        if(_bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL)
        {
            transform.position = _position + Vector3.up * _movingOffsetY;
        }
        _setted = true;
    }
    /// <summary>
    /// Adapts the parameterless remove and repair finish listeners to moveDown.
    /// </summary>
    private void moveDownSingle()
    {
        moveDown(false);
    }
    private void moveDown(bool ok = true)
    {
        // No drop while this building still has production on (for non-labs) or research on (for
        // the lab). The label then stays as it is.
        if(_bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_RESEARCH_LAB)
        {
            bool productiononthisbuilding = UnitProductionManager.Instance.isProductionOn(_bmEntity.getID());
            if(productiononthisbuilding)
            {
                return;
            }
        }
        else{
            ResearchLab lab = _bmEntity as ResearchLab;
            bool researchingon = lab.isResearchingOn();
            if(researchingon)
            {
                return;
            }
        }
        // Replaces any pending drop with a new timer, built from getTimeShowAndHide(), that calls
        // setDown.
        GlobalTimePlanner.Instance.unRegisterPlanner(_invokeIdLevel);
        _invokeIdLevel = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),getTimeShowAndHide(), new InvokeTimeFinish(setDown), getTimeShowAndHide()).id;
    }
    private void setDown()
    {
        // Restores the resting spot for every type, walls included.
        transform.position = _position;
        _setted = false;
    }
    override protected void OnDestroy()
    {
        // During a reload or while quitting, no cleanup is done.
        if(StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        base.OnDestroy();
        // Cancelling the timer keeps setDown from running on a destroyed label.
        GlobalTimePlanner.Instance.unRegisterPlanner(_invokeIdLevel);
        _bmEntity.getListenersInterface().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener(moveBuilding));
        _bmEntity.getListenersInterface().removeStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(moveUp));
        _bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(moveDown));
        _bmEntity.getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(moveDown));
        _bmEntity.getListenersInterface().removeStartRemoveListener(new BuildingControllerListeners.StartRemoveListener(moveUp));
        _bmEntity.getListenersInterface().removeFinishRemoveListener(new BuildingControllerListeners.FinishRemoveListener(moveDownSingle));
        _bmEntity.getListenersInterface().removeStartRepairListener(new BuildingControllerListeners.StartRepairListener(moveUp));
        _bmEntity.getListenersInterface().removeFinishRepairListener(new BuildingControllerListeners.FinishRepairListener(moveDownSingle));
        TID tid = _bmEntity.getCommonModel().getTID();
        // Production or research subscriptions are dropped before the building's register events,
        // so the building cannot re-register this label afterwards.
        if(tid == TID.TID_BUILDING_DEFENSE_ARMY || tid == TID.TID_BUILDING_HERO_ALTAR)
        {
            DefenseArmy defensearmy = _bmEntity as DefenseArmy;
            onRemoveListenersHandler();
            defensearmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
            defensearmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
        else if(tid == TID.TID_BUILDING_BARRACK)
        {
            Barrack barrack = _bmEntity as Barrack;
            onRemoveListenersHandler();
            barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
            barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
        else if(tid == TID.TID_BUILDING_SPELL_HOUSE)
        {
            SpellHouse spell = _bmEntity as SpellHouse;
            onRemoveListenersHandler();
            spell.OnRegisterListenersHandler -= onRegisterListenersHandler;
            spell.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
        else if(tid == TID.TID_BUILDING_RESEARCH_LAB)
        {
            ResearchLab lab = _bmEntity as ResearchLab;
            onRemoveListenersHandler();
            lab.OnRegisterListenersHandler -= onRegisterListenersHandler;
            lab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;

        }
    }

}
