/*
 * Shows the running mana production of a spell house as a fill bar and remaining-time text. While
 * the component is enabled, Update refreshes both every frame. Production start, pause and finish
 * events from the production manager enable or disable the component and show or hide it.
 * Subscriptions follow the spell house's register and unregister events and are guarded by
 * _registered, so each handler is attached at most once. When the app resumes from pause, the
 * display is refreshed at once.
 */
using UnityEngine;
using GarnoVik.Loading;
using UnityEngine.UI;

public class BHUDManaProductionTimeBar : BHUD
{
    private TMPro.TextMeshProUGUI _text;
    private Image _bar;
    /// <summary>
    /// Set by the first init, which makes later init calls return immediately.
    /// </summary>
    private bool _initialized;
    private Productions.ResourceProduction _manaProduction;
    /// <summary>
    /// Tracks whether the manager and pause handlers are attached, so repeated register or
    /// unregister events neither add duplicates nor remove twice.
    /// </summary>
    private bool _registered;

    public override void init()
    {
        if(_initialized)
        {
            return;
        }
        base.init();
        _initialized = true;
        _text = GetComponentInChildren<TMPro.TextMeshProUGUI>();
        _text.color = Color.white;
        _text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());
        _bar = transform.Find("ProductionBarSprite").GetComponent<Image>();
        // Update reads _manaProduction without a null check, so the component stays disabled until
        // a production start hands one over.
        enabled = false;        
        if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
        {
            bool productiononthisbuilding = UnitProductionManager.Instance.isProductionOn(_bmEntity.getID());
            if(productiononthisbuilding)
            {
                // A production already running is taken up as if it had just started.
                onOnProductionStart(_bmEntity.getID(), UnitProductionManager.Instance.getProduction(_bmEntity.getID()));
            }
            else
            {
                // With no production running, the bar stays hidden until a start event arrives.
                hide();
            }
        }
    }
    protected override void registerAllListeners()
    {
        // The bar is placed above the building each time listeners are registered.
        setPositionInMiddleTop();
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
        if(!_registered)
        {
            _registered = true;
            UnitProductionManager manager = UnitProductionManager.Instance;
            manager.OnProductionStart += onOnProductionStart;
            manager.OnProductionFinish += onProductionFinishHandler;
            manager.OnProductionPaused += onProductionPaused;
            GameApplication.Instance.OnAppPauseEvent += handleOnAppPauseEvent;
        }
    }
    private void onRemoveListenersHandler()
    {
        if(_registered)
        {
            _registered = false;
            UnitProductionManager manager = UnitProductionManager.Instance;
            manager.OnProductionStart -= onOnProductionStart;
            manager.OnProductionFinish -= onProductionFinishHandler;
            manager.OnProductionPaused -= onProductionPaused;
            GameApplication.Instance.OnAppPauseEvent -= handleOnAppPauseEvent;
        }
    }    
    private void onOnProductionStart(int buildingID, Productions.Production production)
    {
        if(buildingID == _bmEntity.getID())
        {
            // The production is kept so Update can read its per-unit timing.
            _manaProduction = production as Productions.ResourceProduction;
            enabled = true;
            show();
        }
    }
    private void onProductionPaused(int buildingID,Productions.Production production)
    {
        if(buildingID == _bmEntity.getID())
        {
            // One event covers both pausing and resuming; the production's own isPaused state
            // decides which.
            if(production.isPaused())
            {
                enabled = false;
                hide();
            }
            else{
                enabled = true;
                show();
            }
        }
    }
    private void onProductionFinishHandler(int buildingID,Productions.Production production)
    {
        if(buildingID == _bmEntity.getID())
        {
            // Disabling stops Update, so the bar keeps its last values while hidden.
            enabled = false;
            hide();
        }
    }
    private void Update()
    {
        // Once the production reports completion, the bar and text are left as they are.
        if(!_manaProduction.isCompleted())
        {
            float remainingsec = (float)_manaProduction.remainingSecPerUnit;
            // Whole seconds are used for the total, while the remaining time keeps its fraction.
            int totalsec = (int)_manaProduction.secPerUnit;
            onRemainingSecChanged(remainingsec,totalsec);
        }
    }
    public override void setPositionInMiddleTop()
    {
        base.setPositionInMiddleTop();
    }
    private void onRemainingSecChanged(float remainingSec,float totalSec)
    {
        // Fill grows as time runs out. For example, 15 seconds left of 60 gives 1 - 15/60 = 0.75.
        float percent = 1 - remainingSec / totalSec;
        _bar.fillAmount = percent;
        string timestr = TimeUtils.getTimeString(remainingSec, false, 2);
        _text.text = timestr;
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
    }
    private void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e)
    {
        // On resume the display is refreshed at once instead of waiting for the next frame, even
        // if the component is disabled, as long as a production has been seen.
        if(!e.pause && _manaProduction != null)
        {
            Update();
        }
    }
}
