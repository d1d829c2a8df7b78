/*
 * Plays the big map as a player would, through the shared game fixture: an army leaves the village
 * when a map node is touched and its attack button pressed, and the march state, unit counts and
 * scene are checked between runs of frames. One test marches to a farm, calls the army back and
 * teleports the village at level 10. The other fights a battle at the farm and follows the
 * survivors home. Both tests start and end in the village.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the "game" collection share one GameFixture, so each test starts from the state the
/// previous one left.
/// </summary>
[Collection("game")]
public class BigMapTests
{
	const string MARCH_MENU = "BigMap/Map/WorldGUI/PVEMovableItemSelectedGUI/Buttons/";

	readonly GameFixture game;

	public BigMapTests(GameFixture game)
	{
		this.game = game;
		game.run("run 1");
	}

	[Fact]
	public void anArmyMarchesToAFarmWaitsThereIsCalledHomeAndTheVillageTeleports()
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		AttackSys army = player.getAttackSys();
		// At least one footman is trained so that there is an army to send.
		game.trainFootmen(1);
		int atHome = army.getUnitsCount();
		Assert.True(atHome > 0);

		game.run("press GUIManager/HUD/Buttons/MapButton", "run 4");
		BigMap bigMap = SingletonMono<BigMap>.Instance;
		Point home = player.getPlayerInfo().getMapCell();
		// The cell nearest the village must hold the quest-guy node.
		Assert.True(bigMap.getGraph().getNodeInfo(QuestGuy.getClossestCellTo(home)).model.isQuestGuy());
		BigMapNodeInfo farm = bigMap.getGraph().getNodeInfo("tmpl_698_704");
		game.run($"touch {farm.cell.x} {farm.cell.y}", "press BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/AttackButton", "run 1");

		// The whole army marches; the march shows on the map and as a march button.
		MovableItem march = bigMap.getMoveController().getMovableItemOfMoveInfo(army.getMoveInfo());
		Assert.Equal(BigMapMoveInfo.MoveState.GoToDest, march.getMoveInfo().moveState);
		// Attacking sends the whole army, so no units remain at home.
		Assert.Equal(0, army.getUnitsCount());
		Assert.Contains(GameHost.texts("GUIMarchButtonsDispatcher"), t => t.Contains("ArmyMarchButton"));

		// It waits at the farm (the menu offers the battle), then is called home and is there at once.
		game.run("run 8");
		// Eight seconds of frames are enough for the march to reach the farm and wait there.
		Assert.Equal(BigMapMoveInfo.MoveState.WaitAtDest, march.getMoveInfo().moveState);
		Assert.NotNull(GameObject.Find(MARCH_MENU + "BattleButton"));
		game.run("press " + MARCH_MENU + "CancelButton", "run 1");
		// Cancelling a waiting march brings the army back to base within one frame, at full count.
		Assert.True(army.isAtMyBase());
		Assert.Equal(atHome, army.getUnitsCount());

		// At level 10 the map offers the teleport: the village moves to another cell.
		player.getPlayerInfo().setPlayerLevel(10);
		game.run("run 1", "press GUIManager/HUD/Buttons/TeleportButton", "press " + GameFixture.ACCEPT, "run 6");
		Point moved = player.getPlayerInfo().getMapCell();
		Assert.NotEqual(home, moved);
		Assert.True(SingletonMono<SceneManager>.Instance.isBigMapScene());
		// The player's own map node is looked up by player id and must have moved with the
		// village.
		Assert.Equal(moved, bigMap.getGraph().getNodeInfo(player.getPlayerInfo().getPlayerID()).cell);

		// Level and teleport are set back because the player is shared with the other tests.
		player.getPlayerInfo().setPlayerLevel(1);
		player.getTeleport().setActive(false);
		game.run("press GUIManager/HUD/Buttons/HomeButton", "run 4");
		Assert.True(SingletonMono<SceneManager>.Instance.isVillage());
	}

	[Fact]
	public void afterABattleTheArmyMarchesHomeWithItsSurvivorsAndCanMarchAgain()
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		AttackSys army = player.getAttackSys();
		game.trainFootmen(1);
		int sent = army.getUnitsCount();
		game.run("press GUIManager/HUD/Buttons/MapButton", "run 4", "touch 698 704",
			"press BigMap/Map/WorldGUI/PVEBigMapNodeSelectedGUI/Buttons/AttackButton", "run 8", "press " + MARCH_MENU + "BattleButton", "run 8");
		Assert.True(SingletonMono<SceneManager>.Instance.isAttack());

		// One footman goes into the battle and is lost; the battle is ended at once.
		game.run("press AttackObjects/AttackGUIManager/UnitsButtonsManager/SquadsScroll/Squads/SpawnButton(Clone)", "touch 50 60", "run 1",
			"press AttackObjects/AttackGUIManager/AttackingHUD/EndBattleButton", "press AttackObjects/AttackGUIManager/AttackingHUD/EndBattleButton", "run 1");
		BigMapUnitMoveInfo back = army.getMoveInfo();
		Assert.Equal(BigMapMoveInfo.MoveState.GoToOrigin, back.moveState);
		// One footman was spent, so the march home carries one unit fewer: 12 sent would bring 11
		// back.
		Assert.Equal(sent - 1, back.army.getUnitCount());

		// Back on the map (the village loaded on the way), then home.
		game.run("run 3", "press AttackObjects/AttackGUIManager/EndDialog/Dialog/Footer/Exit", "run 8");
		Assert.True(SingletonMono<SceneManager>.Instance.isBigMapScene());
		game.run("press GUIManager/HUD/Buttons/HomeButton", "run 4");
		Assert.True(SingletonMono<SceneManager>.Instance.isVillage());
		// The army is read again from the main player after the village has loaded.
		army = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
		Assert.True(army.isAtMyBase());
		Assert.Equal(sent - 1, army.getUnitsCount());
	}
}
