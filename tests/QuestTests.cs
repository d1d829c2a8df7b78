using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Quests as a player plays them: a chapter quest and a daily bounty won in battle and claimed, the quest guy's offer and its reward march.</summary>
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

	/// <summary>Runs SEC seconds, answering "Are you still there?" when it asks.</summary>
	void run(int sec)
	{
		for (int n = 0; n < sec; n++)
		{
			game.run("run 1");
			if (GameObject.Find("ModalPanel/Panel/Ok") != null)
				game.run("press ModalPanel/Panel/Ok");
		}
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
	public void aChapterQuestADailyBountyAndTheQuestGuysQuestArePlayedInBattlesAndClaimed()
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

		// At level 2 (reaching it starts the default daily quest in the first slot) the quest guy offers quests of level 2.
		player().getPlayerInfo().setPlayerLevel(2);
		Point guy = QuestGuy.getClossestCellTo(player().getPlayerInfo().getMapCell());
		game.run($"touch {guy.x} {guy.y}", "press " + NODE_MENU + "ScoutButton");
		run(8);
		Assert.True(SingletonMono<SceneManager>.Instance.isQuestGuy());
		Assert.All(Object.FindObjectOfType<QuestGuy>().getQuestOffers().Skip(1), offer => Assert.Equal(2, offer.getQuest().getQuestModel().Level));
		game.run("press QuestGuy/Offer2", "press QuestGuy/AcceptButton");
		game.acceptIfAsked();
		run(6);
		Assert.True(player().getDailyQuestSys().isDoingAQuest());

		// The bounty's won battle, then its claim and its gems.
		win(697, 697);
		Assert.True(quests().isThereAnyQuestToClaim() && player().getDailyQuestSys().isThereAnyQuestToClaim());
		before = gems();
		game.run("press " + HUD + "QuestLogButton", "run 1", "press " + CHAPTER + "QuestInfoGUI/AcceptQuestButton", "run 1");
		game.acceptIfAsked();
		Assert.Equal(before + QuestChapterModel.FindByName("Chapter 1").getRewardLoot(bountyModel.QualityTag, TID.TID_GEMS), gems());
		game.run("press " + DIALOGS + "ImageBg/Headers/Exit", "run 1");

		// Taking the quest guy's next offer claims the finished one: its reward march goes to the village and arrives.
		MoveController moves = SingletonMono<BigMap>.Instance.getMoveController();
		game.run($"touch {guy.x} {guy.y}", "press " + NODE_MENU + "ScoutButton");
		run(8);
		game.run("press QuestGuy/Offer3", "press QuestGuy/AcceptButton");
		game.acceptIfAsked();
		run(2);
		Assert.Equal(2, player().getDailyQuestSys().getQuestGuyHistory().getSelected());
		MovableItem reward = moves.getMovableItems().Single(m => m.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_RESOURCE);
		Assert.Equal(player().getPlayerInfo().getMapCell(), reward.getMoveInfo().dest);
		for (int sec = 0; sec < 600 && moves.getMovableItems().Contains(reward); sec += 10)
			run(10);
		Assert.DoesNotContain(reward, moves.getMovableItems());

		game.run("press " + HUD + "HomeButton", "run 4");
		player().getPlayerInfo().setPlayerLevel(1);
	}

	[Fact]
	public void theQuestGuyIsScoutedBelowTheDailyQuestsLevel()
	{
		Assert.Equal(1, player().getPlayerInfo().getPlayerLevel());
		game.run("press " + HUD + "MapButton", "run 4");
		Point guy = QuestGuy.getClossestCellTo(player().getPlayerInfo().getMapCell());
		game.run($"touch {guy.x} {guy.y}", "press " + NODE_MENU + "ScoutButton");
		run(8);
		Assert.True(SingletonMono<SceneManager>.Instance.isQuestGuy());
		Assert.NotEmpty(Object.FindObjectOfType<QuestGuy>().getQuestOffers());
		game.run("press " + HUD + "MapButton", "run 4", "press " + HUD + "HomeButton", "run 4");
	}
}
