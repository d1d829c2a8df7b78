using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Chests won in play: a treasure camp's chest is pointed out, reaches the inventory, is opened and its card used, kept across a log-in;
/// an item chosen with a filter on.</summary>
[Collection("game")]
public class ChestTests
{
	const string ITEMS = "GUIManager/ItemsDialog/";
	const string SELECTION = ITEMS + "Dialog/Content/SelectionPanel/Content/";

	readonly GameFixture game;

	public ChestTests(GameFixture game)
	{
		this.game = game;
	}

	static Player player() => Singleton<DataPersistent>.Instance.getMainPlayer();

	/// <summary>The treasure camp at the cell is won (its level 2 chest at stake); back home.</summary>
	void winCamp(string cell)
	{
		Assert.Contains("AttackObjects/AttackGUIManager/HUD/Counters/LeftGroup/TreasureCounter01/Level: Lv 2", game.winCamp(cell));
		if (SingletonMono<SceneManager>.Instance.isBigMapScene())
			game.run("press GUIManager/HUD/Buttons/HomeButton", "run 4");
		Assert.True(SingletonMono<SceneManager>.Instance.isVillage());
	}

	[Fact]
	public void chestsWonAtTreasureCampsArePointedOutOpenedUsedAndDestroyedAndTheNextLogInShowsJustThat()
	{
		// A player who has been on the map comes home with a first chest: the first-chest helper's arrow points at the
		// inventory button.
		winCamp("697 699");
		GameObject arrow = GameObject.Find("BothGUIManager/GUIArrowScreen");
		Assert.NotNull(arrow);
		RectTransform button = GameObject.Find("GUIManager/HUD/Buttons/InventoryButton").GetComponent<RectTransform>();
		Assert.Equal(button.position.x - button.lossyScale.x * button.sizeDelta.x / 2f, arrow.transform.position.x, 3);
		winCamp("704 706");
		// The chests came home in the state the server stored after each battle.
		ItemInventory inventory = player().getItemInventory();
		Assert.Equal(new[] { TID.TID_ITEM_CHEST_BUILDINGS, TID.TID_ITEM_CHEST_BUILDINGS }, inventory.getAllItemsByCategory(EItemCategory.BUILDINGS).Select(i => i.getTID()));
		Assert.All(inventory.getAllItemsByCategory(EItemCategory.BUILDINGS), i => Assert.Equal(2, i.getlevel()));

		// The arrow goes when the inventory opens; one chest is opened on the slot machine and its card used (a tower is placed).
		int towers = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_ARCHER_TOWER).Count;
		game.run("press GUIManager/HUD/Buttons/InventoryButton", "run 1");
		Assert.Null(GameObject.Find("BothGUIManager/GUIArrowScreen"));
		Assert.Contains(SELECTION + "Name: Buildings Chest", GameHost.texts(ITEMS));
		game.run("press " + SELECTION + "UseButton", "run 4");
		Assert.Contains(ITEMS + "RouletteInfo/Name: Archer Tower Card", GameHost.texts(ITEMS + "RouletteInfo"));
		game.run("press " + ITEMS + "RouletteInfo/Exit", "press " + SELECTION + "UseButton", "run 1", "press GUIManager/WorldGUI/ConstructionButtons/ConstructionAcceptSprite");
		game.acceptIfAsked();
		Assert.Equal(towers + 1, SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_ARCHER_TOWER).Count);
		game.run("press GUIManager/HUD/Buttons/InventoryButton", "run 1");
		var shown = GameHost.texts(ITEMS + "Dialog/Content/TopPanel");
		game.run("press " + ITEMS + "Dialog/Exit", "run 1");

		// A log-in (a second host on copies of the game's data) shows the same: the other chest, the card active, the
		// same army, and no arrow.
		string copy = StartTests.copyOf("chests", Path.Combine(game.root, "client"), Path.Combine(game.root, "server"));
		StartTests.editUsers(copy, user => user["save"]["TUTURIAL_STEPS"] = "5");
		string output = StartTests.runHost(copy, "127.0.0.1:" + StartTests.freePort(), string.Join("\n", "run 2", "objects BothGUIManager/GUIArrowScreen",
			"press GUIManager/HUD/Buttons/InventoryButton", "run 1", "texts " + ITEMS, "quit") + "\n");
		foreach (string line in shown)
			Assert.Contains(line, output);
		Assert.Contains(SELECTION + "Name: Buildings Chest", output);
		Assert.DoesNotContain("GUIArrowScreen", output);

		// The other chest is thrown away; the list shows one element a slot, the emptied slot's old one gone.
		game.run("press GUIManager/HUD/Buttons/InventoryButton", "run 1", "press " + SELECTION + "DestroyButton", "press " + GameFixture.ACCEPT, "run 1");
		Transform list = GameObject.Find(ITEMS + "Dialog/Content/BotPanel/Scroll/List").transform;
		Assert.Equal(inventory.getMaxNumStorages(), Enumerable.Range(0, list.childCount).Count(i => list.GetChild(i).gameObject.activeSelf));
		game.run("press " + ITEMS + "Dialog/Exit", "run 1");
		Assert.Empty(inventory.getAllItemsByCategory(EItemCategory.BUILDINGS));

		// A troops chest in the first slot and a buildings chest after it, as a caravan adds them: the Defense filter lists
		// the buildings chest alone; chosen there, it is shown and opened.
		BattleMap map = SingletonMono<BattleMap>.Instance;
		Item units = map.createItemAndAddInventory(AdminID.getNextValidID(), 0, TID.TID_ITEM_CHEST_UNITS, 1, true);
		map.createItemAndAddInventory(AdminID.getNextValidID(), 0, TID.TID_ITEM_CHEST_BUILDINGS, 1, true);
		game.run("press GUIManager/HUD/Buttons/InventoryButton", "run 1", "press " + ITEMS + "Dialog/Content/TopPanel/Defense",
			"press " + ITEMS + "Dialog/Content/BotPanelFiltered/Scroll/List/ItemElement(Clone)", "run 1");
		Assert.Contains(SELECTION + "Name: Buildings Chest", GameHost.texts(SELECTION));
		game.run("press " + SELECTION + "UseButton", "run 4");
		Assert.Contains(ITEMS + "RouletteInfo/Name: Archer Tower Card", GameHost.texts(ITEMS + "RouletteInfo"));
		Assert.Contains(units, player().getItemInventory().getAllItems());

		// Both thrown away again.
		game.run("press " + ITEMS + "RouletteInfo/Exit", "press " + SELECTION + "DestroyButton", "press " + GameFixture.ACCEPT, "press " + ITEMS + "Dialog/Exit",
			"press GUIManager/HUD/Buttons/InventoryButton", "run 1", "press " + SELECTION + "DestroyButton", "press " + GameFixture.ACCEPT, "press " + ITEMS + "Dialog/Exit", "run 1");
		Assert.DoesNotContain(units, player().getItemInventory().getAllItems());
	}
}
