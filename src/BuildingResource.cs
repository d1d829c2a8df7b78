/*
 * Models a building that either produces a resource over time (a collector, when its model's
 * hourly rate is positive) or raises the player's maximum for a resource (a storage), keeping its
 * own amount in a Collector. In the village scene, init hooks upgrade, load and selection
 * listeners plus a player resource listener; update turns fractional production into whole units,
 * and changeInResource, checkSignal and setSelected together decide when the collect signal shows,
 * with selecting a signalling collector moving its amount into the player's resources. In attack,
 * replay or scout scenes the loot share is set at init, and once the scene has loaded the
 * stealable loot and loot per hit point are computed so takeHitPoints can report loot as damage
 * lands. Housing space is held through the same collector.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class BuildingResource : Building, HousingSpaceHolder
{

    public delegate void CollectorFull(bool full);
    public delegate void ShowSignal(bool show);
    public delegate void Collect(int amount);
    public delegate void AddCapacity(int amount);

    [SerializeField] private Collector _collector;
    private EResource _resource;
    /// <summary>
    /// Fraction of the collector's capacity at which the signal appears: with capacity 500, an
    /// amount of 5 is enough.
    /// </summary>
    private float _pencentageToShowSignal = 0.01f;
    private bool _showingSignal = false;
    /// <summary>
    /// True while the player's total for this resource is at or above its maximum; it blocks
    /// collecting and keeps a removed signal hidden.
    /// </summary>
    private bool _maxStorageIsfull = false;
    private bool isCollector;
	/// <summary>
	/// Stored as ObscuredInt, which keeps the value in an obscured form in memory; it only ever
	/// grows through addToCollector and setCurrentAmount, or is recomputed after an attack scene
	/// loads.
	/// </summary>
	private ObscuredInt _lootCanBeStolen;

	private ObscuredInt _lootyStolen ;
    private float _percentageOfLooty;
    private float _lootyPerHitPoint;
    /// <summary>
    /// Fractional loot carried from one hit to the next so rounding down never loses loot over a
    /// fight.
    /// </summary>
    private float stolenPrecicionLost;
    private bool _signalRemoved = false;

    private float _resourcePerSec;
    /// <summary>
    /// Fractional production carried between frames until it reaches one whole unit.
    /// </summary>
    private float resourcePerSecAccum;
    /// <summary>
    /// Summed boost percentage; boost adds signed values, so a negative call undoes an earlier one.
    /// </summary>
    private int _percentageBoost = 0;

    public ResourceModel resourceModel;

    public event CollectorFull OnCollectorFull;
    public event ShowSignal OnShowSignal;
    public event Collect OnCollect;
    public event AddCapacity OnAddCapacity;
    public event ShowSignal OnBoost;

    public override bool init(BattleMap world, BuildingModel bModel, Team team, Point cell, int level, int id)
    {
        // The base init runs first so buildingModel, battleMap and the controller exist before
        // anything below reads them.
        bool ret = base.init(world, bModel, team, cell, level, id);
        // Subscribed in every scene so the signal flags start clear after each battle map load.
        SceneManager.Instance.OnBattleMapSceneWasLoaded += resetVars;
		isCollector = bModel.ResourcePerHour > 0;
		
        // Must run before any listener or collector setup, since both depend on _resource.
        setResourceType();
        if (SceneManager.Instance.isVillage())
        {
            // While the scene is still loading, listeners are attached only once the map has
            // loaded.
            if (SceneManager.Instance.isLoadingScene())
            {
                SceneManager.Instance.OnBattleMapSceneWasLoaded += onBattleMapWasLoaded;
            }
            else
            {
                addListeners();
            }
            // A pre-creating building gets a zero-capacity collector so it holds nothing until it
            // is really placed.
            if (!battleMapEntityController.isPreCreating())
            {
                _collector = new Collector(getMaxModelStorage());
            }
            else
            {
                _collector = new Collector(0);
            }
            // A storage adds its full capacity to the player's maximum only for existing buildings
            // during scene loading; later capacity changes go through updateStorage as a
            // difference.
            if (!isCollector && !battleMapEntityController.isCreating() && !battleMapEntityController.isPreCreating() && SceneManager.Instance.isLoadingScene())
            {
                DataPersistent.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, _collector.getMaxCapacity());
            }
        }
        else if (SceneManager.Instance.isAttackOrReplay() || SceneManager.Instance.isScout())
        {
            // Loot amounts depend on the stored amount, so they are computed on the scene-loaded
            // event; the handler unsubscribes itself and so runs once.
            SceneManager.Instance.OnBattleMapSceneWasLoaded += handleOnBattleMapSceneWasLoadedAttackOrScout;
            // The loot percentage must be set before calculateLootyCanBeStolen uses it.
            calculatePercentageOfLooty();
            _collector = new Collector(getMaxModelStorage());
        }

        if (SceneManager.Instance.isVillage())
        {
            // Sets the initial full state and signal from the player's current totals.
            checkResources();
        }

        if (buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
        {
            // Army camps are also registered in their building group; destroy removes them again.
            battleMap.getBuildingGroup(TID.TID_BUILDING_ARMY_CAMP).addBuilding(this);
        }

        return ret;
    }

    private void handleOnBattleMapSceneWasLoadedAttackOrScout()
    {
        calculateLootyCanBeStolen();
        calculateLootyPerHit();
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= handleOnBattleMapSceneWasLoadedAttackOrScout;
    }

    private void calculateLootyCanBeStolen()
    {
        // Rounds up: with a 0.2 share and 1001 stored this gives ceil(200.2) = 201, while
        // getPosibleLooty rounds down to 200.
        _lootCanBeStolen = (ObscuredInt)(Mathf.CeilToInt(_percentageOfLooty * _collector.getAmount()));
    }

    public void resetVars()
    {
        _signalRemoved = false;
        _showingSignal = false;
    }
	
    private void addListeners()
    {
        if (SceneManager.Instance.isVillage())
        {
            battleMapEntityController.getListeners().addSelectedListener(setSelected);
            battleMapEntityController.getListeners().addFinishUpgradeListener(updateStorage);
            // updateStorage runs on both upgrade finish and load finish, so capacity follows the
            // current level.
            battleMapEntityController.getListeners().addFinishLoadListener(updateStorage);

            // Removed again in OnDestroy.
            DataPersistent.Instance.getMainPlayer().getResourceM().addListener(_resource, changeInResource);
        }
    }

    private void onBattleMapWasLoaded()
    {
        addListeners();
        _signalRemoved = false;

        //this prevent a corner case when you remove and put back the collector and the icon remain showing until you change selection
        checkResources(); 
    }

    private void setResourceType()
    {
        string resource = string.Empty;
        resource = buildingModel.ProducesResource;
        // Upper-cased before parsing into EResource, then used to look up the matching
        // ResourceModel.
        _resource = resource.ToUpper().parseEnum<EResource>();
        resourceModel = ResourceModel.getByTID(ResourceManager.EResourceToTID(_resource));
    }
   
    public override void update(float dt)
    {
        base.update(dt);

        if (isCollector && SceneManager.Instance.isVillage())
        {
            //If still upgrading do not produce anything
            if (getController().isCreating() || getController().isUpgrading())
                return;

            if (!getController().isUpgrading())
            {
                if (!_collector.isFull())
                {
                    // At 3600 per hour the rate is 1 per second; with dt 0.016 the accumulator
                    // passes 1 after 63 frames.
                    resourcePerSecAccum += (_resourcePerSec * dt);
                    if (resourcePerSecAccum >= 1)
                    {
                        // At most one unit is added per frame; any surplus stays in the
                        // accumulator for later frames.
                        resourcePerSecAccum -= 1;
                        addToCollector(1);
                        // A selected building keeps its signal hidden, so it is only refreshed
                        // while unselected.
                        if (!getController().isSelected())
                            checkSignal(_maxStorageIsfull); //the signal must be showing up when the amount was added
                    }
                }
                else
                {
                    // A full collector keeps re-checking so the signal follows changes in the
                    // player's full state.
                    checkSignal(_maxStorageIsfull);
                }
            }
        }
    }

    public virtual void updateStorage(bool ok)
    {
        // Returns while the building is pre-creating or being created, so no capacity is applied
        // before placement.
        if (battleMapEntityController != null)
        {
            if (battleMapEntityController.isPreCreating() || battleMapEntityController.isCreating())
                return;
        }

        int maxCapacity = 0;
        if (isCollector)
        {
            maxCapacity = buildingModel.ResourceMax;
            // Collectors take capacity from ResourceMax and recompute their rate, which may have
            // changed with the level.
            calculateResourcePerSecond();

            _collector.setMaxCapacity(maxCapacity);
            // Adding zero leaves the amount as is but refreshes the stealable loot and fires
            // OnAddCapacity.
            addToCollector(0);
        }
        else
        {
            if (_resource == EResource.FOOD)
            {
                maxCapacity = buildingModel.MaxStoredFood;
                // Only the change is sent to the player's maximum: upgrading from 1000 to 1500
                // adds 500, because the old capacity was already counted.
                int diff = maxCapacity - _collector.getMaxCapacity();
                DataPersistent.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, diff);

            }
            else if (_resource == EResource.GOLD)
            {
                maxCapacity = buildingModel.MaxStoredGold;
                int diff = maxCapacity - _collector.getMaxCapacity();
                DataPersistent.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, diff);

            }
            else if (_resource == EResource.MANA)
            {
                maxCapacity = buildingModel.MaxMana;
                int diff = maxCapacity - _collector.getMaxCapacity();
                DataPersistent.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, diff);
            }
            else if (_resource == EResource.POBLATION)
            {
                maxCapacity = buildingModel.HousingSpace;
                int diff = maxCapacity - _collector.getMaxCapacity();
                DataPersistent.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, diff);
            }
            else if (_resource == EResource.STONES)
            {
                maxCapacity = buildingModel.MaxStoredStone;
                int diff = maxCapacity - _collector.getMaxCapacity();
                DataPersistent.Instance.getMainPlayer().getResourceM().modifyMaxValue(_resource, diff);
            }
        }

        // Set after the differences are computed, since they read the old capacity; a resource
        // type not listed above gets 0.
        _collector.setMaxCapacity(maxCapacity);
    }
    public void addToCollector(int amount, bool checkMana = true)
    {
        _collector.add(amount);
		
        // Raises the stealable loot to the current amount whenever the amount has reached it; it
        // is never lowered here.
        if(_lootCanBeStolen <= _collector.getAmount())//if the collector was empty
            _lootCanBeStolen = _collector.getAmount();

        if (OnAddCapacity != null)
            OnAddCapacity(_collector.getAmount());

        // Mana is also credited straight to the player's current total unless checkMana is false.
        if (_resource == EResource.MANA && checkMana)
        {
            DataPersistent.Instance.getMainPlayer().getResourceM().modifyCurrentValue(_resource, amount);
        }
    }

    public int getMaxModelStorage()
    {
        if (isCollector)
        {
            return buildingModel.ResourceMax;
        }
        else if (_resource == EResource.FOOD)
            return buildingModel.MaxStoredFood;
        else if (_resource == EResource.GOLD)
            return buildingModel.MaxStoredGold;
        else if (_resource == EResource.MANA)
            return buildingModel.MaxMana;
        else if (_resource == EResource.POBLATION)
            return buildingModel.HousingSpace;
        else if (_resource == EResource.STONES)
            return buildingModel.MaxStoredStone;

        // Any other resource type has no storage capacity.
        return 0;
    }

    public override void destroy()
    {
        base.destroy();
        if (buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
        {
            battleMap.getBuildingGroup(TID.TID_BUILDING_ARMY_CAMP).removeBuilding(this);
        }
    }

    public Collector getCollector()
    {
        return _collector;
    }

    public int getPosibleLooty()
    {
        int ret = 0;
        float stored = getCollector().getAmount();
        // Rounds down, unlike calculateLootyCanBeStolen.
        ret = Mathf.FloorToInt(_percentageOfLooty * stored);
        return ret;
    }
    public int getLootyCanBeStolen()
    {
        return _lootCanBeStolen;
    }

    public EResource getResource()
    {
        return _resource;
    }

    public float getResourcePerSecond()
    {
        return _resourcePerSec;
    }

    public void calculateResourcePerSecond()
    {

        // A rate of 7200 per hour gives 2 per second; a 50 percent boost raises it to 3.
        _resourcePerSec = buildingModel.ResourcePerHour / 3600f;
        if (_percentageBoost > 0)
            _resourcePerSec = _resourcePerSec * (1 + _percentageBoost * 0.01f);
    }

    public int getResourcePerHour()
    {
        return buildingModel.ResourcePerHour;
    }

    public void calculateLootyPerHit()
    {
        // Spreads the stealable loot evenly over the hit points: 500 loot on 1000 hit points gives
        // 0.5 per point.
        _lootyPerHitPoint = ((float)_lootCanBeStolen / (float)buildingModel.Hitpoints);
    }

    public void calculatePercentageOfLooty()
    {
        _percentageOfLooty = isCollector ? GlobalsModel.getLootPercentageCollector() : GlobalsModel.getLootPercentageStorage();
    }

    public int getLootyStolen()
    {
        return _lootyStolen;
    }

    protected override void takeHitPoints(int val)
    {
        if (_lootCanBeStolen > 0)
        {
            // Damage is capped at the remaining hit points, so the killing hit takes exactly the
            // loot that is left.
            if (val > hitPoints)
                val = hitPoints;
            // Loot is measured before and after the hit while hitPoints still holds its pre-hit
            // value, which is why the base call comes last.
            float currentLoot = _lootyPerHitPoint * hitPoints;
            float lootAfterHit = _lootyPerHitPoint * (hitPoints - val);
            float realStolen = currentLoot - lootAfterHit;
            int stolenToUpdate = Mathf.FloorToInt(realStolen);
            // With 0.3 per point, 100 hit points and a hit of 15, 4.5 is stolen: 4 now and 0.5
            // carried; an equal second hit brings the carry to 1 and adds one more.
            stolenPrecicionLost += realStolen - stolenToUpdate;
            while (stolenPrecicionLost >= 1)
            {
                stolenPrecicionLost -= 1;
                stolenToUpdate += 1;
            }
            _lootyStolen += stolenToUpdate;
            // Reported on every hit while loot remains, even when the whole amount is 0.
            BattleMapGameEntity.onResourceStolen(this, stolenToUpdate);
        }
        base.takeHitPoints(val);
    }

    public void checkSignal(bool generalIsFull)
    {
        // A signal removed by selection or any upgrade suppresses all signal changes.
        if (_signalRemoved || battleMapEntityController.isUpgrading())
            return;

        // OnCollectorFull fires on every call, not only on changes.
        if (OnCollectorFull != null)
            OnCollectorFull(generalIsFull);
        // The player's full state wins; otherwise the collector's own fill level decides, and
        // OnShowSignal fires only when the shown state actually changes.
        if (generalIsFull)
        {
            if (!_showingSignal)
            {
                _showingSignal = true;
                if (OnShowSignal != null)
                    OnShowSignal(_showingSignal);
            }
        }
        else if (_collector.getMaxCapacity() > 0 && _collector.getAmount() / (float)_collector.getMaxCapacity() >= _pencentageToShowSignal)
        {
            if (!_showingSignal)
            {
                if (OnShowSignal != null)
                    OnShowSignal(true);
                _showingSignal = true;
            }
        }
        else
        {
            if (_showingSignal)
            {
                if (OnShowSignal != null)
                    OnShowSignal(false);
                _showingSignal = false;
            }
        }
    }

    public bool setSelected(bool selected)
    {
        //A generator
        if (isCollector)
        {
            if (selected)
            {
                if (_showingSignal)
                {
                    _showingSignal = false;
                    if (_maxStorageIsfull)
                    {
                        _signalRemoved = true;
                    }
                    // A pre-creating building only drops the flag, without an event or collecting.
                    if (!getController().isPreCreating())
                    {
                        if (OnShowSignal != null)
                            OnShowSignal(false);
                        collectResource();
                    }
                    return false;
                }
            }
            else
            {
                // Deselecting keeps a removed signal hidden instead of checking it again.
                if (_signalRemoved)
                    return true;
                checkSignal(_maxStorageIsfull);
            }
        }
        else
        {
            // Storage buildings hide the signal while selected and show it on deselection only
            // when their collector is full.
            if (selected)
            {
                if (_showingSignal)
                {
                    if (OnShowSignal != null)
                        OnShowSignal(false);
                    _showingSignal = false;
                }
            }
            else
            {
                //A storage building
                if (_collector.isFull() && !_showingSignal)
                {
                    if (OnShowSignal != null)
                        OnShowSignal(true);
                    _showingSignal = true;
                }
            }
        }

        return true; //Signal it before to do business (Deselecting a building)
    }

    /// <summary>
    /// Add the full amount of resources in the view back to the Data of the user and discattach it here.
    /// </summary>
    public void collectResource()
    {
        if (!_maxStorageIsfull)
        {
            // modifyCurrentValue returns what did not fit: with 300 taken and room for 200, 100 is
            // left over, 200 is reported as collected and 100 goes back into the collector.
            int amount = _collector.takeAll();
            int leftOver = DataPersistent.Instance.getMainPlayer().getResourceM().modifyCurrentValue(_resource, amount);

            int collectedAmnt = amount - leftOver;
            if (OnCollect != null)
                OnCollect(collectedAmnt);
            
            setCurrentAmount(leftOver);
			
			// The collection is sent to the server with this building's ID.
			Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.CollectResources, this, getID().ToString());
            EffectManager.Instance.addEffectAndPlay(resourceModel.CollectEffect);
        }
        else
        {
            // When the player is full nothing is taken; the signal is hidden and a storage-full
            // message is shown if the GUI manager exists.
            if (OnShowSignal != null)
                OnShowSignal(false);
            _showingSignal = false;

            if (GUIManager.Instance != null)
            {
                var message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_STORAGE_FULL);
                SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);
            }
        }
    }
	
    public void setCurrentAmount(int amount)
    {
        // Unlike addToCollector, this replaces the amount and passes the given amount, not the
        // collector's, to OnAddCapacity.
        _collector.setAmount(amount);
		
        if(_lootCanBeStolen <= _collector.getAmount())//if the collector was empty
            _lootCanBeStolen = _collector.getAmount();

        if (OnAddCapacity != null)
            OnAddCapacity(amount);
    }

    /// <summary>
    /// This is very important as it allows us to disable the production in the building when you have full resources.
    /// It also turns off the circle signal if disabled
    /// </summary>
    public void checkResources()
    {
        int currentResource = DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue(_resource);
        int maxResource = DataPersistent.Instance.getMainPlayer().getResourceM().getMaxValue(_resource);
        // A zero maximum is skipped, so a player with no capacity for the resource never counts as
        // full.
        if (maxResource > 0)
        {
            changeInResource(currentResource, maxResource);
        }
    }

    /// <summary>
    /// This function is called when any resource is changed in CharacterStats. We must know if this resource is ours, if not do nothing
    /// If the resource is ours we see if now we have fully resources or not to start or stop production and remove the signal circle
    /// </summary>
    /// <param name="currentResource"></param>
    /// <param name="maxResource"></param>
    private void changeInResource(int currentResource, int maxResource)
    {
        // Also called by the player's resource manager whenever this resource changes.
        _maxStorageIsfull = currentResource >= maxResource && maxResource > 0;

		if (!_maxStorageIsfull) //avoid the case when the storage was full and now have free space.
            _signalRemoved = false;
		
		
        // During an upgrade the full state is still recorded, but the signal is left alone.
        if (!battleMapEntityController.isUpgrading())
        {
            checkSignal(_maxStorageIsfull);
        }
    }

    public bool isBuildingCollector()
    {
        return isCollector;
    }

    void OnDestroy()
    {
        // Events are always cleared first, even when the rest is skipped.
        OnCollectorFull = null;
        OnShowSignal = null;
        OnCollect = null;
        OnAddCapacity = null;
        OnBoost = null;
        // When reloading or quitting, it returns here without touching SceneManager or the player
        // data.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= resetVars;
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= onBattleMapWasLoaded;
        DataPersistent.Instance.getMainPlayer().getResourceM().removeListener(_resource, changeInResource);
    }

    public void boost(int boost)
    {
        // Positive values add a boost and negative ones remove it; the rate is recomputed from the
        // new total.
        _percentageBoost += boost;

        var boosted = boost > 0;

        // OnBoost receives true only for a positive change, and only then is the boost sent to the
        // server.
        if (OnBoost != null)
            OnBoost(boost > 0);

        calculateResourcePerSecond();
        if (boosted)
        {
			Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.BoostBuilding, this, getID().ToString());
        }
    }

    public bool canHoldHousingSpace(int hs)
    {
        Debug.Log ("ID: " + getID());
        // The collector decides whether the housing space fits.
        return getCollector().canAdd (hs);
    }

    public void addHousingSpace(int hs)
    {
        // Goes through addToCollector, so stealable loot and OnAddCapacity are updated as well.
        addToCollector (hs);
    }

    public int getHousingSpaceAvaliable()
    {
        return getCollector().getRemaining();
    }
}
