/*
 * Tracks quest chapters for the main player by map area and keeps idxArea on the one matching the
 * player's sector, with -1 meaning none. It registers with the EntityManager and watches big-map
 * moves. When the main player's base starts a move into a different area group while a quest is in
 * progress or unclaimed, the quest is cancelled. When that move arrives or is cancelled, the
 * matching chapter is recomputed or created and the status is sent to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Warlanders.Networking;

public class ChapterPerArea : Entity {

	//Data
	private IList<Chapter> areaChapters;
	private AreaQuestSys questSys;
	private int idxArea;
	private C5.IPriorityQueueHandle<Telegram> nextChDailyQuestAvTelegramHandler;

	//Initialization
	public ChapterPerArea() : base(AdminID.getNextValidID()) {
		//Register Admin
		Singleton<EntityManager>.Instance.registerEntity(this);

		areaChapters = new List<Chapter>();
		questSys = new AreaQuestSys(this);
		idxArea = -1;

		// This subscription is removed in dispose; without that the big map would keep calling
		// this object.
		SingletonMono<BigMap>.Instance.getMoveController().OnMoveAdded += handleOnMoveAdded;
	}

	//Interface
	public delegate void ChapterAvaliable(Chapter chapter);
	public event ChapterAvaliable OnChapterAvailable;

	//Chapter
	public void addChapter(Chapter chapter) {
		areaChapters.Add(chapter);
	}

	//Cell
	private Point getPlayerCell() {
		// While the base is travelling, the move's destination stands for the player's cell; at
		// the base, the stored map cell is used.
		MoveBaseSys moveBaseSys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();
		Point playerCell ;
		if (!moveBaseSys.isAtMyBase()) {
			playerCell = moveBaseSys.getMoveInfo().dest;
		} else {
			playerCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
		}
		return playerCell ;
	}

	public void checkIfDoingChapterQuest() {
		Point playerCell = getPlayerCell() ;

		//First find if you belong to a chapter
		BigMapSectorRulesModel sector = BigMapSectorRulesModel.getSectorRuleModel(playerCell);
		string areaName = sector.Name;

		int i = 0;
		bool quest = false;
		//See if the current chapter belongs to this area.
		for (; i < areaChapters.Count; i++) {
			// Areas is a comma-separated list compared exactly with the sector name; the first
			// matching chapter wins.
			string[] areas = areaChapters[i].getChModel().Areas.Split(new char[]{','});
			for (int ix = 0; ix < areas.Length; ix++) {
				if (areas[ix].Equals(areaName)) {
					quest = true;	//belong to chapter
					break;
				}
			}
			if (quest) {
				break;
			}
		}

		//Set current chapter
		if (i < areaChapters.Count) {
			// An already tracked chapter becomes current, and a quest in progress is handed back
			// to the quest system.
			idxArea = i;
			if (areaChapters[i].isDoingAQuest()) {
				questSys.acceptQuest(areaChapters[i].getQuestDoing());
			}
		} else {
			//Create a new chapter
			createChapter(areaName);
		}

		// If no chapter or model matches, idxArea keeps its previous value and the event may fire
		// for that older chapter.
		if (OnChapterAvailable != null && idxArea >= 0) {
			OnChapterAvailable(areaChapters[idxArea]);
		}
	}

	private void createChapter(string areaName) {
		// Picks the first model whose Areas names this area. The last tracked chapter is disposed
		// but stays in the list, and the new one is appended.
		QuestChapterModel[] models = QuestChapterModel.getAllExcelRows();
		int i = 0;
		bool found = false;
		for (; i < models.Length; i++) {
			string[] areas = models[i].Areas.Split(new char[]{','});
			for (int j = 0; j < areas.Length; j++) {
				if (areas[j].Equals(areaName)) {
					found = true;
					break; //break this loop
				}
			}
			if (found) {
				break;
			}
		}

		if (i < models.Length) {
			QuestChapterModel model = models[i];

			//Erase the earlier level
			if (areaChapters.Count > 0) {
				areaChapters[areaChapters.Count - 1].dispose();
			}
			Chapter chapter = new Chapter(model, this);
			addChapter(chapter);	//NOTe this line should be before the selection
			// The chapter is appended before idxArea points at it, so the index is valid.
			idxArea = areaChapters.Count - 1;
		}

	}

	//Getters
	public bool isDoingAChapter() {
		return idxArea != -1;
	}

	public Chapter getChapter() {
		// A negative idxArea returns null.
		if (idxArea < 0 || areaChapters.Count < idxArea) {
			return null;
		}
		return areaChapters[idxArea];
	}

	public bool isLastChapter() {
		return areaChapters[idxArea].isLastChapter();
	}

	public bool tryAdvanceChapter() {
		// Advances only when the last level is complete and a next chapter exists. The new chapter
		// replaces the old one in place after the old one is disposed, and then the status is
		// sent.
		bool advance = idxArea != -1 && areaChapters[idxArea].canAdvanceChapter();
		if (advance) {
			Chapter chapterNext = areaChapters[idxArea].next();
			if (chapterNext != null) { //Im asuming all chapter ends at Daily Quest
                areaChapters[idxArea].dispose();
                areaChapters[idxArea] = chapterNext;
				sendCmd();
			} else {
				advance = false;
			}
		}
		return advance;
	}

	public IList<Chapter> getAreaChapters() {
		return areaChapters;
	}
	
	public AreaQuestSys getQuestSys() {
		return questSys;
	}
	
	public void sendCmd() {
		Client.sendCmd(CMD.DebugAreaQuestStatus, new string[]{GameStateVP400.getChapterPerAreaNode(Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea()).ToString()});
		
	}
	
	private void handleOnMoveAdded(MovableItem move) {
		//NOTE CQuestReward calls finishMovement with touchController and start the animation and then adds to bigmap so this is being called after
		if (move.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE && move.moveInfo.isMainPlayer()) { //All Players? nah. Only man
			BigMapMoveInfo moveInfo = move.moveInfo;
			if (BigMapSectorRulesModel.isMovingToDifferentAreaGroup(moveInfo.origin, moveInfo.dest)) {
				move.OnBigMapMoveStarted += mainPlayerMoveBaseStarted;
				move.OnBigMapMoveCanceled += mainPlayerMoveBaseFinish;
				move.OnBigMapMoveArrivedAtDest += mainPlayerMoveBaseFinish;
			}
		}
	}

	private void mainPlayerMoveBaseStarted(MovableItem move) {
		// Cancels only when needToCancelQuest reports a quest in progress or unclaimed and the
		// move crosses area groups.
		if (needToCancelQuest(move.moveInfo.origin, move.moveInfo.dest)) {
			questSys.cancelCurQuest();
		}
	}

	private void mainPlayerMoveBaseFinish(MovableItem move) {
		// Arrival and cancellation both re-evaluate the chapter and then report the status.
		checkIfDoingChapterQuest();
		sendCmd();
	}

	public bool needToCancelQuest(Point oCell, Point dCell) {
		bool doing = questSys.isDoingAQuest();
		bool earned = questSys.isThereAnyQuestToClaim();
		if (doing || earned) {
			return BigMapSectorRulesModel.isMovingToDifferentAreaGroup(oCell, dCell);
		}
		return false;
	}

	//Dispose
	public void dispose() {
		// Detaches listeners and the entity registration, then disposes every chapter, including
		// any earlier ones kept in the list.
		OnChapterAvailable = null;
		Singleton<EntityManager>.Instance.removeEntity(this);
		SingletonMono<BigMap>.Instance.getMoveController().OnMoveAdded -= handleOnMoveAdded;
		
		for (int i = 0; i < areaChapters.Count; i++) {
			areaChapters[i].dispose();
		}
			
	}
	
	
	
}
