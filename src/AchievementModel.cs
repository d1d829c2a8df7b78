using System;

/// <summary>
/// An achievement: reach ActionTarget (ActionCount times where it counts things) of Action on
/// ActionData, for GemsReward gems and AchievementPoints points. PreRequisite lists, separated by
/// ',', the achievements (by Name) to complete first.
/// </summary>
[Serializable]
public class AchievementModel : BaseModel<AchievementModel>
{
	public string Name;
	public string TitleTID;
	public string TaskDetailsTID;
	public string Action;
	public string ActionData;
	public int ActionCount;
	public int ActionTarget;
	public int LevelRequired;
	public string PreRequisite;
	public int Priority;
	public int GemsReward;
	public int AchievementPoints;
	public string IconSWF;
	public string IconExportNameBase;
}
