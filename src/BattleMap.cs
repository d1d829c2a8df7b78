/*
 * Runs the battle map as a Unity singleton component. It owns the attacker and defender teams, the
 * map grid, the path manager, the spatial grid and the live lists of projectiles, spells, traps,
 * environment entities, dead characters, floating elements and squad objects, each built through a
 * pool-backed factory. Awake builds the containers and factories and subscribes to scene, data and
 * network events. onGameOpen reads the scene mode and, for attack, scout and replay, creates the
 * battle manager; Update then runs the tick for that mode, and onGameClose tears everything down
 * in a fixed order. SaveState and AssertState write or check units, defense buildings and
 * projectiles on a memory stream in one shared order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;
using GarnoVik.MemStream;
public class BattleMap : SingletonMono<BattleMap>, ITMemoryStream
{
	#region Fields
	/// <summary>
	/// Used here only as the starting capacity of the projectile, dead character and floating
	/// element lists; no timing depends on it in this class.
	/// </summary>
	private const int fixedUpdatesPerSecond= 10;
	
	public Map map;
	private Team attackerTeam;
	private Team defenderTeam;
	/// <summary>
	/// Awake adds only the army camp group, so getBuildingGroup or getBuildingCanHoldUnit with any
	/// other TID throws KeyNotFoundException from the dictionary indexer.
	/// </summary>
	private IDictionary<TID,BuildingGroup> buildingGroups;
	
	/// <summary>
	/// Live projectiles. updateProjectiles removes dead ones and returns them to projectileFactory,
	/// while clearProjectiles destroys their GameObjects instead.
	/// </summary>
	private List<Projectile> _projectiles;
	private IList<Spell> spells;
	private SpellBlackBoard spellBlackBoard;
	/// <summary>
	/// Floating elements that report done are removed in updateDamageFloatingNumbers and their
	/// GameObjects freed to the PoolSystem pool that matches their type.
	/// </summary>
	private IList<FloatingElement> damageFloatNumbers;
	private IList<EnvironmentEntity> _environmentEntities;
	private IList<Trap> traps;
	/// <summary>
	/// Holds the objects ClanFlagSpawner creates for squad items; nothing removes them until
	/// clearOtherGameObjects runs on game close.
	/// </summary>
	private IList<GameObject> others;
	private IList<DeadCharacter> deadCharacters;
	public PathManager pathManager;
	private SpatialHashGrid spatialGrid;
	private GarnoVik.Ai.TPS.TacticalPositionSystem TPSystem;
	private UnitFactory unitFactory;
	private ProjectileFactory projectileFactory;
	private BuildingFactory buildingFactory;
	private ComplementFactory complementFactory;
	private FloatingElementFactory floatingElementFactory;
	private EnvironmentFactory envFactory;
	private SpellFactory spellFactory;
	private TrapFactory trapFactory;
	private ItemFactory itemFactory;
	private DeadCharacterFactory deadCharFactory;
	private SquareSpawnProtectionAreaFactory SPAfactory;
	public BuildingClassesCounter buildingClassesCounter;
	
	private SpawnProtectionArea spawnProtectionArea;
	/// <summary>
	/// Starts true, but init, which Awake calls, sets it to false; pause() stops ticking by
	/// disabling the component, not through this flag.
	/// </summary>
	public bool bPaused= true;
	/// <summary>
	/// Gates wallDestroyedSys.update inside attackOrReplay; init builds it with 0f and true.
	/// </summary>
	private Regulator wallsDestroyedRegulator;
	private WallDestroyedSystem wallDestroyedSys;
	private BattleManager attackManager;
	private BattleBatchUpdate battleBatchUpdate;
	private BattleMapRefresh battleMapRefresh;
	public SpriteRenderer[] grids;
	public bool updateEnvEntitySprites;
	private int updateId= - 1;
	private float deltaTime;
	
	/// <summary>
	/// Set only in onGameOpen. Update switches on it, and any mode not listed there runs no tick at
	/// all.
	/// </summary>
	private EScene sceneMode;
	
	private long time2;
	#endregion
	#region initialization
	/// <summary>
	/// base.Awake runs first so the singleton base is set up before anything else here uses this
	/// instance.
	/// </summary>
	public override void Awake ()
	{
		base.Awake();
		// Keeps Update from running until onBattleMapSceneWasLoaded enables the component;
		// onGameClose and pause disable it again.
		base.enabled= false;
		InputOutputString.init();
		buildingGroups= new Dictionary<TID,BuildingGroup>(1);
		buildingGroups.Add(TID.TID_BUILDING_ARMY_CAMP,new BuildingGroup());
		_projectiles= new System.Collections.Generic.List<Projectile>(fixedUpdatesPerSecond);
		spells= new List<Spell>(5);
		traps= new List<Trap>(5);
		others= new List<GameObject>();
		deadCharacters= new List<DeadCharacter>(fixedUpdatesPerSecond);
		_environmentEntities= new System.Collections.Generic.List<EnvironmentEntity>();
		damageFloatNumbers= new List<FloatingElement>(fixedUpdatesPerSecond);
		// The map must exist before init, which calls map.init and hands map to the new
		// PathManager.
		map= new Map(this);
		buildingClassesCounter= new BuildingClassesCounter();
		
		// Factories come before init so they already exist when the map and teams are built.
		initFactories();
		init();
		// If no object named SPAPool exists, spawnProtectionArea stays null, and
		// spawnUnitInBattle, addEnvEntity, recreateSpawnProtectionArea and onGameClose all call
		// methods on it.
		GameObject spaPool= GameObject.Find("SPAPool");
		if(spaPool != null)
		{
			spawnProtectionArea= spaPool.GetComponent<SpawnProtectionArea>();
		}
		
		// updateGeneral ticks this shared batch updater every frame and onGameClose clears it.
		battleBatchUpdate= SingletonMono<BattleBatchUpdate>.Instance;
		registerEvents();
		battleMapRefresh= new BattleMapRefresh();
		
		spellBlackBoard = new SpellBlackBoard();
	}
	
	private void registerEvents()
	{
		// These handlers are added once, in Awake.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading += onBattleMapStartLoading;
		SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded += onMapSceneWasLoaded;
		SingletonMono<JSONManager>.Instance.OnMapWasLoaded += onJSONMapWasLoaded;
		SingletonMono<JSONManager>.Instance.OnDefUnitsWereLoaded += onUnitsWereLoaded;
		SingletonMono<JSONManager>.Instance.OnHeroEquipmentWereLoaded += onHeroEquipmentWereLoaded;
		// onDisconnecting removes itself after running, so it acts once per subscription.
		Warlanders.Networking.Client.NetworkStatus.OnGameClientIsAboutToDisconnect += onDisconnecting;
	}
	
	/// <summary>
	/// Ends the battle only in attack or replay scenes, where onGameOpen has created attackManager.
	/// </summary>
	private void onDisconnecting()
	{
		if(SingletonMono<SceneManager>.Instance.isAttackOrReplay())
		{
			attackManager.getBattleController().endTheBattle();
		}
		Warlanders.Networking.Client.NetworkStatus.OnGameClientIsAboutToDisconnect -= onDisconnecting;
	}
	
	private void clearEvents()
	{
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading -= onBattleMapStartLoading;
		SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
		SingletonMono<JSONManager>.Instance.OnMapWasLoaded -= onJSONMapWasLoaded;
		SingletonMono<JSONManager>.Instance.OnDefUnitsWereLoaded -= onUnitsWereLoaded;
		SingletonMono<JSONManager>.Instance.OnHeroEquipmentWereLoaded -= onHeroEquipmentWereLoaded;
	}
	
	/// <summary>
	/// Public and reentrant in effect: each call makes new teams, a new spatial grid and a new path
	/// manager, so any outside references to the previous ones no longer point at the objects this
	/// map updates.
	/// </summary>
	public void init ()
	{
		bPaused= false;
		map.init();
		this.initTeams();
		this.spatialGrid= new SpatialHashGrid(44f,29.475f,2.5f,new Vector2(0,16.94f));
		// PathManager receives spatialGrid, so the grid has to be created on the line before.
		this.pathManager= new PathManager(250,map,spatialGrid);
	 
		// wall sys
		this.wallsDestroyedRegulator= new Regulator(0f,true);
		this.wallDestroyedSys= new WallDestroyedSystem(this);
	
		//pools
		PoolSystem.initPrefabPool("buildingTargetCrossPool",Resources.Load<GameObject>("items/" + "buildings/" + "BuildingTargetCross"),GameObject.Find("BuildingTargetCrossPool").transform,5,20);	
	}
	
	/// <summary>
	/// Creates the tactical position system once and only clears it on later calls; fillSquad uses
	/// TPSystem directly in attack or replay, so this or getTPS must have run before units are
	/// filled there.
	/// </summary>
	public void initTPS(){ if(TPSystem == null) TPSystem= new GarnoVik.Ai.TPS.TacticalPositionSystem(this); else TPSystem.clear(); }
	
	private void onJSONMapWasLoaded()
	{
	}
	private void onMapSceneWasLoaded()
	{
	}
	/// <summary>
	/// Picks the ambient effect from the new scene's open mode: Village plays the Village effect;
	/// Attack and Replay remove it with a 2f argument and play PreBattle; other modes leave the
	/// current effects alone.
	/// </summary>
	private void onBattleMapStartLoading (IScene oldScene, IScene newScene)
	{
		if(updateId != - 1)
		{
			updateId= - 1;
		}
		switch(newScene.getOpenMode())
		{
			case EScene.Village:
				EffectManager.Instance.addEffectAndPlay("Village",0f,0f,0f,0f,0f,null);
				break;
			case EScene.Attack: 
			case EScene.Replay:
				EffectManager.Instance.removeEffectByName("Village",2f);
				EffectManager.Instance.addEffectAndPlay("PreBattle",0f,0f,0f,0f,0f,null);
				break;
			default:break;			
		}
	}
	/// <summary>
	/// Turns ticking on, rebuilds the spawn protection area for scout, attack and replay, fires
	/// GAMEACTION_ATTACK with the last visited node's name when scouting, then tells the path
	/// manager whether this is attack or replay mode.
	/// </summary>
	private void onBattleMapSceneWasLoaded ()
	{
		base.enabled= true;
		if(SingletonMono<SceneManager>.Instance.isScout() || SingletonMono<SceneManager>.Instance.isAttackOrReplay()) recreateSpawnProtectionArea();
		if(SingletonMono<SceneManager>.Instance.isScout())	
		{
			BigMapNodeInfo loadedNode= SingletonMono<BigMap>.Instance.getLastVisitedNodeInfo();
			BigMapNodeModel nodeModel= loadedNode.model;
			Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().trigger( TriggerSystem.TSGameAction.GAMEACTION_ATTACK,nodeModel.Name);
		}
		pathManager.setAttackOrReplayMode(SingletonMono<SceneManager>.Instance.isAttackOrReplay() );
		updateBattleMapSprites();
	}
	
	/// <summary>
	/// Unloads the two volcano grid sprites and assigns the normal ones; grids needs at least two
	/// entries assigned or the indexing throws.
	/// </summary>
	private void updateBattleMapSprites()
	{
		GarnoVikSpriteCache cache= SpriteCache<GarnoVikSpriteCache>.Instance;
		cache.unloadSprite("battlemap_volcano_grid1");
		cache.unloadSprite("battlemap_volcano_grid2");
		
		grids[0].sprite= cache.spriteByName("battlemap_normal_grid1","textures/battlemap");
		grids[1].sprite=cache.spriteByName("battlemap_normal_grid2","textures/battlemap");
	}
	
	private void onUnitsWereLoaded ()
	{
	}
	private void onHeroEquipmentWereLoaded()
	{
	}
	#endregion
	
	#region factories
	/// <summary>
	/// Each pool is looked up under SwapActive/Pools/ on this object; Transform.Find returns null
	/// for a missing child, and that null is what the factory receives.
	/// </summary>
	private void initFactories()
		{
		Transform oTransform= this.transform;
		//The complement factory must be created first because units and buildings need it
		complementFactory= new ComplementFactory();
		unitFactory= new UnitFactory(this,complementFactory,oTransform.Find("SwapActive/" + "Pools/" + "UnitsPool"));
		envFactory= new EnvironmentFactory(oTransform.Find("SwapActive/" + "Pools/" + "EnvPool"));
		spellFactory= new SpellFactory(this,oTransform.Find("SwapActive/" + "Pools/" + "SpellsPool"));
		trapFactory= new TrapFactory(this,oTransform.Find("SwapActive/" + "Pools/" + "TrapsPool"));
		projectileFactory= new ProjectileFactory(this,oTransform.Find("SwapActive/" + "Pools/" + "ProjectilesPool"));
		buildingFactory= new BuildingFactory(complementFactory,this.transform.Find("SwapActive/"+ "Pools/" + "BuildingsPool"));
		floatingElementFactory= new FloatingElementFactory(oTransform.Find("SwapActive/" + "Pools/" + "FloatingElementPool"));
		itemFactory= new ItemFactory();
		deadCharFactory= new DeadCharacterFactory(this,oTransform.Find("SwapActive/" + "Pools/" + "DeadCharactersPool"));
		SPAfactory= new SquareSpawnProtectionAreaFactory(oTransform.Find("SwapActive/" + "Pools/" + "SPAPool"));
	}
	#endregion
	
	/// <summary>
	/// Each team is linked to the other as its opponent before either is updated.
	/// </summary>
	private void initTeams ()
	{
		attackerTeam= new Team(this,false);
		defenderTeam= new Team(this,true);
		attackerTeam.setOpponent(defenderTeam);
		defenderTeam.setOpponent(attackerTeam);
	}
	
	/// <summary>
	/// Both teams are told, so units on either side drop references to the removed unit.
	/// </summary>
	public void notifyAllUnitsOfUnitRemoval (Unit unitRemoved)
	{
		attackerTeam.notifyTeamOfUnitRemoval(unitRemoved);
		defenderTeam.notifyTeamOfUnitRemoval(unitRemoved);
	}
	#region update
	/// <summary>
	/// Time comes from GlobalTimePlanner.battleDt, not Time.deltaTime. Village also ticks traps and
	/// environment; attack and replay add the battle manager, projectiles and triggers; scout runs
	/// only the general tick.
	/// </summary>
	private void Update ()
	{
		float dt= SingletonMono<GlobalTimePlanner>.Instance.battleDt;
		switch(sceneMode)
		{
			case EScene.Village:updateBigMapOrVillage(dt);break;
			case EScene.Replay:updateReplay(dt);break;
			case EScene.Attack:updateAttack(dt);break;
			case EScene.Scout:updateGeneral(dt);break;
		}
	}
	
	private void updateBigMapOrVillage(float dt) 
	{ 
		updateGeneral(dt); 
		updateTraps(dt);
		updateEnviroment(dt);
	} 
 
	private void updateReplay(float dt)
	{
		// update takes dt by ref, so whatever value the replay leaves in dt is the one the rest of
		// this replay tick uses.
		if(BattleController.BATTLE_STARTED) Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaReplay().update(ref dt);
		attackOrReplay(dt);
		updateGeneral(dt); 
	}
	private void updateAttack(float dt)
	{
		attackOrReplay(dt);
		updateGeneral(dt); 
	}
	
	/// <summary>
	/// Battle manager first, then projectiles, then triggers, then walls; the trigger system sees
	/// the state after this frame's projectile step.
	/// </summary>
	private void attackOrReplay(float dt)
	{
		attackManager.update(dt);
		updateProjectiles(dt);
		// Triggers receive defender units and buildings, attacker units and the dead characters.
		map.updateGameTriggerSystem(defenderTeam.getUnits(),defenderTeam.getBuildings(),attackerTeam.getUnits(),deadCharacters,dt);
		if(wallsDestroyedRegulator.isReady())
		{
			wallDestroyedSys.update();
		}
	}
	
	
	private void updateGeneral(float dt)
	{
		battleBatchUpdate.update(dt);
		updateTeams(dt);
		int iterations= 250;
		// A fixed 250 is passed every frame, independent of dt.
		pathManager.updateSearches( iterations);
		updateDamageFloatingNumbers(dt);
	}
	
	private void updateTraps(float dt)
	{
		// Walking backwards means a trap that removes itself from traps during its update does not
		// make the loop skip another trap.
		for(int i= traps.Count-1;i >=0;--i)
		{
			traps[i].update(dt);
		}
	}
	private void updateEnviroment(float dt)
	{
		for(int i= _environmentEntities.Count-1;i >=0;--i)
		{
			_environmentEntities[i].update(dt);
		}
	}
	public void pause(){base.enabled= false;}
	private void updateTeams(float dt)
	{
		attackerTeam.update(dt);
		defenderTeam.update(dt);
	}

	/// <summary>
	/// Runs backwards so RemoveAt(i) only shifts items already visited. With three projectiles
	/// where index 2 is dead, index 2 is removed and freed, then 1 and 0 are updated. A projectile
	/// that dies during its update is freed on the next frame's pass.
	/// </summary>
	private void updateProjectiles(float dt)
	{
		Projectile proj;
		for(int i= _projectiles.Count-1;i >=0;--i)
		{
				if(_projectiles[i].isDead())
				{
					proj= _projectiles[i];
					_projectiles.RemoveAt(i);
					projectileFactory.free(proj);
				}
				else
				{
					_projectiles[i].update(dt);
				}
		}
	}  
	/// <summary>
	/// Forward loop with a manual index: removing an element keeps i and shrinks dfnCount. For [A
	/// done, B live], A is removed with i staying 0 and the count falling to 1, then B is updated
	/// and i reaches 1. An element of a type other than the three listed is only taken out of the
	/// list.
	/// </summary>
	private void updateDamageFloatingNumbers(float dt)
	{
		int i= 0; int dfnCount= damageFloatNumbers.Count;
		while(i < dfnCount)
		{
			if(damageFloatNumbers[i].done)
			{
				FloatingElement dfn= damageFloatNumbers[i];
				damageFloatNumbers.RemoveAt(i);
				//after remove it from tha _damageFloatNumber list, set it free
				switch(dfn.type)
				{
					case FloatingElementType.TEXT: PoolSystem.floatingElementPrefabPool.free(dfn.gameObject);  break;
					case FloatingElementType.CRITICAL_TEXT: PoolSystem.criticalDamageFloatingNumberPrefabPool.free(dfn.gameObject);break;
					case FloatingElementType.IMAGE: PoolSystem.imageFloatingElementPrefabPool.free(dfn.gameObject);break;
				}
				--dfnCount;
			}
			else
			{
				damageFloatNumbers[i].update(dt);
				++i;
			}
		}
	}
	#endregion
	
	#region spawns
	/// <summary>
	/// Returns false when the battle has ended, nothing is selected, or the selected item is
	/// neither a unit nor a squad. Relies on attackManager, which exists only in attack, scout or
	/// replay scenes. Units come from the item's next id; squads go through ClanFlagSpawner into
	/// others. Either way the attack items are told the item was spawned at cell.
	/// </summary>
	public bool tryToSpawnUnit(Point cell)
	{
		if(attackManager.getBattleController().isBattleEnded() )
		{
			return false;
		}
		AttackItems items= attackManager.getAttackItems();
		if(items == null || items.getItemSelected() == null)
		{
			return false;
		}
		TID type= items.getItemSelected().getAttackItemTID();
		if(type != TID.TID_ATTACK_ITEM_UNIT && type != TID.TID_ATTACK_ITEM_SQUAD)
		{
			return false;
		}
		if(!GridExtensions.validSpawnCell(cell.x,cell.y,Constants.BATTLE_MAP_GRID_SPACE.numCols,Constants.BATTLE_MAP_GRID_SPACE.numRows))
		{
			return true;
		}
		AttackItem item= items.getItemSelected();
		// The constraint check takes the spawn protection area, so it must have been found in
		// Awake.
		bool constraintsOK= ActionConstraints.checkCanSpawnUnitConstraints(this,spawnProtectionArea,items,item,cell.x,cell.y);
		if(!constraintsOK)
		{
			return false;
		}
		
		if(type == TID.TID_ATTACK_ITEM_UNIT)
		{
			UnitItem unitItem= (UnitItem)item;
			spawnUnitInBattle(unitItem.getNextId(),cell);
		}
		else 
		{
			others.Add(ClanFlagSpawner.create(this,(SquadItem)item,cell));
		}
		getAttackManager().getAttackItems().spawnSelectedItem(cell);
		return true;
	}
	
	/// <summary>
	/// The first spawn starts the battle through the static BATTLE_STARTED flag. Every spawn plays
	/// the unit's deploy effect and calls paintTransparentAfterFirstSpawn on the protection area.
	/// </summary>
	public Unit spawnUnitInBattle(int ID, Point cell)
	{
		if(!BattleController.BATTLE_STARTED)
		{
			attackManager.getBattleController().startTheBattle();
		}
		Unit unit= attackerTeam.spawnUnitInBattle(ID,cell);
		EffectManager.Instance.addEffectAndPlay(unit.unitModel.DeployEffect,0f,0f,0f,0f,0f,null);
		
		spawnProtectionArea.paintTransparentAfterFirstSpawn();
		return unit;
	}
	
	/// <summary>
	/// Fills the unit into the attacker team without placing it on a cell; the overload below takes
	/// the team explicitly.
	/// </summary>
	public Unit preSpawnUnitForBattle(UnitModel unitModel, int unitID)
	{
		Unit unit= fillSquad(unitID, unitModel, attackerTeam);
		return unit;
	}
	public Unit preSpawnUnitForBattle(UnitModel unitModel, int unitID, Team team)
	{
		Unit unit= fillSquad(unitID, unitModel, team);
		return unit;
	}
	
	/// <summary>
	/// Same gating as tryToSpawnUnit but for spell items and any valid cell. Any anti-magic tower
	/// whose canSpawnSpellAt rejects the cell cancels the spawn with a red message. The spell is
	/// created only when item.canSpawn() is true, and the battle starts on that first cast.
	/// </summary>
	public bool tryToSpawnSpell(Point cell)
	{
		if(attackManager.getBattleController().isBattleEnded() )
		{
			return false;
		}
		AttackItems items= attackManager.getAttackItems();
		if(items == null || items.getItemSelected() == null)
		{
			return false;
		}
		if(items.getItemSelected().getAttackItemTID() != TID.TID_ATTACK_ITEM_SPELL)
		{
			return false;
		}
		if(!GridExtensions.validCell(cell.x,cell.y,Constants.BATTLE_MAP_GRID_SPACE.numCols,Constants.BATTLE_MAP_GRID_SPACE.numRows))
		{
			return false;
		}
		//get the SpellItem
		AttackItem item= items.getItemSelected();

		//check if we can spawn the spell
		bool constraintsOK= ActionConstraints.checkCanSpawnSpellConstraints(this,item,cell);
		if(!constraintsOK)
		{
			return false;
		}
		
		// getDefBuildings can return null, so the tower scan is skipped in that case.
		IList<DefenseBuilding> defBuildings= defenderTeam.getDefBuildings();
		if(defBuildings != null)
		{
			for(int a= 0; a < defBuildings.Count; ++a)
			{
				if(defBuildings[a].buildingModel.TID== TID.TID_BUILDING_ANTI_MAGIC_TOWER)
				{
					// The cast relies on every building with the anti-magic TID being an
					// AntiMagicDefenseBuilding; otherwise it throws InvalidCastException.
					AntiMagicDefenseBuilding amdb= (AntiMagicDefenseBuilding)defBuildings[a];
					if(!amdb.canSpawnSpellAt(cell))
					{
						string txt= TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_ANTIMAGIC_TOWER_CANCEL_SPAWN_SPELL);
						BothGUIManager.Instance.showMessage(txt,Color.red);
						return false;
					}
				}
			}
		}
			
		//creo el spell si lo necesito
		if(item.canSpawn())
		{
			if(!BattleController.BATTLE_STARTED)
			{
				attackManager.getBattleController().startTheBattle();
			}
			SpellModel sm= BaseModel<SpellModel>.getByTID(item.getTID(),item.getLevel());
			addSpell(sm,cell);
			getAttackManager().getAttackItems().spawnSelectedItem(cell);
		}
		return true;
	}
	
	/// <summary>
	/// Move-to-area and attack-building spells are decided by the cell: if a defender building
	/// covers it, the spell becomes attack-building at level 1 aimed at that building, otherwise
	/// the given model is used as is. Every spell goes into spells and is announced through
	/// onSpellSpawn.
	/// </summary>
	public void addSpell(SpellModel model, Point cell)
	{
		Spell spell= null;
		if(model.TID == TID.TID_SPELL_MOVE_TO_AREA || model.TID == TID.TID_SPELL_ATTACK_BUILDING)
		{
			//first check if we have a building to determine what regular spell to use
			Building b= getBuildingAtCell(cell);
			if(b != null)
			{
				model= BaseModel<SpellModel>.getByTID(TID.TID_SPELL_ATTACK_BUILDING,1);
				spell= spellFactory.createSpell(model,cell,false,b);
			}
			else
			{
				spell= spellFactory.createSpell(model,cell,false);
			}
		}
		else
		{
			spell= spellFactory.createSpell(model,cell,false);
		}

		spells.Add(spell);
		BattleMapGameEntity.onSpellSpawn(spell);
	}
	#endregion
	
	#region traps
	
	/// <summary>
	/// Only builds the trap; addTrap below also puts it into traps so it gets updated and cleared.
	/// </summary>
	public Trap createTrap(TrapModel model,Point cell,Team team,int id,bool triggered= false)
	{
		Trap trap= trapFactory.createTrap(model,team,cell,id,triggered);
		return trap;
	}
	
	/**
	 * adds a trap to this battle map
	 **/
	public Trap addTrap(TrapModel model,Point cell,Team team,int id,bool triggered= false)
	{
		Trap trap= createTrap(model,cell,team,id,triggered);
		traps.Add(trap);
		return trap;
	}
	#endregion
	#region units
	/// <summary>
	/// Sums the ignored amount over every active undetectable-building spell; returns 0 when none
	/// is active.
	/// </summary>
	public int getBuildingIgnoredAmount()
	{
		int ret= 0;
		for(int a = 0; a < spells.Count; ++a)
		{
			if( spells[a].spellModel.TID== TID.TID_SPELL_UNDETECTABLE_BUILDING)
			{
				UndetectectableBuildingSpell usb= (UndetectectableBuildingSpell) spells[a];
				ret += usb.getBuildingIgnoredAmount();
			} 
		}
		return ret;
	}
	/// <summary>
	/// Applies enableInmediateAllBuildings to every active undetectable-building spell.
	/// </summary>
	public void makeAllBuildingsDetectable()
	{
		for(int a = 0; a < spells.Count; ++a)
		{
			if( spells[a].spellModel.TID== TID.TID_SPELL_UNDETECTABLE_BUILDING)
			{
				UndetectectableBuildingSpell usb= (UndetectectableBuildingSpell) spells[a];
				usb.enableInmediateAllBuildings();
			} 
		}
	}
	
	//this method suppose that all data is ready to be used
	public Unit fillSquad(int unitID , UnitModel unitModel, Team team= null)
	{
		//call the factory to instantiate the new unit with the targeted ID
		Unit unit= unitFactory.createUnit(unitModel,team,unitID);
		
		// team defaults to null but is dereferenced on the next line, so callers must pass a team.
		// The unit is registered with EntityManager before it joins the team.
		Singleton<EntityManager>.Instance.registerEntity(unit);
		team.addUnit(unit);
		if(SingletonMono<SceneManager>.Instance.isAttackOrReplay())
		{
			TPSystem.generateUnitPointStates(unit);
		}
		return unit;
	}

	
	/// <summary>
	/// Same as fillSquad, then places the unit at cell.
	/// </summary>
	public Unit createAndAddUnitToTeam(UnitModel unitModel, Point cell, Team team, int ID)
	{
		Unit unit= fillSquad(ID, unitModel, team);
		unit.spawn(cell);		
		return unit;
	}
	#endregion	
	
	#region buildings
		
	/// <summary>
	/// Always builds for the defender team and goes through addEntity, so map blocking, the team
	/// list and registration all happen.
	/// </summary>
	public Building createAndAddBuilding(TID typeBuildingToAdd, int level,Point gridPosition, int id)
	{
		Building building= createBuilding(typeBuildingToAdd, level, gridPosition, defenderTeam, id);
		addEntity(building);
		
		return building;
	}
	
	public Building createBuilding(TID TID, int lvl, Point cell , Team team, int id)
	{
		// The model is looked up by TID and level; the building is not added to the map or a team.
		BuildingModel buildingModel= BaseModel<BuildingModel>.getByTID(TID,lvl);		
		Building building= buildingFactory.createBuilding(this,buildingModel,team,cell,lvl,id);
		return building;
	}
	
	#endregion
	
	#region game entity methods
	/// <summary>
	/// Blocks the entity's cells, then files it by type: buildings join the defender team and traps
	/// join traps. An id of -1 is replaced with AdminID's next id and the entity is then
	/// registered; an entity keeping -2 stays out of EntityManager.
	/// </summary>
	public void addEntity(BattleMapGameEntity entity)
	{
		map.blockFromCenter(entity,true);
		
		if(entity.getCommonModel().getTID().isBuilding())
		{
			defenderTeam.addBuilding((Building)entity);
		}
		else if(entity.getCommonModel().getTID().isTrap())
		{
			traps.Add((Trap)entity);
		}
		
		if(entity.getID() == -1)
		{
			entity.setID(AdminID.getNextValidID());
		}
		
		if(entity.getID() != -2 && entity.getID() != -1)
		{
			Singleton<EntityManager>.Instance.registerEntity(entity);
		}
	}
	/// <summary>
	/// Counterpart to the blocking done in addEntity, plus the building class count for the
	/// entity's TID.
	/// </summary>
	public void unblockAndDecrementCount(BattleMapGameEntity entity)
	{
		//remove from the map
		map.unblockFromCenter(entity,true);
		
		buildingClassesCounter.checkAndRemove(entity.getCommonModel().getTID());
	}
	/// <summary>
	/// Removes by type: buildings through the defender team, traps and environment entities from
	/// their lists and EntityManager. The map cells are unblocked only when that removal reports
	/// true; an entity of any other type keeps result true and is always unblocked.
	/// </summary>
	public void removeEntity(BattleMapGameEntity entity)
	{
		bool result= true;
		if(entity.getCommonModel().getTID().isBuilding())
		{
			result= defenderTeam.removeBuilding((Building)entity,true);
		}
		else if(entity.getCommonModel().getTID().isTrap())
		{
			result= tryToDeleteTrap(entity as Trap);
			Singleton<EntityManager>.Instance.removeEntity(entity);
		}
		else if(entity.getCommonModel().getTID().isEnvirorment())
		{
			result= removeEnvEntityAndDestroy((EnvironmentEntity)entity);
			Singleton<EntityManager>.Instance.removeEntity(entity);
		}
		
		if(result) unblockAndDecrementCount(entity);
	}
	
	//ADDS
	public void addProjectile(string projectileName, BattleMapGameEntity shooter, int damage, int damageRadius, Vector2 target,bool showDamageFloatingNumberOnInpact,bool criticalHit)
	{
		// Looks up level 1 by Name; if that fails, retries with the last character dropped, so a
		// name like "Bolt2" falls back to "Bolt". An empty name with no match makes Remove(-1)
		// throw ArgumentOutOfRangeException.
		ProjectileModel model= BaseModel<ProjectileModel>.findByProperty("Name", projectileName,1);
		
		if(model == null)
		{
			model= BaseModel<ProjectileModel>.findByProperty("Name",projectileName.Remove(projectileName.Length-1),1);
		}
		
		Projectile projectile= projectileFactory.createProjectile(model,shooter,damage,damageRadius,target,
			showDamageFloatingNumberOnInpact,criticalHit);
		_projectiles.Add(projectile);
	}
	
	public void addProjectile(ProjectileModel projModel,BattleMapGameEntity shooter, int damage, int damageRadius, Vector2 target,bool showDamageFloatingNumberOnInpact,bool criticalHit)
	{
		Projectile projectile= projectileFactory.createProjectile(projModel,shooter,damage,damageRadius,target,
			showDamageFloatingNumberOnInpact,criticalHit);
		_projectiles.Add(projectile);
	}
	
	/// <summary>
	/// The floating element is ticked and returned to its pool by updateDamageFloatingNumbers.
	/// </summary>
	public void addFloatingElement(FloatingElementInfo DFNI)
	{
		FloatingElement dfn= floatingElementFactory.createDamFloatNumber(DFNI);
		damageFloatNumbers.Add(dfn);
	}
	
	/// <summary>
	/// Dead characters are kept for the trigger system and freed back to deadCharFactory, not
	/// destroyed.
	/// </summary>
	public DeadCharacter createAndAddDeadCharacter(UnitModel unitModel,Team team, Point cell,Utils.Orientation or)
	{
		DeadCharacter dc= deadCharFactory.create(unitModel,team,cell,or);
		deadCharacters.Add(dc);
		return dc;
	}
	
	public void removeDeadCharacter(DeadCharacter dc)
	{
		deadCharacters.Remove(dc);
		deadCharFactory.free(dc);
	}
	#endregion
	
	#region items
	
	/// <summary>
	/// Builds an item with caravan id 0 without putting it in any inventory; the next two methods
	/// also place it in the main player's inventory, either appended or at a slot.
	/// </summary>
	public Item createItem(int id, TID tid,int level= 1)
	{
		return itemFactory.createNewItem(id,0, tid,level);
	}
	
	public Item createItemAndAddInventory(int id,int fromCaravanID, TID tid,int level= 1, bool makeSort= true)
	{
		Item ret= itemFactory.createNewItem(id,fromCaravanID, tid,level);
		Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().addNewItemToList(ret, makeSort);
		return ret;
	}
	
	public Item createItemAtPosition(int id, int pos,TID tid,int level= 1, bool makeSort= true)
	{
		Item ret= itemFactory.createNewItem(id,0, tid,level);
		Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().setItemAtPos(pos,ret);
		return ret;
	}
	
	#endregion
	
	#region env entities
	/// <summary>
	/// Compares in the hierarchical grid space. The queried extent is collW/4-1 clamped at 0, so
	/// collW 8 gives 1 and collW 2 gives 0/4-1 = -1, clamped to 0. Returns true on the first
	/// overlapping environment entity.
	/// </summary>
	public bool isEnvEntityAtCell (Point cell,int collW,int collH)
	{
		//so convert the target cell to a cell reference on 4x4space
		Point cell4x4=GridExtensions.gridSpaceToGridSpace(cell,
		    Constants.BATTLE_MAP_GRID_SPACE,Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		int basex = Mathf.Max(0,collW/4-1);
		int baseY = Mathf.Max(0,collH/4-1);
		for(int i = 0; i < _environmentEntities.Count;++i)
		{
			//envModel col and rows are specified in 4x4 grid so:
			Point entCell=GridExtensions.gridSpaceToGridSpace(_environmentEntities[i].cell,
		    Constants.BATTLE_MAP_GRID_SPACE,Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			int width = _environmentEntities[i].envModel.Width/4-1;
			int height= _environmentEntities[i].envModel.Height/4-1; 
			//then check
			if(TileUtils.cellGroupInCellGroupEqual(cell4x4.x,cell4x4.y,basex,baseY,
			    entCell.x,entCell.y,width,height)){return true;}
		}
		return false; 
	}
	#endregion
	#region queries
	
	//query if one building is at the cell, using the centre cell wich is cell
	public bool isBuildingAtCell(Point cell)
	{
		return getBuildingAtCell(cell) != null;
	}
	
	/// <summary>
	/// Scans defender buildings in list order and returns the first whose footprint, given as its
	/// cell with Width-1 and Height-1 extents, contains cell; null when none or when the list is
	/// null.
	/// </summary>
	public Building getBuildingAtCell(Point cell)
	{
		IList<Building> buildings= defenderTeam.getBuildings();
		if(buildings == null) return null;
		for(int j= 0; j < buildings.Count; ++j)
		{
			if(TileUtils.cellInCellGroupEqual(cell.x,cell.y,buildings[j].cell.x,buildings[j].cell.y,buildings[j].buildingModel.Width-1,
			                                    buildings[j].buildingModel.Height-1))
			{
				return buildings[j];
			}
		}
		return null;
	}
	

	/// <summary>
	/// Rectangle version of the check above: the queried area uses width-1 and height-1 extents
	/// against each building's footprint.
	/// </summary>
	public bool isBuildingAtCells(Point cell, int width,int height)
	{
		IList<Building> buildings= defenderTeam.getBuildings();
		if(buildings == null) return false;
		for(int j= 0; j < buildings.Count; ++j)
		{
			if(TileUtils.cellGroupInCellGroupEqual(cell.x,cell.y,width-1,height-1,buildings[j].cell.x,buildings[j].cell.y,buildings[j].buildingModel.Width-1,
			                                    buildings[j].buildingModel.Height-1))
			{
				return true;
			}
		}
		return false;
	}
	
	public int calculateLevelXP()
	{
		IList<Building> buildings= defenderTeam.getBuildings();
		int levelXP= 0;
		if(buildings != null)
		{
		}
		IList<Unit> units= defenderTeam.getUnits();
		if(units != null)
		{
		}
		return levelXP;
	}
	
	#region units
	/// <summary>
	/// Checks only defender units, by squared distance. A unit with radius 1 matches when
	/// distanceSq is below 1*1+0.1 = 1.1, that is within about 1.049 world units.
	/// </summary>
	public bool isUnitAtPos(Vector2 worldPos)
	{
		return getUnitAtPos(worldPos) != null;
	}

	public Unit getUnitAtPos(Vector2 worldPos)
	{
		IList<Unit> units= defenderTeam.getUnits();
		if(units == null) return null;
		for(int j= 0; j < units.Count; ++j)
		{
			if(Vector2Utils.distanceSq(units[j].getCenter(), worldPos) < (units[j].getBoundingRadius() * units[j].getBoundingRadius()+0.1f))
			{
				return units[j];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Exact cell equality, defender units only.
	/// </summary>
	public bool isUnitAtCell(Point cell)
	{
		IList<Unit> units= defenderTeam.getUnits();
		if(units == null) return false;
		for(int j= 0; j < units.Count; ++j)
		{
			if(units[j].cell == cell)
			{
				return true;
			}
		}
		return false;
	}
	#endregion
	#endregion
	
	#region env entities(environment)
	/// <summary>
	/// A protection-area entity is converted to the hierarchical grid, added as permanent
	/// protection to both the protection area and the map, and hidden. Other impassable,
	/// non-dynamic entities block the map now; dynamic blockers are blocked later by
	/// blockForestEnvEntity. Every entity ends up in the list.
	/// </summary>
	public EnvironmentEntity addEnvEntity(EntityProcessor.EntityState entityState, EnvironmentModel envModel, Point cell, int intID)
	{
		TID type= envModel.TID;
		EnvironmentEntity envEntity= envFactory.createEnvEntity(envModel,cell,this,intID, entityState);
		if(type == TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA)
		{
			Point sPACell= GridExtensions.gridSpaceToGridSpace(cell,
			Constants.BATTLE_MAP_GRID_SPACE,Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			spawnProtectionArea.addPermanentProtection(sPACell);
			map.addExtraProtectionSpawnArea(sPACell);
			envEntity.gameObject.SetActive(false);
		}
		else if(!envModel.Passable && !envModel.DynamicBlocking)
		{
			map.blockFromCenter(envEntity,false);
		} 
		
		_environmentEntities.Add(envEntity);
		return envEntity;
	}
	/// <summary>
	/// Dynamic blockers have state-dependent passable edges, so their cells are rebuilt after each
	/// state change.
	/// </summary>
	public void changeEntityState(EntityProcessor.EntityState newState, EnvironmentEntity envEntity)
	{
		envFactory.changeEntityState(envEntity,newState);
		if(envEntity.envModel.DynamicBlocking)
		{
			blockForestEnvEntity(envEntity);
		}
	}
	
	
	/**
	* this works to block a dynamic blocker envitonment entity 
	* a dynamic blocker is an env entity that has some extrems passables and others not
	* four eniroment 'areas'  extrem left,extrem-right,extrem-up,extrem-down
	* see 'EntityState' and 'EnvEntityArea'
	*/
	public void blockForestEnvEntity(EnvironmentEntity envEntity)
	{
		Point loc= new Point();
		Point size= new Point();
		// One pass per EnvEntityArea value; the loop casts 0 through 3 to the enum.
		int numAreas= 4;
		//block the full area first
		map.blockOrUnblockEnvEntity(envEntity.cell,envEntity.cellsCollW,envEntity.cellsCollH,
		    TID.TID_NONE,TID.TID_NONE,true);
		//unblock it after
		map.blockOrUnblockEnvEntity(envEntity.cell,envEntity.cellsCollW,envEntity.cellsCollH,
		    envEntity.envModel.TID,envEntity.envModel.TID,false);
		for(int i = 0; i < numAreas;++i)
		{
			EnvironmentEntity.EnvEntityArea area= (EnvironmentEntity.EnvEntityArea)i;
			bool needed= envEntity.needToBlockArea(area);
			if(needed)
			{
				envEntity.getBlockArea(area,ref loc, ref size);
				map.blockOrUnblockEnvEntity(loc,size.x,size.y,envEntity.envModel.TID, TID.TID_BLOCKED,true);
			}
		}
	}
	#endregion
	
	#region deleters
	/// <summary>
	/// Removes the first defender building whose footprint contains cell, unblocking its cells and
	/// clearing a DefenseArmy's contents before the team drops it.
	/// </summary>
	public bool tryToDeleteBuilding(Point cell)
	{

		IList<Building> buildings= defenderTeam.getBuildings();	
		if(buildings == null)
		{
			return false;
		}
		for(int j= 0; j < buildings.Count; ++j)
		{
			Point cellBuilding= GridExtensions.gridSpaceToGridSpace(buildings[j].cell,
		    	Constants.BATTLE_MAP_GRID_SPACE,Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			if(TileUtils.cellInCellGroupEqual(cell.x,cell.y,buildings[j].cell.x,buildings[j].cell.y,buildings[j].buildingModel.Width,
			                                    buildings[j].buildingModel.Height))
			{
				map.unblockFromCenter(buildings[j],true);
				if(buildings[j] is DefenseArmy)
				{
					DefenseArmy army= (DefenseArmy)buildings[j];
					army.clear();
				}
				
				defenderTeam.removeBuilding(buildings[j],true);
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Walks defender units backwards and picks one within 3 cells on both axes; a unit at (10,10)
	/// matches cell (12,7) since the diff is (-2,3). Only units whose associated building is a
	/// DefenseArmy are deleted, and only the first such match. The units list is used without a
	/// null check.
	/// </summary>
	public bool tryToDeleteUnit(Point cell)
	{
		IList<Unit> units= defenderTeam.getUnits();
		int unitsCount= units.Count;
		while(unitsCount-- > 0)
		{
			Point diff= units[unitsCount].cell-cell;
			if((Mathf.Abs(diff.x) <= 3) && (Mathf.Abs(diff.y) <= 3))
			{
				Unit unitToDelete= units[unitsCount];
				Building buildingAssociated= unitToDelete.getBuildingAssociated();
				if((buildingAssociated is DefenseArmy))
				{
					DefenseArmy army= (DefenseArmy)buildingAssociated;
					army.removeUnit(unitToDelete);
					defenderTeam.removeUnitAtIndx(unitsCount);
					return true;
				}
			}
		}
		return false;
	}
	public bool tryToDeleteEnvEntity(EnvironmentEntity entity)
	{
		// Same call as the first step of blockForestEnvEntity. The GameObject is destroyed whether
		// or not the entity is in the list; the return value says whether it was.
		map.blockOrUnblockEnvEntity(entity.cell,entity.cellsCollW,entity.cellsCollH,TID.TID_NONE,TID.TID_NONE,true);
		GameObject.Destroy(entity.gameObject);
		return _environmentEntities.Remove(entity);
	}
	
	public bool tryToDeleteTrap(Trap entity)
	{
		// The trap is destroyed even if it is not in traps; the return value reports whether the
		// list held it.
		entity.destroy();
		GameObject.Destroy(entity.gameObject);
		return traps.Remove(entity);
	}
	
	/// <summary>
	/// Destroys the GameObject only when the entity was in the list, and leaves the map cells to
	/// removeEntity's unblock step.
	/// </summary>
	private bool removeEnvEntityAndDestroy(EnvironmentEntity entity)
	{
		bool ret= false;
		ret= getEnvEntities().Remove(entity);
		if(ret)
		{
			GameObject.Destroy(entity.gameObject);
		}
		return ret;
	}
	
	#endregion
	#region units 
	
	//just creates a unit but does not add it
	public Unit createUnit(UnitModel unitModel, Team team, Point cell, int ID)
	{
		Unit unit= unitFactory.createUnit(unitModel,team,ID);
		// The position is derived from the cell in the battle grid space.
		unit.cell= cell;
		unit.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
		return unit;
	}
	#endregion
	
	public EnvironmentEntity createEnvEntity(EnvironmentModel envModel, Point cell, int ID)
	{
		// Built in the Middle state and not added to the list or blocked on the map.
		return envFactory.createEnvEntity(envModel,cell,this,ID,EntityProcessor.EntityState.Middle);
	}
	
	
	//MAP STATE
	
	public bool canMoveToCell(Point targetCell, int cy,int cx, int height, int width, TID tidImAvoiding)
	{		
		// The nav grid takes row before column, hence y before x here; the avoided TID is passed
		// as its int value.
		return map.navGrid.canMoveToTargetCell(cy,cx, targetCell.y, targetCell.x,height,width,(int)tidImAvoiding);
	}
	
	#region getters&setters
	public PathManager getPathManager(){return pathManager;}
	
	
	/// <summary>
	/// A single potential collider is returned without checking cells. With several, the first
	/// whose footprint contains targetCell wins; null if none does.
	/// </summary>
	public Unit findUnitsAtPos(Point targetCell,Unit owner)
	{
		Vector2 worldPos=GridExtensions.gridSpaceToWorldSpace(targetCell,
		    Constants.BATTLE_MAP_GRID_SPACE);
		IList<Unit> result = 	getUnitPotentialColliders(worldPos,owner);
		//if one colliders is found, its done
		int num = result.Count;
		if(num == 1)return result[0];
		for(int i = 0; i < num;++i)
		{
			int w = result[i].cellsCollW; int h = result[i].cellsCollH;
			UnityEngine.Debug.Log("cx " + result[i].cell.x + "  cy " + result[i].cell.y + " widh " + w + "  height " + h);
			if(TileUtils.cellInCellGroupEqual(targetCell.x,targetCell.y,result[i].cell.x,result[i].cell.y,w,h))
			{
				return result[i];
			}
		}
		return null;
	}
	public IList<Unit> getUnitPotentialColliders (Vector2 worldPos,Unit owner)
	{
		return spatialGrid.getUnitColliders(worldPos,owner);
	}

	public Building getBuidingByID(int id)
	{
		IList<Building> buildingsInversion= defenderTeam.getBuildings();
		
		// Linear search by id; returns the first match or null.
		for(int i = 0 ;i < buildingsInversion.Count; ++ i)
		{
			if(buildingsInversion[i].getID() == id)
			{
				return buildingsInversion[i];
			}
			
		}
			
		return null;
	}
	
	public IList<Building> getAllBuidings()
	{
		return defenderTeam.getBuildings();
	}
	
	public List<Building> getAllBuidingsByType(TID tid)
	{
		IList<Building> buildingsInversion= defenderTeam.getBuildings();
		// The result starts with room for half the buildings.
		List<Building> selected= new List<Building>(buildingsInversion.Count/2);
		
		for(int i = 0 ;i < buildingsInversion.Count; ++ i)
		{
			if(buildingsInversion[i].buildingModel.TID == tid)
			{
				selected.Add(buildingsInversion[i]);
			}
			
		}
		
		return selected;
	}
	
	/**
	 * Method for getting the buildings of the passed tid cast to the specific class type
	 * **/
	public List<T> getAllBuidingsByType<T>(TID tid) where T: Building
	{
		IList<Building> buildingsInversion= defenderTeam.getBuildings();
		List<T> selected= new List<T>(buildingsInversion.Count/2);
		
		for(int i = 0 ;i < buildingsInversion.Count; ++ i)
		{
			if(buildingsInversion[i].buildingModel.TID == tid)
			{
				// Throws InvalidCastException if a building with this TID is not a T.
				selected.Add((T)buildingsInversion[i]);
			}
			
		}
		
		return selected;
	}
	
	public IList<Building> getAllBuidingsByType(TID tid,bool equal)
	{
		IList<Building> buildings= defenderTeam.getBuildings();
		IList<Building> selected= new List<Building>(buildings.Count/2);
		
		for(int i = 0 ;i < buildings.Count; ++ i)
		{
			// equal true keeps buildings of that TID, false keeps all the others.
			if((equal && (buildings[i].buildingModel.TID == tid))|| (!equal && (buildings[i].buildingModel.TID != tid)))
			{
				selected.Add(buildings[i]);
			}
			
		}
		
		return selected;
	}
	
	public UnitFactory getUnitFactory(){return unitFactory;}
	
	public ComplementFactory getComplementFactory(){return  complementFactory;}
	
	public SpatialHashGrid getSpatialHashGrid(){return spatialGrid;}
	
	
	public int getNumBuildingsDefenders()
	{
		return defenderTeam.getNumBuildings();
	}
	
	public bool isOnlyOneBuildingRemaining()
	{
		// True only when exactly one defender building is left.
		return (defenderTeam.getNumBuildings() == 1);
	}
	public BuildingGroup getBuildingGroup(TID TID)
	{
		return buildingGroups[TID];
	}
	
	public Building getBuildingCanHoldUnit(TID buildingGroupTID,int hs)
	{
		return buildingGroups[buildingGroupTID].getBuildingCanHoldHS(hs);
	}
	
	public Team getDefenderTeam(){return defenderTeam;}
	
	public Team getAttackerTeam(){return attackerTeam;}
	
	/// <summary>
	/// Creates the tactical position system on first use.
	/// </summary>
	public GarnoVik.Ai.TPS.TacticalPositionSystem getTPS(){if(TPSystem == null)initTPS();return TPSystem;}
	#endregion 
	
	#region misc managment
	/// <summary>
	/// Call after the scene is set: the mode read here drives Update. Battle map limits apply only
	/// in attack or replay. A BattleManager exists only for attack, scout or replay, so in the
	/// village attackManager stays null and the spawn methods cannot be used.
	/// </summary>
	public void onGameOpen()
	{
		sceneMode= SingletonMono<SceneManager>.Instance.getCurScene().getOpenMode();
		pathManager.setUseBattleMapLimits(SingletonMono<SceneManager>.Instance.isAttackOrReplay());
	    
		if(SingletonMono<SceneManager>.Instance.isAttack()
		    || SingletonMono<SceneManager>.Instance.isScout()
		        || SingletonMono<SceneManager>.Instance.isReplay())
		{
			attackManager= new BattleManager(this);
		}
		
		defenderTeam.onGameOpen();
		attackerTeam.onGameOpen();
	}
	
	
	public void onGameClose()
	{
		// Disabling first keeps Update from ticking while the lists below are being torn down.
		base.enabled= false;
		defenderTeam.onGameClose();
		attackerTeam.onGameClose();
		
		wallDestroyedSys.clear();
		//projectiles
		clearProjectiles();
		
		clearOtherGameObjects();
		
		//env entities
		clearEnvEntities();
		
		//spells
		clearSpells();
	
		clearTraps();
		clearDeadCharacters();
	
		buildingClassesCounter.clear();
		
		//spawnProtectionArea
		spawnProtectionArea.clear();
		
		buildingFactory.clear();
		
		if(attackManager != null)
		{
			attackManager.onGameClose();
			attackManager= null;
		}
		// Teams, walls, projectiles, other objects, environment, spells, traps, dead characters,
		// counters, protection area, building pools and battle manager are cleared before the map
		// itself.
		map.onGameClose();
		
		//building groups
		foreach(BuildingGroup group in buildingGroups.Values)
		{
			group.clear();
		}
		
		pathManager.clear();
		spatialGrid.clear();
		
		// EntityManager and AdminID are both cleared, so ids are handed out afresh for the next
		// game.
		Singleton<EntityManager>.Instance.clear();
		SingletonMono<SceneManager>.Instance.getTransition().getLoadingImg().register();
		AdminID.clear();
		battleBatchUpdate.clear();
	}
	public void clearSpells()
	{
		// Each spell runs its own destroy before its GameObject is destroyed; shared spell state
		// is cleared once at the end.
		for(int a = spells.Count - 1; a >= 0;--a)
		{
			spells[a].destroy();
			GameObject.Destroy(spells[a].gameObject);
		}
		
		spells.Clear();
		Spell.clearShared();
	}
	
	public void removeSpell(Spell s)
	{
		// destroy runs before the GameObject is destroyed, matching clearSpells.
		s.destroy();
		spells.Remove(s);
		GameObject.Destroy(s.gameObject);

	}
	
	public void clearTraps()
	{
		// Null entries are skipped, so traps may hold nulls without breaking the clear.
		for(int i= 0; i < traps.Count;++i)
		{
			if(traps[i] != null)
			{
				traps[i].destroy();
				GameObject.Destroy(traps[i].gameObject);
			}
		}
		traps.Clear();	
	}
	
	public void clearDeadCharacters()
	{
		for(int i= 0; i < deadCharacters.Count;++i)
		{
			if(deadCharacters[i] != null)
			{
				// Dead characters go back to their factory rather than being destroyed.
				deadCharFactory.free(deadCharacters[i]);
			}
		}
		deadCharacters.Clear();	
	}
	private void clearProjectiles()
	{
		// Unlike updateProjectiles, which frees to the factory, clearing destroys every
		// projectile's GameObject.
		for(int i= 0; i < _projectiles.Count;++i)
		{
			_projectiles[i].destroy();
			GameObject.Destroy(_projectiles[i].gameObject);
		}
		_projectiles.Clear();
	}
	
	private void clearOtherGameObjects()
	{
		int countOthers=others.Count;
		while(countOthers-- > 0)
		{
			GameObject.Destroy(others[countOthers]);
		}
		others.Clear();
	}
	
	private void clearEnvEntities()
	{
		for(int i= 0; i < _environmentEntities.Count;++i)
		{
			// Environment entities are returned through the factory, not destroyed directly.
			envFactory.free(_environmentEntities[i]);
		}
		_environmentEntities.Clear();
	}
	
	
	public ProjectileFactory getProjectileFactory(){return projectileFactory;}
	
	#region wall destroy system
	
	public WallDestroyedSystem getWallDestroyedSys()
	{
		return wallDestroyedSys;
	}
	#endregion
	#endregion
	
	#region spawn protection area
	
	public void recreateSpawnProtectionArea()
	{
		// Rebuilds the protection area's grid from this map before its sprite renderers.
		spawnProtectionArea.recreateGrid(this);
		spawnProtectionArea.recreateSpriteRenderers();
	}
	#endregion
	#region getservices and queries
	public IList<EnvironmentEntity> getEnvEntities(){return _environmentEntities;}
	public IList<Trap> getAllTraps()								{return traps;}
	public IList<DeadCharacter> getDeadCharacters()	{return deadCharacters;}
	public BattleManager getAttackManager(){return attackManager;}
	/// <summary>
	/// The spawner does its work in its constructor; the instance is not kept.
	/// </summary>
	public void generateEnvEntities(int num){new EnvironmentSpawner(this,num);}
	public SpawnProtectionArea getSpawnProcArea()	{return spawnProtectionArea;}
	public IList<Spell> getSpells()									{return spells;}
	public IList<Projectile> getProjectiles()				{return _projectiles;}
	
	
	/// <summary>
	/// Writes in a fixed order: count then state of non-spawning attacker units, the same for
	/// defender units, every defense building with no count in front, then the projectile count and
	/// the non-impacted projectiles. Reads go through the singleton instance, not this. AssertState
	/// must check in the same order.
	/// </summary>
	public void SaveState(TMemoryStream memStream)
	{
		int	count= 0;
		IList<Unit> units= SingletonMono<BattleMap>.Instance.getAttackerTeam().getUnits();
		for(int a= 0; a <units.Count;++a)
		{
			if(!units[a].isSpawning())count++;
		}
		memStream.WriteInt(count);
		for(int a= 0; a <units.Count;++a)
		{
			if(!units[a].isSpawning())units[a].SaveState(memStream);
		}
		units= SingletonMono<BattleMap>.Instance.getDefenderTeam().getUnits();
		count = 0;
		for(int a= 0; a <units.Count;++a)
			{
				if(!units[a].isSpawning())count++;
			}
			memStream.WriteInt(count);
			for(int a= 0; a <units.Count;++a)
			{
				if(!units[a].isSpawning())
				{
					units[a].SaveState(memStream);
					count++;
				}
			}
		IList<DefenseBuilding> buildings= SingletonMono<BattleMap>.Instance.getDefenderTeam().getDefBuildings();
		if(buildings != null)
		for(int a= 0; a <buildings.Count;++a)
		{
			buildings[a].SaveState(memStream);
		}
		IList<Projectile> pros= SingletonMono<BattleMap>.Instance.getProjectiles();
		memStream.WriteInt(pros.Count);
			for(int a= 0; a < pros.Count;++a)	
			{
				if(!pros[a].bImpacted){pros[a].SaveState(memStream);}
			}
	}
	
	/// <summary>
	/// Always throws NotSupportedException; this state is only written and compared, never
	/// restored.
	/// </summary>
	public void RestoreState(TMemoryStream memStream)
	{
		throw new NotSupportedException();
	}
	
	/// <summary>
	/// Walks the same order as SaveState, logging each count under its label into the replay's
	/// shared buffer and asserting each non-spawning unit, each defense building and each
	/// non-impacted projectile.
	/// </summary>
	public void AssertState(TMemoryStream memStream)
	{
		IList<Unit> units= SingletonMono<BattleMap>.Instance.getAttackerTeam().getUnits();
		int	count= 0;
		for(int a= 0; a <units.Count;++a)
		{
			if(!units[a].isSpawning())count++;
		}
		memStream.LogAssertValue(count,"MediaReplay::AttackUnits.Count" ,GarnoVik.Replay.MediaReplay.sb); 
		for(int a= 0; a <units.Count;++a)
		{
			if(!units[a].isSpawning())
			{
				units[a].AssertState(memStream);
				count++;
			}
		}
		units= SingletonMono<BattleMap>.Instance.getDefenderTeam().getUnits();
		count = 0;
		for(int a= 0; a <units.Count;++a)
		{
			if(!units[a].isSpawning())count++;
		}
		memStream.LogAssertValue(count,"MediaReplay::DefUnits.Count",GarnoVik.Replay.MediaReplay.sb);
		for(int a= 0; a <units.Count;++a)
		{
			if(!units[a].isSpawning())
			{
				units[a].AssertState(memStream);
				count++;
			}
		}
		
		
		IList<DefenseBuilding> buildings= SingletonMono<BattleMap>.Instance.getDefenderTeam().getDefBuildings();
		if(buildings != null)
			for(int a= 0; a <buildings.Count;++a)	
		{
			buildings[a].AssertState(memStream);
		}
		IList<Projectile> pros= SingletonMono<BattleMap>.Instance.getProjectiles();
			memStream.LogAssertValue(pros.Count,"MediaReplay::projectiles.Count" ,GarnoVik.Replay.MediaReplay.sb);
			for(int a= 0; a < pros.Count;++a)	
			{
				if(!pros[a].bImpacted){pros[a].AssertState(memStream);}
			}
	}
	#endregion

	public BattleMapRefresh getBattleMapRefresh() {return battleMapRefresh;}

	public SquareSpawnProtectionAreaFactory getSPAFactory() {return SPAfactory;}
	
	/// <summary>
	/// Disposes the refresh helper and both teams when Unity destroys the component.
	/// </summary>
	void OnDestroy()
	{
		battleMapRefresh.dispose();
		attackerTeam.dispose();
		defenderTeam.dispose();
	}

	/// <summary>
	/// Returns the blackboard created in Awake.
	/// </summary>
	public SpellBlackBoard getSpellBlackBoard()
{
	return spellBlackBoard;
}
}
