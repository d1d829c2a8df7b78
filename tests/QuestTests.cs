using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Quests as a player plays them: a chapter quest and a daily bounty won in battle and claimed; the quest guy below its level, and at
/// level 2 its quest won in a battle against a player and its reward march home.</summary>
[Collection("game")]
public class QuestTests
{
	const string HUD = "GUIManager/HUD/Buttons/";
	const string DIALOGS = "GUIManager/DialogManager/Dialogs/";
	const string CHAPTER = DIALOGS + "Contents/ChapterInfoDialog/";
	const string NODE_MENU = "BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/";
	const string END = "AttackObjects/AttackGUIManager/EndDialog/";

	readonly GameFixture game;

	public QuestTests(GameFixture game)
	{
		this.game = game;
		game.run("run 1");
	}

	static Player player() => Singleton<DataPersistent>.Instance.getMainPlayer();

	static int gems() => player().getResourceM().getCurrentValue(EResource.GEMS);

	static AreaQuestSys quests() => player().getChapterPerArea().getQuestSys();

	/// <summary>The camp at X Y is won; back on the map.</summary>
	void win(int x, int y)
	{
		game.winCamp($"{x} {y}");
		Assert.True(SingletonMono<SceneManager>.Instance.isBigMapScene());
	}

	[Fact]
	public void aChapterQuestAndADailyBountyArePlayedInBattlesAndClaimed()
	{
		const string BUTTONS = CHAPTER + "ChapterInfoGUI/Scroll/Scrolleable/Buttons/QuestButton";
		game.run("run 3", "press " + HUD + "MapButton", "run 4", "press " + HUD + "QuestAvaliableButton", "run 1");
		game.run("press " + BUTTONS + "4", "press " + CHAPTER + "QuestInfoGUI/AcceptQuestButton", "run 1", "press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");
		Assert.Equal("Chapter 1 quest 1", quests().getCurQuest().getName());

		// The chapter quest's camp is won; its claim gives its gems.
		win(696, 701);
		Assert.True(quests().isThereAnyQuestToClaim());
		int before = gems();
		game.run("press " + HUD + "QuestLogButton", "run 1");
		Assert.Contains(CHAPTER + "QuestInfoGUI/AcceptQuestButton/Text: Claim", GameHost.texts(CHAPTER));
		game.run("press " + CHAPTER + "QuestInfoGUI/AcceptQuestButton", "run 1");
		Assert.Equal(before + 10, gems());
		Assert.Equal(1, quests().getQuestCounter());

		// The daily bounty that the fewest won battles fulfil (the three ask three different actions): to win N battles, or to
		// deploy N troops, a full army in each battle.
		string[] tasks = Enumerable.Range(1, 3).Select(n => game.run("press " + BUTTONS + n, "run 1", "texts " + CHAPTER + "QuestInfoGUI")).ToArray();
		int army = player().getResourceM().getMaxValue(EResource.POBLATION);
		int[] battles = tasks.Select(t => Regex.Match(t, "TaskText: (Win|Deploy) (\\d+) ")).Select(ask => !ask.Success ? int.MaxValue
			: ask.Groups[1].Value == "Win" ? int.Parse(ask.Groups[2].Value) : (int.Parse(ask.Groups[2].Value) + army - 1) / army).ToArray();
		int bounty = 1 + System.Array.IndexOf(battles, battles.Min());
		game.run("press " + BUTTONS + bounty, "run 1", "press " + CHAPTER + "QuestInfoGUI/AcceptQuestButton", "run 1", "press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");
		QuestModel bountyModel = quests().getCurQuest().getQuestModel();
		Assert.True(bountyModel.IsDailyChapterQuest);

		// The bounty's won battles, at two camps (a camp stays under attack four minutes from its battle's start), then its
		// claim and its gems.
		win(697, 697);
		if (battles.Min() > 1)
			win(702, 696);
		Assert.True(quests().isThereAnyQuestToClaim());
		before = gems();
		game.run("press " + HUD + "QuestLogButton", "run 1", "press " + CHAPTER + "QuestInfoGUI/AcceptQuestButton", "run 1");
		game.acceptIfAsked();
		Assert.Equal(before + QuestChapterModel.FindByName("Chapter 1").getRewardLoot(bountyModel.QualityTag, TID.TID_GEMS), gems());
		game.run("press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");

		game.run("press " + HUD + "HomeButton", "run 4");
	}

	[Fact]
	public void theQuestGuyIsScoutedBelowTheDailyQuestsLevel()
	{
		// A new player (level 1; the quest guy's quests start at level 2) signs up, logs in and scouts the quest guy.
		string root = StartTests.newRoot("questguy", true), address = "127.0.0.1:" + StartTests.freePort();
		StartTests.runHost(root, address, "quit\n");
		Point guy = default;
		StartTests.editUsers(root, user =>
		{
			user["save"]["TUTURIAL_STEPS"] = "5";
			guy = QuestGuy.getClossestCellTo(new Point(int.Parse($"{user["state"]["pi"]["m"]["x"]}"), int.Parse($"{user["state"]["pi"]["m"]["y"]}")));
		});
		string output = StartTests.runHost(root, address, string.Join("\n", "run 2", "press " + HUD + "MapButton", "run 4", $"touch {guy.x} {guy.y}",
			"press " + NODE_MENU + "ScoutButton", "run 8", "objects QuestGuy", "quit") + "\n");
		Assert.Contains("QuestGuy  [", output);
		Assert.DoesNotContain("NullReferenceException", output);
	}

	[Fact]
	public void theQuestGuysQuestAtLevel2IsWonAgainstAPlayerAndItsRewardMarchReachesTheVillage()
	{
		// Another player signs up beside the village (on a copy of the game's server). A log-in at level 2 (a copy of the
		// game's data with that server) doing a chapter bounty to win two battles: the quest guy's offer is taken, the
		// other player's village is won, which takes crowns, and the next offer claims it and sends the reward.
		// The army home from the earlier battles' marches, and full.
		game.fullArmyAtHome();
		Point guy = QuestGuy.getClossestCellTo(player().getPlayerInfo().getMapCell());
		string rival = StartTests.copyOf("rival", Path.Combine(game.root, "server"));
		StartTests.runHost(rival, "127.0.0.1:" + StartTests.freePort(), "quit\n");
		string copy = StartTests.copyOf("questguy", Path.Combine(game.root, "client"), Path.Combine(rival, "server"));
		string me = player().getPlayerInfo().getPlayerID(), rivalCell = null, rivalName = null;
		StartTests.editUsers(copy, user =>
		{
			user["save"]["TUTURIAL_STEPS"] = "5";
			user["node"]["o"] = "0";
			user["state"]["pi"]["l"] = "2";
			if ((string)user["state"]["pi"]["pid"] != me)
			{
				rivalCell = $"{user["state"]["pi"]["m"]["x"]} {user["state"]["pi"]["m"]["y"]}";
				rivalName = (string)user["state"]["pi"]["pn"];
			}
			else
				user["state"]["aqst"] = JsonNode.Parse($$"""[{"t":"{{(int)TID.TID_CHAPTER_1}}","l":"1","p":[],"d":"0","c":"0","daq":{"dd":"1","ct":"0","ar":[""" +
					string.Join(",", new[] { TID.TID_QUEST_DAILY_GOLD_4, TID.TID_QUEST_DAILY_GOLD_2, TID.TID_QUEST_DAILY_GOLD_3 }.Select(q => $$"""{"rt":"{{(int)TID.TID_GEMS}}","t":"{{(int)q}}"}""")) + "]}}]");
		});
		const string MARCH = "BigMap/Map/WorldGUI/MovableItemsContainer/BigMapMovableItem(Clone)";
		string scout = $"touch {guy.x} {guy.y}\npress {NODE_MENU}ScoutButton\nrun 8";
		var commands = new List<string> { "run 2", "press " + HUD + "MapButton", "run 4", scout, "press QuestGuy/Offer2", "press QuestGuy/AcceptButton",
			"press " + GameFixture.ACCEPT, "run 6", "touch " + rivalCell, "press " + NODE_MENU + "AttackButton", "run 8",
			"press BigMap/Map/WorldGUI/PVEMovableItemSelectedGUI/Buttons/BattleButton", "run 8", "texts AttackObjects/AttackGUIManager/HUD/Texts",
			"press AttackObjects/AttackGUIManager/UnitsButtonsManager/SquadsScroll/Squads/SpawnButton(Clone)#1" };
		for (int i = player().getAttackSys().getUnitsCount(); i > 0; i--)
			commands.Add($"touch {50 + 2 * (i % 20)} {60 + 2 * (i / 20)}");
		string wait = string.Concat(Enumerable.Repeat("run 20\npress ModalPanel/Panel/Ok\n", 4));
		commands.AddRange(new[] { wait, "press " + END + "Dialog/Footer/Exit", "run 10", "objects " + HUD + "QuestGuyButton/claimRewardGO",
			"press " + HUD + "QuestLogButton", "run 1", "texts " + CHAPTER + "QuestInfoGUI", "press " + DIALOGS + "ImageBg/Headers/Exit", "run 1",
			scout, "press QuestGuy/Offer3", "press QuestGuy/AcceptButton", "run 2", "objects " + MARCH + "/nameText", "texts GUIMarchButtonsDispatcher",
			wait, "?", "objects " + MARCH, "texts " + HUD, "quit" });
		string[] output = StartTests.runHost(copy, "127.0.0.1:" + StartTests.freePort(), string.Join("\n", commands) + "\n").Split("commands: frames");
		Assert.Contains("Defender/NamePlayerText: " + rivalName, output[0]);
		Assert.Contains("QuestGuyButton/claimRewardGO", output[0]);
		// The bounty counted the win once.
		Assert.Contains(CHAPTER + "QuestInfoGUI/TaskText: Win 2 battle(s).", output[0]);
		Assert.DoesNotContain(CHAPTER + "QuestInfoGUI/AcceptQuestButton/Text: Claim", output[0]);
		Assert.Contains(MARCH, output[0]);
		Assert.Contains("ResourceMarchButton(Clone)/Time: ", output[0]);
		Assert.DoesNotContain(MARCH, output[1]);
		Assert.Contains("QuestGuyButton/counterText: 0/10", output[1]);
		// The offers taken were of level 2, as the client stored them.
		var state = JsonNode.Parse(File.ReadAllText(Path.Combine(copy, "server", "gameserver.json")))["users"][me]["state"];
		Assert.All(state["qst"]["r"].AsArray().Skip(1), quest => Assert.Equal("2", (string)quest["l"]));
		Assert.Equal("1", (string)state["aqst"][0]["c"]);
	}
}
