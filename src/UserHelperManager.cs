/*
 * Runs the user-helper state machines on a timer while a village is loaded. Loading a battle map
 * scene starts them, or finishes them when it is not the village, and adds mana and spell house
 * listeners; loading a map scene finishes them. update steps each machine every _frequency seconds
 * and drops finished ones. The spell house tutorial can also be added later from mana changes, a
 * newly spawned spell house or a finished spell house upgrade; all of these go through
 * initSpellHouseTutorial, which keeps at most one instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserHelperManager : SingletonMono<UserHelperManager> 
{    
    /// <summary>
    /// Interval in seconds for InvokeRepeating, and also the time step passed to each machine's
    /// update.
    /// </summary>
    public float _frequency;
    List<UserHelperStateMachine> _stateMachines;
	List<UserHelperStateMachine> _toRemove;

	void Start () 
    {		
		_stateMachines = new List<UserHelperStateMachine>();
		_toRemove = new List<UserHelperStateMachine>();
        
		// The lists are created before subscribing, because the scene handlers clear and fill
		// them.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += startVillageStatesMachine;        
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += initVillageListeners;

        SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded += finishBattleMapStatesMachine;        

        BattleMapGameEntity.BuildingSpawnEvent += onBuildingSpawn;
	}

    //Called when the battle map scene was loaded
    private void initVillageListeners()
    {
        if (SingletonMono<SceneManager>.Instance.isVillage())
        {
            bool EquipSpellDone = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
            bool ManaRechargeDone = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("RECHARGE_MANA_FIRST_TIME", string.Empty, SaveSys.Mode.Local));

            // The listeners are only needed while either first-time flag is still unset.
            if (!EquipSpellDone || !ManaRechargeDone)
            {
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.MANA, onManaChange);

                List<Building> buildings = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE);
                if (buildings != null && buildings.Count > 0)
                {
                    if (buildings[0].getController().isUpgrading() || buildings[0].getController().isCreating())
                    {
                        // Removing first keeps the upgrade listener from being added twice when
                        // the village loads again.
                        buildings[0].getController().getListeners().removeFinishUpgradeListener(spellHouseBuilt);
                        buildings[0].getController().getListeners().addFinishUpgradeListener(spellHouseBuilt);
                    }
                }
            }            
        }
    }

    private void onManaChange(int currentValue, int maxValue)
    {
        if (SingletonMono<SceneManager>.Instance.isVillage() && !SingletonMono<SceneManager>.Instance.isLoadingScene())
        {
            if (checkForSpellHouseTut())
            {
                initSpellHouseTutorial();
            }
        }
    }

    private void onBuildingSpawn(Building building)
    {
        if (SingletonMono<SceneManager>.Instance.isLoadingScene())
        {
            return;
        }
        if (building.getCommonModel().getTID() == TID.TID_BUILDING_SPELL_HOUSE)
        {            
            // Buildings that spawn during scene loading are left to initVillageListeners instead.
            building.getController().getListeners().addFinishUpgradeListener(spellHouseBuilt);
        }
    }

    private void spellHouseBuilt(bool finishOk)
    {
        if (finishOk)
        {
            if (SingletonMono<SceneManager>.Instance.isVillage())
            {
                initSpellHouseTutorial();
                List<Building> buildings = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE);
                // Only the first spell house's listener is removed, matching the single-house
                // lookups elsewhere.
                buildings[0].getController().getListeners().removeFinishUpgradeListener(spellHouseBuilt);
            }            
        }
    }
    
    private void startVillageStatesMachine()
    {
        if (!SingletonMono<SceneManager>.Instance.isVillage())
        {
            finishBattleMapStatesMachine();
            return;
        }

        // Clears any machines left from a previous load before building new ones.
        _stateMachines.Clear();
		_toRemove.Clear();
        initStateMachines();

        InvokeRepeating("update", 0f, _frequency);
    }

    private void initStateMachines()
    {
        // The first-chest helper starts until its own end writes "1" to CHEST_COLLECTED.
        if(!Singleton<SaveSys>.Instance.getString("CHEST_COLLECTED", "0", SaveSys.Mode.Local).Equals("1"))
        {
            UHFirstChest userHelper = new UHFirstChest();
            addStateMachines(userHelper);            
        }
        if (checkForSpellHouseTut())
        {
            initSpellHouseTutorial(); 
        }
    }

    private bool checkForSpellHouseTut()
    {
        // Only the first spell house is considered; with no spell house there is no tutorial.
        List<Building> buildings = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE);
        if (buildings != null && buildings.Count > 0)
        {
            if (buildings[0].getController().isUpgrading() || buildings[0].getController().isCreating())
                return false;

            bool EquipSpellDone = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
            bool ManaRechargeDone = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("RECHARGE_MANA_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
            bool haveManaToCharge = Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.MANA, 1);
            // && binds tighter than ||, so this is true when spells were never equipped, or when
            // mana was never recharged and there is room for at least 1 mana.
            return (!EquipSpellDone || !ManaRechargeDone && haveManaToCharge);
        }
        return false;
    }

    private void initSpellHouseTutorial()
    {
        if (checkForSpellHouseTut())
        {
            // The type is resolved from its name, so an existing UHSpellHouseTut instance blocks a
            // second one.
            if (!existStateMachine(System.Type.GetType("UHSpellHouseTut")))
            {
                UHSpellHouseTut sh = new UHSpellHouseTut();
                addStateMachines(sh);
            }            
        }
    }

    private void finishBattleMapStatesMachine()
    {
        // Null until Start runs; machines are finished in reverse order, and then the timer is
        // stopped.
        if (_stateMachines != null)
        {
            for (int i = _stateMachines.Count - 1; i >= 0; i--)
            {
                _stateMachines[i].finish();
            }
            _stateMachines.Clear();
            _toRemove.Clear();
            CancelInvoke("update");
        }        
    }

	void update()
	{        
        if (SingletonMono<SceneManager>.Instance.isLoadingScene())
        {
            return;
        }
		// Finished machines are collected during the pass and removed afterwards, so every machine
		// is stepped once per tick.
		for (int i = _stateMachines.Count-1; i >=0; i--)
		{            
			_stateMachines[i].update(_frequency);            
            if (_stateMachines[i].isFinish())
				_toRemove.Add(_stateMachines[i]);
		}

		//To remove entities
		if(_toRemove.Count > 0)
		{
			for(int i = 0, size=_toRemove.Count; i < size; i++)
			{
				// Always removes the head of _toRemove, so after size passes it is empty.
				_stateMachines.Remove (_toRemove[0]);
				_toRemove.RemoveAt(0);
			}
		}
	}
		    
    public void addStateMachines(UserHelperStateMachine stateMachine)
    {
        // Added to the list before init, so the machine is already tracked while it sets itself
        // up.
        _stateMachines.Add(stateMachine);
        stateMachine.init();
    }

    private bool existStateMachine(System.Type type)
    {
        for (int i = 0; i < _stateMachines.Count; i++)
        {
            if (_stateMachines[i].GetType().Equals(type))
                return true;
        }
        return false;
    }

    void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
            return;

        CancelInvoke();
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= startVillageStatesMachine;        
        SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded -= finishBattleMapStatesMachine;
        BattleMapGameEntity.BuildingSpawnEvent -= onBuildingSpawn;
    }
}
