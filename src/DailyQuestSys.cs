/*
 * Runs the repeating daily quest on top of QuestSys, keeping the player's quest round in a
 * QuestHistory. init chooses between resuming a quest, starting one or waiting. Completing,
 * progressing, claiming and cancelling each call the base behavior, update the history and then
 * push the quest state with sendCmd. When no quest is free, a delayed Msg_NewQuestAvailable
 * telegram addressed to this entity comes back through handleMessage and starts the default quest.
 * A count of claimed daily quests and a one-shot first-claim flag are stored through SaveSys.
 */
using System;
using UnityEngine;
using C5;
using Warlanders.Networking;

/// <summary>
/// Daily quests are quests that are repeated every day.
/// </summary>
public class DailyQuestSys : QuestSys {
  private int _totalQuestCompleted;
  private QuestHistory questGuyHistory;
  /// <summary>
  /// Handle of the pending new-quest telegram, or null when none is queued; it is kept so a
  /// reschedule can delete the old message first.
  /// </summary>
  private IPriorityQueueHandle<Telegram> telegramHandler;
  public delegate void NumQuestAvailableChanged(int available, int total);

  public event NumQuestAvailableChanged OnNumQuestAvailableChanged;

  public DailyQuestSys() {
    // The base constructor has already set NotDoingAQuest; the system stays Disabled until init
    // runs and the level check passes.
    setState(State.Disabled);
    initListenersFirstTime();
    initQuestCounter();
  }

  private void initListenersFirstTime() {
    // Subscribes only while the first-finish key is still empty, so once the handler has saved it,
    // later instances skip the subscription.
    if (string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("QUEST_FIRST_FINISH", string.Empty, SaveSys.Mode.Local)))
      OnQuestClaimed += onFinishDailyQuestFirtsTime;
  }

  private void initQuestCounter() {
    string data = Singleton<SaveSys>.Instance.getString("TOTAL_DAILY_QUEST_COMPLETED", "0", SaveSys.Mode.Local);
    // Whitespace is trimmed first; a value that is empty after trimming counts as 0, and any other
    // value must parse as an integer.
    data = data.Trim();
    if (!string.IsNullOrEmpty(data))
      _totalQuestCompleted = Convert.ToInt32(data);
    else
      _totalQuestCompleted = 0;
  }

  private void addQuestCounter() {
    this._totalQuestCompleted++;
    Singleton<SaveSys>.Instance.setString("TOTAL_DAILY_QUEST_COMPLETED", _totalQuestCompleted.ToString(), SaveSys.Mode.LocalAndServer);
  }

  public int getQuestCounter() {
    return _totalQuestCompleted;
  }

  /// <summary>
  /// Below the unlock level this keeps the history and returns early, leaving the state Disabled.
  /// Otherwise it takes one of three paths: resume the selected quest with the saved
  /// progress, start the default quest if the next-available time has passed, or wait on a timer.
  /// </summary>
  public void init(QuestHistory questGuyH, int actionCount) {
    // We check if the player has the minimum level to use this system
    int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
    int minLevel = BaseModel<GlobalsModel>.FindByName("DAILY_QUEST_UNLOCK_PLAYER_LEVEL", 1).NumberValue;
    bool playerVisited = playerLevel >= minLevel;
    this.questGuyHistory = questGuyH;
    if (!playerVisited) return;
    bool isDoingAQuest = this.questGuyHistory.isDoingAQuest();
    if (isDoingAQuest) {
      int selected = this.questGuyHistory.getSelected();
      QuestModel selectedM = this.questGuyHistory.getQuestRound()[selected];
      // A quest the history marks complete comes back complete, to be claimed.
      Quest selectedQ = new Quest(selectedM, this.questGuyHistory.isComplete(selected) ? selectedM.ActionCount : actionCount);
      acceptQuest(selectedQ);
    }
    else if (SingletonMono<GlobalTimePlanner>.Instance.isComplete(this.questGuyHistory.getNextAvailableQuestCt())) {
      this.createAndAcceptDefaultQuest();
    }
    else {
      this.checkSetupNextAvailableQuestMsg();
      setState(State.waitForAnyQuestAvaliable);
    }
  }


#region override methods
  public override void completeQuest() {
    base.completeQuest();
    questGuyHistory.completeCurrentQuest();
    sendCmd();
  }

  public override void progressQuest() {
    base.progressQuest();
    sendCmd();
  }

  public override void claimQuestReward() {
    Quest quest = this.getCurQuest();
    // Built before base.claimQuestReward because the base clears curQuests, after which
    // getCurQuest has no quest to read.
    new ClaimQuestReward(this, quest);
    base.claimQuestReward();
    // The base has just set NotDoingAQuest; this picks the final state, and sendCmd runs after it
    // so the reported state matches.
    if (this.questGuyHistory.getAvailableCount() > 0)
      setState(State.NotDoingAQuest);
    else {
      this.checkSetupNextAvailableQuestMsg();
      setState(State.waitForAnyQuestAvaliable);
    }
    sendCmd();
    addQuestCounter();
    Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().trigger((int)PelriTor.Framework.TriggerSys.TAction.ACTION_COMPLETE_DAILY_QUEST, String.Empty, -1, -1);
  }

  public override void cancelCurQuest() {
    base.cancelCurQuest();
    this.questGuyHistory.cancelCurrentQuest();
    sendCmd();
  }
#endregion

  private void checkSetupNextAvailableQuestMsg() {
    // resetQuestsComplete reports whether it changed the history; the state is sent at the end
    // only in that case.
    bool hasResetCompletes = this.questGuyHistory.resetQuestsComplete();
    if (this.questGuyHistory.getCompleteCount() > 0) {
      // Any earlier telegram is deleted so at most one new-quest message stays queued for this
      // entity.
      if (telegramHandler != null) {
        SingletonMono<MessageDispatcher>.Instance.DeleteMsg(telegramHandler);
        telegramHandler = null;
      }
      int remainingTime = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(this.questGuyHistory.getNextAvailableQuestCt());
      telegramHandler = SingletonMono<MessageDispatcher>.Instance.DispatchMsg(remainingTime, 0, this.getID(), MessageType.Msg_NewQuestAvailable, null);
    }
    if (hasResetCompletes)
      sendCmd();
  }

  public void createAndAcceptDefaultQuest() {
    // Without a history, a one-entry round is built from the first model flagged IsDailyQuest;
    // either way round index 0 is selected and started at progress 0.
    if (this.questGuyHistory == null) {
      QuestModel quest0 = BaseModel<QuestModel>.findByProperty("IsDailyQuest", true, 1);
      int qroundSize = 1;
      QuestModel[] qround = new QuestModel[1];
      for (int i = 0; i < qroundSize; i++) {
        qround[i] = quest0;
      }
      this.questGuyHistory = new QuestHistory(qround, 0, 0);
    }
    this.questGuyHistory.setSelected(0);
    QuestModel quest = this.questGuyHistory.getQuestRound()[0];
    Quest q = new Quest(quest, 0);
    this.acceptQuest(q);
    this.sendCmd();
  }

  public override bool handleMessage(Telegram msg) {
    if (base.handleMessage(msg))
      return true;

    switch (msg.msg) {
      case MessageType.Msg_NewQuestAvailable:
        // The telegram has already been delivered, so its handle is dropped rather than deleted.
        telegramHandler = null;
        createAndAcceptDefaultQuest();
        if (OnNumQuestAvailableChanged != null)
          OnNumQuestAvailableChanged(this.questGuyHistory.getAvailableCount(), this.questGuyHistory.getMaxCount());
        return true;
    }
    return false;
  }

  public void setQuestGuyHistory(QuestHistory questGuyHistory) { this.questGuyHistory = questGuyHistory; }
  public QuestHistory getQuestGuyHistory() { return this.questGuyHistory; }

  #region disposable interface
  public override void dispose() {
    base.dispose();
    this.OnNumQuestAvailableChanged = null;
  }
  #endregion

  protected void sendCmd() {
    Client.sendCmd(CMD.DebugQuestStatus, GameStateVP400.getQuestStateNode(this).ToString());
  }

  private void onFinishDailyQuestFirtsTime(Quest quest) {
    Singleton<SaveSys>.Instance.setString("QUEST_FIRST_FINISH", "1", SaveSys.Mode.LocalAndServer);
    // Unsubscribes itself so the flag is written on the first claim only.
    OnQuestClaimed -= onFinishDailyQuestFirtsTime;
  }
}
