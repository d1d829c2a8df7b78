using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area effect on the battle map (a blast, a spell...). Each time it fires, OnTrigger runs for
/// every entity of the affected side and kind that touches one of its regions. AffectToTeam names
/// the side that casts it: Attacker triggers reach the defender's entities, Defender and
/// ALL_BUILDINGS triggers reach the attacker's. A trigger that is not shared reaches each entity
/// at most once.
/// The map runs the registered triggers each battle frame with update and, once
/// isToBeRemovedFromGame, calls removeFromGame.
/// </summary>
public class GameTrigger : MonoBehaviour
{
	public class TriggerProfile
	{
		public AffectToTeam affectTeam;
		public AffectToEntities affectEntities;
		public bool shared;
		public TID TID;
		public float targetPerSec;
		public float startDelay;
		public float durationActive;
		public Point entityLowerLeft;
		public int entityWidth = 1;
		public int entityHeight = 1;
		public int tileRange;
		public GameTriggerRegion.Shape shape;
		public Vector2 dir;
		public float angleD;

		public TriggerProfile()
		{
		}

		/// <summary>
		/// A circle of tileRange around one cell.
		/// </summary>
		public TriggerProfile(AffectToTeam affectTeam, AffectToEntities affectEntities, bool shared, TID TID, float targetPerSec, float startDelay, float durationActive, int tileRange, Point centerCell)
		{
			this.affectTeam = affectTeam;
			this.affectEntities = affectEntities;
			this.shared = shared;
			this.TID = TID;
			this.targetPerSec = targetPerSec;
			this.startDelay = startDelay;
			this.durationActive = durationActive;
			this.tileRange = tileRange;
			entityLowerLeft = centerCell;
			shape = GameTriggerRegion.Shape.Circular;
		}
	}

	public delegate void TriggerEntity(BattleMapGameEntity entity);

	public event TriggerEntity OnTrigger;
	public event System.Action OnRemoveTrigger;

	protected BattleMap world;
	protected AffectToTeam affectTeam;
	protected AffectToEntities affectEntities;
	protected bool shared;
	protected TID tid;
	protected bool toBeRemoved;
	private readonly List<GameTriggerRegion> regions = new List<GameTriggerRegion>(1);
	private readonly HashSet<int> reached = new HashSet<int>();

	protected void setup(BattleMap world, AffectToTeam affectTeam, AffectToEntities affectEntities, bool shared, TID tid)
	{
		this.world = world;
		this.affectTeam = affectTeam;
		this.affectEntities = affectEntities;
		this.shared = shared;
		this.tid = tid;
		toBeRemoved = false;
		regions.Clear();
		reached.Clear();
	}

	public void addCircularTileRegion(Point lowerLeft, int width, int height, int tileRange)
	{
		regions.Add(new GameTriggerRegionTileCircle(lowerLeft, width, height, tileRange));
	}

	public void addRectTileRegion(Point lowerLeft, int width, int height, int tileRange)
	{
		regions.Add(new GameTriggerRegion(GameTriggerRegion.Shape.Rect, lowerLeft, width, height, tileRange));
	}

	public void addConeTileRegion(Point lowerLeft, int width, int height, int tileRange, Vector2 dir, float angleD)
	{
		regions.Add(new GameTriggerRegion(GameTriggerRegion.Shape.Cone, lowerLeft, width, height, tileRange, dir, angleD));
	}

	public bool isTouchingGameTrigger(Point cell, int width, int height)
	{
		for (int i = 0; i < regions.Count; i++)
		{
			if (regions[i].isTouching(cell, width, height))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Dead units are never reached; their remains are, by ALL triggers.
	/// </summary>
	public bool isValidTriggerForEntity(BattleMapGameEntity entity)
	{
		if (entity.isDisabled() || entity.isSpawning() || (entity.isDead() && !(entity is DeadCharacter)))
		{
			return false;
		}
		bool defenderSide = affectTeam == AffectToTeam.Attacker;
		if (entity.triggerAsDefender != defenderSide)
		{
			return false;
		}
		switch (affectEntities)
		{
			case AffectToEntities.Unit:
				return entity is Unit;
			case AffectToEntities.UnitAndBuilding:
				return entity is Unit || entity.triggerAsBuilding;
			default:
				return true;
		}
	}

	/// <summary>
	/// Called by the map each battle frame with the entities that triggers can reach.
	/// </summary>
	public virtual void update(float dt, IList<Unit> defenderUnits, IList<Building> defenderBuildings, IList<Unit> attackerUnits, IList<DeadCharacter> deadCharacters)
	{
		if (toBeRemoved)
		{
			return;
		}
		fire(defenderUnits, defenderBuildings, attackerUnits, deadCharacters);
		setToBeRemovedFromGame();
	}

	protected void fire(IList<Unit> defenderUnits, IList<Building> defenderBuildings, IList<Unit> attackerUnits, IList<DeadCharacter> deadCharacters)
	{
		if (affectTeam == AffectToTeam.Attacker)
		{
			fireOn(defenderUnits);
			fireOn(defenderBuildings);
		}
		else
		{
			fireOn(attackerUnits);
		}
		fireOn(deadCharacters);
	}

	private void fireOn<T>(IList<T> entities) where T : BattleMapGameEntity
	{
		for (int i = entities.Count - 1; i >= 0 && !toBeRemoved; i--)
		{
			if (i >= entities.Count)
			{
				continue;
			}
			T entity = entities[i];
			if (isValidTriggerForEntity(entity) && isTouchingGameTrigger(entity.cell, entity.cellsCollW, entity.cellsCollH)
				&& (shared || reached.Add(entity.getID())))
			{
				if (OnTrigger != null) OnTrigger(entity);
			}
		}
	}

	public void setToBeRemovedFromGame()
	{
		toBeRemoved = true;
	}

	public bool isToBeRemovedFromGame()
	{
		return toBeRemoved;
	}

	public void removeFromGame()
	{
		if (OnRemoveTrigger != null) OnRemoveTrigger();
		OnTrigger = null;
		OnRemoveTrigger = null;
		Destroy(gameObject);
	}
}
