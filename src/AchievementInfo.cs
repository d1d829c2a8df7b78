/// <summary>
/// Tracks progress toward one achievement; it counts as finished once currentStatus reaches the
/// target its model supplies.
/// </summary>
public class AchievementInfo
{
	public int currentStatus;
	public AchievementModel model;
	
	public AchievementInfo(AchievementModel newModel)
	{
		model = newModel;
	}
	
	public bool isFinish()
	{
		return currentStatus >= getTargetCount();
	}
	
	public int getTargetCount()
	{
		switch (AchievementSys.stringToEAchivemenetActions(model.Action))
		{
		// Crown-reaching actions are measured against ActionTarget; every other action uses
		// ActionCount.
		case PelriTor.Framework.TriggerSys.TAction.ach_reach_crowns:
			return model.ActionTarget;
		default:
			return model.ActionCount;
		}
	}
}
