/*
 * Base quest flow for a single current quest, registered as an Entity so it can receive telegrams.
 * acceptQuest stores the quest, registers its trigger with the main player's TriggerSys and moves
 * to DoingAQuest, and completeQuest moves to QuestComplete. claimQuestReward or cancelCurQuest
 * clear the quest, remove its trigger and return to NotDoingAQuest. Each step raises its matching
 * event, and every state change raises OnQuestSysStateChanged. It also decides whether a big-map
 * node counts as a target of the current quest.
 */
using UnityEngine;
using System.Collections.Generic;
using PelriTor.Framework.TriggerSys;

public class QuestSys : Entity {
  public delegate void QuestStateChanged(Quest quest);
  public delegate void QuestSysStateChanged(State state);

  public enum State {Disabled, NotDoingAQuest, DoingAQuest, QuestComplete, waitForAnyQuestAvaliable}

  /// <summary>
  /// Readers use only index 0.
  /// </summary>
  private IList<Quest> curQuests;
  protected State state;

  public event QuestStateChanged OnQuestStart;
  public event QuestStateChanged OnQuestCompleted;
  public event QuestStateChanged OnQuestProgressChanged;
  public event QuestStateChanged OnQuestClaimed;
  public event QuestStateChanged OnQuestCancel;
  public event QuestSysStateChanged OnQuestSysStateChanged;
  

  public QuestSys() : base (AdminID.getNextValidID()) {
    Singleton<EntityManager>.Instance.registerEntity(this);
    curQuests = new List<Quest>(1);
    setState(State.NotDoingAQuest);
  }

  public void setState(State state) {
    // The event fires on every call, even when the state is unchanged.
    this.state = state;
    if (OnQuestSysStateChanged != null)
      OnQuestSysStateChanged(state);
  }

  public State getState() {
    return this.state;
  }

  public virtual void completeQuest() {
    setState(State.QuestComplete);
    questsCompletedNotity(curQuests);
  }

  public virtual void progressQuest() {
    questsProgressedNotity(curQuests);
  }

  private void questsCompletedNotity(IList<Quest> completed) {
    questsNotity(completed, OnQuestCompleted);
  }

  private void questsProgressedNotity(IList<Quest> progressed) {
    questsNotity(progressed, OnQuestProgressChanged);
  }

  private void questsNotity(IList<Quest> quests, QuestStateChanged questStateChanged) {
    // Nothing is raised when no handler is attached or the list is empty.
    if (questStateChanged != null && quests.Count > 0) {
      for (int i = 0; i < quests.Count; i++) {
        questStateChanged(quests[i]);
      }
    }
  }

  public void acceptQuest(Quest q) {
    this.curQuests.Add(q);
    this.setState(State.DoingAQuest);
    Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().addTrigger(q.getTrigger());
    if (this.OnQuestStart != null)
      this.OnQuestStart(q);

    // A quest whose value already meets ActionCount completes at once, after OnQuestStart.
    if (q.isUnlocked()) this.completeQuest();
  }

  public virtual void cancelCurQuest() {
    // Needs a current quest; with an empty list the List indexer throws
    // ArgumentOutOfRangeException.
    Quest q = this.curQuests[0];
    this.curQuests.Clear();
    // Progress is reset to 0 before OnQuestCancel fires, so handlers see the reset value.
    q.setValue(0);
    Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().removeTrigger(q.getTrigger());
    this.setState(State.NotDoingAQuest);
    if (OnQuestCancel != null)
      OnQuestCancel(q);
  }

  public void doActionDebug() {
    if (isDoingAQuest()) {
      TriggerSys ts = Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys();
      Quest q = getCurQuest();
      QuestModel qm = q.getQuestModel();
      string actionString = qm.Action;
      TAction action = (TAction)TriggerCondition.actionStr2Int(actionString);
      // Fires the quest's action with the first comma-separated ActionData entry and the quest's
      // lower level bound.
      ts.trigger((int)action, qm.ActionData.Split(',')[0], qm.ActionDataFromLevel, 1000);
    }
  }

  public bool isThereAnyQuestToClaim() {
    return state == State.QuestComplete;
  }

  public virtual void claimQuestReward() {
    Quest q = this.getCurQuest();
    q.setRewardClaimed(true);
    this.curQuests.Clear();
    // The trigger is null when the quest was created already at its ActionCount, so removal is
    // skipped then.
    if (q.getTrigger() != null) Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().removeTrigger(q.getTrigger());
    this.setState(State.NotDoingAQuest);

    if (this.OnQuestClaimed != null) {
      this.OnQuestClaimed(q);
    }
  }

  public bool isDoingAQuest() {
    return state == State.DoingAQuest;
  }

  public bool isDisabled() {
    return state == State.Disabled;
  }

  public bool isWaitingForAnyQuestAvaliable() {
    return this.state == State.waitForAnyQuestAvaliable;
  }

  public Quest getCurQuest() {
    return curQuests[0];
  }

  private QuestModel getQuestModel(int questNum) {
    // Quest numbers are 1-based: questNum 1 reads row 0.
    int qmKey = questNum - 1;
    var qmodels = BaseModel<QuestModel>.getAllExcelRows();
    return qmodels[qmKey];
  }

  public void preprocessBigMap(BigMap bigMap) {
    if (isDoingAQuest() && !isThereAnyQuestToClaim()) {
      QuestProcessor qp = new QuestProcessor();
      qp.preProcess(bigMap, getCurQuest());
    }
  }

  public void postprocessBigMap(BigMap bigMap) {
    if (isDoingAQuest()) {
      if (bigMap.bigMapOpen) bigMap.clearGraph();
      QuestProcessor qp = new QuestProcessor();
      qp.postProcess(bigMap, getCurQuest());
    }
  }

  public bool isNodeATargetOfQuestSys(BigMapNodeInfo bigMapNodeInfo) {
    bool isTarget = false;
    // A node qualifies only if its shield time has passed, it is interactable, a quest is active
    // or claimable, the model has TargetNodes set, the node is not in the player's clan, its level
    // lies inclusively within ActionDataFromLevel to ActionDataToLevel, and its ID is not the
    // player's.
    if (SingletonMono<GlobalTimePlanner>.Instance.isComplete(bigMapNodeInfo.shieldCompleteTime) && bigMapNodeInfo.model.Interactuable) {
      isTarget = isDoingAQuest() || isThereAnyQuestToClaim();
      if (isTarget) {
        QuestModel qm = getCurQuest().getQuestModel();
        // Assignment, not comparison: the model's TargetNodes flag becomes the result.
        if (isTarget = qm.TargetNodes) {
          ClanSys cs = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys();
          if (isTarget = (isTarget & !cs.belongsToMyClan(bigMapNodeInfo.clanId))) {
            string actionData = qm.ActionData;
            int fromlevel = qm.ActionDataFromLevel, tolevel = qm.ActionDataToLevel;//tiene que estar en rango
            //nivel de la carta
            isTarget = isTarget && !(bigMapNodeInfo.model.Level < fromlevel || bigMapNodeInfo.model.Level > tolevel);
            // Q el usuario no sea el actual
            isTarget = isTarget && !bigMapNodeInfo.ID.Equals(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID());
            // A non-empty ActionData further limits targets to node names in its comma-separated
            // list. For "A,B" and a node named B, the backward scan stops at i = 1; no match
            // leaves i at -1.
            if (isTarget && !string.IsNullOrEmpty(actionData)) {
              string[] args = actionData.Split(',');
              int i = args.Length;
              while (i-- > 0)
                if (args[i].Equals(bigMapNodeInfo.model.Name))
                  break;
              if (i < 0)
                isTarget = false;
            }
          }
        }
      }
    }
    return isTarget;
  }

  public virtual void dispose() {
    this.OnQuestStart = null;
    this.OnQuestCompleted = null;
    this.OnQuestProgressChanged = null;
    this.OnQuestClaimed = null;
    this.OnQuestClaimed = null;
    this.OnQuestCancel = null;
    this.OnQuestSysStateChanged = null;

    Singleton<EntityManager>.Instance.removeEntity(this);
  }
}
