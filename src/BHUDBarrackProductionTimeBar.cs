/*
 * Shows a fill bar and a countdown above a barrack while its unit production is on and not paused.
 * init reads the production state once. registerAllListeners then ties the bar to the barrack's
 * own register and unregister events, which add or remove handlers on the production manager's
 * start, finish and pause events. Those handlers switch visibility together with the component's
 * enabled flag, and that flag gates Update's per-frame polling of the manager for the time left on
 * the unit in progress. Resuming the app and loading the battle map both re-sync the bar with the
 * manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Productions;
using GarnoVik.Loading;

public class BHUDBarrackProductionTimeBar : BHUD
{
    private TextMeshProUGUI _text;
    private Image _bar;
    /// <summary>
    /// init returns early after its first call, so repeated calls neither re-read state nor add a
    /// second app-pause subscription.
    /// </summary>
    private bool _initialized = false;
    /// <summary>
    /// Set when a production for this barrack starts, or when the battle map loads and nothing is
    /// cached yet; Update and the app-pause handler read it.
    /// </summary>
    private UnitProduction _unitProduction;
    private UnitProductionManager _prodM;
    /// <summary>
    /// Latest time snapshot read in Update, holding the remaining and total seconds for the unit
    /// currently being trained.
    /// </summary>
    private TimePrototypeHelper.TimePrototype _time;

    public override void init()
    {
        if (_initialized)
        {
            return;
        }

        base.init();
        _prodM = SingletonMono<UnitProductionManager>.Instance;
        _initialized = true;
        _text = GetComponentInChildren<TextMeshProUGUI>();
        _text.color = Color.white;
        // Starts as the building's localized name; Update overwrites it with the countdown once
        // production runs.
        _text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID());
        _bar = transform.Find("ProductionBarSprite").GetComponent<Image>();

        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
        {
            // Production counts as running only if it is on and not paused.
            bool production = SingletonMono<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
            production &= !SingletonMono<UnitProductionManager>.Instance.isProductionPaused(_bmEntity.getID());
            if (production)
            {
                // Calling the start handler directly fills _unitProduction from the manager
                // instead of waiting for a start event.
                onOnProductionStart(_bmEntity.getID(), SingletonMono<UnitProductionManager>.Instance.getProduction(_bmEntity.getID()));
            }
            if (production)
            {
                show();
            }
            else
            {
                hide();
                // Disabling stops Update from polling while the bar is hidden.
                enabled = false;
            }
        }
        // Removed again in OnDestroy, unless the game is reloading or quitting.
        SingletonMono<GameApplication>.Instance.OnAppPauseEvent += handleOnAppPauseEvent;
    }

    protected override void registerAllListeners()
    {
        setPositionInMiddleTop();

        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
        {
            Barrack barrack = (Barrack)_bmEntity;
            barrack.OnRegisterListenersHandler += onBarrackRegisterListenersHandler;
            barrack.OnUnRegisterListenersHandler += onBarrackRemoveListenersHandler;
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattaleMapLoaded;
            // Subscribes right away for the current session; later barrack register and unregister
            // events repeat or undo this.
            onBarrackRegisterListenersHandler();
        }
    }

    private void onBarrackRegisterListenersHandler()
    {
        // Removing first stops a repeated register call from adding each handler twice, because C#
        // event += does not skip duplicates.
        onBarrackRemoveListenersHandler();
        SingletonMono<UnitProductionManager>.Instance.OnProductionStart += onOnProductionStart;
        SingletonMono<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionPaused += onProductionPaused;
    }

    private void onBarrackRemoveListenersHandler()
    {

        SingletonMono<UnitProductionManager>.Instance.OnProductionStart -= onOnProductionStart;
        SingletonMono<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionPaused -= onProductionPaused;
    }

    /// <summary>
    /// Re-syncs with the manager after the battle map scene loads. The bar is shown only if
    /// production is on and not paused; when production is off, the bar is hidden but enabled is
    /// left as it was.
    /// </summary>
    private void onBattaleMapLoaded() 
    {
        if (_prodM != null)
        {
            if (_prodM.isProductionOn(_bmEntity.getID()))
            {
                // Fetches the production only when none has been cached yet.
                if (_unitProduction == null)
                {
                    _unitProduction = (_prodM.getProduction(_bmEntity.getID()) as UnitProduction);
                }
                if (!_unitProduction.isPaused())
                {
                    enabled = true;
                    show();
                }
                else
                {
                    enabled = false;
                    hide();
                }
            }
            else
            {
                hide();
            }
        }
    }

    private void onOnProductionStart(int buildingID, Production production)
    {
        if (buildingID == _bmEntity.getID())
        {
            _unitProduction = (production as UnitProduction);
            if (!_unitProduction.isPaused())
            {
                // show is skipped when the bar is already visible, so a repeated start event does
                // not re-show it.
                if (!isVisible())
                {
                    enabled = true;
                    show();
                }
            }
            else
            {
                enabled = false;
                hide();
            }
        }
    }

    private void onProductionPaused(int buildingID, Production production)
    {
        if (buildingID == _bmEntity.getID())
        {
            if (production.isPaused())
            {
                enabled = false;
                hide();
            }
            else if (!isVisible())
            {
                enabled = true;
                show();
            }
        }
    }

    private void onProductionFinishHandler(int buildingID, Production production)
    {
        if (buildingID == _bmEntity.getID())
        {
            enabled = false;
            hide();
        }
    }

    /// <summary>
    /// Each frame, while the cached production is not completed, this fetches the production afresh
    /// from the manager and reads its in-progress time; the total is cast to whole seconds, so 29.8
    /// becomes 29.
    /// </summary>
    private void Update()
    {
        if (!_unitProduction.isCompleted())
        {
            _time = (_prodM.getProduction(_bmEntity.getID()) as UnitProduction).getTimeProtoypeInProgress();
            float remaingSec = _time.remainingSecPerUnit;

            int totalSecs = (int)_time.totalSecPerUnit;
            onRemainingSecChanged(remaingSec, totalSecs);
        }
    }

    public override void setPositionInMiddleTop()
    {
        base.setPositionInMiddleTop();
    }

    private void onRemainingSecChanged(float remainingSec, float totalSec)
    {
        // The fill grows from 0 toward 1 as time runs out; with 30 s total and 12 s remaining, the
        // ratio is 1 - 12/30 = 0.6.
        float ratio = 1.0f - remainingSec / totalSec;


        _bar.fillAmount = ratio;

        string remaining = TimeUtils.getTimeString(remainingSec);
        _text.text = remaining;
    }

    /// <summary>
    /// Removes the production manager handlers in addition to the base listeners; the barrack,
    /// battle-map and app-pause subscriptions stay until OnDestroy.
    /// </summary>
    public override void unRegisterAllListeners()
    {
        base.unRegisterAllListeners();
        UnitProductionManager prodM = SingletonMono<UnitProductionManager>.Instance;
        prodM.OnProductionStart -= onOnProductionStart;
        prodM.OnProductionFinish -= onProductionFinishHandler;
        prodM.OnProductionPaused -= onProductionPaused;
    }

    protected override void OnDestroy()
    {
        // During a reload or an app quit, all cleanup is skipped, including base.OnDestroy.
        if (StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
        {
            onBarrackRemoveListenersHandler();
            Barrack barrack = (Barrack)_bmEntity;
            barrack.OnRegisterListenersHandler -= onBarrackRegisterListenersHandler;
            barrack.OnUnRegisterListenersHandler -= onBarrackRemoveListenersHandler;
        }
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattaleMapLoaded;
        SingletonMono<GameApplication>.Instance.OnAppPauseEvent -= handleOnAppPauseEvent;
        base.OnDestroy();
    }

    private void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e)
    {
        // On resume, runs Update once at once so the bar and text show the current remaining time
        // without waiting for the next frame.
        if (!e.pause && _unitProduction != null)
        {
            Update();
        }
    }
}
