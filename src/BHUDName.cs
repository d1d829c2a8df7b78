/*
 * Shows a building's name label and lifts it by _movingOffsetY while the building is busy:
 * creating, upgrading, removing, repairing, researching or running unpaused production. Busy-start
 * events lift it at once through moveUp. End events go through moveDown, which refuses to drop
 * while production or research is still on and otherwise schedules setDown on GlobalTimePlanner
 * after a delay. _position holds the resting spot from setPositionInMiddleTop, and _setted records
 * whether the label is currently marked as lifted. For defense army, hero altar, barrack, spell
 * house and research lab entities, the building's own register and unregister events switch the
 * production or research subscriptions.
 */
using System;
using UnityEngine;
using TMPro;

public class BHUDName : BHUD
{
    public Color _defaultColor;

    /// <summary>
    /// Height added to _position while the label is lifted; walls never move.
    /// </summary>
    public Single _movingOffsetY = 0.2f;


    /// <summary>
    /// Resting position that every lift and drop is measured from, so it has to be refreshed after
    /// the building moves.
    /// </summary>
    private Vector3 _position;

    /// <summary>
    /// True while the label is marked as lifted (walls included, though they don't move); start
    /// handlers check it to skip a second moveUp.
    /// </summary>
    private Boolean _setted = false;

    /// <summary>
    /// ID of the pending timed setDown; both moveUp and moveDown unregister it first, so a lift
    /// cancels a drop that hasn't happened yet.
    /// </summary>
    private Int32 _invokeIdName;

    private TextMeshProUGUI _text;

    public override void init()
    {
        base.init();
        _text = GetComponent<TextMeshProUGUI>();
        // The text color is fixed here to a pale yellow rather than taken from _defaultColor.
        _text.color = new Color(1, 1, 0.78f);
        _text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());

        setPositionInMiddleTop();

        _position = this.transform.position;

        var TID = _bmEntity.getCommonModel().getTID();
        // Barracks are not in this list; their starting lift comes only from the busy check inside
        // show.
        if (TID == TID.TID_BUILDING_DEFENSE_ARMY || TID == TID.TID_BUILDING_HERO_ALTAR || TID == TID.TID_BUILDING_SPELL_HOUSE)
        {
            var isProduction = SingletonMono<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
            if (isProduction)
            {
                moveUp();
            }
            else
            {
                moveDown();
            }
        }
        else if (TID == TID.TID_BUILDING_RESEARCH_LAB)
        {
            ResearchLab researchLab = _bmEntity as ResearchLab;
            Boolean isResearch = researchLab.isResearchingOn();
            if (isResearch)
            {
                moveUp();
            }
            else
            {
                moveDown();
            }
        }

        // show re-runs the busy check through checkRequiredMoveAndMove, unless the building is
        // still pre-creating.
        show();
    }

    public override void setPositionInMiddleTop()
    {
        Point p = _bmEntity.getCommonModel().getTotalSize();
        // Only the y part matters here: half of the total size y, times 0.16375, times 0.5, plus
        // _offsetYPosition; a size y of 4 gives 4 * 0.5 * 0.16375 * 0.5 = 0.16375 before the
        // offset.
        this.transform.position = Vector3.up * p.y * 0.5f * 0.16375f * 0.5f + Vector3.up * _offsetYPosition;

        Single x = _bmEntity.getCenter().x;
        Single y = _bmEntity.getCenter().y;
        // That height is then added to the entity center's y, while x comes from the center alone.
        CSTransform.setPosition(this.transform, x, y + this.transform.position.y);

        _position = this.transform.position;
    }

    protected override void registerAllListeners()
    {


        IListener l = _bmEntity.getListenersInterface();
        l.addCanBuildListener(moveBuilding, 1);
        l.addStartUpgradeListener(this.moveUp);
        l.addStartRemoveListener(this.moveUp);
        l.addFinishUpgradeListener(this.moveDown);
        // Upgrade finish uses moveDown, while remove and repair finish go through moveDownSingle;
        // both end in the same moveDown logic.
        l.addFinishRemoveListener(this.moveDownSingle);
        l.addStartRepairListener(this.moveUp);
        l.addFinishRepairListener(this.moveDownSingle);

        var TID = _bmEntity.getCommonModel().getTID();
        if (TID == TID.TID_BUILDING_DEFENSE_ARMY || TID == TID.TID_BUILDING_HERO_ALTAR)
        {
            // Hero altars are cast to DefenseArmy as well, so a hero altar entity must be a
            // DefenseArmy or this cast throws.
            DefenseArmy defenseArmy = (DefenseArmy)_bmEntity;
            defenseArmy.OnRegisterListenersHandler += onRegisterListenersHandler;
            defenseArmy.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            onRegisterListenersHandler();
        }
        else if (TID == TID.TID_BUILDING_BARRACK)
        {
            Barrack barrack = (Barrack)_bmEntity;
            barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
            barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            onRegisterListenersHandler();
        }
        else if (TID == TID.TID_BUILDING_SPELL_HOUSE)
        {
            SpellHouse spellHouse = (SpellHouse)_bmEntity;
            spellHouse.OnRegisterListenersHandler += onRegisterListenersHandler;
            spellHouse.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            onRegisterListenersHandler();
        }
        else if (TID == TID.TID_BUILDING_RESEARCH_LAB)
        {
            ResearchLab researchLab = _bmEntity as ResearchLab;
            researchLab.OnRegisterListenersHandler += onRegisterListenersHandler;
            researchLab.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            onRegisterListenersHandler();
        }
    }

    public override void unRegisterAllListeners()
    {
        base.unRegisterAllListeners();
        if (_bmEntity != null)
        {
            IListener l = _bmEntity.getListenersInterface();
            l.removeCanBuildListener(moveBuilding);
            l.removeStartUpgradeListener(this.moveUp);
            l.removeStartRemoveListener(this.moveUp);
            l.removeFinishUpgradeListener(this.moveDown);
            l.removeFinishRemoveListener(this.moveDownSingle);
            l.removeStartRepairListener(this.moveUp);
            l.removeFinishRepairListener(this.moveDownSingle);
            var TID = _bmEntity.getCommonModel().getTID();
            if (TID == TID.TID_BUILDING_DEFENSE_ARMY || TID == TID.TID_BUILDING_HERO_ALTAR)
            {
                DefenseArmy defenseArmy = (DefenseArmy)_bmEntity;
                defenseArmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
                defenseArmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            else if (TID == TID.TID_BUILDING_BARRACK)
            {
                Barrack barrack = (Barrack)_bmEntity;
                barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
                barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            else if (TID == TID.TID_BUILDING_SPELL_HOUSE)
            {
                SpellHouse spellHouse = (SpellHouse)_bmEntity;
                spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
                spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            else if (TID == TID.TID_BUILDING_RESEARCH_LAB)
            {
                ResearchLab researchLab = _bmEntity as ResearchLab;
                researchLab.OnRegisterListenersHandler -= onRegisterListenersHandler;
                researchLab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            // Production or research subscriptions are dropped last, after detaching from the
            // building's switch events.
            onRemoveListenersHandler();
        }
    }

    void onRegisterListenersHandler()
    {
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
        {
            ResearchLab researchLab = _bmEntity as ResearchLab;
            researchLab.OnResearchStart += onResearchStart;
            researchLab.OnResearchPause += onResearchPause;
            researchLab.OnResearchFinish += onResearchFinish;
            // Brings the label in line with the lab's state at the moment of subscribing;
            // onResearchStart ignores its arguments, so the null plan is never read.
            if (researchLab.isResearchingOn())
            {
                onResearchStart(TID.TID_BUILDING_RESEARCH_LAB,null);
            }
            else
            {
                onResearchFinish();
            }
        }
        else
        {
            // Every non-lab type shares UnitProductionManager's global events; the handlers below
            // filter by building ID.
            if (SingletonMono<UnitProductionManager>.Instance != null)
            {
                SingletonMono<UnitProductionManager>.Instance.OnProductionStart += this.onProductionStart;
                SingletonMono<UnitProductionManager>.Instance.OnProductionFinish += this.onProductionFinishHandler;
                SingletonMono<UnitProductionManager>.Instance.OnProductionPaused += this.onProductionPauseHandler;
            }
        }
    }

    void onRemoveListenersHandler()
    {
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_RESEARCH_LAB)
        {
            ResearchLab researchLab = _bmEntity as ResearchLab;
            researchLab.OnResearchStart -= onResearchStart;
            researchLab.OnResearchPause -= onResearchPause;
            researchLab.OnResearchFinish -= onResearchFinish;
        }
        else
        {
            if (SingletonMono<UnitProductionManager>.Instance != null)
            {
                SingletonMono<UnitProductionManager>.Instance.OnProductionStart -= this.onProductionStart;
                SingletonMono<UnitProductionManager>.Instance.OnProductionFinish -= this.onProductionFinishHandler;
                SingletonMono<UnitProductionManager>.Instance.OnProductionPaused -= this.onProductionPauseHandler;
            }
        }
    }

    private void onProductionStart(int buildingID, Productions.Production production)
    {
        // A label that is already lifted is left as it is.
        if (buildingID == _bmEntity.getID() && _setted == false)
        {
            moveUp();
        }
    }

    private void onProductionFinishHandler(int buildingID, Productions.Production production)
    {
        if (buildingID == _bmEntity.getID() )
        {
            moveDown();
        }
    }

    private void onProductionPauseHandler(int buildingID, Productions.Production production)
    {
        if (buildingID == _bmEntity.getID())
        {
            if (production.isPaused())
            {
                moveDown();
            }
            else
            {
                moveUp();
            }
        }
    }

    private void onResearchStart(TID tid, TimePlanner plan)
    {
        if (_setted == false)
        {
            moveUp();
        }
    }

    private void onResearchPause(bool paused)
    {
        var isResearching = ((ResearchLab)_bmEntity).isResearchingOn();

        // Drops only when the event reports a pause and research is still on; every other case,
        // including a resume or a pause with research off, lifts the label.
        if (paused && isResearching)
        {
            moveDown();
        }
        else
        {
            moveUp();
        }
    }

    private void onResearchFinish()
    {
        moveDown();
    }



    private bool moveBuilding(Boolean selected)
    {
        // After the building is dragged, the resting spot is computed again and the label is
        // lifted again if the building is busy.
        this.setPositionInMiddleTop();
        checkRequiredMoveAndMove();
        return true;
    }

    public override void show()
    {
        // While the building is pre-creating, neither the busy check nor the base show runs, so
        // the label stays hidden.
        if (!_bmEntity.getController().isPreCreating())
        {
            checkRequiredMoveAndMove();
            base.show();
        }
    }

    public void checkRequiredMoveAndMove()
    {
        var isMoveAndHide = _bmEntity.getController().isCreating() || 
                            _bmEntity.getController().isUpgrading() || 
                            _bmEntity.getController().isRemoving() || 
                            _bmEntity.getController().isRepairing();
        
        if (isMoveAndHide)
        {
            moveUp();
        }
        else
        {
            // The lab check and the production check can both call moveUp; a second call gives the
            // same position and flag.
            ResearchLab researchLab = _bmEntity as ResearchLab;
            if (researchLab != null && researchLab.isResearchingOn())
            {
                moveUp();
            }
            
            // Production lifts the label only when it is on and not paused.
            var isPaused = SingletonMono<UnitProductionManager>.Instance.isProductionPaused(_bmEntity.getID());
            if (SingletonMono<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID()) && !isPaused)
            {
                moveUp();
            }
        }

    }

    private void moveUp()
    {
        // Cancelling the pending drop first means a start right after a finish keeps the label up.
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
        setUp();
    }


    private void setUp()
    {
        if (_bmEntity.getCommonModel().getTID() != TID.TID_BUILDING_WALL)
        {
            this.transform.position = _position + Vector3.up * _movingOffsetY;
        }
        _setted = true;
    }

    private void moveDownSingle()
    {
        moveDown(false);
    }

    private void moveDown(Boolean ok = true)
    {
        var TID = _bmEntity.getCommonModel().getTID();
        // Returns early while production is on (for non-labs) or research is on (for labs), so the
        // label stays lifted and no drop is scheduled.
        if (TID != TID.TID_BUILDING_RESEARCH_LAB)
        {
            var isProductionOn = SingletonMono<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
            if (isProductionOn)
            {
                return;
            }
        }
        else
        {
            ResearchLab researchLab = _bmEntity as ResearchLab;
            var isResearch = researchLab.isResearchingOn();
            if (isResearch)
            {
                return;
            }
        }

        // Any earlier pending drop is replaced rather than stacked.
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);

        // Registers a timed planner with a fresh AdminID whose finish callback runs setDown, so
        // the label returns to _position after getTimeShowAndHide instead of at once.
        _invokeIdName = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), 
            getTimeShowAndHide(), 
            new InvokeTimeFinish(new Battle(this.setDown)), 
            getTimeShowAndHide()
        ).id;
    }
    /// <summary>
    /// The only place that clears _setted, which lets start handlers lift the label again.
    /// </summary>
    private void setDown()
    {
        this.transform.position = _position;
        _setted = false;
    }


    protected override void OnDestroy()
    {
        // While reloading or quitting, even the pending-drop planner is left registered.
        if (!GarnoVik.Loading.StartGameFlow.reLoading && !GameApplication.quitting)
        {
            base.OnDestroy();

            SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);

            _bmEntity.getListenersInterface().removeCanBuildListener(moveBuilding);
            _bmEntity.getListenersInterface().removeStartUpgradeListener(this.moveUp);
            _bmEntity.getListenersInterface().removeStartRemoveListener(this.moveUp);
            _bmEntity.getListenersInterface().removeFinishUpgradeListener(this.moveDown);
            _bmEntity.getListenersInterface().removeFinishRemoveListener(this.moveDownSingle);
            _bmEntity.getListenersInterface().removeStartRepairListener(this.moveUp);
            _bmEntity.getListenersInterface().removeFinishRepairListener(this.moveDownSingle);

            // Each building type detaches its production or research subscriptions before its
            // switch events, matching what registerAllListeners attached.
            var TID = _bmEntity.getCommonModel().getTID();
            if (TID == TID.TID_BUILDING_DEFENSE_ARMY || TID == TID.TID_BUILDING_HERO_ALTAR)
            {
                DefenseArmy defenseArmy = (DefenseArmy)_bmEntity;
                onRemoveListenersHandler();
                defenseArmy.OnRegisterListenersHandler -= onRegisterListenersHandler;
                defenseArmy.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            else if (TID == TID.TID_BUILDING_BARRACK)
            {
                Barrack barrack = (Barrack)_bmEntity;
                onRemoveListenersHandler();
                barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
                barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            else if (TID == TID.TID_BUILDING_SPELL_HOUSE)
            {
                SpellHouse spellHouse = (SpellHouse)_bmEntity;
                onRemoveListenersHandler();
                spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
                spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            else if (TID == TID.TID_BUILDING_RESEARCH_LAB)
            {
                ResearchLab researchLab = _bmEntity as ResearchLab;
                onRemoveListenersHandler();
                researchLab.OnRegisterListenersHandler -= onRegisterListenersHandler;
                researchLab.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
        }
    }


    /// <summary>
    /// A later init overwrites this with the entity's model name.
    /// </summary>
    public void setText(String text)
    {
        _text.text = text;
    }

    public String getText()
    {
        return _text.text;
    }
}
