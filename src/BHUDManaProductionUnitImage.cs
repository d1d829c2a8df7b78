/*
 * Shows a mana-bottle icon above a building while that building has unit production running, and
 * hides it otherwise. init sets the starting visibility from UnitProductionManager, places the
 * icon and loads its sprite. Listener wiring happens only for spell-house entities, which raise
 * their own register and unregister events so that subscriptions to production and scene events
 * can be switched on and off. After that, production start, pause, finish and prototype-change
 * events, plus battle-map loads, flip the icon between shown and hidden, each filtered by this
 * building's ID.
 */
using System;
using UnityEngine;
using GarnoVik.Loading;

public class BHUDManaProductionUnitImage : BHUD
{
    /// <summary>
    /// Makes every init call after the first return at once.
    /// </summary>
    private bool _initialized = false;
    
    /// <summary>
    /// Set on the first start event of a production and cleared on finish, so repeated start events
    /// for the same run skip show.
    /// </summary>
    private bool imageSetted = false;
    
    private UnitProductionManager UPM;

    private TID _currentTID;

    /// <summary>
    /// Tracks whether this object is currently subscribed, so the register and remove handlers can
    /// be called any number of times without subscribing or unsubscribing twice.
    /// </summary>
    private bool _registered = false;

    public override void init()
    {
        if (_initialized)
        {
            return;
        }
        base.init();
        _initialized = true;

        // The starting visibility looks only at whether production is on, not whether it is
        // paused; pause state is picked up later by the pause handler or a battle-map load.
        var isThisBuildingOn = SingletonMono<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
        if (isThisBuildingOn)
        {
            show();
        }
        else
        {
            hide();
        }

        setPositionInMiddleTop();
        this.setImage();
    }

    protected override void registerAllListeners()
    {
        // Only spell houses get subscriptions; for any other entity this HUD never reacts to
        // production events.
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
        {
            SpellHouse spellHouse = (SpellHouse)_bmEntity;
            spellHouse.OnRegisterListenersHandler += onRegisterListenersHandler;
            spellHouse.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            // Subscribes right away rather than waiting for the spell house to raise its register
            // event.
            onRegisterListenersHandler();
        }
    }

    void onRegisterListenersHandler()
    {
        if (!_registered)
        {
            _registered = true;
            UnitProductionManager UPM = SingletonMono<UnitProductionManager>.Instance;
            UPM.OnProductionStart += onProductionStart;
            UPM.OnProductionFinish += onProductionFinishHandler;
            UPM.OnProductionPaused += onProductionPauseHandler;
            UPM.OnUnitPrototypeInProgressChanged += onUnitPrototypeInProgressChanged;
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattaleMapLoaded;
        }
    }

    void onRemoveListenersHandler()
    {
        if (_registered)
        {
            _registered = false;
            UnitProductionManager UPM = SingletonMono<UnitProductionManager>.Instance;
            UPM.OnProductionStart -= onProductionStart;
            UPM.OnProductionFinish -= onProductionFinishHandler;
            UPM.OnProductionPaused -= onProductionPauseHandler;
            UPM.OnUnitPrototypeInProgressChanged -= onUnitPrototypeInProgressChanged;
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattaleMapLoaded;
        }
    }

    private void onBattaleMapLoaded()
    {
        UnitProductionManager UPM = SingletonMono<UnitProductionManager>.Instance;
        if (UPM != null)
        {
            // Unlike init, this also checks pause, so a paused production leaves the icon hidden
            // after the map loads.
            if (UPM.isProductionOn(_bmEntity.getID()) && !UPM.getProduction(_bmEntity.getID()).isPaused())
            {
                this.show();
                this.setImage();
            }
            else
            {
                this.hide();
            }
        }
    }

    private void onProductionStart(Int32 buildingID, Productions.Production production)
    {
        if (buildingID == _bmEntity.getID() && !imageSetted)
        {
            imageSetted = true;
            this.show();
        }
    }

    private void onProductionPauseHandler(Int32 buildingID, Productions.Production production)
    {
        if (buildingID == _bmEntity.getID())
        {
            if (production.isPaused())
            {
                this.hide();
            }
            else
            {
                this.show();
            }
        }
    }

    private void onProductionFinishHandler(Int32 buildingID, Productions.Production production)
    {
        if (buildingID == _bmEntity.getID())
        {
            this.hide();
            imageSetted = false;
        }
    }

    private void onUnitPrototypeInProgressChanged(Int32 buildingID, Productions.Production production)
    {
        // A null or completed production leaves visibility as it is; this handler can only show,
        // never hide.
        if (buildingID == _bmEntity.getID() && production != null && !production.isCompleted())
        {
            this.show();
        }
    }

    public override void setPositionInMiddleTop()
    {
            base.setPositionInMiddleTop();

        // Moves the icon one world unit to the left of the base middle-top position.
        transform.position += Vector3.right * -1;
    }

        private void setImage()
        {
            // The sprite is looked up again on every call; a child named "UnitImage" with a UI
            // Image must exist, since a null from Find would make GetComponent throw.
            Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_mana_bottle_icon");
            transform.Find("UnitImage").GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        }

    protected override void OnDestroy()
    {
        // While the game is reloading or quitting, all cleanup is skipped, base.OnDestroy
        // included.
        if (!StartGameFlow.reLoading && !GameApplication.quitting)
        {
            onRemoveListenersHandler();
            if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
            {
                SpellHouse spellHouse = (SpellHouse)_bmEntity;
                spellHouse.OnRegisterListenersHandler -= onRegisterListenersHandler;
                spellHouse.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            base.OnDestroy();
        }
    }
}
