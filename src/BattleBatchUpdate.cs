using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs, once per battle map frame, the steering and targeting batteries and every update that an
/// entity, animator or sensor scheduled. Scheduling twice runs the update once.
/// </summary>
public class BattleBatchUpdate : SingletonMono<BattleBatchUpdate>
{
	private readonly List<Action<float>> scheduled = new List<Action<float>>(300);

	public void schedule(Action<float> update)
	{
		if (!scheduled.Contains(update))
		{
			scheduled.Add(update);
		}
	}

	public void unschedule(Action<float> update)
	{
		scheduled.Remove(update);
	}

	/// <summary>
	/// Walks backwards so an update that unschedules itself skips nothing; ones scheduled meanwhile
	/// start next frame.
	/// </summary>
	public void update(float dt)
	{
		SteeringBehaviorBBU.Instance.update(dt);
		TargetingBBU.Instance.update(dt);
		int count = scheduled.Count;
		while (count-- > 0)
		{
			if (count < scheduled.Count)
			{
				scheduled[count](dt);
			}
		}
	}

	public void clear()
	{
		scheduled.Clear();
		SteeringBehaviorBBU.Instance.clear();
		TargetingBBU.Instance.clear();
	}
}
