public static class GLOBAL
{
	public const int MAX_DAILY_QUESTS = 3;
	public const int ONE_HOUR_AS_SEC = 3600;
}
