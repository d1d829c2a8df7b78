using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Quests as a player plays them: a chapter quest and a daily bounty won in battle and claimed; the quest guy below its level.</summary>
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

	/// <summary>Runs SEC seconds a second at a time (the fixture answers "Are you still there?" between them).</summary>
	void run(int sec)
	{
		for (int n = 0; n < sec; n++)
			game.run("run 1");
	}

	/// <summary>Trains a full army, marches it from the map on the camp at X Y, wins there and comes back to the map.</summary>
	void win(int x, int y)
	{
		if (SingletonMono<SceneManager>.Instance.isBigMapScene())
			game.run("press " + HUD + "HomeButton", "run 4");
		game.trainFootmen(12);
		game.run("press " + HUD + "MapButton", "run 4", $"touch {x} {y}", "press " + NODE_MENU + "AttackButton", "run 8",
			"press BigMap/Map/WorldGUI/PVEMovableItemSelectedGUI/Buttons/BattleButton", "run 8");
		Assert.True(SingletonMono<SceneManager>.Instance.isAttack());
		BattleMap map = SingletonMono<BattleMap>.Instance;
		game.run("press AttackObjects/AttackGUIManager/UnitsButtonsManager/SquadsScroll/Squads/SpawnButton(Clone)#1");
		for (int n = map.getAttackManager().getAttackItems().getItems()[0].getRemainingCount(); n > 0; n--)
			game.run($"touch {50 + 2 * n} 60");
		BattleController battle = map.getAttackManager().getBattleController();
		for (int sec = 0; sec < 180 && !battle.isBattleEnded(); sec++)
			run(1);
		Assert.Equal(3, battle.getBattleInfo().getCurStars());
		run(2);
		game.run("press " + END + "Dialog/Footer/Exit");
		run(10);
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

		// A daily bounty that a won battle fulfils: to win one battle, else to deploy troops.
		string task = CHAPTER + "QuestInfoGUI/TaskText: ";
		string[] tasks = Enumerable.Range(1, 3).Select(n => game.run("press " + BUTTONS + n, "run 1", "texts " + CHAPTER + "QuestInfoGUI")).ToArray();
		int bounty = 1 + System.Array.FindIndex(tasks, t => t.Contains(task + "Win 1 "));
		if (bounty == 0)
			bounty = 1 + System.Array.FindIndex(tasks, t => t.Contains(task + "Deploy"));
		game.run("press " + BUTTONS + bounty, "run 1", "press " + CHAPTER + "QuestInfoGUI/AcceptQuestButton", "run 1", "press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");
		QuestModel bountyModel = quests().getCurQuest().getQuestModel();
		Assert.True(bountyModel.IsDailyChapterQuest);

		// The bounty's won battle, then its claim and its gems.
		win(697, 697);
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
		StartTests.editUsers(root, user => guy = QuestGuy.getClossestCellTo(new Point(int.Parse($"{user["state"]["pi"]["m"]["x"]}"), int.Parse($"{user["state"]["pi"]["m"]["y"]}"))));
		string output = StartTests.runHost(root, address, string.Join("\n", "run 2", "press " + HUD + "MapButton", "run 4", $"touch {guy.x} {guy.y}",
			"press " + NODE_MENU + "ScoutButton", "run 8", "objects QuestGuy", "quit") + "\n");
		Assert.Contains("QuestGuy  [", output);
		Assert.DoesNotContain("NullReferenceException", output);
	}
}
