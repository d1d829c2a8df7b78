/// <summary>
/// Play Games resource ids of the achievements. Stand-in: the console's real ids are not part of
/// the sources, so each id is its own name (no player is ever signed in to the platform).
/// </summary>
public static class GPGSIds
{
	public const string achievement_reach_level_2 = "achievement_reach_level_2";
	public const string achievement_reach_level_3 = "achievement_reach_level_3";
	public const string achievement_reach_level_4 = "achievement_reach_level_4";
	public const string achievement_reach_level_5 = "achievement_reach_level_5";
	public const string achievement_reach_level_6 = "achievement_reach_level_6";
}
