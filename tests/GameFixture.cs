using System;
using System.IO;
using System.Linq;
using PelriTor.IAP;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityStandIn;
using Xunit;

/// <summary>
/// One game for the job tests, started once from the host's start against the server stand-in on a free port, as a
/// returning player whose tutorial is done (the saved step a finished tutorial leaves), so it ends in the village.
/// </summary>
public class GameFixture : IDisposable
{
	public const string ACCEPT = "BothGUIManager/ConfirmationDialog/Dialog/Footer/Accept";

	public readonly bool started;
	// The folder of the game's client data ("client") and its server's ("server").
	public readonly string root;

	public GameFixture()
	{
		root = StartTests.newRoot("game");
		Engine.DataPath = Path.Combine(root, "client");
		PlayerPrefs.SetString("TUTURIAL_STEPS", ((int)TutorialDirector.TutorialStates.FinishTutorial).ToString());
		PlayerPrefs.Save();
		GameHost.start("127.0.0.1:" + StartTests.freePort(), Engine.DataPath, Path.Combine(root, "server"));
		started = GameHost.runStart(120);
	}

	/// <summary>Runs typed commands as a person would at the host's prompt; returns what they printed.</summary>
	public string run(params string[] commands)
	{
		var output = new StringWriter();
		foreach (string command in commands)
		{
			GameHost.command(command, output);
			// The game asks whether the player is still there 180 s after the last touch of the map (and disconnects 30 s
			// later); a person at the screen answers it.
			TextMeshProUGUI title = GameObject.Find("ModalPanel/Panel/Title")?.GetComponent<TextMeshProUGUI>();
			if (title != null && title.text == TextModel.findByNameAndReplaceLbs(TID.TID_NOTIFICATION_ARE_YOU_HERE_TITLE_TEXT))
				GameHost.command("press ModalPanel/Panel/Ok", output);
		}
		return output.ToString();
	}

	/// <summary>
	/// Trains footmen as a person does: taps the barrack, holds the footman's button SEC seconds and finishes the
	/// training now, unless the army camps are full; food packs are bought with gems first while the food is short of a full army camp (25 each), and
	/// gems from the store (its report of a paid purchase, which only a test makes) while they run short.
	/// </summary>
	public void trainFootmen(int sec)
	{
		const string CONTENTS = "GUIManager/DialogManager/Dialogs/Contents/";
		ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		int food = 25 * (resources.getMaxValue(EResource.POBLATION) - resources.getCurrentValue(EResource.POBLATION));
		// A full army trains nothing more (what is queued then waits in the barrack).
		if (food <= 0)
			return;
		if (resources.getCurrentValue(EResource.GEMS) < 100)
		{
			run("press GUIManager/HUD/Buttons/ShopButton", "press " + CONTENTS + "GUIShop/CategoriesAdjust/Categories/TreasureCategory",
				"press " + CONTENTS + "GUIShopDialog/Categories/List/TID_BILLING_GEMS_1", "run 1");
			vg_IAPManagers store = vg_IAPManagers.Instance;
			store.completePurchase(store.getProductByID("gems_pack_1"), new Product(new ProductMetadata("USD"), Guid.NewGuid().ToString()));
			run("press GUIManager/DialogManager/Dialogs/ImageBg/Headers/Exit", "run 1");
		}
		for (int i = 0; i < 10 && resources.getCurrentValue(EResource.FOOD) < food; i++)
			run("press GUIManager/HUD/Buttons/ShopButton", "press " + CONTENTS + "GUIShop/CategoriesAdjust/Categories/TreasureCategory",
				"press " + CONTENTS + "GUIShopDialog/Categories/List/Food pack", "press " + ACCEPT, "run 1");
		select(SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK)[0]);
		run("press GUIManager/BuildingsButtons/BarrackTroopsButton", "hold " + CONTENTS + "BarrackDialog/UnitButtons/UnitList/Unit Footman " + sec,
			"press " + CONTENTS + "BarrackDialog/UnitProduction/Production/FinishElemnts/FinishButton", "frames 2");
		// The units that the army camps can't hold are taken out of the queue first.
		acceptIfAsked();
		run("press GUIManager/DialogManager/Dialogs/ImageBg/Headers/Exit", "run 1");
		select(null);
	}

	/// <summary>Waits for the army to be home from an earlier battle's march, then trains it full.</summary>
	public void fullArmyAtHome()
	{
		for (int sec = 0; sec < 300 && !Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().isAtMyBase(); sec += 5)
			run("run 5");
		trainFootmen(12);
	}

	/// <summary>
	/// Trains a full army (home first when on the map, once the army is back), marches it from the map on the camp at the cell ("X Y"), sends
	/// every footman from the troop bar, wins there with three stars and leaves the end dialog; returns the battle HUD's texts at the end.
	/// </summary>
	public string[] winCamp(string cell)
	{
		const string END = "AttackObjects/AttackGUIManager/EndDialog/";
		if (SingletonMono<SceneManager>.Instance.isBigMapScene())
			run("press GUIManager/HUD/Buttons/HomeButton", "run 4");
		fullArmyAtHome();
		run("press GUIManager/HUD/Buttons/MapButton", "run 4", "touch " + cell, "press BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/AttackButton", "run 8",
			"press BigMap/Map/WorldGUI/PVEMovableItemSelectedGUI/Buttons/BattleButton", "run 8");
		Assert.True(SingletonMono<SceneManager>.Instance.isAttack());
		BattleMap map = SingletonMono<BattleMap>.Instance;
		BattleController battle = map.getAttackManager().getBattleController();
		run("press AttackObjects/AttackGUIManager/UnitsButtonsManager/SquadsScroll/Squads/SpawnButton(Clone)#1");
		for (int x = 50; map.getAttackManager().getAttackItems().getItems()[0].getRemainingCount() > 0; x += 2)
			run($"touch {x} 60");
		for (int sec = 0; sec < 180 && !battle.isBattleEnded(); sec++)
			run("run 1");
		Assert.Equal(3, battle.getBattleInfo().getCurStars());
		string[] hud = GameHost.texts("AttackObjects/AttackGUIManager/HUD").ToArray();
		run("run 1", "run 1");
		Assert.Contains(END + "Dialog/Header/Text: Victory", GameHost.texts(END));
		run("press " + END + "Dialog/Footer/Exit");
		for (int sec = 0; sec < 10; sec++)
			run("run 1");
		return hud;
	}

	/// <summary>Accepts the confirmation dialog when one asks.</summary>
	public void acceptIfAsked()
	{
		if (GameObject.Find(ACCEPT) != null)
			run("press " + ACCEPT, "run 1");
	}

	/// <summary>Taps on the entity's middle until it is selected with its buttons shown (a tap on the selected one
	/// deselects it); null deselects.</summary>
	public void select(BattleMapGameEntity entity)
	{
		BattleMapGameEntity selected = SingletonMono<TouchController>.Instance.getTouchOnBattleMapEntity().getBuildingSelect();
		if (selected == entity && (entity == null || GameObject.Find("GUIManager/BuildingsButtons/InfoButton") != null))
			return;
		if (selected != null && (entity == null || selected == entity))
			tap(selected);
		if (entity != null)
			tap(entity);
	}

	public void tap(BattleMapGameEntity entity)
	{
		run($"touch {entity.getCell().x + entity.getWidth() / 2} {entity.getCell().y + entity.getHeight() / 2}");
	}

	public void Dispose()
	{
		GameHost.stop();
	}
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
