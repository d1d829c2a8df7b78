/*
 * Shows an icon of the unit being trained above a barrack, offset one world unit left of the
 * middle-top spot. Through the barrack's register and unregister events, it subscribes to the
 * production manager's start, finish and pause events, plus the in-progress-unit change event,
 * which swaps the sprite as the queue advances. show is overridden to look up the unit in progress
 * and set its image, so every path that reveals the icon also refreshes it. _currentTID caches the
 * last unit type, so the sprite is reloaded only when the type changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Productions;
using GarnoVik.Loading;
using static UnitProfiles;

public class BHUDBarrackProductionUnitImage : BHUD
{
    private bool _initialized = false;
    /// <summary>
    /// Records that a start event already showed the icon; pause and finish clear it so the next
    /// start shows the icon again.
    /// </summary>
    private bool imageSetted = false;
    /// <summary>
    /// Type of the unit whose sprite is assigned. Level is not compared, so a level change within
    /// the same type keeps the old sprite.
    /// </summary>
    private TID _currentTID;

    public override void init()
    {
        if (_initialized)
        {
            return;
        }

        base.init();
        _initialized = true;

        // Checks only that production is on, not whether it is paused, so init also shows the icon
        // for a paused production.
        bool production = SingletonMono<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());

        if (production)
        {
            show();
        }
        else
        {
            hide();
        }

        setPositionInMiddleTop();
        // Unsubscribed in OnDestroy, unless the game is reloading or quitting.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
    }

    protected override void registerAllListeners()
    {
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
        {
            Barrack barrack = (Barrack)_bmEntity;
            barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
            barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
            onRegisterListenersHandler();
        }
    }

    private void onRegisterListenersHandler()
    {
        SingletonMono<UnitProductionManager>.Instance.OnProductionStart += onProductionStart;
        SingletonMono<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionPaused += onProductionPauseHandler;
        SingletonMono<UnitProductionManager>.Instance.OnUnitPrototypeInProgressChanged += onUnitPrototypeInProgressChanged;
    }

    private void onRemoveListenersHandler()
    {
        SingletonMono<UnitProductionManager>.Instance.OnProductionStart -= onProductionStart;
        SingletonMono<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionPaused -= onProductionPauseHandler;
        SingletonMono<UnitProductionManager>.Instance.OnUnitPrototypeInProgressChanged -= onUnitPrototypeInProgressChanged;
    }

    private void onBattleMapLoaded()
    {
        UnitProductionManager prodM = SingletonMono<UnitProductionManager>.Instance;
        if (prodM != null)
        {
            if (prodM.isProductionOn(_bmEntity.getID()))
            {
                if (!prodM.getProduction(_bmEntity.getID()).isPaused())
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

    private void onProductionStart(int buildingID, Production production)
    {
        // Only the first start after a pause or finish shows the icon; the sprite itself is
        // refreshed inside show.
        if (buildingID == _bmEntity.getID() && !imageSetted)
        {
            imageSetted = true;
            show();
        }
    }

    private void onProductionPauseHandler(int buildingID, Production production)
    {
        if (buildingID == _bmEntity.getID())
        {
            if (production.isPaused())
            {
                imageSetted = false;
                hide();
            }
            else if (!isVisible())
            {
                show();
            }
        }
    }

    private void onProductionFinishHandler(int buildingID, Production production)
    {
        if (buildingID == _bmEntity.getID())
        {
            hide();
            imageSetted = false;
        }
    }

    /// <summary>
    /// Fires when the queue moves to another unit; the production is cast to UnitProduction, and
    /// setImage reloads only if the type differs.
    /// </summary>
    private void onUnitPrototypeInProgressChanged(int buildingID, Production production)
    {
        if (buildingID == _bmEntity.getID())
        {
            if (production != null && !production.isCompleted())
            {
                UnitP unit = (production as UnitProduction).getUnitProtoypeInProgress();
                setImage(unit.tid, unit.level);
            }
        }
    }

    public override void setPositionInMiddleTop()
    {
        base.setPositionInMiddleTop();
        // Shifts one world unit left of the middle-top position, the same base position the time
        // bar uses.
        transform.position += Vector3.right * -1.0f;
    }

    public override void show()
    {
        base.show();
        // Reads the production from the manager rather than from an event argument, so the icon
        // matches what the manager currently holds.
        UnitProduction production = SingletonMono<UnitProductionManager>.Instance.getProduction(_bmEntity.getID()) as UnitProduction;
        UnitP unit = production.getUnitProtoypeInProgress();
        setImage(unit.tid, unit.level);
    }

    private void setImage(TID tid, int level)
    {
        if (_currentTID != tid)
        {
            _currentTID = tid;
            // The sprite is found through the shared GUI sprite cache, using the icon export name
            // of the unit model for this type and level.
            Sprite unitSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(BaseModel<UnitModel>.getByTID(tid, level).IconExportName);
            transform.Find("UnitImage").GetComponent<Image>().sprite = unitSprite;
        }
    }

    protected override void OnDestroy()
    {
        if (StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;
        // Handlers are removed before the barrack check; removing a C# event handler that was
        // never added has no effect.
        onRemoveListenersHandler();
        if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
        {
            Barrack barrack = (Barrack)_bmEntity;
            barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
            barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
        }
        base.OnDestroy();
    }
}
