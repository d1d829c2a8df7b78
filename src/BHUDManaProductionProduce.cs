/*
 * Shows a floating mana-bottle icon above a spell house whenever the production manager reports a
 * unit produced by that building. Subscription to the manager's produce event follows the spell
 * house's own register and unregister events. After each icon, _showingSignal blocks further icons
 * until a short timer calls disableShowingSignal, so closely spaced produce events give a single
 * icon.
 */
using GarnoVik.Loading;
using UnityEngine;

public class BHUDManaProductionProduce : BHUD
{
    private bool _initialized;

    /// <summary>
    /// While true, produce events are ignored; disableShowingSignal clears it when the timer
    /// created in onProduceMana fires.
    /// </summary>
    private bool _showingSignal;
    private int _invokeIdProducotion;

    public override void init()
    {
        if(_initialized)
        {
            return;
        }
        base.init();
        setPositionInMiddleTop();
    }

    protected override void registerAllListeners()
    {
        if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
        {
            SpellHouse spell = _bmEntity as SpellHouse;
            spell.OnRegisterListenersHandler += onRegisterListenersHandler;
            spell.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            onRegisterListenersHandler();
        }
    }
    private void onRegisterListenersHandler()
    {
        if(UnitProductionManager.Instance != null)
        {
            // Removing before adding keeps a single subscription even when registration runs more
            // than once.
            UnitProductionManager.Instance.OnProduceAUnit -= onProduceMana;
            UnitProductionManager.Instance.OnProduceAUnit += onProduceMana;
        }
    }
    private void onRemoveListenersHandler()
    {
        UnitProductionManager.Instance.OnProduceAUnit -= onProduceMana;
    }
    private void onProduceMana(int buildingID,TID tid, int level, int unitID)
    {
        // The manager raises this for all buildings, so the id check keeps only this spell house's
        // units.
        if(buildingID == _bmEntity.getID() && !_showingSignal)
        {
            FloatingElementInfo floatingelement = new FloatingElementInfo();
            floatingelement.type = FloatingElementType.IMAGE;
            Sprite manabottle = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_mana_bottle_icon");
            floatingelement.sprite = manabottle;
            floatingelement.lifeTime = 1;
            floatingelement.posX = transform.position.x;
            // The icon starts 0.65 above the label and is given a lifetime of 1.
            floatingelement.posY = transform.position.y + 0.65f;

            SingletonMono<BattleMap>.Instance.addFloatingElement(floatingelement);
            _showingSignal = true;
            // The timer id is kept so OnDestroy can cancel it.
            _invokeIdProducotion = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),0.1d, new InvokeTimeFinish(disableShowingSignal),1).id;
        }
    }
    private void disableShowingSignal()
    {
        _showingSignal = false;
    }
    override protected void OnDestroy()
    {
        // During a reload or while quitting, no cleanup is done.
        if(StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        onRemoveListenersHandler();
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
        {
            SpellHouse spell = (SpellHouse)_bmEntity;
            spell.OnRegisterListenersHandler -= onRegisterListenersHandler;
            spell.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
        GlobalTimePlanner.Instance.unRegisterPlanner(_invokeIdProducotion);
    }


}
