/// <summary>
/// A defense building shoots the nearest enemy it sees, and keeps it while it can.
/// </summary>
public class BuildingTargetingSystem : TargetingSystem
{
	private DefenseBuilding building;

	public BuildingTargetingSystem(DefenseBuilding owner) : base(owner)
	{
		building = owner;
	}

	public override void update()
	{
		SensorMemory memory = building.getSensorMem();
		if (isValid(target) && target.isTargetable(false) && memory.isEntityAttacable(target))
		{
			return;
		}
		BattleMapGameEntity best = null;
		int bestDist = int.MaxValue;
		Point from = building.getBlockingCenterCell();
		var seen = memory.getFieldOfView();
		for (int i = 0; i < seen.Count; i++)
		{
			int d = from.distSq(seen[i].cell);
			if (d < bestDist)
			{
				bestDist = d;
				best = seen[i];
			}
		}
		setTarget(best);
	}
}
