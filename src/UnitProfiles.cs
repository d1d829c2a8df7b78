using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// An army as counts of units per kind and level (a training queue, the troops in camp, a
/// marching army). Prototypes keep the order they were added in.
/// </summary>
public class UnitProfiles
{
	public class UnitP
	{
		public TID tid;
		public int level;
		public ObscuredInt count;

		public UnitP(TID tid, int level, int count)
		{
			this.tid = tid;
			this.level = level;
			this.count = count;
		}
	}

	private class UnitPIterator : IIterator
	{
		private readonly List<UnitP> prototypes;
		private int position;

		public UnitPIterator(List<UnitP> prototypes)
		{
			this.prototypes = prototypes;
		}

		public bool hasNext() { return position < prototypes.Count; }
		public object next() { return prototypes[position++]; }
	}

	private readonly List<UnitP> prototypes = new List<UnitP>();

	/// <summary>
	/// A new profile with copies of the prototypes of all the given ones (nulls skipped).
	/// </summary>
	public static UnitProfiles join(UnitProfiles[] profiles)
	{
		UnitProfiles joined = new UnitProfiles();
		foreach (UnitProfiles profile in profiles)
		{
			if (profile == null)
				continue;
			foreach (UnitP p in profile.prototypes)
			{
				joined.addUnits(p.tid, p.level, p.count);
			}
		}
		return joined;
	}

	public UnitProfiles clone()
	{
		return join(new UnitProfiles[] { this });
	}

	/// <summary>
	/// Adds to the prototype of that kind and level, or makes one.
	/// </summary>
	public void addUnits(TID tid, int level, int count)
	{
		int index = getUnitPrototypeIndx(tid, level);
		if (index == -1)
			prototypes.Add(new UnitP(tid, level, count));
		else
			prototypes[index].count += count;
	}

	public void addUnits(int index, int count)
	{
		prototypes[index].count += count;
	}

	/// <summary>
	/// Always a new prototype at the end, even if one of that kind exists (a training queue).
	/// </summary>
	public void createAndAddUnitPrototype(TID tid, int level, int count)
	{
		prototypes.Add(new UnitP(tid, level, count));
	}

	/// <summary>
	/// True when the prototype ran out and was removed.
	/// </summary>
	public bool removeUnits(int index, int count)
	{
		prototypes[index].count -= count;
		if (prototypes[index].count > 0)
			return false;
		prototypes.RemoveAt(index);
		return true;
	}

	public void removeAt(int index)
	{
		prototypes.RemoveAt(index);
	}

	public void clear()
	{
		prototypes.Clear();
	}

	public int getUnitPrototypeIndx(TID tid, int level)
	{
		return prototypes.FindIndex(p => p.tid == tid && p.level == level);
	}

	/// <summary>
	/// The first prototype of that kind, any level; null if none.
	/// </summary>
	public UnitP getUnitPrototype(TID tid)
	{
		return prototypes.Find(p => p.tid == tid);
	}

	public UnitP getUnitPrototype(TID tid, int level)
	{
		return prototypes.Find(p => p.tid == tid && p.level == level);
	}

	public UnitP getPrototypeAt(int index)
	{
		return prototypes[index];
	}

	public List<UnitP> getUnitPrototypes()
	{
		return prototypes;
	}

	public int getUnitPrototypesCount()
	{
		return prototypes.Count;
	}

	public IIterator getIterator()
	{
		return new UnitPIterator(prototypes);
	}

	public int getUnitCount()
	{
		int units = 0;
		foreach (UnitP p in prototypes)
		{
			units += p.count;
		}
		return units;
	}

	public int getHousingSpace()
	{
		int space = 0;
		foreach (UnitP p in prototypes)
		{
			space += p.count * BaseModel<UnitModel>.getByTID(p.tid, p.level).HousingSpace;
		}
		return space;
	}

	public bool isCompleted()
	{
		return prototypes.Count == 0;
	}

	/// <summary>
	/// Smallest housing space first.
	/// </summary>
	public void sortByHousingSpace()
	{
		prototypes.Sort((a, b) => BaseModel<UnitModel>.getByTID(a.tid, a.level).HousingSpace.CompareTo(BaseModel<UnitModel>.getByTID(b.tid, b.level).HousingSpace));
	}
}
