/*
 * Singleton that owns sign-in state for the social platform. Awake creates the Google platform,
 * sets NotAuth, builds the user profile lookup and the credentials choice handler, and subscribes
 * to app pause events. Authenticate goes straight to AuthSuccess if Unity's local user is already
 * signed in, and otherwise signs in asynchronously. After success it asks the server for stored
 * credentials: if a player exists the choice popup is offered, otherwise null credentials are put.
 * A failed sign-in during the first load retries once the battle map has loaded. On resume it
 * signs in again unless a reload is pending, a purchase was under way at pause, or the network is
 * disconnected. Every state change raises OnStateChanged.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using UnityEngine.Events;
using GooglePlayGames;
using Warlanders.Networking;
using UnityEngine.Assertions;

public class SocialPlatform : SingletonMono<SocialPlatform>
{
	public delegate void StateChanged(State state);
	
	private ISocialPlatform platform;
	
	public enum State
	{
		NotAuth,
		Authenticating,
		AuthSuccess,
		AuthFailed
	}
	
	/// <summary>
	/// Changed only through SetState, so every change raises OnStateChanged.
	/// </summary>
	private State athState; 
	
	private UserProfileSocial userSocial;
	
	private CredentialsChoiceHandler credChoiceHandler;
	
	/// <summary>
	/// Recorded when the app pauses and read when it resumes.
	/// </summary>
	private bool wasPurchasing;
	
	public event StateChanged OnStateChanged;
	
	public SocialPlatform()
	{}
	
	public void Awake()
	{
		// The platform is created and set to NotAuth before the helpers that query this state are
		// built.
		base.Awake();
		InitPlatform();
		this.userSocial = new UserProfileSocial(this);
		this.credChoiceHandler = new CredentialsChoiceHandler(this,this.userSocial);
		SingletonMono<GameApplication>.Instance.OnAppPauseEvent += handleOnAppPauseEvent;
	}
	
	private void InitPlatform()
	{
		this.platform = new GoogleSocialPlatform();
		this.platform.Initialize();
		SetState(State.NotAuth);
	}
	
	public void Authenticate()
	{
		if(Social.localUser.authenticated)
		{
			SetState(State.AuthSuccess);
			StepsAfterAuthentication();
		}
		else
		{
			SetState(State.Authenticating);
			Social.localUser.Authenticate((bool success) =>
			{
				SetState(success ? State.AuthSuccess : State.AuthFailed);
				if (success)
				{
					StepsAfterAuthentication();
				}
				else if(SingletonMono<SceneManager>.Instance.isLoadingForTheFirstTime())
				{
					// Retries once, after the battle map has loaded, and only for a failure during
					// the first load.
					SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += OnBattleMapSceneWasLoaded;
				}
			});
		}
	}

	void OnBattleMapSceneWasLoaded ()
	{
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= OnBattleMapSceneWasLoaded;
		Authenticate();
	}
	
	
	public void UnAuthenticate()
	{
		this.platform.UnAuthenticate();
		this.SetState(State.NotAuth);
	}
	
	private void StepsAfterAuthentication()
	{	
		// One-shot subscription; each successful Authenticate, including those on resume, requests
		// credentials again.
		this.userSocial.OnStateChanged += UserSocial_OnStateChanged;
		this.userSocial.RequestCredentials();
	}

	void UserSocial_OnStateChanged (UserProfileSocial userProfile, bool exist)
	{
		this.userSocial.OnStateChanged -= UserSocial_OnStateChanged;
		
		if(exist)
		{
			credChoiceHandler.Ask();
		}
		else
		{
			Client.putCredentials(null);
		}
	}
	
	
	public bool IsAuthenticating()
	{
		return this.athState == State.Authenticating;
	}
	
	public bool IsAuthenticatedSuccess()
	{
		return this.athState == State.AuthSuccess;
	}

	public bool IsAuthenticatedFailed()
	{
		return this.athState == State.AuthFailed;
	}
	
	public bool IsNotAuthenticated()
	{
		return this.athState == State.NotAuth;
	}
	
	/// <summary>
	/// Throws InvalidOperationException unless the state is AuthSuccess.
	/// </summary>
	public string SocialId
	{
		get
		{
			if(IsAuthenticatedSuccess())
				return Social.localUser.id;
			else
				throw new InvalidOperationException("Social User is not authenticated");
		}
	}
	
	public void SetState(State newState)
	{
		this.athState = newState;
		// Skipped when there are no subscribers.
		if(OnStateChanged != null)
			OnStateChanged(this.athState);
	}
	
	public State GetState()
	{
		return this.athState;
	}
	
	public string PlatformName()
	{
		return this.platform.GetPlatformName();
	}
	
	public UserProfileSocial GetUserSocial()
	{
		return this.userSocial;
	}
	
	void OnDestroy()
	{
		// Drops all subscribers so none are called after destruction.
		this.OnStateChanged = null;
	}
	
	void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e)
	{
		var gameApp = SingletonMono<GameApplication>.Instance;
		
		if(e.pause)
		{
			wasPurchasing = gameApp.isPurchasing();
		}
		else
		{
			// Only a resume triggers sign-in; the pause branch just records the purchase flag.
			if(!gameApp.willReloadOnUnpause() && !wasPurchasing && !Client.NetworkStatus.isDisconected())
			{
				Authenticate();
			}
		}
	}
}
