/*
 * Handles a claimed quest: resets the quest history's selection, schedules when the next quest
 * becomes available, and plays a completion effect. It then creates a resource move from the quest
 * giver cell nearest the player to the player's own cell, carrying reward amounts read from the
 * player's current league. The move is selected and followed by the camera, and its JSON is sent
 * to the server.
 */
using UnityEngine;
using System.Collections.Generic;
using Warlanders.Networking;

public class ClaimQuestReward {
	
	//Data
	private bool movementSelected;
	
	//Init 
	public ClaimQuestReward(DailyQuestSys questSys, Quest quest) {
		//reset the selection of daily quest and selected should be -1 and setup
		QuestHistory qh = questSys.getQuestGuyHistory();
		// The history is cleared and rescheduled before the reward is created.
		qh.setSelected(-1);
		qh.setupNextTimeAvaliable();
		getQuestReward(questSys, quest);
	}
	
	private void getQuestReward(QuestSys questSys, Quest quest) {
		EffectManager.Instance.addEffectAndPlay("Quest Complete", 0f, 0f, 0f, 0f, 0f, null);
		
		//Send Packet
		string mainPlayerNodeID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		Point mainPlayerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
		// The move starts at the quest giver cell nearest the player's map cell.
		Point questGuyCell = QuestGuy.getClossestCellTo(mainPlayerCell);
		QuestModel qm = quest.getQuestModel();
		movementSelected = false;
		BigMapPositionGroup group = BigMapPositionGroup.create(null);
		//Resources
		checkAndSendResourceReward(string.Empty, questGuyCell, mainPlayerNodeID, qm, group);
	}
	
	private void checkAndSendResourceReward(string questGuyNodeID, Point questGuyCell, string mainPlayerNodeID, QuestModel questModel, BigMapPositionGroup group) {
		IList<ChestModel> chests = null;
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		Player.PlayerInfo info = mainPlayer.getPlayerInfo();
		Point destCell = info.getMapCell();
		
		LeaguesModel leagues = mainPlayer.getLeagues().getCurrent();
		
		// Each amount takes the larger of the shared and the specific league reward; for example,
		// GoldFoodReward 50 and GoldReward 80 give 80 gold.
		int gold = Mathf.Max(leagues.GoldFoodReward, leagues.GoldReward);
		int food = Mathf.Max(leagues.GoldFoodReward, leagues.FoodReward);
		int gems = leagues.GemsReward;
		int stone = leagues.StoneReward;
		
		// The arrival time is now plus the travel time between the two cells.
		MovableItem mi = SingletonMono<BigMap>.Instance.getMoveController()
			.createAndRegisterResourceMove(AdminID.getNextValidID(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(),
			                               Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), questGuyNodeID, mainPlayerNodeID, questGuyCell, destCell,
			                               BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.Destroy, SingletonMono<GlobalTimePlanner>.Instance.nowSec() + BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_RESOURCE, -1, questGuyCell, destCell, 0), gold, food, gems, stone, chests, true, group);
		
		//No moving movement shown. Inmediate selection
		if (!movementSelected) {
			// movementSelected is cleared just before this call, so the move is always selected:
			// right away if the big map is open, otherwise by ID once it opens.
			if (SingletonMono<BigMap>.Instance.bigMapOpen) {
				SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectMoveNow(mi);
			} else {
				SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectMoveWhenBigmapOpen(mi.getID());
			}
			Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(mi.transform, 0.2f);
		}
		
		string serial = GameStateVP400.getBigMapMoveInfoAsJSON(mi.getMoveInfo());
		// The serialized move info is sent so the server can record the move.
		Client.emitCmd(CMD.DebugCreateMove, serial);
	}
	
	
	
}
