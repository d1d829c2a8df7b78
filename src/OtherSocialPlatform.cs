/*
 * Fallback platform with an empty name that does nothing on initialize or sign-out.
 */
using UnityEngine.SocialPlatforms;

public class OtherSocialPlatform : ISocialPlatform
{
	#region implemented abstract members of ISocialPlatform
	public OtherSocialPlatform()
	{}
	
	public void Initialize()
	{
		
	}
	 
	public string GetPlatformName()
	{
		return string.Empty;
	}

	public void UnAuthenticate()
	{
	}
	#endregion
}
