/*
 * Tracks one quest's progress against its model's ActionCount and, while the quest is unfinished,
 * the trigger that counts further actions. Unlocked means the count has been reached.
 * QuestProcessor's two hooks take a map and a quest and return without acting on them.
 */
using C5;
using System;
using UnityEngine;
using PelriTor.Framework.TriggerSys;

public class Quest {
  private QuestModel questModel;
  private bool unlocked;
  private bool rewardClaimed;
  public int value;
  public Trigger trigger;

  public Quest(QuestModel questModel, int initialValue) {
    unlocked = false;
    this.questModel = questModel;
    setInitialValue(initialValue);
  }

  public void setInitialValue(int initialValue) {
    value = initialValue;
    // When the initial value already meets ActionCount, no trigger is built and getTrigger returns
    // null.
    unlocked = value >= questModel.ActionCount;
    trigger = null;
    if (!unlocked) {
      TriggerCondition tc = new TriggerCondition(questModel.ActionCount, questModel.Action, questModel.ActionData, questModel.ActionDataFromLevel, questModel.ActionDataToLevel, initialValue);
      // Daily quests and chapter quests get different trigger types over the same condition.
      if (questModel.IsDailyQuest) {
        trigger = new Trigger(Connector.AND, new DailyQuestCompleteTR(), tc, true);
      }
      else {
        trigger = new Trigger(Connector.AND, new AreaChapterQuestTR(), tc, true);
      }
    }
  }

  public Trigger getTrigger() {
    return trigger;
  }

  public void setValue(int value) {
    this.value = value;
    // Only the unlocked flag is recomputed; the trigger is not rebuilt.
    unlocked = value >= questModel.ActionCount;
  }

  public int getValue() {
    return value;
  }

  public override string ToString() {
    return "[Quest " + questModel.Name + "]";
  }

  public void setUnlocked(bool v) {
    unlocked = v;
  }

  public bool isUnlocked() {
    return unlocked;
  }

  public string getName() {
    return questModel.Name;
  }

  public QuestModel getQuestModel() {
    return questModel;
  }

  public bool isRewardClaimed() {
    return rewardClaimed;
  }


  public void setRewardClaimed(bool reclaimed) {
    rewardClaimed = reclaimed;
  }

  public bool hasActionData() {
    return !string.IsNullOrEmpty(questModel.ActionData);
  }
}


public class QuestProcessor {
  public QuestProcessor() {
  }

  public void preProcess(BigMap bigMap, Quest quest) {
    return;
  }

  public void postProcess(BigMap bigMap, Quest quest) {
    return;
  }
}
