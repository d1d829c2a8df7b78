using System.Collections;
using UnityEngine;
using Warlanders.Networking;

/// <summary>
/// The village life of a building, trap or environment entity: placing (pre-creating), the timed
/// work a builder does on it (creating, upgrading, removing, repairing), selection and the
/// can-build state, each announced through the listeners.
/// </summary>
public class BattleMapEntityController : MonoBehaviour
{
	private BattleMapGameEntity entity;
	private BuildingControllerListeners listeners;
	private BarHelper barHelper;
	private RangeController attackRange;

	private bool preCreating;
	private bool creating;
	private bool upgrading;
	private bool removing;
	private bool repairing;
	private bool selected;
	private bool canBuildHere = true;

	/// <summary>
	/// An entity made while the player is placing a new building starts pre-creating: it is on the
	/// map but not built or paid for until beginUpgrade.
	/// </summary>
	public void init(BattleMapGameEntity entity)
	{
		this.entity = entity;
		listeners = new BuildingControllerListeners(this);
		barHelper = null;
		creating = upgrading = removing = repairing = selected = false;
		canBuildHere = true;
		TouchController touch = SingletonMono<TouchController>.Instance;
		preCreating = touch != null && touch.getState() == TouchController.TouchState.CREATING_BUILDING;
	}

	public void update(float dt)
	{
		if (barHelper != null)
		{
			barHelper.update(dt);
		}
	}

	#region getters
	public BuildingControllerListeners getListeners()
	{
		return listeners;
	}

	public BattleMapGameEntity getBattleMapGameEntity()
	{
		return entity;
	}

	public BarHelper getBarHelper()
	{
		return barHelper;
	}

	public RangeController getAttackRangeRef()
	{
		return attackRange;
	}

	public void setAttackRangeRef(RangeController range)
	{
		attackRange = range;
	}

	public bool isPreCreating() { return preCreating; }
	/// <summary>True during the construction of a new building, which is also an upgrade.</summary>
	public bool isCreating() { return creating; }
	public bool isUpgrading() { return upgrading; }
	public bool isRemoving() { return removing; }
	public bool isRepairing() { return repairing; }
	public bool isSelected() { return selected; }
	public bool canBuild() { return canBuildHere; }

	public int getRemainingTime()
	{
		return barHelper == null ? 0 : Mathf.CeilToInt(barHelper.getRemainingTime());
	}

	public int getCostToFinishNow()
	{
		return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForTime(getRemainingTime());
	}
	#endregion

	#region selection and placing
	/// <summary>
	/// Returns false when a selected listener refuses the selection. A time above zero runs the
	/// listeners that many seconds later.
	/// </summary>
	public bool setSelected(bool selected, float time = 0f)
	{
		this.selected = selected;
		if (time > 0f)
		{
			StartCoroutine(runSelectedListenersLater(time));
			return true;
		}
		return listeners.executeSelectedListeners(selected);
	}

	private IEnumerator runSelectedListenersLater(float time)
	{
		yield return new WaitForSeconds(time);
		listeners.executeSelectedListeners(selected);
	}

	public void setCanBuild(bool canBuild, float time = 0f)
	{
		canBuildHere = canBuild;
		if (time > 0f)
		{
			StartCoroutine(runCanBuildListenersLater(time));
			return;
		}
		listeners.executeCanBuildListeners(canBuild);
	}

	private IEnumerator runCanBuildListenersLater(float time)
	{
		yield return new WaitForSeconds(time);
		listeners.executeCanBuildListeners(canBuildHere);
	}
	#endregion

	#region builder work
	/// <summary>
	/// Pays the creation or upgrade cost (buildings from an item are free and need no builder),
	/// takes a builder and starts the timer to the next level.
	/// </summary>
	public void beginUpgrade(bool creating, bool sendCommand = true)
	{
		ICommonModel model = entity.getCommonModel();
		Building building = entity as Building;
		bool fromItem = building != null && building.isFromItem();
		int cost = fromItem ? 0 : creating ? model.getCost() : model.getUpgradeCost();
		if (!fromItem)
		{
			pay(model.getResourceCost(), cost);
			pay(model.getResourceCost2(), creating ? model.getCost2() : model.getUpgradeCost2());
		}
		int level = creating ? model.getLevel() : model.getLevel() + 1;
		int totalSec = model.getTotalUpgradeInSec(level);
		preCreating = false;
		this.creating = creating;
		upgrading = true;
		if (!fromItem)
		{
			workers().occupy(entity);
		}
		double completeTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + totalSec;
		barHelper = new BarHelper(onWorkFinished, completeTime, totalSec);
		barHelper.setCreating(creating);
		if (sendCommand)
		{
			Client.sendCmd(entity is Trap ? CMD.UpgradeTrap : CMD.UpgradeBuilding, entity, withCost(model.getResourceCost(), cost, entity.getID().ToString(),
				((int)model.getTID()).ToString(), level.ToString(), entity.cell.x.ToString(), entity.cell.y.ToString(), seconds(completeTime)));
		}
		listeners.executeStartUpgradeListener();
		notifyBuildingStateChange();
		if (totalSec <= 0)
		{
			onWorkFinished();
		}
		else
		{
			showWorkBar(true);
		}
	}

	public void beginRemove()
	{
		ICommonModel model = entity.getCommonModel();
		pay(model.getResourceCost(), model.getCost());
		int totalSec = model.getTotalUpgradeInSec();
		removing = true;
		workers().occupy(entity);
		double completeTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + totalSec;
		barHelper = new BarHelper(onWorkFinished, completeTime, totalSec);
		Client.sendCmd(CMD.ClearObstacle, entity, withCost(model.getResourceCost(), model.getCost(), entity.getID().ToString(), seconds(completeTime)));
		listeners.executeStartRemoveListener();
		if (totalSec <= 0)
		{
			onWorkFinished();
		}
		else
		{
			showWorkBar(true);
		}
	}

	/// <summary>
	/// Repairs are paid in the resource of the building's first level.
	/// </summary>
	public void beginRepair()
	{
		BuildingModel model = (BuildingModel)entity.getCommonModel();
		pay(model.getBMFirstLevel().getResourceCost(), model.RepairCost);
		int totalSec = BaseModel<GlobalsModel>.FindByName("TOWN_HALL_REPAIR_TIME_SEC", 1).NumberValue;
		repairing = true;
		workers().occupy(entity);
		double completeTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + totalSec;
		barHelper = new BarHelper(onWorkFinished, completeTime, totalSec);
		Client.sendCmd(CMD.RepairTownHall, entity, withCost(model.getBMFirstLevel().getResourceCost(), model.RepairCost, entity.getID().ToString(), seconds(completeTime),
			BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES", 1).NumberValue.ToString()));
		listeners.executeStartRepairListener();
		if (totalSec <= 0)
		{
			onWorkFinished();
		}
		else
		{
			showWorkBar(true);
		}
	}

	/// <summary>
	/// Resumes a saved upgrade (or construction) that completes at completeTime (server seconds).
	/// </summary>
	public void continueToUpgrade(double completeTime, bool creating)
	{
		ICommonModel model = entity.getCommonModel();
		int totalSec = model.getTotalUpgradeInSec(creating ? model.getLevel() : model.getLevel() + 1);
		preCreating = false;
		this.creating = creating;
		upgrading = true;
		workers().occupy(entity);
		barHelper = new BarHelper(onWorkFinished, completeTime, totalSec);
		barHelper.setCreating(creating);
		listeners.executeStartUpgradeListener();
		showWorkBar(true);
	}

	public void continueToRemove(double completeTime)
	{
		removing = true;
		workers().occupy(entity);
		barHelper = new BarHelper(onWorkFinished, completeTime, entity.getCommonModel().getTotalUpgradeInSec());
		listeners.executeStartRemoveListener();
		showWorkBar(true);
	}

	public void continueToRepair(double completeTime)
	{
		repairing = true;
		workers().occupy(entity);
		barHelper = new BarHelper(onWorkFinished, completeTime, BaseModel<GlobalsModel>.FindByName("TOWN_HALL_REPAIR_TIME_SEC", 1).NumberValue);
		listeners.executeStartRepairListener();
		showWorkBar(true);
	}

	public void finishLoadFromServer()
	{
		preCreating = false;
		listeners.executeFinishLoadListener(true);
	}

	/// <summary>
	/// Ends the current work at once; the gems were already spent by the caller.
	/// </summary>
	public void finishNow()
	{
		CMD cmd;
		if (removing)
		{
			cmd = CMD.FinishNowClearing;
		}
		else if (repairing)
		{
			cmd = CMD.FinishNowRepair;
		}
		else if (upgrading)
		{
			cmd = entity is Trap ? CMD.FinishNowTrap : CMD.FinishNowBuilding;
		}
		else
		{
			return;
		}
		Client.sendCmd(cmd, entity, entity.getID().ToString(), getCostToFinishNow().ToString());
		barHelper.finishNow();
		onWorkFinished();
	}

	/// <summary>
	/// setUpgrading(false) completes a running upgrade (the upgrade-finished telegram ends here).
	/// </summary>
	public void setUpgrading(bool upgrading)
	{
		if (upgrading)
		{
			this.upgrading = true;
		}
		else if (this.upgrading)
		{
			finishUpgrade();
		}
	}

	private void onWorkFinished()
	{
		if (removing)
		{
			finishRemove();
		}
		else if (repairing)
		{
			finishRepair();
		}
		else if (upgrading)
		{
			finishUpgrade();
		}
	}

	/// <summary>
	/// A finished upgrade raises the level; a finished construction keeps the level it was built
	/// at. Either grants the construction experience of the level reached.
	/// </summary>
	private void finishUpgrade()
	{
		showWorkBar(false);
		bool wasCreating = creating;
		upgrading = false;
		creating = false;
		barHelper = null;
		workers().release(entity);
		if (!wasCreating)
		{
			entity.entityLevelUp();
		}
		Building building = entity as Building;
		if (building != null)
		{
			building.setHitPoints(building.buildingModel.Hitpoints);
		}
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		int xp = entity.getCommonModel().getConstructionXP();
		if (xp != 0)
		{
			player.getResourceM().modifyCurrentValue(EResource.EXPERIENCE, xp, entity);
		}
		listeners.executeFinishUpgradeListener(true);
		player.getTriggerSys().trigger((int)PelriTor.Framework.TriggerSys.TAction.ach_upgrade, string.Empty, -1, -1);
		notifyBuildingStateChange();
	}

	private void finishRemove()
	{
		showWorkBar(false);
		removing = false;
		barHelper = null;
		workers().release(entity);
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		int xp = entity.getCommonModel().getConstructionXP();
		if (xp != 0)
		{
			player.getResourceM().modifyCurrentValue(EResource.EXPERIENCE, xp, entity);
		}
		listeners.executeFinishRemoveListener();
		player.getTriggerSys().trigger((int)PelriTor.Framework.TriggerSys.TAction.ach_remove, string.Empty, -1, -1);
		Singleton<BuildingManager>.Instance.destroyEntity(entity);
	}

	private void finishRepair()
	{
		showWorkBar(false);
		repairing = false;
		barHelper = null;
		workers().release(entity);
		((TownHall)entity).setCurrentLifes(BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES", 1).NumberValue);
		listeners.executeFinishRepairListener();
	}
	#endregion

	/// <summary>
	/// Removes the entity from the village: a pending placement is just dropped, anything else is
	/// taken off the map.
	/// </summary>
	public void destroy()
	{
		Singleton<BuildingManager>.Instance.destroyEntity(entity);
	}

	/// <summary>
	/// Called when the entity leaves the game: the builder is given back and the timer dropped.
	/// The listener lists stay usable (empty) for late removals.
	/// </summary>
	public void dispose()
	{
		if (upgrading || removing || repairing)
		{
			workers().release(entity);
		}
		upgrading = removing = repairing = creating = false;
		barHelper = null;
		listeners.dispose();
	}

	/// <summary>
	/// The server keeps the player's resources: a paid command ends with the resource's TID and the
	/// amount taken.
	/// </summary>
	private static string[] withCost(EResource resource, int cost, params string[] args)
	{
		if (cost <= 0)
		{
			return args;
		}
		string[] all = new string[args.Length + 2];
		args.CopyTo(all, 0);
		all[args.Length] = ((int)ResourceManager.EResourceToTID(resource)).ToString();
		all[args.Length + 1] = cost.ToString();
		return all;
	}

	private static string seconds(double serverSec)
	{
		return ((long)serverSec).ToString();
	}

	/// <summary>
	/// The shared bar over the entity (upgrade, remove or repair, as the work in progress) shows
	/// the time left while the village is on screen.
	/// </summary>
	private void showWorkBar(bool show)
	{
		GUIManager gui = SingletonMono<GUIManager>.Instance;
		if (gui == null || !SingletonMono<SceneManager>.Instance.isVillage())
		{
			return;
		}
		if (removing)
		{
			gui.showSharedRemoveBar(entity, show);
		}
		else if (repairing)
		{
			gui.showSharedRepairBar(entity, show);
		}
		else
		{
			gui.showSharedUpgradeBar(entity, show);
		}
	}

	private void pay(EResource resource, int cost)
	{
		if (cost > 0)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(resource, -cost, null);
		}
	}

	private void notifyBuildingStateChange()
	{
		Building building = entity as Building;
		if (building != null)
		{
			BattleMapGameEntity.onBuildingStateChange(building);
		}
	}

	private static WorkersManager workers()
	{
		return Singleton<BuildingManager>.Instance.getWorkersManager();
	}
}
