using UnityEngine;
using Xunit;

/// <summary>A camp on the big map scouted, then attacked and won, as a player does it from the village.</summary>
[Collection("game")]
public class BattleTests
{
	const string NODE_MENU = "BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/";
	const string HUD = "AttackObjects/AttackGUIManager/HUD/";
	const string END = "AttackObjects/AttackGUIManager/EndDialog/";

	readonly GameFixture game;

	public BattleTests(GameFixture game)
	{
		this.game = game;
		game.run("run 1");
	}

	[Fact]
	public void aScoutedCampIsAttackedAndWonWithStarsAndItsLootIsAtHome()
	{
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

		game.run("press AttackObjects/AttackGUIManager/UnitsButtonsManager/SquadsScroll/Squads/SpawnButton(Clone)");
		for (int x = 50; x < 50 + 2 * army; x += 2)
			game.run($"touch {x} 60");
		Assert.Equal(army, map.getAttackerTeam().getUnits().Count);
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
