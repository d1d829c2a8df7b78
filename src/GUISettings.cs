/*
 * Settings screen that toggles music, sound effects and notifications, picks a language, signs in
 * or out of the social platform, and opens help or web pages. init caches the child buttons and
 * subscribes to the unread help-message count. updateData repaints each toggle from the current
 * audio, notification and sign-in state and subscribes to sign-in changes. OnDestroy removes both
 * subscriptions. Several clicks act after a short timer rather than immediately, and opening a
 * link disables the EventSystem until the delayed open runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Helpshift;

public class GUISettings : GUIDialogContent 
{
	#region Attributes

	private GameObject 						_musicButton;
	private GameObject 						_soundEffectButton;
	private GameObject 						_languageButton;
	private GameObject 						_languageScroll;
	/// <summary>
	/// Language name from the last language button pressed, kept until the confirmation is
	/// accepted.
	/// </summary>
	private string 							_languageSelected;
	private GameObject 						_facebookButton;
	private GameObject 						_notificationButton;
	private GameObject 						_cloudButton;

	public delegate void VoidMethod();
	private VoidMethod 						_methodWhenLogin;

	private GameObject 						_customerNotification;
	/// <summary>
	/// Last unread count reported by the help manager; it decides whether help opens the FAQs or
	/// the conversation.
	/// </summary>
	private int 							_unreadConversations;
	/// <summary>
	/// Prevents a second delayed help open from being scheduled while one is still pending.
	/// </summary>
	private bool 							_openingHelpSupport = false;

	/// <summary>
	/// URL stored by openLink(string) for the delayed openLink() to open.
	/// </summary>
	private string 							_lastLink;
	EventSystem 							_eventSystem;
	#endregion

	#region Methods: init

	protected override void init()
	{
		base.init();
		_musicButton = 			transform.Find("TopButtons/Music/Button").gameObject;
		_soundEffectButton = 	transform.Find("TopButtons/SoundEffect/Button").gameObject;
		_languageButton = 		transform.Find("TopButtons/Language/Button").gameObject;
		_languageScroll = 		_languageButton.transform.parent.Find("Scroll").gameObject;
		_facebookButton = 		transform.Find("MiddleButtons/Facebook/Button").gameObject;
		// The EventSystem may not exist yet at init, so later methods fetch it again when this is
		// null.
		_eventSystem = EventSystem.current;

		_customerNotification = transform.Find("BotButtons/HelpSupport/Notification").gameObject;

		_notificationButton = transform.Find("BotButtons/Notifications").gameObject;

		_cloudButton = 			transform.Find("MiddleButtons/Android/GooglePlay/Button").gameObject;
		// The IOS group is hidden, and only the Android cloud button is cached.
		transform.Find("MiddleButtons/IOS").gameObject.SetActive(false);

		SingletonMono<HelpshiftManager>.Instance.OnNumberUnreadMessages += onChangeUnreadConversationsNumber;
		// The badge starts hidden with zero until the first count arrives.
		updateCustomerNotificationButton(0);
	}
	#endregion

	#region Methods: data

	protected override void updateData()
	{
		if(_eventSystem == null)
			_eventSystem = EventSystem.current;
		
		// Each toggle pairs a sprite color with a text id. Muted music shows red with
		// TID_SETTINGS_ARE_ON, unmuted shows green with TID_SETTINGS_ARE_OFF, and the click
		// handlers use the same mapping.
		bool isMusicMute = SingletonMono<AudioManager>.Instance.isMuteMusic();
		setButtonColor(_musicButton, isMusicMute ? Color.red : Color.green);
		setText(_musicButton, isMusicMute ? TID.TID_SETTINGS_ARE_ON : TID.TID_SETTINGS_ARE_OFF);

		// The same local variable is reused for the sound effect state.
		isMusicMute = SingletonMono<AudioManager>.Instance.isMuteSFX();
		setButtonColor(_soundEffectButton, isMusicMute ? Color.red : Color.green);
		setText(_soundEffectButton, isMusicMute ? TID.TID_SETTINGS_ARE_ON : TID.TID_SETTINGS_ARE_OFF);

		// The language list is collapsed on every refresh.
		_languageScroll.SetActive(false);

		bool isNotificationEnabled = NotificationsManager.NOTIFICATION_ENABLED;
		setButtonColor(_notificationButton, isNotificationEnabled ? Color.green : Color.red);
		setText(_notificationButton, isNotificationEnabled ? TID.TID_SETTINGS_ARE_OFF : TID.TID_SETTINGS_ARE_ON);

		// The facebook button follows the social platform's sign-in, as the cloud button does.
		OnFbLogIn(SingletonMono<SocialPlatform>.Instance.IsAuthenticatedSuccess());

		// Removing before adding keeps exactly one subscription however often updateData runs. The
		// current state is then applied at once, without waiting for an event.
		SingletonMono<SocialPlatform>.Instance.OnStateChanged -= HandleStateChanged;
		SingletonMono<SocialPlatform>.Instance.OnStateChanged += HandleStateChanged;
		HandleStateChanged(SingletonMono<SocialPlatform>.Instance.GetState());
	}

	private void setButtonColor(GameObject go, Color color)
	{
		// Only exact red and green map to sprites; any other color looks up an empty name.
		string spriteName = string.Empty;
		if(color == Color.red)
			spriteName = "gui_long_red_button";
		if(color == Color.green)
			spriteName = "gui_long_green_button";
		
		Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(spriteName);
		go.GetComponentInChildren<Image>().sprite = sprite;
	}

	public void setText(GameObject go, TID tidText)
	{
		string text = TextModel.findByNameAndReplaceLbs( tidText );
		// includeInactive is true, so the text is found even on an inactive child.
		go.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text = text;
	}

	#endregion

	#region Methods: click

	public void clickInMusicButton()
	{
		bool isMusicMute = SingletonMono<AudioManager>.Instance.isMuteMusic();
		// The state is flipped, stored in the AudioManager, then the button is repainted.
		isMusicMute = !isMusicMute;
		SingletonMono<AudioManager>.Instance.setMuteMusic(isMusicMute);
		setButtonColor(_musicButton, isMusicMute ? Color.red : Color.green);
		setText(_musicButton, isMusicMute ? TID.TID_SETTINGS_ARE_ON : TID.TID_SETTINGS_ARE_OFF);
	}

	public void clickInSoundEffectButton()
	{
		bool isMusicMute = SingletonMono<AudioManager>.Instance.isMuteSFX();
		isMusicMute = !isMusicMute;
		SingletonMono<AudioManager>.Instance.setMuteSFX(isMusicMute);
		setButtonColor(_soundEffectButton, isMusicMute ? Color.red : Color.green);
		setText(_soundEffectButton, isMusicMute ? TID.TID_SETTINGS_ARE_ON : TID.TID_SETTINGS_ARE_OFF);
	}

	public void clickInLanguageButton()
	{
	}

	/// <summary>
	/// The confirmation opens first and the language is stored right after. The accept callback
	/// reads _languageSelected later.
	/// </summary>
	public void clickInSomeLanguageButton(string language)
	{
		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
		info.acceptMethod = new GUIConfirmationDialog.AcceptButton( clickAcceptInLanguageButton );
		info.cancelMethod = new GUIConfirmationDialog.CancelButton( clickCancelInLanguageButton );
		info.headerText = TID.TID_SETTINGS_CHANGE_LANGUAGE_HEADER;
		info.mainText = TID.TID_SETTINGS_CHANGE_LANGUAGE;
		info.oneButton = false;
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
		_languageSelected = language;
	}

	private void clickAcceptInLanguageButton()
	{
		_languageScroll.SetActive(false);
		// Enum.Parse throws ArgumentException if the string isn't a GameInfo.Language member name;
		// the match is case-sensitive.
		GameInfo.Language gameLanguage = (GameInfo.Language)Enum.Parse(typeof(GameInfo.Language), _languageSelected);
		SingletonMono<GameInfo>.Instance.gameLanguage = gameLanguage;
	}

	private void clickCancelInLanguageButton()
	{ }


	public void clickInFacebookButton()
	{
	}

	private void OnFbLogIn(bool success)
	{
		setButtonColor(_facebookButton, success ? Color.green : Color.red);
		setText(_facebookButton, success ? TID.TID_SETTINGS_LOGOUT : TID.TID_SETTINGS_LOGIN);
	}

	public void clickInAchievements()
	{
		// Runs the achievement handler 0.2 s after the click.
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.2f, new InvokeTimeFinish(clickInAchievementsDelayed), 0.2f);
	}

	private void clickInAchievementsDelayed()
	{
	}

	private void signInAtAchievement(bool success)
	{
		if (success)
		{
			clickInAchievementsDelayed();
		}
	}

	public void clickInCloudButton()
	{
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.2f, new InvokeTimeFinish(clickInCloudButtonDelayed), 0.2f);
	}

	private void clickInCloudButtonDelayed()
	{
		// Signs out when already authenticated and signs in otherwise. The button repaints through
		// HandleStateChanged when the platform reports the new state.
		if (SingletonMono<SocialPlatform>.Instance.IsAuthenticatedSuccess())
			SingletonMono<SocialPlatform>.Instance.UnAuthenticate();
		else
			SingletonMono<SocialPlatform>.Instance.Authenticate();
	}

	void HandleStateChanged (SocialPlatform.State state)
	{
		// Only AuthSuccess shows green with the logout text; every other state shows red with the
		// login text.
		bool isNotificationEnabled = state == SocialPlatform.State.AuthSuccess;
		setButtonColor (_cloudButton, isNotificationEnabled ? Color.green : Color.red);
		setText (_cloudButton, isNotificationEnabled ? TID.TID_SETTINGS_LOGOUT : TID.TID_SETTINGS_LOGIN);
	}

	public void delayedReload()
	{
		// Input is re-enabled before the reload is requested.
		_eventSystem.enabled = true;
		SingletonMono<GameApplication>.Instance.setReload(true);
	}

	public void clickInNotification()
	{
		bool isOn = NotificationsManager.NOTIFICATION_ENABLED;
		// Toggles through the manager, then flips the local copy instead of reading the flag
		// again.
		if (isOn)
		{
			NotificationsManager.setNotificationDisable();
		}
		else
		{
			NotificationsManager.setNotificationEnable();
		}
		isOn = !isOn;

		setButtonColor(_notificationButton, isOn ? Color.green : Color.red);
		setText(_notificationButton, isOn ? TID.TID_SETTINGS_ARE_OFF : TID.TID_SETTINGS_ARE_ON);	
	}

	public void openTermsOfService()
	{
		openLink("http://www.gamestudio.example/terms-of-use");
	}
	public void openCustomerService()
	{
		openLink("http://www.gamestudio.example/customer-support");
	}

	public void openHelpSupport()
	{
		if(_openingHelpSupport == true)
			return;

		_openingHelpSupport = true;

		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.15f, new InvokeTimeFinish(openHelpSupportDelayed), 0.15f);
	}

	public void openHelpSupportDelayed()
	{
		//delegate has to be in UI thread
		_openingHelpSupport = false;
		// Zero or a negative count opens the FAQs; any positive count opens the conversation.
		if(_unreadConversations <= 0)
			SingletonMono<HelpshiftManager>.Instance.showFAQs();
		else
			SingletonMono<HelpshiftManager>.Instance.showConversation();
	}
	

	public void openCredits()
	{
		openLink("http://www.gamestudio.example/");
	}

	public void openPrivacyPolicy()
	{
		openLink("http://www.gamestudio.example/privacy-policy");
	}

	private void openLink(string link)
	{
		// A null or empty link does nothing.
		if(!string.IsNullOrEmpty(link))
		{
			_lastLink = link;
			// Schedules the open 0.15 s later and disables input right away; openLink() restores
			// input before opening the URL. A second call before the timer fires overwrites
			// _lastLink, so both timers open the newer link.
			SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.15f, new InvokeTimeFinish(openLink), 0.15f);

			if(_eventSystem == null)
				_eventSystem = EventSystem.current;
			_eventSystem.enabled = false;
		}
	}

	private void openLink()
	{
		if(_eventSystem == null)
			_eventSystem = EventSystem.current;
		_eventSystem.enabled = true;

		Application.OpenURL(_lastLink);
	}

	private void DEBUGShowSavedCredentials()
	{
		Debug.Log("Player Credentials: " + Singleton<SaveSys>.Instance.getString("LOGIN_USER_ID", string.Empty, SaveSys.Mode.Local));
	}

	void onChangeUnreadConversationsNumber(int numberUnreadMessages)
	{
		_unreadConversations = numberUnreadMessages;
		updateCustomerNotificationButton(numberUnreadMessages);
	}

	void updateCustomerNotificationButton(int numberUnreadMessages)
	{
		_customerNotification.SetActive((numberUnreadMessages > 0));
		// The count text is written even when the badge is hidden.
		_customerNotification.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = string.Empty + numberUnreadMessages;
	}

	private void OnDestroy()
	{
		// Each handler is removed only from a singleton that still exists.
		if(SingletonMono<HelpshiftManager>.Instance != null)
		{
			SingletonMono<HelpshiftManager>.Instance.OnNumberUnreadMessages -= onChangeUnreadConversationsNumber;
		}
		if(SingletonMono<SocialPlatform>.Instance != null)
		{
			SingletonMono<SocialPlatform>.Instance.OnStateChanged -= HandleStateChanged;
		}
	}
	#endregion
}
