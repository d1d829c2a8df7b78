using System.Collections.Generic;

/// <summary>
/// Counts the defender's buildings per TID for the battle; walls are not counted.
/// </summary>
public class BuildingClassesCounter
{
	private readonly Dictionary<TID, int> counter = new Dictionary<TID, int>();

	public void checkAndAdd(TID tid)
	{
		if (!tid.isBuilding() || tid == TID.TID_BUILDING_WALL)
		{
			return;
		}
		int count;
		counter.TryGetValue(tid, out count);
		counter[tid] = count + 1;
	}

	public void checkAndRemove(TID tid)
	{
		int count;
		if (counter.TryGetValue(tid, out count))
		{
			if (count <= 1)
			{
				counter.Remove(tid);
			}
			else
			{
				counter[tid] = count - 1;
			}
		}
	}

	public void clear()
	{
		counter.Clear();
	}
}
