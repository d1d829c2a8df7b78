/*
 * Turns the player's resources into mana through UnitProductionManager. onProduceButtonHandler
 * queues enough mana to fill the mana maximum and charges for it, removeManaToProduction cancels
 * one unit and refunds it, and finishProduction completes units at once. In the village it
 * subscribes to scene loading and loaded events, re-registering outside listeners and the
 * unit-produced handler on each load and removing them when loading starts. Building upgrades
 * pause running production and resume it afterwards, and the mana system is told this house's ID
 * and level both on load and after upgrades.
 */
using UnityEngine;

public class SpellHouse : Building {
    public delegate void ListenersDependencies();
    public event ListenersDependencies OnRegisterListenersHandler;
    public event ListenersDependencies OnUnRegisterListenersHandler;

    private SpellSys spellSys;
    /// <summary>
    /// Whether the first mana recharge was done; read from a local save key on each load and set
    /// once by onProduceButtonHandler.
    /// </summary>
    private bool _firstRechargedDone;
    /// <summary>
    /// Cleared by finishProduction so that onProduceResourceHandler plays no per-unit effect while
    /// units are completed in a loop.
    /// </summary>
    private bool _soundPerMana = true;

    public override bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id) {
        // Created before base init, so every init call gets a new SpellSys.
        spellSys = new SpellSys();
        bool ok = base.init(world, buildingModel, team, cell, level, id);
        if (SingletonMono<SceneManager>.Instance.isVillage()) {
            SingletonMono<SceneManager>.Instance.OnMapSceneStartLoading += new SceneManager.Loading(onMapSceneStartLoading);
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loaded(onBattleMapSceneWasLoaded);
            battleMapEntityController.getListeners().addStartUpgradeListener(new BuildingControllerListeners.StartUpgradeListener(handleStartUpgrade));
            battleMapEntityController.getListeners().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(handleFinishUpgrade));
        }
        // Outside scene loading the loaded event has already passed, so the handler runs now.
        if (!SingletonMono<SceneManager>.Instance.isLoadingScene()) {
            onBattleMapSceneWasLoaded();
        }

        return ok;
    }

    private void onBattleMapSceneWasLoaded() {

        if (SingletonMono<SceneManager>.Instance.isVillage()) {
            if (OnRegisterListenersHandler != null) {
                OnRegisterListenersHandler();
            }

            // Subscribed on every village load and removed in onMapSceneStartLoading, keeping one
            // subscription per loaded scene.
            SingletonMono<UnitProductionManager>.Instance.OnProduceAUnit += new UnitProductionManager.ProduceAUnit(onProduceResourceHandler);

            // A built spell house loaded with the village is the player's, as one whose construction finishes.
            if (!battleMapEntityController.isCreating() && !battleMapEntityController.isPreCreating()) {
                Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys().setSpellHouseIDAndLvl(getID(), buildingModel.Level);
            }
        }

        // Any non-empty stored value counts as done.
        _firstRechargedDone = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("RECHARGE_MANA_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
    }

    private void onMapSceneStartLoading(IScene oldScene, IScene curScene) {
        if (OnUnRegisterListenersHandler != null) {
            OnUnRegisterListenersHandler();
        }

        SingletonMono<UnitProductionManager>.Instance.OnProduceAUnit -= new UnitProductionManager.ProduceAUnit(onProduceResourceHandler);
    }

    public SpellSys getSpellSys() {
        return spellSys;
    }

    #region Upgrade

    public void handleStartUpgrade() {
        // Production is paused only if running, and handleFinishUpgrade resumes it under the same
        // condition.
        if (SingletonMono<UnitProductionManager>.Instance.isProductionOn(getID())) {
            SingletonMono<UnitProductionManager>.Instance.pauseProduction(getID(), true);
        }
    }

    public void handleFinishUpgrade(bool ok) {
        // Runs after any upgrade finish, whatever ok is, using the level now held in
        // buildingModel.
        Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys().setSpellHouseIDAndLvl(getID(), buildingModel.Level);

        if (SingletonMono<UnitProductionManager>.Instance.isProductionOn(getID())) {
            SingletonMono<UnitProductionManager>.Instance.pauseProduction(getID(), false);
        }
    }
    #endregion

    #region Mana fabric

    public int getRemainingMana() {
        int curValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);

		int maxValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);

        // Room left under the mana maximum, minus mana already queued; for example max 20, current
        // 12 and 5 in production leave 3.
        int remaining = maxValue - curValue;

        UnitProductionManager prod = SingletonMono<UnitProductionManager>.Instance;

        if (prod.isProductionOn(id)) {
            Productions.ResourceProduction pRes = (Productions.ResourceProduction)prod.getProduction(id);

            remaining -= (int)pRes.nResourceUnits;
        }

        return remaining;
    }

    public bool hasEnoughtResource() {
        int totalManaAllowd = getRemainingMana();
        // Price of filling all remaining room: for example 3 units at 10 each need 30 of the
        // resource whose uppercased name is given by ManaResource.
        int cost = totalManaAllowd * buildingModel.ManaTrainingCost;

        int gold = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue((EResource)System.Enum.Parse(typeof(EResource), buildingModel.ManaResource.ToUpper()));

        return gold >= cost;
    }

    public void onProduceButtonHandler() {
        if (!_firstRechargedDone) {
            _firstRechargedDone = true;
            Singleton<SaveSys>.Instance.setString("RECHARGE_MANA_FIRST_TIME", "1", SaveSys.Mode.LocalAndServer);
        }

        int totalManaAllowed = getRemainingMana();
        // Duration is one ManaTrainingTime, and the end time is now plus that many seconds.
        int duration = 1 * buildingModel.ManaTrainingTime;
        double endTimeProdSec = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + duration;

        // Queues all remaining room as one resource production; the charge below uses the same
        // count.
        SingletonMono<UnitProductionManager>.Instance.addResourceProduction(id, buildingModel.Level, buildingModel.TID, TID.TID_MANA, totalManaAllowed, endTimeProdSec, duration);

        int cost = totalManaAllowed * buildingModel.ManaTrainingCost;
        string resName = buildingModel.ManaResource;

        EResource res = (EResource)System.Enum.Parse(typeof(EResource), resName.ToUpper());

        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(res, -cost, null);

        Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.TrainMana, this, getID().ToString());
    }

    public void removeManaToProduction() {
        UnitProductionManager uprod = SingletonMono<UnitProductionManager>.Instance;

        // Removes one unit from the queue, so exactly one unit's ManaTrainingCost is refunded.
        uprod.removePartOfTheResouceProduction(getID(), 1);

        //reimburse the cost
        string resName = buildingModel.ManaResource;

        EResource res = (EResource)System.Enum.Parse(typeof(EResource), resName.ToUpper());

        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(res, buildingModel.ManaTrainingCost, null);

        Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.CancelManaProduction, this, getID().ToString(), 1.ToString());
    }

    public void onProduceResourceHandler(int buildingID, TID tid, int level, int unitID) {
        // The produce event is shared by all buildings, so events for other IDs are ignored.
        if (!isMyID(buildingID)) {
            return;
        }

        if (_soundPerMana) {

            EffectManager.Instance.addEffectAndPlay("ManaTrainingFinished");
        }
    }

    /// <summary>
    /// Finish production  and add resource to player
    /// </summary>
    /// <param name="gemsToFinishNow"></param>
    public void finishProduction(int gemsToFinishNow) {
        bool haveToSend = true;
        _soundPerMana = false;
        ResourceManager resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
        UnitProductionManager uprodM = SingletonMono<UnitProductionManager>.Instance;

        // Completes at most as many units as fit under the mana maximum and stops as soon as
        // production ends; for example room for 2 with 5 queued finishes 2 and pauses the other 3.
        int valOut = resM.getMaxValue(EResource.MANA) - resM.getCurrentValue(EResource.MANA);

        for (int i = 0; haveToSend && i < valOut; i++) {
            uprodM.finishOneUnitOfTheProductionInProgress(getID());
            if (!uprodM.isProductionOn(getID())) {
                haveToSend = false;
            }
        }

        if (uprodM.isProductionOn(getID())) {
            uprodM.pauseProduction(getID(), true);
        }

        Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.FinishNowTrainMana, this, getID().ToString());

        // One effect is played for the whole batch, then per-unit effects are enabled again.
        EffectManager.Instance.addEffectAndPlay("ManaTrainingFinished");

        _soundPerMana = true;
    }

    #endregion

    private void OnDestroy() {
        OnRegisterListenersHandler = null;
        OnUnRegisterListenersHandler = null;

        // During a reload or on quit, the scene-manager unsubscriptions below are skipped.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }

        if (OnUnRegisterListenersHandler != null) {
            OnUnRegisterListenersHandler();
        }

        SingletonMono<SceneManager>.Instance.OnMapSceneStartLoading -= new SceneManager.Loading(onMapSceneStartLoading);
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loaded(onBattleMapSceneWasLoaded);
    }
}
