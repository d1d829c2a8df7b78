/*
 * Chooses and keeps a unit's target, using the unit's sensor memory and registering with the
 * TargetingBBU scheduler. update picks, in order: a forced target that is still valid, the nearest
 * valid reachable unit, the nearest unit in view, the current target if still targetable, and
 * finally, for attackers, a building from chooseBuilding. entityDetected is the event path for a
 * newly sensed entity and may pull a unit off a building target. finalize unregisters from the
 * scheduler after the base cleanup.
 */
using System.Collections.Generic;

/// <summary>
/// A unit's target: the nearest enemy unit it sees, or, for attackers, the nearest enemy building of
/// the class it prefers (any other building when none is left, walls last).
/// </summary>
public class UnitTargetingSystem : TargetingSystem
{
	/// <summary>
	/// Outcome of entityDetected: whether the entity became the target and whether it replaced a
	/// building target.
	/// </summary>
	public enum DetectionResults
	{
		IGNORED,
		TARGET_SET,
		CHANGED_ATTACKING_BUILDING_TO_GO_TO_UNIT
	}

	private Unit unit;

	public UnitTargetingSystem(Unit owner) : base(owner)
	{
		unit = owner;
	}

	public void scheduleUpdate()
	{
		TargetingBBU.Instance.register(this);
	}

	private bool canTargetUnits()
	{
		// Only attackers whose model restricts them to buildings are barred from units; defenders
		// can always target units.
		return !unit.unitModel.AttackerOnlyTargetBuilding || unit.getTeamAction() != TeamAction.attack;
	}

	private UnitSensorMemory memory()
	{
		return (UnitSensorMemory)unit.getSensorMem();
	}

	public DetectionResults entityDetected(BattleMapGameEntity entity)
	{
		// Ignores the entity when targeting is inactive, the unit is building-only, the entity is
		// invalid or untargetable, or memory marks it unreachable.
		if (!active || !canTargetUnits() || !isValid(entity) || !entity.isTargetable(false) || memory().isEntityUnReachable(entity))
		{
			return DetectionResults.IGNORED;
		}
		if (!isValid(target))
		{
			setTarget(entity);
			return DetectionResults.TARGET_SET;
		}
		// A unit target is never swapped for another unit here; only an unforced building target
		// gives way.
		if (targetingABuilding && !forcedTarget)
		{
			setTarget(entity);
			return DetectionResults.CHANGED_ATTACKING_BUILDING_TO_GO_TO_UNIT;
		}
		return DetectionResults.IGNORED;
	}

	public override void update()
	{
		// A forced target holds until it becomes invalid, after which normal selection resumes.
		if (forcedTarget && isValid(target))
		{
			return;
		}
		BattleMapGameEntity best = null;
		if (active && canTargetUnits())
		{
			// Reachable entities win over ones that are only in view; distance decides only within
			// each list.
			best = nearest(memory().getReachables());
			if (best == null)
			{
				best = nearest(memory().getFieldOfView());
			}
		}
		// Keeps the previous target when no unit was found, so a building target is not chosen
		// again on every update.
		if (best == null && isValid(target) && target.isTargetable(false))
		{
			best = target;
		}
		if (best == null && unit.getTeamAction() == TeamAction.attack)
		{
			best = chooseBuilding();
		}
		// May pass null when nothing qualifies, for example a defender with nothing in sight.
		setTarget(best);
	}

	private BattleMapGameEntity nearest(IList<BattleMapGameEntity> entities)
	{
		BattleMapGameEntity best = null;
		int bestDist = int.MaxValue;
		for (int i = 0; i < entities.Count; i++)
		{
			BattleMapGameEntity e = entities[i];
			if (!isValid(e) || !e.isTargetable(false))
			{
				continue;
			}
			// Uses squared cell distance to avoid a square root; the strict comparison keeps the
			// earlier of two equally near entities.
			int d = unit.cell.distSq(e.cell);
			if (d < bestDist)
			{
				bestDist = d;
				best = e;
			}
		}
		return best;
	}

	private Building chooseBuilding()
	{
		IList<Building> buildings = unit.getTeam().getOpponent().getBuildings();
		if (buildings == null)
		{
			return null;
		}
		// With ANY_BUILDING no building counts as preferred, so every building falls into the
		// other or wall groups.
		TID preferred = TIDExtensions.buildingClassToTID(unit.unitModel.PreferedTargetBuildingClass);
		Building bestPreferred = null, bestOther = null, bestWall = null;
		int dPreferred = int.MaxValue, dOther = int.MaxValue, dWall = int.MaxValue;
		UnitSensorMemory mem = memory();
		for (int i = 0; i < buildings.Count; i++)
		{
			Building b = buildings[i];
			if (!isValid(b) || !b.isDetectable() || mem.isEntityUnReachable(b))
			{
				continue;
			}
			int d = unit.cell.distSq(b.getBlockingCenterCell());
			TID tid = b.buildingModel.TID;
			// A wall of the preferred class counts as preferred, because this test runs before
			// isWall.
			if (preferred != TID.ANY_BUILDING && PathFinderExtensions.isTid(preferred, tid))
			{
				if (d < dPreferred) { dPreferred = d; bestPreferred = b; }
			}
			else if (b.isWall)
			{
				if (d < dWall) { dWall = d; bestWall = b; }
			}
			else if (d < dOther)
			{
				dOther = d; bestOther = b;
			}
		}
		// Example: a preferred building at distance 50 beats another at 4; when only walls are
		// left, the nearest wall is chosen.
		return bestPreferred ?? bestOther ?? bestWall;
	}

	/// <summary>
	/// The target can be hit from where the unit stands.
	/// </summary>
	public bool isTargetAttackable()
	{
		return isValid(target) && memory().isEntityAttacable(target);
	}

	public override bool isPreferedTarget(ref int percentage)
	{
		UnitModel model = unit.unitModel;
		// Only a building target with a configured damage class can earn a modifier.
		if (!targetingABuilding || string.IsNullOrEmpty(model.PreferedTargetBuildingClassDamage))
		{
			return false;
		}
		if (model.isPreferedTarget(((Building)target).buildingModel.BuildingClass))
		{
			// percentage is written only on a match, so otherwise the caller's value is left
			// unchanged.
			percentage = model.PreferedTargetDamageMod;
			return true;
		}
		return false;
	}

	public override void finalize()
	{
		base.finalize();
		TargetingBBU.Instance.unRegister(this);
	}
}
