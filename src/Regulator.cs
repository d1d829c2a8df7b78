using UnityEngine;

/// <summary>
/// Lets an update run at most a given number of times per second. 0 means every time it is asked,
/// a negative rate never. The battle clock is used unless told otherwise, so replays tick alike.
/// </summary>
public class Regulator
{
	private double updatePeriod;
	private double nextUpdateTime;
	private bool useBattleClock;

	public Regulator(float updatesPerSecond, bool useBattleClock)
	{
		this.useBattleClock = useBattleClock;
		if (updatesPerSecond > 0f)
		{
			updatePeriod = 1.0 / updatesPerSecond;
		}
		else if (updatesPerSecond == 0f)
		{
			updatePeriod = 0.0;
		}
		else
		{
			updatePeriod = -1.0;
		}
		nextUpdateTime = 0.0;
	}

	private double now()
	{
		return useBattleClock ? SingletonMono<GlobalTimePlanner>.Instance.battleNowSec() : (double)Time.time;
	}

	public bool isReady()
	{
		if (updatePeriod == 0.0)
		{
			return true;
		}
		if (updatePeriod < 0.0)
		{
			return false;
		}
		double t = now();
		// A next time more than a period ahead means the clock went back (a new battle started).
		if (t >= nextUpdateTime || nextUpdateTime - t > updatePeriod)
		{
			nextUpdateTime = t + updatePeriod;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The next isReady answers true.
	/// </summary>
	public void setReady()
	{
		nextUpdateTime = double.MinValue;
	}

	/// <summary>
	/// Starts a full period from now.
	/// </summary>
	public void reset()
	{
		nextUpdateTime = now() + updatePeriod;
	}
}
