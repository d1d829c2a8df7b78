using UnityEngine;

/// <summary>
/// The top goal of a unit. Arbitration keeps one subgoal fitting the situation. In battle: attack
/// the target when it is in reach, else move close to it; with no target an attacker picks a
/// building, a defender of a house walks back to its slot and hands itself to the house. Out of
/// battle a unit walks to the building it belongs to and then stands idle.
/// </summary>
public class GoalThink : GoalComposite
{
	private const float IDLE_SECONDS = 1f;

	private bool homeChosen;
	private Point homeCell;

	public GoalThink(Unit owner) : base(owner, GoalType.goal_think)
	{
	}

	public bool isBrainActive()
	{
		return !owner.isDead() && !owner.isDisabled() && !owner.isSpawning();
	}

	public override void activate()
	{
		status = GoalResults.active;
		arbitrate();
	}

	public override GoalResults process()
	{
		activateIfInactive();
		GoalResults result = processSubgoals();
		if (result == GoalResults.completed || result == GoalResults.failed)
		{
			status = GoalResults.inactive;
		}
		return status;
	}

	private UnitTargetingSystem targSys()
	{
		return (UnitTargetingSystem)owner.getTargetSys();
	}

	public void arbitrate()
	{
		if (!SingletonMono<SceneManager>.Instance.isAttackOrReplay())
		{
			arbitrateAtHome();
			return;
		}
		UnitTargetingSystem ts = targSys();
		SensorMemory memory = owner.getSensorMem();
		if (owner.getTeamAction() == TeamAction.attack && !memory.isActive() && !owner.isReviving() && !owner.isGettingPossessed())
		{
			memory.setActive(true);
			ts.setActive(true);
		}
		BattleMapGameEntity target = ts.getTarget();
		if (target != null && (target.isDead() || target.isDisabled() || !target.isTargetable(false)))
		{
			ts.clearTarget();
			target = null;
		}
		if (target == null)
		{
			ts.update();
			target = ts.getTarget();
		}
		if (target != null)
		{
			homeChosen = false;
			if (owner.isAttacking() || ts.isTargetAttackable())
			{
				if (!(getFrontSubgoal() is GoalAttackTarget))
				{
					removeAllSubgoals();
					addGoalAttackTarget();
				}
			}
			else
			{
				GoalMoveCloseToTarget move = getFrontSubgoal() as GoalMoveCloseToTarget;
				if (move == null || move.getTarget() != target)
				{
					removeAllSubgoals();
					move = PoolSystem.GMoveCloseToTargetPool.newObject();
					move.init(owner, target);
					addSubgoal(move);
				}
			}
			return;
		}
		HouseBuilding house = owner.getBuildingAssociated() as HouseBuilding;
		if (house != null && !house.isDisabled())
		{
			goToHouse(house);
			return;
		}
		idle();
	}

	private void arbitrateAtHome()
	{
		Building building = owner.getBuildingAssociated();
		if (building == null || building.isDisabled())
		{
			idle();
			return;
		}
		HouseBuilding house = building as HouseBuilding;
		if (house != null)
		{
			goToHouse(house);
			return;
		}
		if (owner.isAtBuilding())
		{
			idle();
			return;
		}
		if (!homeChosen)
		{
			EntityLocalArea area = EntityLocalArea.create(building);
			homeCell = TileUtils.getRandEmptyCell(owner.battleMap.map.navGrid, area.lowerLeft, area.topRight);
			homeChosen = true;
		}
		if (owner.cell == homeCell)
		{
			homeChosen = false;
			MessageDispatcher.Instance.DispatchMsg(0, owner.getID(), building.getID(), MessageType.Msg_UnitArrivedAtBuilding, owner);
			MessageDispatcher.Instance.DispatchMsg(0, owner.getID(), owner.getID(), MessageType.Msg_UnitArrivedAtArmyCamp, null);
			idle();
			return;
		}
		walkTo(homeCell);
	}

	/// <summary>
	/// On its slot the unit is handed back to the house, which takes control of it.
	/// </summary>
	private void goToHouse(HouseBuilding house)
	{
		Point slot = house.getMyCell(owner.getID());
		if (owner.cell == slot)
		{
			removeAllSubgoals();
			owner.getSteering().moveToOff();
			owner.becomeStatic(true);
			house.unitArrived(owner);
			owner.houseBuildingWillTakeControl();
			return;
		}
		walkTo(slot);
	}

	private void walkTo(Point cell)
	{
		Vector2 dest = GridExtensions.gridSpaceToWorldSpace(cell, Constants.BATTLE_MAP_GRID_SPACE);
		if (getFrontSubgoal() is GoalTraverseEdge && owner.getSteering().isMoving())
		{
			return;
		}
		removeAllSubgoals();
		GoalTraverseEdge walk = new GoalTraverseEdge(owner);
		walk.init(owner, new PathEdge(owner.getPos(), dest), true);
		addSubgoal(walk);
	}

	private void idle()
	{
		if (!(getFrontSubgoal() is GoalWait))
		{
			removeAllSubgoals();
			GoalWait wait = PoolSystem.GoalWaitPool.newObject();
			wait.init(owner, IDLE_SECONDS);
			addSubgoal(wait);
		}
	}

	public void addGoalAttackTarget()
	{
		GoalAttackTarget attack = PoolSystem.GAttackTargetPool.newObject();
		attack.init(owner);
		addSubgoal(attack);
	}

	/// <summary>
	/// A hit from a unit may turn the owner on it (the unit's own handler then fights back); a moved
	/// camp sends the owner walking to it again.
	/// </summary>
	public override bool handleMessage(Telegram msg)
	{
		switch (msg.msg)
		{
			case MessageType.Msg_IAttackYou:
				targSys().entityDetected((BattleMapGameEntity)msg.extraInfo);
				return false;
			case MessageType.Msg_EntityMoved:
				owner.setArrivedAtBuilding(false);
				homeChosen = false;
				removeAllSubgoals();
				return true;
			case MessageType.Msg_UnReachableEntityListUpdated:
				return true;
		}
		return base.handleMessage(msg);
	}
}
