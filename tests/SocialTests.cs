using UnityEngine;
using Xunit;

/// <summary>Clan, chat and rankings; player info, experience and settings; social platform and support; debug tools.</summary>
[Collection("game")]
public class SocialTests
{
	const string DIALOGS = "GUIManager/DialogManager/Dialogs/";
	const string CLAN = DIALOGS + "Contents/ClanDialog/";
	const string CREATE = DIALOGS + "Contents/CreateClanDialog/";
	const string CHAT = "GUIManager/HUD/Chat/Content/";
	const string EXP = "GUIManager/HUD/Counters/LefttTopCounters/ExpCounter/";
	const string SETTINGS = DIALOGS + "Contents/SettingsDialog/";
	const string RANK = DIALOGS + "Contents/RankDialog/";

	readonly GameFixture game;

	public SocialTests(GameFixture game)
	{
		this.game = game;
	}

	/// <summary>Typing into a text field and pressing the keyboard's return (its submit ends the edit).</summary>
	string texts(string path)
	{
		return string.Join("\n", GameHost.texts(path));
	}

	[Fact]
	public void aPlayerCreatesAClanSeesItsInfoAndTalksInItsChat()
	{
		Player me = Singleton<DataPersistent>.Instance.getMainPlayer();
		// The fee's gold, whatever other tests spent (short of it, the dialog offers gems for the rest).
		if (me.getResourceM().getCurrentValue(EResource.GOLD) < 1000)
			me.getResourceM().modifyCurrentValue(EResource.GOLD, 1000 - me.getResourceM().getCurrentValue(EResource.GOLD));
		int gold = me.getResourceM().getCurrentValue(EResource.GOLD);
		game.run("press GUIManager/HUD/Counters/RightTopCounters/ClanButton", "run 1", "press " + CLAN + "NoClan/CreateClanButton", "run 1");
		game.run("type " + CREATE + "LeftContent/ClanNameInput Wolves");
		game.run("type " + CREATE + "LeftContent/ClanTagInput WLF");
		game.run("run 1");
		Assert.Contains("ClanTagCheck: This tag is free.", texts(CREATE));
		game.run("press " + CREATE + "CreateClanButton", "run 2");

		Assert.True(me.getClanSys().hasClan());
		Assert.Equal(gold - 1000, me.getResourceM().getCurrentValue(EResource.GOLD));
		Assert.Contains("Name: [WLF] ", texts(EXP + "Name"));
		game.run("press GUIManager/HUD/Counters/RightTopCounters/ClanButton", "run 1");
		string clan = texts(CLAN + "Clan");
		Assert.Contains("NameText: Wolves", clan);
		Assert.Contains("ClanUserInfo(Clone)/RoleText: Leader", clan);
		game.run("press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");

		// A message typed in the clan's channel comes back from the server into its list.
		game.run("press " + CHAT + "ChatBg/ReduceChat", "run 1", "press " + CHAT + "EnableArea", "run 1", "press " + CHAT + "ChatBg/ClanChat");
		game.run("type " + CHAT + "InputField hello clan");
		game.run("press " + CHAT + "SendButton", "run 1");
		Assert.Contains("hello clan", texts(CHAT + "ChatContentFull"));
		Assert.Contains(SingletonMono<GUIManager>.Instance.getChat().getChatSys().getAllClanMessages(), m => m.plainText == "hello clan");
		game.run("press " + CHAT + "ChatBg/ReduceChat", "run 1", "press " + CHAT + "ChatBg/ReduceChat", "run 1");
	}

	[Fact]
	public void experienceRaisesTheLevelAndTheSettingsMuteTheVillageMusic()
	{
		Player me = Singleton<DataPersistent>.Instance.getMainPlayer();
		int level, xp;
		PowerLevelExperienceModel.getLevelAndRemainingXP(me.getResourceM().getCurrentValue(EResource.EXPERIENCE), out level, out xp);
		int toNext = BaseModel<PowerLevelExperienceModel>.FindByName(level.ToString(), 1).MaxExp - xp;
		// What a finished construction grants (BattleMapEntityController.finishUpgrade).
		me.getResourceM().modifyCurrentValue(EResource.EXPERIENCE, toNext + 5);
		game.run("run 0.5");
		Assert.Equal(level + 1, me.getPlayerInfo().getPlayerLevel());
		Assert.Contains("LevelText: " + (level + 1), texts("GUIManager/LevelUpDialog"));
		game.run("press " + EXP + "Symbol", "run 0.5");
		string plate = texts(EXP);
		Assert.Contains("Symbol/Text: " + (level + 1), plate);
		Assert.Contains("ExpText: 5/" + BaseModel<PowerLevelExperienceModel>.FindByName((level + 1).ToString(), 1).MaxExp, plate);

		// The village music loops on a pooled audio source; the settings' music button mutes it and keeps the choice.
		AudioSource music = System.Array.Find(Object.FindObjectsOfType<AudioSource>(), a => a.loop && a.isPlaying);
		Assert.Equal(1f, music.volume);
		game.run("press GUIManager/HUD/Buttons/SettingButton", "run 1", "press " + SETTINGS + "TopButtons/Music/Button");
		Assert.Equal(0f, music.volume);
		Assert.Equal("0", Singleton<SaveSys>.Instance.getString("MusicVolume", "1"));
		Assert.Contains("Music/Button/Text: On", texts(SETTINGS));
		game.run("press " + SETTINGS + "TopButtons/Music/Button", "press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");
		Assert.Equal(1f, music.volume);
	}

	[Fact]
	public void nobodySignsInRemindersWaitWhileTheAppIsAwayAndTheRatingCanBePutOff()
	{
		game.run("press GUIManager/HUD/Buttons/SettingButton", "run 1", "press " + SETTINGS + "MiddleButtons/Android/GooglePlay/Button", "run 1");
		Assert.Equal(SocialPlatform.State.AuthFailed, SingletonMono<SocialPlatform>.Instance.GetState());
		Assert.Contains("GooglePlay/Button/Text: Log in", texts(SETTINGS));

		// With reminders on and the settings closed, sending the app away from the village leaves the come-back
		// reminders; coming back (which signs in anew, the hidden settings following) drops them.
		bool wasOn = NotificationsManager.NOTIFICATION_ENABLED;
		if (!wasOn)
			game.run("press " + SETTINGS + "BotButtons/Notifications");
		game.run("press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");
		GameObject app = SingletonMono<GameApplication>.Instance.gameObject;
		app.SendMessage("OnApplicationPause", true);
		Assert.Contains(UTNotifications.Manager.Instance.notifications, n => n.id == NotificationsManager._idComeBackSmall);
		app.SendMessage("OnApplicationPause", false);
		game.run("run 0.5");
		Assert.Empty(UTNotifications.Manager.Instance.notifications);
		if (!wasOn)
			game.run("press GUIManager/HUD/Buttons/SettingButton", "run 1", "press " + SETTINGS + "BotButtons/Notifications", "press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");

		// The rating prompt (as the third quest opens it): "No" puts it off for a day.
		new RateApp(0.1f);
		game.run("run 0.5");
		Assert.Contains("Enjoying the game?", texts("BothGUIManager/ConfirmationDialog"));
		game.run("press BothGUIManager/ConfirmationDialog/Dialog/Footer/Cancel", "run 0.5");
		double next = double.Parse(Singleton<SaveSys>.Instance.getString("RATE_APP_NEXT_TIME", "0"));
		Assert.InRange(SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(next), 86000, 86400);
	}

	[Fact]
	public void theDebugSceneDrawsItsSwitchOverTheGame()
	{
		// The start-up task that loads the debug scene (not in this build's task list).
		new GarnoVik.Loading.PostDebugTask().execute();
		game.run("frames 3");
		Assert.Contains("Test saved maps", game.run("gui"));
		game.run("guipress Test saved maps");
		Assert.True(GUIDebugMenu.debugTesting);
		game.run("guipress Test saved maps");
		Assert.False(GUIDebugMenu.debugTesting);
		UnityEngine.SceneManagement.SceneManager.UnloadScene("PostDebugScene");
		game.run("frames 1");
		Assert.DoesNotContain("Test saved maps", game.run("gui"));
	}

	[Fact]
	public void theTopClansPayoutButtonShowsWhatClansAndTheirMembersEarn()
	{
		game.run("press GUIManager/HUD/Counters/LefttTopCounters/CrownsCounter/RankingButton", "run 2", "press " + RANK + "Tabs/TopClansButton", "run 2",
			"press " + RANK + "TopClans/Top/Data/HonorPayoutButton", "run 1");
		Assert.Contains("ClanHonorPayoutInfo(Clone)/IndividualAmount: ", texts(DIALOGS + "Contents/ClanHonorPayoutDialog"));
		game.run("press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");
	}
}
