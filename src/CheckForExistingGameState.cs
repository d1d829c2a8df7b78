/*
 * Decides whether the signed-in account already has a cloud-stored player and offers to switch to
 * it. Both checks read SocialPlatform's authentication state first and fall back to
 * UserProfileSocial's server lookup result. showGameStateChoice fills a localized two-button modal
 * with the stored player's name and level, and accepting sets GameClient credentials from the
 * stored token and id before the callback gets true.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public class CheckForExistingGameState
{
	
	private SocialPlatform social;
	private UserProfileSocial userProfile;
		
	public CheckForExistingGameState(SocialPlatform social, UserProfileSocial userProfile)
	{
		this.userProfile = userProfile;
		this.social = social;
	}
	
	/// <summary>
	/// Returns false when not authenticated, as canOverrideCloudData also does, so the two are not
	/// simple complements.
	/// </summary>
	public bool userHasExistingGameState()
	{
		if(this.social.IsAuthenticatedSuccess())
			return this.userProfile.UserExist();
		else
			return false;
	}
	
	public bool canOverrideCloudData()
	{
		if(this.social.IsAuthenticatedSuccess())
			return !this.userProfile.UserExist();
		else
			return false;
	}
	
	public void overrideCloudData()
	{
		userProfile.putUser();
	}
	
	public void showGameStateChoice(System.Action<bool> onChoiseSelected)
	{
		var title = TextModel.findByNameAndReplaceLbs(TID.TID_GOOGLE_DATA_HEAD);
		// These pairs replace the <current> and <level> placeholders in the body text.
		var currentProfile = new KeyValuePair<string, string>("<current>", this.userProfile.GetUserProfile.name);
		var currentLevel = new KeyValuePair<string, string>("<level>", this.userProfile.GetUserProfile.TownHallLevel);
		var bodyMessage = TextModel.findByNameAndReplaceLbs(TID.TID_GOOGLE_DATA_BODY, currentProfile, currentLevel);
		var okButton = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_OK);
		var cancelButton = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_CANCEL);

		SingletonMono<ModalPanel>.Instance.ChoiceTwoButton(title, bodyMessage, okButton, cancelButton, 
			() =>  
			{
				// The credentials are set before onChoiseSelected runs, so the caller already sees
				// the switched identity.
				var id = this.userProfile.GetUserProfile.playerId;
				var fbToken = this.userProfile.GetUserProfile.FbToken;
				Warlanders.Networking.Client.GameClient.setCredentials(fbToken, id);
				onChoiseSelected(true);
			},
			() => {
				onChoiseSelected(false);
			}
			);
	}
	
	/// <summary>
	/// Compares the stored cloud id with the id the game client is currently using.
	/// </summary>
	public bool cloudIdEqualsPlayerId()
	{
		return this.userProfile.GetUserProfile.playerId == Warlanders.Networking.Client.GameClient.getID();
	}
	
	public void closePopUp()
	{
		SingletonMono<ModalPanel>.Instance.ClosePanel();
	}
}
