using System.Collections.Generic;

/// <summary>
/// The training times of a production queue, one entry per unit kind in the queue's order; the
/// first entry's unit is the one in training.
/// </summary>
public class TimePrototypeHelper
{
	public class TimePrototype
	{
		public float totalSecPerUnit;
		public float remainingSecPerUnit;
		public float totalSecGroup;
		public float remainingSecGroup;
		public double completeTimeFirstUnit;
	}

	private List<TimePrototype> timePrototypes = new List<TimePrototype>();

	/// <summary>
	/// A completion time below zero means none was saved: the first unit then completes after
	/// remainingSecPerUnit from now. Later entries get theirs when they reach the front.
	/// </summary>
	public void createAndAddTimePrototype(int timeGroup, int secPerUnit, float remainingSecPerUnit, double completeTimeFirstUnit)
	{
		TimePrototype tp = new TimePrototype();
		tp.totalSecPerUnit = secPerUnit;
		tp.remainingSecPerUnit = remainingSecPerUnit;
		tp.totalSecGroup = timeGroup;
		tp.remainingSecGroup = timeGroup - (secPerUnit - remainingSecPerUnit);
		tp.completeTimeFirstUnit = completeTimeFirstUnit >= 0 ? completeTimeFirstUnit
			: SingletonMono<GlobalTimePlanner>.Instance.nowSec() + remainingSecPerUnit;
		timePrototypes.Add(tp);
	}

	public TimePrototype getPrototypeAt(int index)
	{
		return timePrototypes[index];
	}

	public void removeAt(int index)
	{
		timePrototypes.RemoveAt(index);
	}

	public void addTimeTotal(int index, int sec)
	{
		timePrototypes[index].totalSecGroup += sec;
		timePrototypes[index].remainingSecGroup += sec;
	}

	public void removeTimeTotal(int index, int sec)
	{
		timePrototypes[index].totalSecGroup -= sec;
		timePrototypes[index].remainingSecGroup -= sec;
	}

	public IList<TimePrototype> getTimePrototypes()
	{
		return timePrototypes;
	}
}
