using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>A new player's start as host processes: the tutorial played by typed commands, with log-ins between its steps.</summary>
[Collection("game")]
public class TutorialTests
{
	const string TEXT = "Tutorial/GUI/Images/TextBoxRight/Text: ";

	const string CONTENTS = "GUIManager/DialogManager/Dialogs/Contents/";
	const string EXIT = "GUIManager/DialogManager/Dialogs/ImageBg/Headers/Exit";

	[Fact]
	public void newPlayerPlaysTheTutorialToItsEndAndEachLogInResumesTheSavedStep()
	{
		string root = StartTests.newRoot("tutorial");
		string address = "127.0.0.1:" + StartTests.freePort();

		// The caged old guy talks (two taps on the dimmed background), the footman is selected for us, 15 taps on
		// cells south of the enemy base drop the 15 footmen, they destroy it; the end dialog leads to the big map,
		// where the arrow points home. In the village the arrow leads to the barrack (at 80,76), its train button,
		// the hold on the footman until the camps are full, finish now and the dialog's exit.
		var first = new List<string> { "run 3", "press Tutorial/GUI/Background", "run 1", "texts Tutorial", "press Tutorial/GUI/Background", "run 2" };
		for (int i = 0; i < 5; i++)
			first.AddRange(new[] { "touch 80 60", "touch 70 62", "touch 90 62" });
		first.AddRange(new[] { "run 60", "texts AttackObjects/AttackGUIManager/EndDialog", "press AttackObjects/AttackGUIManager/EndDialog/Dialog/Footer/Exit", "run 5", "texts Tutorial",
			"press GUIManager/HUD/Buttons/HomeButton", "run 5", "texts Tutorial", "touch 84 80", "run 1", "press GUIManager/BuildingsButtons/BarrackTroopsButton", "run 2",
			"hold " + CONTENTS + "BarrackDialog/UnitButtons/UnitList/Unit Footman 6", "press " + CONTENTS + "BarrackDialog/UnitProduction/Production/FinishElemnts/FinishButton",
			"press " + EXIT, "run 2", "texts Tutorial", "quit" });
		string output = runHost(root, address, first);
		Assert.Contains("start-up task done: SignUpTask", output);
		Assert.Contains("[host] in the tutorial", output);
		Assert.Contains(TEXT + "Drop your troops to free me.", output);
		Assert.Contains("EndDialog/Dialog/Header/Text: Victory", output);
		Assert.Contains("EndDialog/Dialog/Content/StarCounter/Percentage: 100%", output);
		Assert.Contains(TEXT + "Prepare your army in the village.", output);
		Assert.Contains("Tutorial/GUI/Images/TextBox/Text: Train troops in the barrack.", output);
		Assert.Contains("Tutorial/GUI/Images/TextBox/Text: Build a tower to defend the village.", output);

		// The log-in resumes at the tower: shop, defense, archer tower, accept, the tower (68,108; the first tap
		// drops the placement's selection), finish now. Then the name: a tap on the old guy's words, a too short
		// name, a good one with a letter outside ASCII.
		const string NAME = "Tutorial/GUI/TutorialSetNameDialog/Dialog/";
		output = runHost(root, address, new List<string> { "run 3", "texts Tutorial", "press GUIManager/HUD/Buttons/ShopButton",
			"press " + CONTENTS + "GUIShop/CategoriesAdjust/Categories/DefenseCategory", "press " + CONTENTS + "GUIShopDialog/Categories/List/Archer Tower",
			"press GUIManager/WorldGUI/ConstructionButtons/ConstructionAcceptSprite", "run 1", "touch 74 114", "touch 74 114",
			"press GUIManager/BuildingsButtons/FinishNowButton", "press " + GameFixture.ACCEPT, "run 2", "texts Tutorial", "press Tutorial/GUI/Images/TextBoxRight",
			"type " + NAME + "Content/InputField ab", "press " + NAME + "Footer/Accept", "texts BothGUIManager/AlertMessages",
			"type " + NAME + "Content/InputField Chéf", "press " + NAME + "Footer/Accept", "run 1", "texts Tutorial", "quit" });
		Assert.Contains("start-up task done: LoginTask", output);
		Assert.Contains("Tutorial/GUI/Images/TextBox/Text: Build a tower to defend the village.", output);
		Assert.Contains(TEXT + "What is your name, chief?", output);
		Assert.Contains("The name needs at least 3 letters.", output);
		Assert.Contains(TEXT + "Complete achievements to earn gems.", output);

		// The log-in resumes at the achievements, with the name as typed: their button, the dialog's exit; the
		// tutorial ends and goes.
		output = runHost(root, address, new List<string> { "run 3", "texts GUIManager/HUD/Counters/LefttTopCounters/ExpCounter/Name", "texts Tutorial", "press GUIManager/HUD/Counters/LefttTopCounters/AchievementsButton",
			"run 1", "press " + EXIT, "run 3", "texts Tutorial", "objects GUIManager/HUD/Buttons/MapButton", "quit" });
		Assert.Contains(TEXT + "Complete achievements to earn gems.", output);
		Assert.Contains("ExpCounter/Name: Chéf", output);
		string after = output.Substring(output.IndexOf("tutorial_step07_achievement"));
		Assert.DoesNotContain("Tutorial/", after);
		Assert.Contains("GUIManager/HUD/Buttons/MapButton", after);
	}

	[Fact]
	public void theSpellHouseHelperStartsWhenTheFirstSpellHouseIsBuilt()
	{
		// A new player whose tutorial is done.
		string root = StartTests.newRoot("tutorial", true);

		// Shop, army, spell house (placed at 68,108), accept, the house (the first tap drops the placement's
		// selection), finish now. The finish hides the house's buttons: a tap unselects it and the helper's arrow
		// points at it; a tap selects it and the arrow moves to its spells button, which opens the spell dialog
		// (the hand's turn). "?" (the host's help line) separates what each step shows.
		string output = runHost(root, "127.0.0.1:" + StartTests.freePort(), new List<string> { "run 2", "press GUIManager/HUD/Buttons/ShopButton",
			"press " + CONTENTS + "GUIShop/CategoriesAdjust/Categories/ArmyCategory", "press " + CONTENTS + "GUIShopDialog/Categories/List/Spell House",
			"press GUIManager/WorldGUI/ConstructionButtons/ConstructionAcceptSprite", "run 1", "touch 74 114", "touch 74 114",
			"press GUIManager/BuildingsButtons/FinishNowButton", "press " + GameFixture.ACCEPT, "run 2",
			"touch 74 114", "run 1", "objects BothGUIManager/GUIArrowWorld", "?", "touch 74 114", "run 1", "objects BothGUIManager/GUIArrowWorld", "?",
			"press GUIManager/BuildingsButtons/SpellsButton", "run 1", "objects BothGUIManager/GUIArrowWorld", "quit" });
		string[] steps = output.Split("commands: frames");
		Assert.Contains("[host] in the village", steps[0]);
		Assert.Contains("BothGUIManager/GUIArrowWorld", steps[0]);
		Assert.Contains("BothGUIManager/GUIArrowWorld", steps[1]);
		Assert.DoesNotContain("GUIArrowWorld", steps[2]);
	}

	static string runHost(string root, string address, List<string> commands)
	{
		return StartTests.runHost(root, address, string.Join("\n", commands) + "\n");
	}
}
