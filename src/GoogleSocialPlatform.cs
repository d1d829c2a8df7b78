using GooglePlayGames;
using GooglePlayGames.BasicApi;
#if UNITY_IOS
using UnityEngine.SocialPlatforms;
#endif


public class GoogleSocialPlatform : ISocialPlatform
{
	#region implemented abstract members of ISocialPlatform
	public GoogleSocialPlatform ()
	{}
	
	public void Initialize()
	{
		PlayGamesPlatform.DebugLogEnabled = false;
		
		var config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
		
	}
	
	public string GetPlatformName()
	{
		return "googleplayid";
	}


	public void UnAuthenticate()
	{
		PlayGamesPlatform.Instance.SignOut();
	}
	#endregion
}
