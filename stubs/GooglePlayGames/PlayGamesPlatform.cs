// Stand-in for Google Play Games' PlayGamesPlatform: nobody is ever signed in and no achievement data exists.
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform sInstance;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get { return sInstance ?? (sInstance = new PlayGamesPlatform()); }
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			sInstance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		// Nobody is signed in, so there is nothing to sign out.
		public void SignOut()
		{
		}

		// Achievements are only known after a sign-in, which never happens here.
		public Achievement GetAchievement(string achievementId)
		{
			return null;
		}
	}
}
