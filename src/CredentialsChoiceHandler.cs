/*
 * Controls when the cloud-save choice popup appears. Ask skips it entirely if a reload on unpause
 * is pending, a purchase is in progress, or the cloud id already matches the client id. If a game
 * start, scene load or transition is under way, it waits for OnTransitionComplete through a
 * one-shot handler. Accepting marks the app to reload, and pausing while the popup is open closes
 * it.
 */
using System;
using GarnoVik.Loading;
using Warlanders.Networking;
using UnityEngine.Assertions;

public class CredentialsChoiceHandler
{
	
	private CheckForExistingGameState checkForGS;
	
	public CredentialsChoiceHandler(SocialPlatform social, UserProfileSocial userSocial)
	{
		this.checkForGS = new CheckForExistingGameState(social, userSocial);
	}
	
	
	public void Ask()
	{
		var gameApp = SingletonMono<GameApplication>.Instance;
		
		if(!gameApp.willReloadOnUnpause() && !gameApp.isPurchasing() && !checkForGS.cloudIdEqualsPlayerId())
		{
			if(SingletonMono<StartGameFlow>.Instance.isStartingTheGame() || SingletonMono<SceneManager>.Instance.isLoadingScene() || SingletonMono<SceneManager>.Instance.isTransitionOn())
			{
				// The handler removes itself when it fires, so it shows the popup once per
				// subscription.
				SingletonMono<SceneManager>.Instance.OnTransitionComplete += onTransitionComplete;
			}
			else
			{
				showChoice();
			}
		}
	}
	
	void onTransitionComplete (object sender, EventArgs e)
	{
		SingletonMono<SceneManager>.Instance.OnTransitionComplete -= onTransitionComplete;
		showChoice();
	}
	
	
	private void showChoice()
	{
		var gameApp = SingletonMono<GameApplication>.Instance;
		
		// Checked again because the state may have changed while waiting for the transition.
		if (!gameApp.willReloadOnUnpause())
		{
			SingletonMono<StartGameFlow>.Instance.eventSystemGo.SetActive(true);
			this.checkForGS.showGameStateChoice(acceptCallback);
			// Removed only when a pause closes the popup; choosing a button leaves it subscribed.
			gameApp.OnAppPauseEvent += handlerOnAppPauseEvent;
		}
	}

	void acceptCallback (bool accept)
	{
		if (accept)
		{
			// Declining does nothing here; the current credentials stay in place.
			SingletonMono<GameApplication>.Instance.setReload(true);
		}
	}

	void handlerOnAppPauseEvent (object sender, GameApplication.GameAppEventArgs e)
	{
		if(e.pause)
		{
			this.checkForGS.closePopUp();
			SingletonMono<GameApplication>.Instance.OnAppPauseEvent -= handlerOnAppPauseEvent;
		}
	}
}
