/*
 * A barrack that queues unit training with the shared UnitProductionManager and keeps its own
 * production capacity, meaning the housing space of queued units, against the model's
 * UnitProduction limit. Adding a unit charges its training cost and adds its space. Cancelling
 * refunds both and sends the server a command that groups the cancelled units by type. A produced
 * unit frees its space. In the village, listeners are attached in init and re-attached each time
 * the battle map finishes loading; they are detached when a scene starts loading or the object is
 * destroyed. An upgrade pauses a running production, and when it finishes the limit is raised and
 * production resumes. OnCapacityChange fires after every change to the capacity.
 */
using Colors;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

//------------------------------------------------------------------------
public class Barrack : Building
{
    //--------------------------------------------------------------------
    public delegate void ListenersDependencies ();
    /// <summary>
    /// These are raised around scene loads so that dependants can drop and re-add their own
    /// listeners; destroy clears them.
    /// </summary>
    public event ListenersDependencies OnRegisterListenersHandler;
    public event ListenersDependencies OnUnRegisterListenersHandler;

    public delegate void CapacityChange ();
    /// <summary>
    /// Raised after each change to _productionCapacity so that listeners can refresh.
    /// </summary>
    public event CapacityChange OnCapacityChange;

    UnitProductionManager _prodMan;
    /// <summary>
    /// This is the housing space queued in this barrack, with the model's UnitProduction as its
    /// maximum; it is created only in the village scene.
    /// </summary>
    CapacityResource _productionCapacity;

    /// <summary>
    /// When false, produced units play no finish effect; finishProduction turns it off while it
    /// completes a batch and plays one effect at the end instead.
    /// </summary>
    bool _soundPerUnit = true;

    //--------------------------------------------------------------------
    public Barrack ()
	{}

    //--------------------------------------------------------------------
    public override bool init (BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id)
	{
		bool res = base.init (world, buildingModel, team, cell, level, id);

        if (SingletonMono<SceneManager>.Instance.isVillage ()) {
            // Scene events are hooked only in the village; OnDestroy unhooks them.
            SingletonMono<SceneManager>.Instance.OnMapSceneStartLoading += this.onMapSceneStartLoading;
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.onBattleMapSceneWasLoaded;
            this.getController ().getListeners ().addStartUpgradeListener (this.handleStartUpgrade);
            this.getController ().getListeners ().addFinishUpgradeListener (this.handleFinishUpgrade);
            Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ().addListener (EResource.POBLATION, this.onChangeInPoblation);
            // The capacity starts empty with the model's limit as its maximum; checkCapacity then
            // refills it from any production already running.
            this._productionCapacity = new CapacityResource (this.buildingModel.UnitProduction);
            this.checkCapacity ();
        } 

        // When no scene is loading, no load event is pending, so the handler is run directly to
        // set up listeners and capacity now.
        if (!SingletonMono<SceneManager>.Instance.isLoadingScene()) {
            this.onBattleMapSceneWasLoaded ();
        }

        // This field is set after the handler above runs, and that handler reads the manager from
        // the singleton rather than from this field.
        this._prodMan = SingletonMono<UnitProductionManager>.Instance;

        return res;
	}

    //--------------------------------------------------------------------
    void onBattleMapSceneWasLoaded ()
    {
        if (SingletonMono<SceneManager>.Instance.isVillage()) {
            if (this.OnRegisterListenersHandler != null) {
                this.OnUnRegisterListenersHandler ();
                this.OnRegisterListenersHandler ();
            }

            // Removing before adding keeps exactly one subscription even when this handler runs
            // several times.
            SingletonMono<UnitProductionManager>.Instance.OnProduceAUnit -= this.onProduceAUnitHandler;
            SingletonMono<UnitProductionManager>.Instance.OnProduceAUnit += this.onProduceAUnitHandler;

            SingletonMono<UnitProductionManager>.Instance.OnProductionChanged -= this.onProductionChanged;
            SingletonMono<UnitProductionManager>.Instance.OnProductionChanged += this.onProductionChanged;
        }

        // Outside the village _productionCapacity is null, so the check is skipped.
        if (this._productionCapacity != null) {
            this.checkCapacity ();
        }
    }

    void onMapSceneStartLoading(IScene oldScene, IScene curScene)
    {
        // Dependants drop their listeners before the scene changes, and the production events are
        // released.
        if (this.OnUnRegisterListenersHandler != null) {
            this.OnUnRegisterListenersHandler ();
        }

        SingletonMono<UnitProductionManager>.Instance.OnProduceAUnit -= this.onProduceAUnitHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionChanged -= this.onProductionChanged;
    }

    public void handleStartUpgrade()
    {
        // Only a running production is paused; passing true pauses and passing false resumes, as
        // handleFinishUpgrade does.
        if (SingletonMono<UnitProductionManager>.Instance.isProductionOn (this.getID ())) {
            SingletonMono<UnitProductionManager>.Instance.pauseProduction (this.getID (), true);
        }
    }

    public void handleFinishUpgrade(bool ok)
    {
        // This runs whether or not the upgrade finished ok, and it reads the model's
        // UnitProduction again for the new maximum.
        this._productionCapacity.setMaxCapacity (this.buildingModel.UnitProduction);

        if (this.OnCapacityChange != null) {
            this.OnCapacityChange ();
        }

        if (SingletonMono<UnitProductionManager>.Instance.isProductionOn(this.getID())) {
            SingletonMono<UnitProductionManager>.Instance.pauseProduction(this.getID(), false);
        }
    }

    //--------------------------------------------------------------------
    public void addUnitToProduction (UnitModel unitInfo)
    {
        // Units queued normally each play their own finish effect.
        this._soundPerUnit = true;

        // The unit gets a fresh id, and its finish time is the current time in seconds plus its
        // TrainingTime.
        this._prodMan.addProduction (this.getID(), buildingModel.Level, 
                                    AdminID.getNextValidID(), unitInfo.TID, unitInfo.Level, -1,
                                    SingletonMono<GlobalTimePlanner>.Instance.nowSec() + unitInfo.TrainingTime, false);
            
		this._productionCapacity.add(unitInfo.HousingSpace);

        if (this.OnCapacityChange != null) {
            this.OnCapacityChange ();
        }

        // TrainingResource is upper-cased and parsed into EResource, and Enum.Parse throws for a
        // name with no matching member; the cost is charged as a negative change.
        EResource resource = (EResource)System.Enum.Parse (typeof(EResource), unitInfo.TrainingResource.ToUpper());
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resource, -unitInfo.TrainingCost);
    }

    //--------------------------------------------------------------------
    public void sendCommandTrainUnits (ICommonModel unitInfo, int numberUnits)
    {
        // This only sends the train command with the building id, the TID as an integer and the
        // count; no local state changes.
        Warlanders.Networking.Client.sendCmd (Warlanders.Networking.CMD.TrainUnit, this, new string[] { this.getID ().ToString (), ((int)unitInfo.getTID ()).ToString (), numberUnits.ToString () });
    }

    //--------------------------------------------------------------------
    public void removeUnitToProduction (UnitModel unitInfo)
    {
        // The single unit is wrapped in a list so it takes the same path and server command as a
        // batch.
        List<UnitModel> units = new List<UnitModel> ();
        units.Add (unitInfo);
        this.removeFromProduction (units);
    }

    //--------------------------------------------------------------------
    public void removeFromProduction (List<UnitModel> units)
    {
        // The payload has the form {"i": buildingId, "u": [{"t": tid, "c": count}, ...]}.
        JSONNode jCancelProduction = JSONNode.Parse ("{}");

        jCancelProduction ["i"] = getID ().ToString ();

        JSONArray jUnits = new JSONArray ();
        jCancelProduction ["u"] = jUnits;

        JSONNode jUnit = null;
        TID lastUnitTID = TID.TID_NONE;

        // The list is walked from the end, and consecutive entries with the same TID merge into
        // one entry with a count: [A, A, B] gives B:1 then A:2, while [A, B, A] gives three
        // entries.
        for (int i = units.Count - 1; i >= 0; i--) {
                this._prodMan.removePartOfTheProduction (this.getID (), buildingModel.Level, units [i].TID, units[i].Level);

                // Each cancelled unit frees its housing space and refunds its full training cost
                // in the parsed resource.
                this._productionCapacity.take(units[i].HousingSpace);

                if (this.OnCapacityChange != null) {
                    this.OnCapacityChange ();
                }

                EResource resource = (EResource)System.Enum.Parse (typeof(EResource), units[i].TrainingResource.ToUpper());
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resource, units[i].TrainingCost);     

                if (lastUnitTID != units [i].TID) {
                    lastUnitTID = units [i].TID;

                    jUnit = JSONNode.Parse ("{}");
                    jUnit ["t"] = units [i].getTID ().ToStringAsInt ();
                    jUnit ["c"].AsInt = 1;
                    jUnits.Add (jUnit);
                } else {
                    jUnit ["c"].AsInt = jUnit ["c"].AsInt + 1;
                }
        }

        Warlanders.Networking.Client.sendCmd (Warlanders.Networking.CMD.CancelUnitProduction, this, new string[] { jCancelProduction.ToString() });
    }

    //--------------------------------------------------------------------
    public void finishProduction (int gemsToFinishNow)
    {
        // Units are completed one at a time while the next one fits in the player's population;
        // for example, with 18 of 20 used and a housing space of 2, one unit finishes, and if that
        // brings the population to 20 the test 20 + 2 <= 20 stops the loop.
        Productions.UnitProduction prod = (Productions.UnitProduction)this._prodMan.getProduction(this.getID());
        UnitProfiles.UnitP prot = prod.getUnitProtoypeInProgress();
        UnitModel unitModel = BaseModel<UnitModel>.getByTID(prot.tid, prot.level);

        ResourceManager resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();

        this._soundPerUnit = false;

        int currentPoblation    = resM.getCurrentValue (EResource.POBLATION);
        int maxPoblation        = resM.getMaxValue (EResource.POBLATION);

        while (currentPoblation + unitModel.HousingSpace <= maxPoblation) {
            this._prodMan.finishOneUnitOfTheProductionInProgress (this.getID ());

            if (this._prodMan.isProductionOn (this.getID())) {
                prot = prod.getUnitProtoypeInProgress ();

                // When the next unit in the queue has a different TID, its model is looked up so
                // the space test uses that unit's housing space.
                if (prot.tid != unitModel.TID) {
                    unitModel = BaseModel<UnitModel>.getByTID (prot.tid, prot.level);
                }
            } else {
                // The loop ends once the production has nothing left.
                break;
            }

            currentPoblation = resM.getCurrentValue (EResource.POBLATION);
        }
            
        this._soundPerUnit = true;
        EffectManager.Instance.addEffectAndPlay ("TrainingFinished", 0, 0, 0, 0, 0, null);

        // The server is told to finish now with only the building id.
        Warlanders.Networking.Client.sendCmd (Warlanders.Networking.CMD.FinishNowTrainUnit, this, new string[] { this.getID().ToString() });
    }

    //--------------------------------------------------------------------
    public void onProduceAUnitHandler (int buildingID, TID tid, int level, int unitID)
    {
        // The manager raises this for every barrack, and isMyID keeps only units produced here.
        if (this.isMyID (buildingID)) {
            UnitModel unitModel = BaseModel<UnitModel>.getByTID (tid, level);

            this._productionCapacity.take (unitModel.HousingSpace);

            if (this.OnCapacityChange != null) {
                this.OnCapacityChange ();
            }

            // This is false during finishProduction, which plays a single effect for the whole
            // batch.
            if (this._soundPerUnit) {
                EffectManager.Instance.addEffectAndPlay ("TrainingFinished", 0, 0, 0, 0, 0, null);
            }
        }
    }

    //--------------------------------------------------------------------
    public void onProductionChanged (int buildingID, Productions.Production production)
    {
        if (this.isMyID (buildingID)) {
            Productions.UnitProduction uProd = production as Productions.UnitProduction;

            // A paused, unfinished production resumes only when the population has room for the
            // unit in progress.
            if (uProd.isPaused () && !uProd.isCompleted ()) {
                int housing = BaseModel<UnitModel>.getByTID(uProd.getUnitProtoypeInProgress().tid, uProd.getUnitProtoypeInProgress().level).HousingSpace;

                if (Singleton<Requirements>.Instance.haveEnoughEmptyResource (EResource.POBLATION, housing)) {
                    SingletonMono<UnitProductionManager>.Instance.pauseProduction (buildingID, false);
                }
            }
        }
    }

    //--------------------------------------------------------------------
    public void onChangeInPoblation (int currentPob, int maxPob)
    {
        // Production resumes when the population drops below its maximum, unless the barrack is
        // upgrading, which keeps the pause set by handleStartUpgrade.
        if (!this.getController().isUpgrading() && currentPob < maxPob && SingletonMono<UnitProductionManager>.Instance.isProductionOn(this.getID()))
        {
            SingletonMono<UnitProductionManager>.Instance.pauseProduction(this.getID(), false);
        }
    }

    //--------------------------------------------------------------------
    public void checkCapacity ()
    {
		// The capacity is rebuilt from scratch: cleared, then set to the total housing space of
		// the running production's unit profiles, so it matches the manager after a reload.
		this._productionCapacity.clear ();

        if (SingletonMono<UnitProductionManager>.Instance.isProductionOn (this.getID())) {
            Productions.UnitProduction prod = (Productions.UnitProduction)SingletonMono<UnitProductionManager>.Instance.getProduction (this.getID());
        
            int unitsToProduce = prod.getUnitProfiles().getHousingSpace();

            this._productionCapacity.add (unitsToProduce);
        }
    }

    //--------------------------------------------------------------------
    public bool canAddToProduction (int housingSpace)
    {
        // With 15 of 20 used, a unit of space 5 fits and a unit of space 6 does not.
        return (this._productionCapacity.getCapacity () + housingSpace <= this._productionCapacity.getMaxCapacity ());
    }

    //--------------------------------------------------------------------
    public CapacityResource getCapacity ()
    {
        return this._productionCapacity;
    }

    //--------------------------------------------------------------------
    public override void destroy ()
    {
        base.destroy ();
        // The handlers are dropped so that no subscriber is kept by this building.
        this.OnRegisterListenersHandler = null;
        this.OnUnRegisterListenersHandler = null;
        this.OnCapacityChange = null;
    }

    //--------------------------------------------------------------------
    void OnDestroy ()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }
            
        // These calls mirror the subscriptions made in init and onBattleMapSceneWasLoaded, and
        // they run in any scene.
        SingletonMono<SceneManager>.Instance.OnMapSceneStartLoading -= this.onMapSceneStartLoading;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onBattleMapSceneWasLoaded;

        if (this.OnUnRegisterListenersHandler != null) {
            this.OnUnRegisterListenersHandler ();
        }
            
        SingletonMono<UnitProductionManager>.Instance.OnProduceAUnit -= this.onProduceAUnitHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProductionChanged -= this.onProductionChanged;

        Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ().removeListener (EResource.POBLATION, this.onChangeInPoblation);
        this.getController ().getListeners ().removeStartUpgradeListener (this.handleStartUpgrade);
        this.getController ().getListeners ().removeFinishUpgradeListener (this.handleFinishUpgrade);
    }
}
