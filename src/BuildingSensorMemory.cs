/// <summary>
/// A defense building sees the enemy units inside its attack range.
/// </summary>
public class BuildingSensorMemory : SensorMemory
{
	public BuildingSensorMemory(DefenseBuilding owner, CombatRangeBehavior combatRange) : base(owner, combatRange)
	{
	}

	/// <summary>
	/// Public entry point that simply runs the vision update.
	/// </summary>
	public void updateVision()
	{
		update();
	}

	public override void update()
	{
		// Cleared first so that an inactive building, or one whose team has no opponent, sees
		// nothing instead of keeping stale targets.
		fieldOfView.Clear();
		if (!active)
		{
			return;
		}
		Team opponent = owner.getTeam().getOpponent();
		if (opponent == null)
		{
			return;
		}
		var units = opponent.getUnits();
		for (int i = 0; i < units.Count; i++)
		{
			Unit u = units[i];
			// Untargetable and still-spawning units are skipped before the range test.
			if (u.isTargetable(false) && !u.isSpawning() && isEntityAttacable(u))
			{
				fieldOfView.Add(u);
			}
		}
	}

	public override bool isEntityAttacable(BattleMapGameEntity entity)
	{
		// The cast assumes the owner is the DefenseBuilding given to the constructor.
		return combatRange.isTargetAttackable((DefenseBuilding)owner, entity);
	}
}
