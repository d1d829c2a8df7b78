using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A camp on the big map scouted, then attacked and won, as a player does it from the village.</summary>
[Collection("game")]
public class BattleTests
{
	const string NODE_MENU = "BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/";
	const string HUD = "AttackObjects/AttackGUIManager/HUD/";
	const string END = "AttackObjects/AttackGUIManager/EndDialog/";
	const string BAR = "AttackObjects/AttackGUIManager/UnitsButtonsManager/";

	readonly GameFixture game;

	public BattleTests(GameFixture game)
	{
		this.game = game;
		game.run("run 1");
	}

	[Fact]
	public void aScoutedCampIsAttackedAndWonWithStarsAndItsLootIsAtHome()
	{
		// The spell house's mana and two spells after a load of the village; archers and footmen.
		VillageTests.spellsReady(game);
		game.run("run 1");
		game.select(SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK)[0]);
		game.run("press GUIManager/BuildingsButtons/BarrackTroopsButton", "run 1", "hold GUIManager/DialogManager/Dialogs/Contents/BarrackDialog/UnitButtons/UnitList/Unit Archer 1",
			"press GUIManager/DialogManager/Dialogs/ImageBg/Headers/Exit", "run 1");
		game.select(null);
		game.trainFootmen(12);
		int army = player().getAttackSys().getUnitsCount();
		// A full army camp wins this camp.
		Assert.Equal(player().getResourceM().getMaxValue(EResource.POBLATION), army);

		// Scouting shows the camp's base and the loot at stake; the map button goes back to the map.
		game.run("press GUIManager/HUD/Buttons/MapButton", "run 4", "touch 703 700", "press " + NODE_MENU + "ScoutButton", "run 6");
		Assert.True(SingletonMono<SceneManager>.Instance.isScout());
		Assert.Contains(HUD + "Texts/Defender/NamePlayerText: Goblin_Camp", GameHost.texts(HUD));
		Assert.Contains(HUD + "Counters/LeftGroup/GoldCounter/Text: 500", GameHost.texts(HUD));
		game.run("press " + HUD + "MapButton", "run 6");
		Assert.True(SingletonMono<SceneManager>.Instance.isBigMapScene());

		// The army marches there; the march menu's battle button opens the attack.
		game.run("touch 703 700", "press " + NODE_MENU + "AttackButton", "run 8",
			"press BigMap/Map/WorldGUI/PVEMovableItemSelectedGUI/Buttons/BattleButton", "run 8");
		Assert.True(SingletonMono<SceneManager>.Instance.isAttack());
		BattleMap map = SingletonMono<BattleMap>.Instance;
		BattleController battle = map.getAttackManager().getBattleController();

		// Both troop kinds and both spells are chosen from the troop bar: Earthquake shakes a building, Empower the troops.
		IList<AttackItem> items = map.getAttackManager().getAttackItems().getItems();
		Assert.Equal(4, items.Count);
		int x = 50;
		for (int kind = 1; kind <= 2; kind++)
		{
			game.run($"press {BAR}SquadsScroll/Squads/SpawnButton(Clone)#{kind}");
			int count = items[kind - 1].getRemainingCount();
			for (int n = 0; n < count; n++, x += 2)
				game.run($"touch {x} 60");
		}
		Assert.Equal(army, map.getAttackerTeam().getUnits().Count);
		Building shaken = map.getDefenderTeam().getBuildings().First(b => !b.isWall);
		int hp = shaken.hitPoints, mana = map.getAttackManager().getAttackItems().getCurrentMana();
		game.run($"press {BAR}Spells/SpawnButton(Clone)#1", $"touch {shaken.getCell().x + shaken.getWidth() / 2} {shaken.getCell().y + shaken.getHeight() / 2}",
			$"press {BAR}Spells/SpawnButton(Clone)#2", "touch 60 60", "run 1");
		Assert.True(shaken.hitPoints < hp);
		Assert.Equal(mana - 10, map.getAttackManager().getAttackItems().getCurrentMana());
		bool shotAt = false;
		for (int sec = 0; sec < 180 && !battle.isBattleEnded(); sec++)
		{
			game.run("run 1");
			shotAt |= GameObject.Find("BattleMap/SwapActive/Pools/ProjectilesPool/Projectile(Clone)") != null;
		}
		Assert.True(shotAt);
		BattleInfo info = battle.getBattleInfo();
		Assert.Equal(3, info.getCurStars());
		Assert.Equal(500, info.getCurResourceReward(EResource.GOLD));
		Assert.Contains(HUD + "Counters/LeftGroup/GoldCounter/Text: 0", GameHost.texts(HUD));

		ResourceManager resources = player().getResourceM();
		int gold = resources.getCurrentValue(EResource.GOLD), room = resources.getMaxValue(EResource.GOLD) - gold;
		game.run("run 2");
		var end = GameHost.texts(END);
		Assert.Contains(END + "Dialog/Header/Text: Victory", end);
		Assert.Contains(END + "Dialog/Content/StarCounter/Percentage: 100%", end);
		// The gold taken and the bonus of three stars at a level 2 camp (200 each).
		Assert.Contains(END + "Gold: 1100", end);

		// Home: the loot and the bonus of the stars are in the village's gold; the troops sent are gone.
		game.run("press " + END + "Dialog/Footer/Exit", "run 10");
		if (SingletonMono<SceneManager>.Instance.isBigMapScene())
			game.run("press GUIManager/HUD/Buttons/HomeButton", "run 4");
		Assert.True(SingletonMono<SceneManager>.Instance.isVillage());
		Assert.Equal(gold + Mathf.Min(1100, room), player().getResourceM().getCurrentValue(EResource.GOLD));
		Assert.Equal(0, player().getAttackSys().getUnitsCount());
	}

	static Player player() => Singleton<DataPersistent>.Instance.getMainPlayer();
}
