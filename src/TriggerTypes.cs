/*
 * Exposes the trigger-system level-up action as a plain integer constant.
 */
using PelriTor.Framework.TriggerSys;

public static class TriggerTypes
{
	public const int TT_ON_XP_LEVEL_UP = (int)TAction.reach_level;
}
