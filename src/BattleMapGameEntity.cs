using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Everything that stands on the battle map: units, buildings, traps, spells, projectiles,
/// remains. Holds the cell footprint, the state and sub-states, the hit points and the team, and
/// raises the static battle events that the battle modes and quests listen to.
/// </summary>
public class BattleMapGameEntity : BaseGameEntity
{
	public enum Status
	{
		alive,
		attack,
		controlledByDefArmy,
		dead,
		disabled,
		gettingPossesed,
		jump,
		posessing,
		revive,
		sleep,
		spawn
	}

	/// <summary>
	/// Effects that can be active together with the state; the value is the bit in stateFlags and,
	/// for the timed ones, the unit's telegram slot.
	/// </summary>
	public enum SubState
	{
		transform,
		rage,
		poison,
		revive,
		heal,
		gettingPossesed,
		slow,
		smoke,
		boosted
	}

	public delegate void StatusChanged(Status state);
	public delegate void BuildingEvent(Building building);
	public delegate void UnitEvent(Unit unit);
	public delegate void SpellEvent(Spell spell);
	public delegate void ResourceStolen(BuildingResource building, int stolen);

	public static event BuildingEvent BuildingSpawnEvent;
	public static event BuildingEvent BuildingDestroyedEvent;
	public static event BuildingEvent BuildingStateChangeEvent;
	public static event ResourceStolen ResourceStolenEvent;
	public static event SpellEvent SpellSpawnEvent;
	public static event UnitEvent UnitPreSpawnEvent;
	public static event UnitEvent UnitPostSpawnEvent;
	public static event UnitEvent UnitDiedEvent;

	public event StatusChanged OnStateChanged;

	public BattleMap battleMap;
	public BattleMapEntityController battleMapEntityController;
	public Team team;
	public HPBar hpBar;

	public Point cell;
	public Point centerCell;
	public Vector2 center;
	public int width;
	public int height;
	public int cellsCollW;
	public int cellsCollH;
	public float boundingRadius;

	public int hitPoints;
	protected int hitPointsMax;
	public int stateFlags;

	public bool triggerAsDefender;
	public bool triggerAsBuilding;

	private Status _state = Status.disabled;
	public Status state
	{
		get { return _state; }
		set
		{
			_state = value;
			if (OnStateChanged != null)
			{
				OnStateChanged(value);
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		battleMapEntityController = GetComponent<BattleMapEntityController>();
	}

	public void init(int id, BattleMap world)
	{
		init(id);
		battleMap = world;
		stateFlags = 0;
		hitPointsMax = 0;
	}

	/// <summary>
	/// cellsCollW x cellsCollH is the blocking (collision) part of the width x height footprint.
	/// </summary>
	public void setBounds(int cellsCollW, int cellsCollH, int width, int height)
	{
		this.cellsCollW = cellsCollW;
		this.cellsCollH = cellsCollH;
		this.width = width;
		this.height = height;
	}

	public void initTriggers(bool isDefender, bool isBuilding)
	{
		triggerAsDefender = isDefender;
		triggerAsBuilding = isBuilding;
	}

	#region cells and position
	public virtual void setCell(Point cell)
	{
		this.cell = cell;
		centerCell = cell + new Point(width / 2, height / 2);
	}

	public void setCell(int x, int y)
	{
		setCell(new Point(x, y));
	}

	public Point getCell()
	{
		return cell;
	}

	public void updatePosFromCell(GridSpace gridSpace)
	{
		setPos(GridExtensions.gridSpaceToWorldSpace(cell, gridSpace));
	}

	public void updateCellFromPos(GridSpace gridSpace)
	{
		cell = GridExtensions.worldSpaceToGridSpace(position, gridSpace);
	}

	/// <summary>
	/// The center is the middle cell of the width x height footprint.
	/// </summary>
	public void updateCenter()
	{
		centerCell = cell + new Point(width / 2, height / 2);
		center = GridExtensions.gridSpaceToWorldSpace(centerCell, Constants.BATTLE_MAP_GRID_SPACE);
	}

	public virtual Vector2 getCenter()
	{
		return position;
	}

	public virtual Point getBlockingCenterCell()
	{
		return centerCell;
	}

	public int getWidth()
	{
		return width;
	}

	public int getHeight()
	{
		return height;
	}

	public float getBoundingRadius()
	{
		return boundingRadius;
	}
	#endregion

	#region systems
	public BattleMapEntityController getController()
	{
		return battleMapEntityController;
	}

	public IListener getListenersInterface()
	{
		return battleMapEntityController.getListeners();
	}

	public virtual TargetingSystem getTargetSys()
	{
		return null;
	}

	public virtual WeaponSystem getWeaponSys()
	{
		return null;
	}

	public virtual SensorMemory getSensorMem()
	{
		return null;
	}

	public virtual AnimatorSystem getAnimSys()
	{
		return null;
	}

	public virtual ICommonModel getCommonModel()
	{
		return null;
	}

	public virtual ICommonEffectModel getCommonEffectModel()
	{
		return null;
	}

	public virtual void resetRegulators()
	{
	}

	public virtual void entityLevelUp()
	{
	}

	public void setHPBar(HPBar hpBar)
	{
		this.hpBar = hpBar;
	}

	/// <summary>
	/// Shows or hides the named child decoration ("selection", "undetectable"...).
	/// </summary>
	public void setCustomization(string name, bool active)
	{
		Transform custom = transform.Search(name);
		if (custom != null)
		{
			custom.gameObject.SetActive(active);
		}
	}
	#endregion

	#region team
	public Team getTeam()
	{
		return team;
	}

	public TeamAction getTeamAction()
	{
		return team.action;
	}

	public bool isMyID(int id)
	{
		return this.id == id;
	}
	#endregion

	#region hit points
	public void setHitPoints(int hitPoints)
	{
		this.hitPoints = hitPoints;
		if (hitPoints > hitPointsMax)
		{
			hitPointsMax = hitPoints;
		}
	}

	/// <summary>
	/// The highest hit points the entity had count as its maximum, for healing and the HP bar.
	/// </summary>
	protected virtual void takeHitPoints(int val)
	{
		hitPointsMax = Mathf.Max(hitPointsMax, hitPoints);
		hitPoints -= val;
		updateHPBar();
	}

	protected virtual void addHitPoints(int val)
	{
		hitPointsMax = Mathf.Max(hitPointsMax, hitPoints);
		hitPoints = Mathf.Min(hitPoints + val, hitPointsMax);
		updateHPBar();
	}

	private void updateHPBar()
	{
		if (hpBar != null && hitPointsMax > 0)
		{
			hpBar.setValue(hitPoints * 100 / hitPointsMax);
			hpBar.show();
		}
	}

	public virtual void restoreHealthToMaximum()
	{
		hitPoints = hitPointsMax;
	}

	#endregion

	#region states
	public bool isAlive() { return state == Status.alive; }
	public bool isAttacking() { return state == Status.attack; }
	public bool isDead() { return state == Status.dead; }
	public bool isDisabled() { return state == Status.disabled; }
	public bool isGettingPossessed() { return state == Status.gettingPossesed; }
	public bool isJumping() { return state == Status.jump; }
	public bool isPossing() { return state == Status.posessing; }
	public bool isReviving() { return state == Status.revive; }
	public bool isSleeping() { return state == Status.sleep; }
	public bool isSpawning() { return state == Status.spawn; }
	public bool isControlledByDefArmyState() { return state == Status.controlledByDefArmy; }

	public void setAlive() { state = Status.alive; }
	public void setAttacking() { state = Status.attack; }
	public void setDead() { state = Status.dead; }
	public void setDisabled() { state = Status.disabled; }
	public void setGettingPossesed() { state = Status.gettingPossesed; }
	public void setPossing() { state = Status.posessing; }
	public void setRevive() { state = Status.revive; }
	public void setSleep() { state = Status.sleep; }
	public void setControlledByDefArmy() { state = Status.controlledByDefArmy; }

	public bool isSubStateActive(SubState subState)
	{
		return (stateFlags & (1 << (int)subState)) != 0;
	}

	public void setSubStateActive(bool active, SubState subState)
	{
		if (active)
		{
			stateFlags |= 1 << (int)subState;
		}
		else
		{
			stateFlags &= ~(1 << (int)subState);
		}
	}

	public virtual bool isTargetable(bool detectSmokeUnits)
	{
		return !isDead() && !isDisabled() && !isSpawning();
	}

	/// <summary>
	/// A building is reached through its blocking part, which sits centred in its footprint.
	/// </summary>
	public bool isBuildingAttackable(CombatRangeBehavior combatRange, BattleMapGameEntity attacker)
	{
		int bx = cell.x + width / 2 - cellsCollW / 2;
		int by = cell.y + height / 2 - cellsCollH / 2;
		return combatRange.isTargetAttackable(attacker.cell.x, attacker.cell.y, attacker.cellsCollW, attacker.cellsCollH, bx, by, cellsCollW, cellsCollH);
	}
	#endregion

	#region life cycle
	public virtual void render()
	{
	}

	public virtual void onGUI()
	{
	}

	/// <summary>
	/// Stops the entity for reuse: no more scheduled updates, no state listeners.
	/// </summary>
	public virtual void finalize()
	{
		unschedule();
		OnStateChanged = null;
	}

	/// <summary>
	/// Takes the entity out of the game; the controller gives back its builder and stops its timer.
	/// The game object itself is destroyed or pooled by the owner.
	/// </summary>
	public virtual void destroy()
	{
		unschedule();
		if (battleMapEntityController != null)
		{
			battleMapEntityController.dispose();
		}
	}
	#endregion

	#region events
	public static void resetListeners()
	{
		BuildingSpawnEvent = null;
		BuildingDestroyedEvent = null;
		BuildingStateChangeEvent = null;
		ResourceStolenEvent = null;
		SpellSpawnEvent = null;
		UnitPreSpawnEvent = null;
		UnitPostSpawnEvent = null;
		UnitDiedEvent = null;
	}

	/// <summary>
	/// What stands on the village ground: buildings, traps and environment entities.
	/// </summary>
	public static IList<BattleMapGameEntity> getAllEntities()
	{
		BattleMap map = SingletonMono<BattleMap>.Instance;
		List<BattleMapGameEntity> all = new List<BattleMapGameEntity>();
		foreach (Building b in map.getDefenderTeam().getBuildings()) all.Add(b);
		foreach (Trap t in map.getAllTraps()) all.Add(t);
		foreach (EnvironmentEntity e in map.getEnvEntities()) all.Add(e);
		return all;
	}

	public static void onBuildingSpawn(Building building)
	{
		if (BuildingSpawnEvent != null) BuildingSpawnEvent(building);
	}

	public static void onBuildingStateChange(Building building)
	{
		if (BuildingStateChangeEvent != null) BuildingStateChangeEvent(building);
	}

	/// <summary>
	/// Marks the hit building with the target cross.
	/// </summary>
	public static void onBuildingTakeHitPoints(Building building)
	{
		BuildingTargetCross.create(building);
	}

	public static void onBuildingDestroyed(Building building)
	{
		if (BuildingDestroyedEvent != null) BuildingDestroyedEvent(building);
	}

	public static void onResourceStolen(BuildingResource building, int stolen)
	{
		if (ResourceStolenEvent != null) ResourceStolenEvent(building, stolen);
	}

	public static void onSpellSpawn(Spell spell)
	{
		if (SpellSpawnEvent != null) SpellSpawnEvent(spell);
	}

	protected void onUnitPreSpawn(Unit unit)
	{
		unit.gameObject.SetActive(true);
		if (UnitPreSpawnEvent != null) UnitPreSpawnEvent(unit);
	}

	protected void onUnitPostSpawn(Unit unit)
	{
		if (UnitPostSpawnEvent != null) UnitPostSpawnEvent(unit);
	}

	protected void onUnitDied(Unit unit)
	{
		if (UnitDiedEvent != null) UnitDiedEvent(unit);
	}

	protected void onProjectileSpawn(Projectile projectile)
	{
		projectile.spRenderer.enabled = true;
	}

	/// <summary>
	/// The impacted projectile is hidden at once; the battle map frees it on its next update.
	/// </summary>
	protected void onProjectileDied(Projectile projectile)
	{
		projectile.spRenderer.enabled = false;
	}
	#endregion
}
