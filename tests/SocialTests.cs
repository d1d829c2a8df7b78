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
	// The texts of the come-back reminders that a pause schedules.
	static readonly TID[] COME_BACK = { TID.TID_COME_BACK_NOTIFICATION_DELAY_HOURS_SMALL, TID.TID_COME_BACK_NOTIFICATION_DELAY_HOURS_MEDIUM, TID.TID_COME_BACK_NOTIFICATION_DELAY_HOURS_LARGE };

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
		game.run("type " + CREATE + "LeftContent/ClanDetailsInput no idiot here");
		game.run("run 1");
		Assert.Contains("ClanTagCheck: This tag is free.", texts(CREATE));
		// The country list (its six rows in view) scrolled to its end shows the last country in its last row, to be picked.
		game.run("press " + CREATE + "LeftContent/CountryButton", "run 0.5");
		UIInfiniteScroll countries = Object.FindObjectOfType<GUICreateClanDialog>().transform.Find("CountrySelection/Dialog/Mask").GetComponent<UIInfiniteScroll>();
		countries.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 6 * countries._elementHeight);
		countries.moveBot();
		game.run("press " + CREATE + "CountrySelection/Dialog/Mask/AllButtons/Button6", "run 0.5");
		Assert.Contains("CountryButton/Text: Zimbabwe", texts(CREATE));
		game.run("press " + CREATE + "CreateClanButton", "run 2");

		Assert.True(me.getClanSys().hasClan());
		Assert.Equal("no ***** here", me.getClanSys().getClanInfo().description);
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
		// A map coordinate in a message becomes a link, and the message's bad words stay filtered.
		game.run("type " + CHAT + "InputField meet at 100,100 you idiot");
		game.run("press " + CHAT + "SendButton", "run 1");
		Assert.Contains("100,100</color></u> you *****", texts(CHAT + "ChatContentFull"));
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
		// With reminders on or off, both sign-in buttons read the platform's sign-in (toggled twice, back as they were).
		for (int i = 0; i < 2; i++)
		{
			Assert.Contains("GooglePlay/Button/Text: Log in", texts(SETTINGS));
			Assert.Contains("Facebook/Button/Text: Log in", texts(SETTINGS));
			game.run("press " + SETTINGS + "BotButtons/Notifications", "press " + DIALOGS + "ImageBg/Headers/Exit", "run 1", "press GUIManager/HUD/Buttons/SettingButton", "run 1");
		}

		// With reminders on and the settings closed, sending the app away from the village leaves the come-back
		// reminders; coming back (which signs in anew, the hidden settings following) drops them.
		bool wasOn = NotificationsManager.NOTIFICATION_ENABLED;
		if (!wasOn)
			game.run("press " + SETTINGS + "BotButtons/Notifications");
		game.run("press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");
		GameObject app = SingletonMono<GameApplication>.Instance.gameObject;
		app.SendMessage("OnApplicationPause", true);
		foreach (TID comeBack in COME_BACK)
			Assert.Contains(UTNotifications.Manager.Instance.notifications, n => n.text == TextModel.findByNameAndReplaceLbs(comeBack));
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
	public void theArmyReminderTimesEachQueuedKindByItsOwnTrainingAndTheBountyReminderCountsFromNow()
	{
		Player me = Singleton<DataPersistent>.Instance.getMainPlayer();
		NotificationsManager reminders = Object.FindObjectOfType<NotificationsManager>();
		var scheduled = UTNotifications.Manager.Instance.notifications;
		double now = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
		// The come-back reminders, as a pause schedules them first, stay beside all that follow.
		reminders.setComeBackNotifications();

		// What the barrack's unit buttons queue: a footman (20 s), then nine archers (25 s each), with room for all ten.
		Building barrack = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK)[0];
		int id = barrack.getID(), level = barrack.getCommonModel().getLevel();
		UnitProductionManager productions = SingletonMono<UnitProductionManager>.Instance;
		productions.addProduction(id, level, AdminID.getNextValidID(), TID.TID_FOOTMAN, 1, -1, -1, false);
		for (int i = 0; i < 9; i++)
			productions.addProduction(id, level, AdminID.getNextValidID(), TID.TID_ARCHER, 1, -1, -1, false);
		ResourceManager resources = me.getResourceM();
		int max = resources.getMaxValue(EResource.POBLATION);
		resources.setMaxValue(EResource.POBLATION, resources.getCurrentValue(EResource.POBLATION) + 10);
		reminders.setArmyReadyNotification();
		resources.setMaxValue(EResource.POBLATION, max);
		for (int i = 0; i < 9; i++)
			productions.removePartOfTheProduction(id, level, TID.TID_ARCHER, 1);
		productions.removePartOfTheProduction(id, level, TID.TID_FOOTMAN, 1);
		var army = scheduled.Find(n => n.text == "Your army is ready for battle!");
		Assert.InRange((army.triggerAt - System.DateTime.UtcNow).TotalSeconds, 243, 245);

		// Two barracks train at once, each on its own clock: a footman in one, two in the other, with room for two: the
		// army is full when the first footman of each is done.
		int other = AdminID.getNextValidID();
		productions.addProduction(id, level, AdminID.getNextValidID(), TID.TID_FOOTMAN, 1, -1, -1, false);
		for (int i = 0; i < 2; i++)
			productions.addProduction(other, level, AdminID.getNextValidID(), TID.TID_FOOTMAN, 1, -1, -1, false);
		resources.setMaxValue(EResource.POBLATION, resources.getCurrentValue(EResource.POBLATION) + 2);
		reminders.setArmyReadyNotification();
		resources.setMaxValue(EResource.POBLATION, max);
		productions.removePartOfTheProduction(id, level, TID.TID_FOOTMAN, 1);
		for (int i = 0; i < 2; i++)
			productions.removePartOfTheProduction(other, level, TID.TID_FOOTMAN, 1);
		army = scheduled.FindLast(n => n.text == "Your army is ready for battle!");
		Assert.InRange((army.triggerAt - System.DateTime.UtcNow).TotalSeconds, 18, 20);

		// The next bounty's time, as the server's game state carries it (a server time).
		DailyQuests bounties = me.getChapterPerArea().getChapter().getDailyQuests();
		int next = bounties.nextAvailable;
		bounties.nextAvailable = (int)now + 3600;
		reminders.setNextBanditQuestAvailableNotification();
		bounties.nextAvailable = next;
		var bounty = scheduled.Find(n => n.text == "A new bandit bounty is waiting.");
		Assert.InRange((bounty.triggerAt - System.DateTime.UtcNow).TotalSeconds, 3590, 3600);
		foreach (TID comeBack in COME_BACK)
			Assert.Contains(scheduled, n => n.text == TextModel.findByNameAndReplaceLbs(comeBack));
		UTNotifications.Manager.Instance.CancelAllNotifications();
	}

	[Fact]
	public void afterTheThirdNoTheRatingPromptStaysAwayAfterABattle()
	{
		// A player who put the rating off twice, the second day gone by, says "No" a third time.
		SaveSys save = Singleton<SaveSys>.Instance;
		string later = save.getString("RATE_APP_CURRENT_LATER", string.Empty, SaveSys.Mode.Local);
		save.setString("RATE_APP_CURRENT_LATER", "2", SaveSys.Mode.Local);
		save.setString("RATE_APP_NEXT_TIME", (SingletonMono<GlobalTimePlanner>.Instance.nowSec() - 1).ToString(), SaveSys.Mode.Local);
		new RateApp(0.1f);
		game.run("run 0.5", "press BothGUIManager/ConfirmationDialog/Dialog/Footer/Cancel", "run 0.5");

		// A battle (one footman dropped, then ended), and back on the map.
		const string MARCH_MENU = "BigMap/Map/WorldGUI/PVEMovableItemSelectedGUI/Buttons/";
		game.trainFootmen(1);
		game.run("press GUIManager/HUD/Buttons/MapButton", "run 4", "touch 698 704", "press BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/AttackButton",
			"run 8", "press " + MARCH_MENU + "BattleButton", "run 8");
		Assert.True(SingletonMono<SceneManager>.Instance.isAttack());
		game.run("press AttackObjects/AttackGUIManager/UnitsButtonsManager/SquadsScroll/Squads/SpawnButton(Clone)", "touch 50 60", "run 1",
			"press AttackObjects/AttackGUIManager/AttackingHUD/EndBattleButton", "press AttackObjects/AttackGUIManager/AttackingHUD/EndBattleButton",
			"run 3", "press AttackObjects/AttackGUIManager/EndDialog/Dialog/Footer/Exit", "run 8");
		Assert.True(SingletonMono<SceneManager>.Instance.isBigMapScene());
		Assert.DoesNotContain("Enjoying the game?", texts("BothGUIManager/ConfirmationDialog"));
		game.run("press GUIManager/HUD/Buttons/HomeButton", "run 4");
		save.setString("RATE_APP_CURRENT_LATER", later, SaveSys.Mode.Local);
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
	public void aClanWithCrownsSeesItsPlaceAndTheClanPayoutInTheTopClansTab()
	{
		// A new player signs up; the server then holds what a finished tutorial and won PVP battles (which no test
		// plays) leave: the last step and 100 crowns. At the log-in it creates a clan and opens the top clans tab.
		string root = StartTests.newRoot("clan");
		string address = "127.0.0.1:" + StartTests.freePort();
		StartTests.runHost(root, address);
		StartTests.editUsers(root, user =>
		{
			user["save"]["TUTURIAL_STEPS"] = "5";
			user["state"]["pi"]["cr"] = "100";
		});

		string output = StartTests.runHost(root, address, string.Join("\n", "run 2", "press GUIManager/HUD/Counters/RightTopCounters/ClanButton", "run 1",
			"press " + CLAN + "NoClan/CreateClanButton", "run 1", "type " + CREATE + "LeftContent/ClanNameInput Wolves", "type " + CREATE + "LeftContent/ClanTagInput WLF",
			"run 1", "press " + CREATE + "CreateClanButton", "run 2", "press " + DIALOGS + "ImageBg/Headers/Exit", "run 1",
			"press GUIManager/HUD/Counters/LefttTopCounters/CrownsCounter/RankingButton", "run 2", "press " + RANK + "Tabs/TopClansButton", "run 2",
			"texts " + RANK + "TopClans/Top/Data/MyClanRank", "quit") + "\n");
		// The first place's ClanHonorPayout (a player at the first place earns 100).
		Assert.Contains("MyClanRank/RankText: Clan rank 1: 300 honor", output);
	}

	[Fact]
	public void theTopClansPayoutButtonShowsWhatClansAndTheirMembersEarn()
	{
		game.run("press GUIManager/HUD/Counters/LefttTopCounters/CrownsCounter/RankingButton", "run 2", "press " + RANK + "Tabs/TopClansButton", "run 2",
			"press " + RANK + "TopClans/Top/Data/HonorPayoutButton", "run 1");
		Assert.Contains("ClanHonorPayoutInfo(Clone)/IndividualAmount: ", texts(DIALOGS + "Contents/ClanHonorPayoutDialog"));
		game.run("press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");
	}

	[Fact]
	public void aSharedReplayPutsEachSidesCrownsOnItsCard()
	{
		// The attacker won 12 crowns, the defender lost 8 (no caller in the build shares a replay yet).
		var replay = new GarnoVik.Replay.ReplayLog(SimpleJSON.JSONNode.Parse(
			"{\"i\":\"shared1\",\"ai\":{\"pi\":{\"pn\":\"Raider\"}},\"dgs\":{\"pi\":{\"pn\":\"Keeper\"}},\"bi\":{\"cr\":{\"a\":12,\"d\":-8}}}"));
		GUIChat chat = SingletonMono<GUIManager>.Instance.getChat();
		chat.specialMsgShareReplay(replay, false);
		game.run("run 1");
		ChatMessageInfo shared = chat.getChatSys().getAllMessages().Find(m => m.payLoad.replayID == "shared1");
		Assert.Equal("Raider", shared.playerData.name);
		Assert.Equal(12, shared.payLoad.playerCrownDiference);
		Assert.Equal(-8, shared.payLoad.enemyCrownDiference);
	}

	[Fact]
	public void anHonorTierIsEarnedAtItsOwnPoints()
	{
		// Exactly 400 honor reaches the 400 tier's gems (the first tier's gems collected): the ranking button counts it.
		Honor honor = Singleton<DataPersistent>.Instance.getMainPlayer().getHonor();
		int points = honor.getPoints();
		GUICrownCounter counter = Object.FindObjectOfType<GUICrownCounter>();
		honor.setHonor(400, 1);
		counter.updateNotificationBadge();
		string badge = texts("GUIManager/HUD/Counters/LefttTopCounters/CrownsCounter/RankingButton");
		honor.setHonor(points, 0); // nothing in the build collects a gems pack
		counter.updateNotificationBadge();
		Assert.Contains("NotificationBadgeText: 1", badge);
	}

	[Fact]
	public void aDonationIsRefusedWhenTheTargetMovedAfterItsRoomWasConfirmed()
	{
		// A send awaits both answers for a target last seen at (10, 10); the room answer comes first, then the
		// target's cell, now (11, 10): the send is refused and the loading cover goes.
		var donate = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.DonateTroopDialog).GetComponent<GUIDonateTroopDialog>();
		var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
		typeof(GUIDonateTroopDialog).GetField("_requestWaiting", flags).SetValue(donate, 2);
		typeof(GUIDonateTroopDialog).GetField("_cancelSend", flags).SetValue(donate, false);
		typeof(GUIDonateTroopDialog).GetField("_playerCell", flags).SetValue(donate, new Point(10, 10));
		typeof(GUIDonateTroopDialog).GetField("_unitsToSend", flags).SetValue(donate, new UnitProfiles());
		GameObject cover = donate.transform.Find("Bot/BlackBg").gameObject;
		cover.SetActive(true);
		foreach (var (handler, reply) in new[] { ("onAnswerSupportDetailsToSend", "{\"occupied\":0,\"total\":5}"), ("onAnswerPlayerPosToSend", "{\"x\":11,\"y\":10}") })
		{
			var answer = new Warlanders.Networking.SendCmd(null, Warlanders.Networking.CMD.IdToCell, (System.Action<Warlanders.Networking.ClientAction>)null);
			answer.setResponseWWW(System.Net.HttpStatusCode.OK, reply);
			typeof(GUIDonateTroopDialog).GetMethod(handler, flags).Invoke(donate, new object[] { answer });
		}
		Assert.False(cover.activeSelf);
		game.run("frames 2");
		Assert.Contains("Your clanmate moved", texts("BothGUIManager"));
	}
}
