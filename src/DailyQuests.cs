/*
 * Holds a fixed array of daily quest slots for a chapter, each pairing a quest graph node with a
 * random reward TID. createDailyQuests fills every slot; setDQClaimed empties one and starts a
 * countdown in nextAvailable, an absolute time in seconds where 0 means no countdown. When the
 * countdown telegram arrives, updateDailyQuests works out how many periods have passed and refills
 * that many empty slots with random chapter quests whose quality tags avoid those in use, then
 * reschedules if slots are still empty. setChapter must be called before creating or updating.
 */
using UnityEngine;
using C5;
using System;
using PelriTor.Framework.TriggerSys;

public class DailyQuests : Entity {
  public static int getAvailableFreqSec() {
    return BaseModel<GlobalsModel>.FindByName("NEXT_DAILY_QUEST_AVAILABLE_HOURS", 1).NumberValue * GLOBAL.ONE_HOUR_AS_SEC;
  }

  /// <summary>
  /// A value type: changes made through a local copy only stick once the copy is stored back into
  /// arr, as updateDailyQuests does.
  /// </summary>
  public struct DQ {
    public QuestGraphNode node;
    public TID rewardTID;

    public DQ(TID rewardTID) {
      this.rewardTID = rewardTID;
      this.node = null;
    }

    public void setGraphNode(Quest q, int idx, QuestGraphNode.State state) {
      this.node = new QuestGraphNode(q, idx);
      node.setState(state);
    }
  }

  public int nextAvailable;
  private IPriorityQueueHandle<Telegram> nextQuestAvaliableTH = null;

  private Chapter chapter;
  public DQ[] arr;

  /// <summary>
  /// Slots made here have null nodes until createDailyQuests or setGraphNode fills them; the other
  /// methods read node without a null check.
  /// </summary>
  public DailyQuests(int nextAvailable, int dailyCount) : this (nextAvailable, new DQ[dailyCount]) {}
  
  public DailyQuests(int nextAvailable, DQ[] arr) : base (AdminID.getNextValidID()) {
    this.nextAvailable = nextAvailable;
    this.arr = arr;
    // Registered with EntityManager so telegrams sent to getID() reach handleMessage.
    Singleton<EntityManager>.Instance.registerEntity(this);
  }

  public void setChapter(Chapter c) {
    this.chapter = c;
  }

  public bool createDailyQuests() {
    QuestChapterModel chModel = chapter.getChModel();

    arr = new DQ[GLOBAL.MAX_DAILY_QUESTS];
    
    TID[] qualityTags = new TID[GLOBAL.MAX_DAILY_QUESTS];
    // Each pick excludes the tags already chosen. Indices 0 to 2 are written, so MAX_DAILY_QUESTS
    // must be at least 3.
    qualityTags[0] = chModel.getRndQuestTagTID(new TID[0]);
    qualityTags[1] = chModel.getRndQuestTagTID(new TID[] { qualityTags[0] });
    qualityTags[2] = chModel.getRndQuestTagTID(new TID[] { qualityTags[0], qualityTags[1] });

    QuestModel[] qms = QuestModel.getRandChapterQuestModels(qualityTags, chModel.Name, chModel.Level, new QuestModel[0]);

    for (int i = 0; i < arr.Length; i++) {
      TID rewardTID = chModel.getRndRewardTID();
      arr[i] = new DQ(rewardTID);
      // Called on the array element itself, so the struct stored in arr is changed in place.
      arr[i].setGraphNode(new Quest(qms[i], 0), i, QuestGraphNode.State.Available);
    }

    return true;
  }

  public bool updateDailyQuests() {
    QuestChapterModel chModel = chapter.getChModel();
    int availableDQs = 0;
    int emptyIndices = 0;
    if (this.nextAvailable > 0 && SingletonMono<GlobalTimePlanner>.Instance.isComplete(this.nextAvailable)) {
      int frec = getAvailableFreqSec();
      double nowSec = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
      double timePassed = (nowSec - this.nextAvailable);
      // One quest for reaching nextAvailable, plus one per full period since. With a 3600 s period
      // and 5000 s elapsed, this gives 1 + 1 = 2.
      availableDQs = 1 + (int) Math.Floor(timePassed / frec);
    }
    if (availableDQs <= 0)
      return false;
    for (int i = 0; i < this.arr.Length; i++) {
      DQ dq = this.arr[i];
      if (dq.node.getQuest().getQuestModel().IsEmpty) emptyIndices++;
    }
    if (emptyIndices == 0) return false;
    int aux;
    // There are enough quests to fill every empty slot, so all of them are filled and the
    // countdown stops.
    if (availableDQs >= emptyIndices) {
      this.nextAvailable = 0;
      aux = emptyIndices;
    }
    else {
      int frec = getAvailableFreqSec();
      // Moves nextAvailable to the start of the last elapsed period. Continuing the example with
      // three empty slots, now - 5000 becomes now - 1400, del is 1400, and the next time becomes
      // now + 3600 - 1400 = now + 2200.
      this.nextAvailable += (availableDQs - 1) * frec;
      // if the time of the device has been modified, the next available time can not be so big.
      int del = Mathf.Abs(this.nextAvailable - SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt());
      int newnextAvailableTime = SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt() + frec - del;
      this.nextAvailable = newnextAvailableTime;
      aux = availableDQs;
    }

    QuestModel[] usedQs = new QuestModel[GLOBAL.MAX_DAILY_QUESTS - emptyIndices];
    TID[] usedQTags = new TID[GLOBAL.MAX_DAILY_QUESTS - emptyIndices];
    // recolect the quest tags
    int bCounter = 0;
    for (int i = 0; i < GLOBAL.MAX_DAILY_QUESTS; i++) {
      DQ dq = this.arr[i];
      QuestModel model = dq.node.getQuest().getQuestModel();
      if (!model.IsEmpty) {
        // A QualityTag that does not parse falls back to TID_TAG_NORMAL.
        usedQTags[bCounter] = ParseUtils.parseEnum<TID>(model.QualityTag, TID.TID_TAG_NORMAL);
        usedQs[bCounter++] = model;
        if (bCounter == usedQs.Length) break;
      }
    }

    // fill in the qualities     array
    TID[] qualityTags = new TID[aux];
    if (aux > 0)
      qualityTags[0] = chModel.getRndQuestTagTID(usedQTags);
    if (aux > 1) {
      if (usedQTags.Length > 0)
        qualityTags[1] = chModel.getRndQuestTagTID(new TID[] { usedQTags[0], qualityTags[0] });
      else {
        qualityTags[1] = chModel.getRndQuestTagTID(new TID[] { qualityTags[0] });
      }
    }

    if (aux > 2)
      qualityTags[2] = chModel.getRndQuestTagTID(new TID[] { qualityTags[0], qualityTags[1] });

    // create models
    QuestModel[] qms = QuestModel.getRandChapterQuestModels(qualityTags, chModel.Name, chModel.Level, usedQs);
    for (int i = 0; i < GLOBAL.MAX_DAILY_QUESTS; i++) {
      DQ dq = this.arr[i];
      QuestModel qm = dq.node.getQuest().getQuestModel();
      if (qm.IsEmpty) {
        dq.rewardTID = chModel.getRndRewardTID();
        // qms is consumed from its end by the pre-decrement, and the slot keeps its original node
        // index.
        dq.setGraphNode(new Quest(qms[--aux], 0), dq.node.getIndex(), QuestGraphNode.State.Available);
        this.arr[i] = dq;
        if (aux == 0) break;
      }
    }

    return true;
  }

  public void setDQClaimed(int idx) {
    this.arr[idx].node.setQuest(new Quest(BaseModel<QuestModel>.findByProperty("IsEmpty", true, 1), 0));
    this.arr[idx].node.setState(QuestGraphNode.State.DoneOrEmpty);
    // updateNextAvailable sets a time only when none is pending, so claiming a second quest does
    // not push back a running countdown.
    updateNextAvailable();
    scheduleNextAvailable();
  }

  private void updateNextAvailable() {
    if (this.nextAvailable == 0) this.nextAvailable = (int)SingletonMono<GlobalTimePlanner>.Instance.nowSec() + getAvailableFreqSec();
  }

  public int getNextAvaliableIndx() {
    for (int i = 0; i < GLOBAL.MAX_DAILY_QUESTS; i++) {
      DQ dq = this.arr[i];
      QuestModel q = dq.node.getQuest().getQuestModel();
      if (!q.IsEmpty) return i;
    }
    return -1;
  }

  public void scheduleNextAvailable() {
    if (this.nextAvailable > 0) {
      int remainingTime = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(this.nextAvailable);
      if (nextQuestAvaliableTH != null) {
        SingletonMono<MessageDispatcher>.Instance.DeleteMsg(this.nextQuestAvaliableTH);
        this.nextQuestAvaliableTH = null;
      }
      // An already elapsed time schedules nothing, but the old telegram is still deleted.
      if (remainingTime > 0) {
        this.nextQuestAvaliableTH = SingletonMono<MessageDispatcher>.Instance.DispatchMsg(remainingTime, 0, this.getID(), MessageType.Msg_NewQuestAvailable, null);
      }
    }
  }

  #region MessageTelegram
  public override bool handleMessage(Telegram msg) {

    bool isHandle = base.handleMessage(msg);
    if (!isHandle) {
      switch (msg.msg) {
        case MessageType.Msg_NewQuestAvailable:
          this.nextQuestAvaliableTH = null;
          this.updateDailyQuests();
          // Reschedules only while empty slots remain to be filled.
          if (this.nextAvailable > 0)
            this.scheduleNextAvailable();
          chapter.dailyQuestHasUpdated();
          Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().sendCmd();
        return true;
      }
    }
    return false;
  }
  #endregion

  #region IDisposable interface
  public void dispose() {
    if (this.nextQuestAvaliableTH != null) {
      try {
        SingletonMono<MessageDispatcher>.Instance.DeleteMsg(this.nextQuestAvaliableTH);
      }
      catch (System.Exception e) {
        // A failed delete is logged and the handle is still cleared, so disposal continues.
        Debug.Log("Dev check this log! " + e.ToString());
      }
      this.nextQuestAvaliableTH = null;
    }
    Singleton<EntityManager>.Instance.removeEntity(this);
    for (int i = 0; i < this.arr.Length; i++) {
      this.arr[i].node.dispose();
    }
  }
  #endregion IDisposable interface
}
