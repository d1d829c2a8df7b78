using System.Collections.Generic;
using System.IO;
using System.Linq;
using Warlanders.Networking;
using Xunit;

[Collection("game")]
public class ReplayTests
{
	const string CONTENTS = "GUIManager/DialogManager/Dialogs/Contents/";
	const string END = "AttackObjects/AttackGUIManager/EndDialog/";

	readonly GameFixture game;

	public ReplayTests(GameFixture game)
	{
		this.game = game;
		game.run("run 1");
	}

	[Fact]
	public void aWonBattleIsInTheBattleLogAndItsReplayPlaysItToTheSameEndAndGoesHome()
	{
		game.trainFootmen(12);
		int troops = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().getUnitsCount();

		// The whole army attacks the farm and destroys it.
		game.run("press GUIManager/HUD/Buttons/MapButton", "run 4", "touch 702 696", "press BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/AttackButton",
			"run 8", "press BigMap/Map/WorldGUI/PVEMovableItemSelectedGUI/Buttons/BattleButton", "run 8",
			"press AttackObjects/AttackGUIManager/UnitsButtonsManager/SquadsScroll/Squads/SpawnButton(Clone)");
		for (int i = 0; i < troops; i++)
			game.run($"touch {50 + 2 * (i % 20)} {60 + 2 * (i / 20)}");
		List<string> battleEnd = runToTheEnd();
		Assert.Contains(END + "Dialog/Content/StarCounter/Percentage: 100%", battleEnd);
		game.run("press " + END + "Dialog/Footer/Exit", "run 5", "press GUIManager/HUD/Buttons/HomeButton", "run 5");
		Assert.True(SingletonMono<SceneManager>.Instance.isVillage());

		// The battle log lists it among the attacks; its row plays the replay.
		game.run("press GUIManager/HUD/Buttons/BattleLogButton", "run 1");
		string row = CONTENTS + "BattleLogDialog/Attacks/List/BattleLogElement(Clone)";
		Assert.Contains(row + "/Name: Old_Farm", GameHost.texts(row));
		Assert.Contains(row + "/Percentage: 100%", GameHost.texts(row));
		int battles = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getReplays().Count;
		game.run("press " + row, "run 4");
		Assert.True(SingletonMono<SceneManager>.Instance.isReplay());

		List<string> replayEnd = runToTheEnd();
		Assert.Equal(battleEnd.Where(t => !t.Contains("Footer")), replayEnd.Where(t => !t.Contains("Footer")));
		game.run("press " + END + "Dialog/Footer/Exit", "run 5");
		Assert.True(SingletonMono<SceneManager>.Instance.isVillage());
		// A replay is no battle of its own: the log the server sends home is as it was.
		Assert.Equal(battles, Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getReplays().Count);
	}

	[Fact]
	public void anAttackOnAnotherPlayerEndedEarlyReplaysToItsEndForTheAttackerAndInTheDefendersLog()
	{
		// A second player signs up on the game's server (a host of its own). On a copy of the server's data, some time
		// later (its session over, its node no longer online), this player logs in, attacks its village with the army, ends
		// the battle early and plays its replay.
		string defender = StartTests.newRoot("defender", true);
		StartTests.runHost(defender, URL.HOST + ":" + URL.PORT, "quit\n");
		string id = File.ReadAllLines(Path.Combine(defender, "client", "PlayerPrefs.txt")).First(l => l.Contains("\tLOGIN_USER_ID\t")).Split('\t')[2];
		game.trainFootmen(12);
		int troops = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().getUnitsCount();
		string world = StartTests.copyOf("attack", Path.Combine(game.root, "client"), Path.Combine(game.root, "server"));
		string cell = null;
		StartTests.editUsers(world, user =>
		{
			user["save"]["TUTURIAL_STEPS"] = "5";
			user["node"]["o"] = "0";
			if ((string)user["state"]["pi"]["pid"] == id)
				cell = $"{user["state"]["pi"]["m"]["x"]} {user["state"]["pi"]["m"]["y"]}";
		});
		var attack = new List<string> { "run 2", "press GUIManager/HUD/Buttons/MapButton", "run 4", "touch " + cell,
			"press BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/AttackButton", "run 8", "press BigMap/Map/WorldGUI/PVEMovableItemSelectedGUI/Buttons/BattleButton",
			"run 8", "press AttackObjects/AttackGUIManager/UnitsButtonsManager/SquadsScroll/Squads/SpawnButton(Clone)" };
		for (int i = 0; i < troops; i++)
			attack.Add($"touch {50 + 2 * (i % 20)} {60 + 2 * (i / 20)}");
		attack.AddRange(new[] { "run 10", "press AttackObjects/AttackGUIManager/AttackingHUD/EndBattleButton", "press AttackObjects/AttackGUIManager/AttackingHUD/EndBattleButton",
			"run 5", "texts " + END, "press " + END + "Dialog/Footer/Exit", "run 5", "press GUIManager/HUD/Buttons/HomeButton", "run 5",
			"press GUIManager/HUD/Buttons/BattleLogButton", "run 1", "?", "press " + CONTENTS + "BattleLogDialog/Attacks/List/BattleLogElement(Clone)", "run 25",
			"texts " + END, "quit" });
		string attacked = StartTests.runHost(world, "127.0.0.1:" + StartTests.freePort(), string.Join("\n", attack) + "\n");

		// The defender logs in: its battle log lists the defence, whose replay ends at the percentage and loot of the attack.
		string row = CONTENTS + "BattleLogDialog/Defenses/List/BattleLogElement(Clone)";
		string defence = StartTests.runHost(StartTests.copyOf("defence", Path.Combine(defender, "client"), Path.Combine(world, "server")), "127.0.0.1:" + StartTests.freePort(),
			string.Join("\n", "run 2", "press GUIManager/HUD/Buttons/BattleLogButton", "run 1", "texts " + CONTENTS + "BattleLogDialog", "press " + row, "run 25", "texts " + END, "quit") + "\n");
		string[] attackThenReplay = attacked.Split("commands: frames");
		var battleEnd = attackThenReplay[0].Split('\n').Where(l => l.StartsWith(END) && !l.Contains("Footer")).ToList();
		string percentage = battleEnd.First(l => l.StartsWith(END + "Dialog/Content/StarCounter/Percentage: ")).Split(": ")[1];
		Assert.DoesNotContain("100%", percentage);
		Assert.Contains(row + "/Percentage: " + percentage, defence);
		// The attacker's own replay of it, from its battle log's attacks, ends there too.
		Assert.All(battleEnd, l => Assert.Contains(l, defence));
		Assert.All(battleEnd, l => Assert.Contains(l, attackThenReplay[1]));
	}

	/// <summary>Runs the battle until its end dialog shows; returns what the dialog shows.</summary>
	List<string> runToTheEnd()
	{
		for (int sec = 0; sec < 120 && GameHost.texts(END).Count == 0; sec++)
			game.run("run 1");
		return GameHost.texts(END);
	}
}
