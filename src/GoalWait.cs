/// <summary>
/// The owner stands idle for a while.
/// </summary>
public class GoalWait : Goal
{
	private float seconds;
	/// <summary>
	/// Absolute battle time in seconds at which the wait ends; it is set on activation, not in
	/// init.
	/// </summary>
	private double endTime;

	public GoalWait() : base(null, GoalType.goal_wait)
	{
	}

	/// <summary>
	/// Resetting status to inactive lets a reused instance restart its timer on the next
	/// activation.
	/// </summary>
	public void init(Unit owner, float seconds)
	{
		this.owner = owner;
		this.seconds = seconds;
		status = GoalResults.inactive;
	}

	public override void activate()
	{
		status = GoalResults.active;
		// Example: battle time 12.5 with seconds 2 gives endTime 14.5, and process reports
		// completed from then on.
		endTime = SingletonMono<GlobalTimePlanner>.Instance.battleNowSec() + seconds;
		owner.getSteering().moveToOff();
		if (owner.getAnimSys().animName != "idle")
		{
			owner.setAnimAndOr("idle", owner.orientation);
		}
	}

	public override GoalResults process()
	{
		activateIfInactive();
		if (SingletonMono<GlobalTimePlanner>.Instance.battleNowSec() >= endTime)
		{
			status = GoalResults.completed;
		}
		return status;
	}
}
