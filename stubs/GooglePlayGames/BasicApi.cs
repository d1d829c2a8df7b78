// Stand-in for Google Play Games' BasicApi: the client configuration and the achievement record.
namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}

	public class Achievement
	{
		public string Id { get; set; }
		public int CurrentSteps { get; set; }
		public int TotalSteps { get; set; }
		public bool IsUnlocked { get; set; }
	}
}
