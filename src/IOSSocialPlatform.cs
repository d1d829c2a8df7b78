/*
 * Game Center platform that reports "gamecenterid" and does nothing on initialize or sign-out.
 */
using UnityEngine.SocialPlatforms;


public class IOSSocialPlatform : ISocialPlatform
{
	#region implemented abstract members of ISocialPlatform
	public IOSSocialPlatform ()
	{}
	
	public void Initialize()
	{
		
	}
	
	public string GetPlatformName()
	{
		return "gamecenterid";
	}

	public void UnAuthenticate()
	{	
	}
	#endregion
}
