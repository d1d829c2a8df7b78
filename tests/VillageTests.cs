using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

[Collection("game")]
public class VillageTests
{
	const string CONTENTS = "GUIManager/DialogManager/Dialogs/Contents/";
	const string EXIT = "GUIManager/DialogManager/Dialogs/ImageBg/Headers/Exit";

	readonly GameFixture game;

	public VillageTests(GameFixture game)
	{
		this.game = game;
		game.run("run 1");
	}

	[Fact]
	public void theStartEndsInTheVillageWithTheStartingBuildings()
	{
		Assert.True(game.started);
		Assert.True(SingletonMono<SceneManager>.Instance.isVillage());
		var buildings = SingletonMono<BattleMap>.Instance.getDefenderTeam().getBuildings();
		Assert.Contains(buildings, b => b.getCommonModel().getTID() == TID.TID_BUILDING_TOWN_HALL);
		Assert.Contains(buildings, b => b.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK);
		string name = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
		Assert.Contains("GUIManager/HUD/Counters/LefttTopCounters/ExpCounter/Name: " + name, GameHost.texts("GUIManager/HUD"));
	}

	[Fact]
	public void aCannonIsBuiltOnATimerFinishedUpgradedAndMovedAndWallsMoveAsARow()
	{
		Building cannon = build("DefenseCategory", "Cannon", TID.TID_BUILDING_CANNON);
		Assert.True(cannon.getController().isCreating());
		Assert.Contains("UpgradeBar", game.run("texts GUIManager/WorldGUI"));
		finishNow(cannon);
		Assert.False(cannon.getController().isCreating());

		game.select(cannon);
		game.run("press GUIManager/BuildingsButtons/UpgradeButton", "press " + CONTENTS + "UpgradeDataDialog/Footer/Button");
		game.acceptIfAsked();
		Assert.True(cannon.getController().isUpgrading());
		finishNow(cannon);
		Assert.Equal(2, cannon.getCommonModel().getLevel());

		game.select(cannon);
		Point from = cannon.getCell(), step = freeStep(cannon);
		game.run($"drag {from.x + 6} {from.y + 6} {from.x + step.x + 6} {from.y + step.y + 6}");
		Assert.Equal(from + step, cannon.getCell());
		game.select(null);

		int walls = map().getAllBuidingsByType(TID.TID_BUILDING_WALL).Count;
		Building wall = build("DefenseCategory", "Wall", TID.TID_BUILDING_WALL);
		game.run("press GUIManager/WorldGUI/ConstructionButtons/ConstructionAcceptSprite");
		game.acceptIfAsked();
		game.run("press GUIManager/WorldGUI/ConstructionButtons/ConstructionDeclineSprite");
		var row = map().getAllBuidingsByType(TID.TID_BUILDING_WALL).Skip(walls).ToList();
		Assert.Equal(2, row.Count);
		game.select(wall);
		step = freeStep(row.ToArray());
		Point[] cells = row.Select(w => w.getCell() + step).ToArray();
		from = wall.getCell();
		game.run($"drag {from.x + 2} {from.y + 2} {from.x + step.x + 2} {from.y + step.y + 2}");
		Assert.Equal(cells, row.Select(w => w.getCell()).ToArray());
		game.select(null);
	}

	[Fact]
	public void aGoldMineFillsOverTimeAndATapCollectsIntoTheStoragesCapacity()
	{
		game.select(null);
		BuildingResource mine = (BuildingResource)map().getAllBuidingsByType(TID.TID_BUILDING_GOLD_MINE)[0];
		ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		int capacity = map().getAllBuidingsByType(TID.TID_BUILDING_TOWN_HALL).Concat(map().getAllBuidingsByType(TID.TID_BUILDING_GOLD_STORAGE))
			.Sum(b => b.buildingModel.MaxStoredGold);
		Assert.Equal(capacity, resources.getMaxValue(EResource.GOLD));

		// Two minutes of production (200 an hour, one unit at most per frame) in six long frames.
		int before = mine.getCollector().getAmount();
		float maxFrame = Time.maximumDeltaTime;
		Time.maximumDeltaTime = 20f;
		for (int i = 0; i < 6; i++)
			Engine.Frame(20f);
		Time.maximumDeltaTime = maxFrame;
		int produced = mine.getCollector().getAmount();
		Assert.True(produced >= before + 6);

		int gold = resources.getCurrentValue(EResource.GOLD);
		game.select(mine);
		Assert.Equal(0, mine.getCollector().getAmount());
		Assert.Equal(gold + produced, resources.getCurrentValue(EResource.GOLD));
	}

	[Fact]
	public void theBarrackTrainsAFootmanIntoTheArmyCamps()
	{
		Building barrack = map().getAllBuidingsByType(TID.TID_BUILDING_BARRACK)[0];
		ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		Assert.Equal(map().getAllBuidingsByType(TID.TID_BUILDING_ARMY_CAMP).Sum(b => b.buildingModel.HousingSpace), resources.getMaxValue(EResource.POBLATION));
		int troops = resources.getCurrentValue(EResource.POBLATION);

		game.select(barrack);
		game.run("press GUIManager/BuildingsButtons/BarrackTroopsButton");
		GameHost.hold(CONTENTS + "BarrackDialog/UnitButtons/UnitList/Unit Footman", 0.5f, TextWriter.Null);
		Assert.True(SingletonMono<UnitProductionManager>.Instance.isProductionOn(barrack.getID()));
		Assert.Contains("x1", game.run("texts " + CONTENTS + "BarrackDialog/UnitProduction/Production/UnitList"));

		game.run("press " + CONTENTS + "BarrackDialog/UnitProduction/Production/FinishElemnts/FinishButton", "frames 2");
		Assert.False(SingletonMono<UnitProductionManager>.Instance.isProductionOn(barrack.getID()));
		Assert.Equal(troops + 1, resources.getCurrentValue(EResource.POBLATION));
		game.run("press " + EXIT);
		game.select(null);
	}

	[Fact]
	public void aQueuedArcherTakenOutLeavesTheFootmanInTrainingAndFinishNowPricesTheTroopsThatFit()
	{
		// A new player whose tutorial is done (as TutorialTests starts one): empty army camps for 20. The barrack
		// (at 80,76): three footmen and an archer queued, the archer taken out; the three finished now. Then 20
		// footmen queued, of which 17 fit. "?" (the host's help line) separates what each step shows.
		const string PRODUCTION = CONTENTS + "BarrackDialog/UnitProduction/Production/";
		const string UNITS = CONTENTS + "BarrackDialog/UnitButtons/UnitList/";
		string root = StartTests.newRoot("barrack", true);
		string output = StartTests.runHost(root, "127.0.0.1:" + StartTests.freePort(), string.Join("\n", "run 2", "touch 84 80", "run 1",
			"press GUIManager/BuildingsButtons/BarrackTroopsButton", "run 1", "hold " + UNITS + "Unit Footman 1", "hold " + UNITS + "Unit Archer 0.5",
			"run 3", "texts " + PRODUCTION + "Bar", "?", "hold " + PRODUCTION + "UnitList/Unit Archer/Remove 0.5", "texts " + PRODUCTION, "?",
			"press " + PRODUCTION + "FinishElemnts/FinishButton", "hold " + UNITS + "Unit Footman 4", "run 12", "press " + PRODUCTION + "FinishElemnts/FinishButton",
			"frames 2", "texts BothGUIManager/ConfirmationDialog", "?", "press " + GameFixture.ACCEPT, "run 1", "texts GUIManager/HUD/Counters", "quit") + "\n");
		string[] steps = output.Split("commands: frames");
		string bar = PRODUCTION + "Bar/Text/Text: ";
		int before = int.Parse(steps[0].Substring(steps[0].IndexOf(bar) + bar.Length).Split('s')[0]);
		int after = int.Parse(steps[1].Substring(steps[1].IndexOf(bar) + bar.Length).Split('s')[0]);
		Assert.InRange(after, before - 2, before);
		Assert.Contains("Unit Footman/Amount: x3", steps[1]);
		Assert.DoesNotContain("Unit Archer", steps[1]);

		// The footman in training (about 5 s left) and 16 more at 20 s each: about 325 s, 2 gems.
		Assert.Contains("ConfirmationDialog/Dialog/Footer/Accept/Amount: 2", steps[2]);
		Assert.Contains("PoblationCounter/Text: 20", steps[3]);
		Assert.Contains("GemsCounter/Text: 247", steps[3]);
	}

	[Fact]
	public void aSupportCampTakesArrivingSupportTroopsUntilItIsFull()
	{
		SupportSys support = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
		HouseBuilding camp = (HouseBuilding)build("DefenseCategory", "Support Army", TID.TID_BUILDING_SUPPORT_ARMY);
		finishNow(camp);
		game.select(null);
		// What arriving support (another player's march, a support caravan) hands the village: ten footmen fill
		// the camp's 10, one more finds no room.
		var troops = new UnitProfiles();
		troops.createAndAddUnitPrototype(TID.TID_FOOTMAN, 1, 10);
		Assert.Equal(0, support.instantiateUnit(troops));
		var more = new UnitProfiles();
		more.createAndAddUnitPrototype(TID.TID_FOOTMAN, 1, 1);
		Assert.Equal(-2, support.instantiateUnit(more));
		Assert.Equal(10, camp.getCurHS());
		// The next battles go without them.
		support.clearUnitsThatAreInVillage();
	}

	[Fact]
	public void theLabResearchesAndTheSpellHouseEquipsASpellAndBrewsMana()
	{
		Building lab = build("ArmyCategory", "Research Lab", TID.TID_BUILDING_RESEARCH_LAB);
		finishNow(lab);
		game.select(lab);
		game.run("press GUIManager/BuildingsButtons/ResearchButton", "press " + CONTENTS + "ResearchLabDialog/Bot/Scroll/List/Scout March",
			"press " + CONTENTS + "UpgradeDataDialog/Footer/Button");
		game.acceptIfAsked();
		game.run("press " + CONTENTS + "ResearchLabDialog/Top/Production/FinishNowButton", "press " + GameFixture.ACCEPT, "press " + EXIT, "run 2");
		Assert.Equal(2, (int)Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT));

		// After a load of the village (home from the map, as a log-in loads it) the spell house brews: two spells are
		// equipped and the mana is brewed to full, and the server keeps it for the next load.
		SpellHouse house = spellsReady(game);
		SpellEquipped spells = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped();
		Assert.True(spells.isEquipped(TID.TID_SPELL_EARTH_QUAKE) && spells.isEquipped(TID.TID_SPELL_EMPOWER));
		ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		int full = resources.getMaxValue(EResource.MANA);
		Assert.True(full > 0);
		Assert.Equal(full, resources.getCurrentValue(EResource.MANA));
		Assert.False(SingletonMono<UnitProductionManager>.Instance.isProductionOn(house.getID()));

		// A log-in (a second host on a copy of the client's saved credentials and the server's data, the tutorial's last
		// step there as a played tutorial leaves it) finds the brewed mana in the spell dialog and both spells in an attack.
		game.trainFootmen(1);
		string copy = StartTests.copyOf("login", Path.Combine(game.root, "client"), Path.Combine(game.root, "server"));
		StartTests.editUsers(copy, user => user["save"]["TUTURIAL_STEPS"] = "5");
		string output = StartTests.runHost(copy, "127.0.0.1:" + StartTests.freePort(), string.Join("\n", "run 2",
			$"touch {house.getCell().x + house.getWidth() / 2} {house.getCell().y + house.getHeight() / 2}", "press GUIManager/BuildingsButtons/SpellsButton",
			"run 1", "texts " + CONTENTS + "SpellDialog/Mana", "press " + EXIT, "press GUIManager/HUD/Buttons/MapButton", "run 4", "touch 702 696",
			"press BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/AttackButton", "run 8",
			"press BigMap/Map/WorldGUI/PVEMovableItemSelectedGUI/Buttons/BattleButton", "run 8",
			"texts AttackObjects/AttackGUIManager/UnitsButtonsManager/Spells", "quit") + "\n");
		Assert.Contains($"SpellDialog/Mana/Text: {full}/{full}", output);
		Assert.Equal(2, output.Split("\n").Count(l => l.StartsWith("AttackObjects/AttackGUIManager/UnitsButtonsManager/Spells/SpawnButton(Clone)/Text: ")));
	}

	/// <summary>
	/// The spell house (with a mana storage, built where the game puts them if there is none); after a load of the
	/// village Earthquake and Empower are equipped and the mana is brewed and finished now.
	/// </summary>
	public static SpellHouse spellsReady(GameFixture game)
	{
		var village = new VillageTests(game);
		if (map().getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE).Count == 0)
		{
			village.finishNow(village.build("ArmyCategory", "Mana Storage", TID.TID_BUILDING_MANA_STORAGE));
			village.finishNow(village.build("ArmyCategory", "Spell House", TID.TID_BUILDING_SPELL_HOUSE));
		}
		village.goHome();
		var house = (SpellHouse)map().getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
		game.select(house);
		game.run("press GUIManager/BuildingsButtons/SpellsButton", "press " + CONTENTS + "SpellDialog/Spells/List/Spell Earth quake",
			"press " + CONTENTS + "SpellDialog/Spells/List/Spell Empower", "press " + CONTENTS + "SpellDialog/ButtonRechargeMana",
			"press " + CONTENTS + "SpellDialog/Production/FinishNowButton", "press " + EXIT);
		game.select(null);
		return house;
	}

	[Fact]
	public void aUnitMadeAfterTheVillageIsLoadedAnewCountsOnce()
	{
		spellsReady(game);
		// Home from a scout the village is loaded anew, with a new player; the previous one no longer takes the barrack's and
		// the spell house's production: a footman made is one body, a unit of mana one mana.
		game.run("press GUIManager/HUD/Buttons/MapButton", "run 4", "touch 703 700", "press BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/ScoutButton", "run 6",
			"press AttackObjects/AttackGUIManager/HUD/MapButton", "run 6", "press GUIManager/HUD/Buttons/HomeButton", "run 4");
		Assert.True(SingletonMono<SceneManager>.Instance.isVillage());
		UnitProductionManager production = SingletonMono<UnitProductionManager>.Instance;
		Building barrack = map().getAllBuidingsByType(TID.TID_BUILDING_BARRACK)[0];
		int bodies = map().getAttackerTeam().getUnits().Count;
		production.addProduction(barrack.getID(), 1, AdminID.getNextValidID(), TID.TID_FOOTMAN, 1, 20, SingletonMono<GlobalTimePlanner>.Instance.nowSec() + 20, false);
		production.finishOneUnitOfTheProductionInProgress(barrack.getID());
		Assert.Equal(bodies + 1, map().getAttackerTeam().getUnits().Count);

		Building house = map().getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
		ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		resources.setCurrentValue(EResource.MANA, 0);
		production.addResourceProduction(house.getID(), 1, TID.TID_BUILDING_SPELL_HOUSE, TID.TID_MANA, 1,
			SingletonMono<GlobalTimePlanner>.Instance.nowSec() + 1, 1);
		game.run("run 3");
		Assert.Equal(1, resources.getCurrentValue(EResource.MANA));
	}

	[Fact]
	public void aSmallTreeIsRemovedForItsCostFinishedNowAndStaysGoneAtTheNextLoad()
	{
		ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		EnvironmentEntity tree = map().getEnvEntities().First(e => e.getCommonModel().getTID() == TID.TID_ENV_FOREST_1);
		int gold = resources.getCurrentValue(EResource.GOLD);
		game.select(tree);
		game.run("press GUIManager/BuildingsButtons/RemoveButton");
		game.acceptIfAsked();
		Assert.True(tree.getController().isRemoving());
		Assert.Equal(System.Math.Max(gold - 100, 0), resources.getCurrentValue(EResource.GOLD));
		Assert.NotNull(GameObject.Find("GUIManager/WorldGUI/RemoveBar2/RemoveBar"));
		finishNow(tree);
		Assert.DoesNotContain(tree, map().getEnvEntities());

		goHome();
		Assert.DoesNotContain(map().getEnvEntities(), e => e.getCommonModel().getTID() == TID.TID_ENV_FOREST_1);
		Assert.Contains(map().getEnvEntities(), e => e.getCommonModel().getTID() == TID.TID_ENV_FOREST_2);
	}

	[Fact]
	public void aDefenseArmyGuardsTheVillageWithItsSquadAlsoAfterTheNextLoad()
	{
		DefenseArmy army = (DefenseArmy)build("DefenseCategory", "Defense Army", TID.TID_BUILDING_DEFENSE_ARMY);
		finishNow(army);
		Assert.Equal(3, army.getSquad().Count);
		game.select(army);
		game.run("press GUIManager/BuildingsButtons/DefenseArmyButton");
		Assert.Contains(CONTENTS + "DefArmyDialog/RightPanel/ChooseButton/Text: Defending with these troops", GameHost.texts(CONTENTS + "DefArmyDialog"));
		game.run("press " + EXIT);
		game.select(null);

		// The squad of a village loaded from the server comes from its stored defense units.
		goHome();
		army = (DefenseArmy)map().getAllBuidingsByType(TID.TID_BUILDING_DEFENSE_ARMY)[0];
		Assert.Equal(TID.TID_UNIT_IMPERIAL_INFANTRY, army.getUnitModel().TID);
		Assert.Equal(3, army.getSquad().Count);
	}

	static BattleMap map() => SingletonMono<BattleMap>.Instance;

	/// <summary>To the big map and home again: the village is loaded anew from the server's state.</summary>
	void goHome()
	{
		game.select(null);
		game.run("press GUIManager/HUD/Buttons/MapButton", "run 4", "press GUIManager/HUD/Buttons/HomeButton", "run 4");
		Assert.True(SingletonMono<SceneManager>.Instance.isVillage());
	}

	/// <summary>Shop -> category -> building -> accept where the game puts it (buying what is missing with gems).</summary>
	Building build(string category, string name, TID tid)
	{
		int count = map().getAllBuidingsByType(tid).Count;
		game.run("press GUIManager/HUD/Buttons/ShopButton", "press " + CONTENTS + "GUIShop/CategoriesAdjust/Categories/" + category,
			"press " + CONTENTS + "GUIShopDialog/Categories/List/" + name, "press GUIManager/WorldGUI/ConstructionButtons/ConstructionAcceptSprite");
		game.acceptIfAsked();
		game.run("run 1");
		return map().getAllBuidingsByType(tid)[count];
	}

	void finishNow(BattleMapGameEntity building)
	{
		game.select(building);
		// A level reached shows its dialog for two seconds; the building buttons wait for it.
		game.run("press GUIManager/BuildingsButtons/FinishNowButton", "press " + GameFixture.ACCEPT, "run 2");
	}

	/// <summary>The shortest move down the map (in steps of the 4-cell grid the drags use) to a free place for all of them.</summary>
	static Point freeStep(params Building[] group)
	{
		for (int dy = 4; ; dy += 4)
			if (group.All(b => Singleton<BuildingManager>.Instance.checkIfCanBuild(b.getCell() + new Point(0, dy), new Point(b.getWidth(), b.getHeight()), b)))
				return new Point(0, dy);
	}
}
