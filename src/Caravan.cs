/*
 * The caravan's life is driven by a few calls in order. init stores the slot, then one of the
 * three init variants sets the cart model and registers a TimePlanner for the model's lifetime;
 * setTimes followed by moveTo starts the drive, which Update animates until it raises
 * OnFinishMovement. When the planner completes, the caravan asks the main player's caravan manager
 * to remove its slot. destroy marks the caravan as being removed, raises OnDestroy, unregisters
 * the planner and destroys the GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cart waiting in one of the village's caravan slots with a chest, loot or a support army. It
/// drives into its slot, can be collected once there, and leaves when its lifetime runs out.
/// </summary>
public class Caravan : BaseGameEntity, TimePlanner.ITimePlannerComplete
{
	public delegate void CaravanEvent();
	public event CaravanEvent OnDestroy;
	public event CaravanEvent OnFinishMovement;
	public event CaravanEvent OnFinishCollect;

	public CartModel _model;

	private int slot;
	private TimePlanner timePlanner;
	/// <summary>
	/// Starts empty, so a caravan without resource loot reports 0 for every resource.
	/// </summary>
	private Dictionary<EResource, int> loots = new Dictionary<EResource, int>();
	private TID treasureTID = TID.TID_NONE;
	private int treasureLevel;
	private string playerName;
	private SquadRepresentation squadRepresentation;

	private Vector3 moveFromPos;
	private Vector3 moveToPos;
	private float timeMoving;
	private float timeDelay;
	private float elapsed;
	private bool moving;
	private bool beingRemoved;

	public void init(int slot, BattleMap battleMap, int id)
	{
		init(id);
		this.slot = slot;
	}

	public void initTreasureCaravan(CartModel model, TID chestTID, int chestLevel, double completeTime, int id)
	{
		setModel(model, completeTime, id);
		treasureTID = chestTID;
		treasureLevel = chestLevel;
	}

	public void initResourceCaravan(CartModel model, Dictionary<EResource, int> loot, double completeTime, int id)
	{
		setModel(model, completeTime, id);
		loots = new Dictionary<EResource, int>(loot);
	}

	public void initSupportArmyCaravan(CartModel model, UnitProfiles supportArmy, double completeTime, string playerName, int id)
	{
		setModel(model, completeTime, id);
		this.playerName = playerName;
		// The squad is parented to the cart and reset to local (0,0), so it rides along with the
		// cart.
		createSquadRepresentation(supportArmy, moveToPos, moveToPos + Vector3.right);
	}

	private void setModel(CartModel model, double completeTime, int id)
	{
		setID(id);
		_model = model;
		// The planner is keyed by the caravan id, and through this object it calls onTimeComplete
		// when the time runs out.
		timePlanner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(id, model.getLifeTimeSec(), completeTime, this);
		SpriteRenderer spriteR = GetComponentInChildren<SpriteRenderer>();
		if (spriteR != null)
		{
			spriteR.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(model.ExportName, model.ExportNameBase);
		}
	}

	public void createSquadRepresentation(UnitProfiles supportArmy, Vector2 from, Vector2 to)
	{
		squadRepresentation = SquadRepresentation.create(null, supportArmy, from, to);
		squadRepresentation.transform.SetParent(transform);
		squadRepresentation.transform.setLocalPosition(0, 0);
	}

	public void setTimes(float timeMoving, float timeDelay)
	{
		this.timeMoving = timeMoving;
		this.timeDelay = timeDelay;
	}

	/// <summary>
	/// Drives from one point to the other after the delay, over timeMoving seconds.
	/// </summary>
	public void moveTo(Vector3 from, Vector3 to)
	{
		moveFromPos = from;
		moveToPos = to;
		elapsed = 0f;
		moving = true;
		transform.position = from;
		// The entity's own position is kept equal to the transform so that game logic and
		// rendering agree.
		position = from;
	}

	void Update()
	{
		if (!moving) return;
		elapsed += Time.deltaTime;
		// With a delay of 1 and a drive time of 2: at 0.5 seconds t clamps to 0 and the cart waits
		// at the start, at 2 seconds it is halfway, and at 3 seconds it arrives, stops and fires
		// OnFinishMovement once.
		float t = Mathf.Clamp01((elapsed - timeDelay) / timeMoving);
		transform.position = Vector3.Lerp(moveFromPos, moveToPos, t);
		position = transform.position;
		if (t >= 1f)
		{
			moving = false;
			if (OnFinishMovement != null) OnFinishMovement();
		}
	}

	public void onTimeComplete()
	{
		if (!beingRemoved)
		{
			// Skipped once destroy has begun, so a timer completing during removal does not ask
			// the manager a second time.
			Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().removeCaravan(slot);
		}
	}

	public void destroy()
	{
		// Set before OnDestroy fires, so handlers and canClick already see the caravan as leaving.
		beingRemoved = true;
		if (OnDestroy != null) OnDestroy();
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(timePlanner);
		Object.Destroy(gameObject);
	}

	public bool canClick()
	{
		// A caravan can be clicked only once it is parked in its slot and not being removed.
		return !moving && !beingRemoved;
	}

	public bool isMoving()
	{
		return moving;
	}

	public bool isBeingRemoved()
	{
		return beingRemoved;
	}

	public bool isTreasureCaravan()
	{
		return _model.TID == TID.TID_CHEST_UNITS_KART || _model.TID == TID.TID_CHEST_BUILDING_KART;
	}

	/// <summary>
	/// A copy, so callers may collect while they walk it.
	/// </summary>
	public Dictionary<EResource, int> getLoots()
	{
		return new Dictionary<EResource, int>(loots);
	}

	public void setLoots(Dictionary<EResource, int> loot)
	{
		loots = new Dictionary<EResource, int>(loot);
	}

	public int getResourceLoot(EResource resource)
	{
		int amount;
		return loots.TryGetValue(resource, out amount) ? amount : 0;
	}

	public void collectResource(EResource resource, int amount)
	{
		// Subtracts from the stored amount: 100 gold less 30 leaves 70, and an absent resource
		// counts as 0, so collecting it goes negative.
		loots[resource] = getResourceLoot(resource) - amount;
	}

	public void collectFinished()
	{
		if (OnFinishCollect != null) OnFinishCollect();
	}

	public TID getTreasure() { return treasureTID; }
	public int getTreasureLevel() { return treasureLevel; }
	public string getPlayerName() { return playerName; }
	public SquadRepresentation getSquadRepresentation() { return squadRepresentation; }
	public TimePlanner getTimePlanner() { return timePlanner; }

	/// <summary>
	/// The caravan's slot in the caravan manager.
	/// </summary>
	public new int getPos()
	{
		return slot;
	}
}
