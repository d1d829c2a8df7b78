/// <summary>
/// A sign-in service (Google Play, Game Center or none) as SocialPlatform uses it.
/// </summary>
public interface ISocialPlatform
{
	void Initialize();
	string GetPlatformName();
	void UnAuthenticate();
}
