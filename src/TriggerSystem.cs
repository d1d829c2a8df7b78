using PelriTor.Framework.TriggerSys;

/// <summary>
/// Named game events passed to TriggerSys.trigger as TAction masks.
/// </summary>
public static class TriggerSystem
{
	public static class ETrigger
	{
		public const int JOIN_LEAVE_CLAN = (int)TAction.ach_join_clan;
	}

	public static class TSGameAction
	{
		public const int GAMEACTION_ATTACK = (int)TAction.scout;
	}
}
