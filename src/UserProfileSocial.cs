/*
 * Holds the result of the server credentials lookup for the signed-in account. RequestCredentials
 * asks the client; the handler sets the exists flag from the response's success, fills the profile
 * from the "uid", "token", "pn" and "l" fields, then raises OnStateChanged. On failure the profile
 * keeps whatever it held before. IsSet also requires a non-empty player id and name.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Warlanders.Networking;

public class UserProfileSocial
{
	public delegate void StateChanged(UserProfileSocial userProfile, bool exist);
	
	public struct UserProfile
	{
		public string playerId;
		public string FbToken;
		public string name;
		public string TownHallLevel;
	}
	
	private UserProfile userProfile;
	private bool bUserExist;
	private bool bIsSet;
	
	private SocialPlatform social;
	
	public UserProfileSocial(SocialPlatform social)
	{
		this.social = social;
	}

	public event StateChanged OnStateChanged;


	public void RequestCredentials()
	{
		Client.requestCredentials(cl => CredentialsHandler(cl));
	}

	private void CredentialsHandler(ClientAction cl)
	{
		// Set before the event fires, so UserExist already gives the new answer inside handlers.
		bUserExist = cl.success();

		if (bUserExist)
		{
			this.userProfile = new UserProfile();
			// The (string) casts throw if a field holds a value that is not a string.
			this.userProfile.playerId = (string)cl.getResponse()["uid"];
			this.userProfile.FbToken = (string)cl.getResponse()["token"];
			this.userProfile.name = (string)cl.getResponse()["pn"];
			this.userProfile.TownHallLevel = (string)cl.getResponse()["l"];
		}

		if (OnStateChanged != null)
		{
			OnStateChanged(this, bUserExist);
		}
	}
	
	public bool UserExist()
	{
		return this.bUserExist;
	}
	
	public void putUser()
	{
		// Puts null credentials, the same call SocialPlatform makes when no stored player exists.
		Client.putCredentials(null);
	}
	
	/// <summary>
	/// UserProfile is a struct, so callers get a copy and cannot change the stored profile through
	/// it.
	/// </summary>
	public UserProfile GetUserProfile{
		get { return userProfile; }
	}
	
	public bool IsSet(){
		return bUserExist && !string.IsNullOrEmpty(this.userProfile.playerId) && !string.IsNullOrEmpty(this.userProfile.name);
	}
}
