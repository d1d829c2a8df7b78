/*
 * Runs the area chapter quests for one ChapterPerArea, extending QuestSys with a saved count of
 * claimed rewards, one-off quest-start handlers and server sync through ChapterPerArea.sendCmd.
 * That sync follows every completion, and follows progress unless an unfinished battle is under
 * way. Claiming a reward grants resources to the main player and reports the granted amounts in an
 * AddResource command. It then bumps the saved counter and fires a trigger. Reward amounts come
 * from the quest model, keyed by the current daily chapter entry when the quest is a daily chapter
 * quest.
 */
using System;
using System.Collections.Generic;
using Warlanders.Networking;

public class AreaQuestSys : QuestSys
{
    private ChapterPerArea chPerArea;

    /// <summary>
    /// Number of rewards claimed, loaded from save at construction and written back on every
    /// increment.
    /// </summary>
    private int questCompleteCount;

    public AreaQuestSys(ChapterPerArea chPerArea)
    {
        this.chPerArea = chPerArea;
        initFirstTimeEvents();
        initQuestCompleteCount();
    }

    private void initQuestCompleteCount()
    {
        // A missing key gives "0". Text that is empty after trimming gives zero, while non-numeric
        // text makes Convert.ToInt32 throw.
        string savedCount = Singleton<SaveSys>.Instance.getString("TOTAL_AREA_QUEST_COMPLETED", "0", SaveSys.Mode.Local);
        savedCount = savedCount.Trim();
        if (!string.IsNullOrEmpty(savedCount))
        {
            questCompleteCount = Convert.ToInt32(savedCount);
        }
        else
        {
            questCompleteCount = 0;
        }
    }

    private void incQuestCompleteCounter()
    {
        questCompleteCount++;
        // Saved both locally and to the server, while startup reads only the local copy.
        Singleton<SaveSys>.Instance.setString("TOTAL_AREA_QUEST_COMPLETED", questCompleteCount.ToString(), SaveSys.Mode.LocalAndServer);
    }

    public int getQuestCounter()
    {
        return questCompleteCount;
    }

    private void initFirstTimeEvents()
    {
        // onAreaQuestGetFirtsTime is attached whether or not the flag is saved; the removal just
        // before it runs only while the flag is empty. On the next quest start the handler writes
        // the flag and detaches itself.
        if (string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("QUEST_AREA_FIRST_GET", string.Empty, SaveSys.Mode.Local)))
        {
            OnQuestStart -= onAreaQuestGetFirtsTime;
        }
        OnQuestStart += onAreaQuestGetFirtsTime;
        // The rate-app handler is attached only while no RATE_APP_CURRENT_LATER key exists;
        // removing it first keeps a repeated call from attaching it twice.
        if (!Singleton<SaveSys>.Instance.existKey("RATE_APP_CURRENT_LATER", string.Empty))
        {
            OnQuestStart -= onNotShowAreaQuestYet;
            OnQuestStart += onNotShowAreaQuestYet;
        }
    }

    public override void completeQuest()
    {
        base.completeQuest();
        sendCmd();
    }

    public override void progressQuest()
    {
        base.progressQuest();
        bool isAttack = SingletonMono<SceneManager>.Instance.isAttack();
        // Equivalent to "not attacking, or the attack's battle has ended", so progress made
        // mid-battle is not sent.
        if (!isAttack || (isAttack && SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().isBattleEnded()))
        {
            sendCmd();
        }
    }

    public override void claimQuestReward()
    {
        // Read before the base call so the rest of the method works on the quest that was current
        // when the claim began.
        Quest curQuest = getCurQuest();
        base.claimQuestReward();
        QuestModel questModel = curQuest.getQuestModel();
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        TID tid = TID.TID_NONE;
        if (questModel.IsDailyChapterQuest)
        {
            Chapter chapter = chPerArea.getChapter();
            DailyQuests dailyQuests = chapter.getDailyQuests();
            // A daily chapter quest takes its reward type from the chapter's daily entry currently
            // being done; other quests pass TID_NONE.
            tid = dailyQuests.arr[chapter.getIndxDoing()].rewardTID;
        }
        IDictionary<TID, int> rewards = curQuest.getQuestModel().getRewards(tid);
        // Keys are copied so entries can be rewritten inside the loop without enumerating the
        // dictionary being changed.
        List<TID> list = new List<TID>(rewards.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            TID rewardTID = list[i];
            EResource resource = ResourceManager.TIDToEResource(rewardTID);
            int amount = rewards[rewardTID];
            int leftOver = mainPlayer.getResourceM().modifyCurrentValue(resource, amount, null);
            // modifyCurrentValue returns what did not fit. For example, 500 offered with 120 left
            // over records 380, so the command carries the amount actually added.
            if (leftOver > 0)
            {
                rewards[rewardTID] = amount - leftOver;
            }
        }
        // Four slots default to "0". resourceRewardsAsArr must return at most four amounts, and
        // any slot it leaves unfilled stays "0".
        string[] resourceArgs = new string[4] { "0", "0", "0", "0" };
        int[] rewardAmounts = ResourceManager.resourceRewardsAsArr(rewards);
        for (int j = 0; j < rewardAmounts.Length; j++)
        {
            resourceArgs[j] = rewardAmounts[j].ToString();
        }
        Client.sendCmd(CMD.AddResource, resourceArgs);
        incQuestCompleteCounter();
        Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys()
            .trigger(33554432, string.Empty, -1, -1);
    }

    public bool canCollectAllTheLoot()
    {
        Quest curQuest = getCurQuest();
        QuestModel questModel = curQuest.getQuestModel();
        TID tid = TID.TID_NONE;
        if (questModel.IsDailyChapterQuest)
        {
            Chapter chapter = chPerArea.getChapter();
            DailyQuests dailyQuests = chapter.getDailyQuests();
            tid = dailyQuests.arr[chapter.getIndxDoing()].rewardTID;
        }
        IDictionary<TID, int> rewards = curQuest.getQuestModel().getRewards(tid);
        foreach (TID key in rewards.Keys)
        {
            EResource resource = ResourceManager.TIDToEResource(key);
            // Returns false at the first reward lacking room, and true when there are no rewards.
            // It uses the same reward lookup as claimQuestReward.
            if (!Singleton<Requirements>.Instance.haveEnoughEmptyResource(resource, rewards[key]))
            {
                return false;
            }
        }
        return true;
    }

    protected void sendCmd()
    {
        chPerArea.sendCmd();
    }

    private void onAreaQuestGetFirtsTime(Quest q)
    {
        Singleton<SaveSys>.Instance.setString("QUEST_AREA_FIRST_GET", "1", SaveSys.Mode.LocalAndServer);
        OnQuestStart -= onAreaQuestGetFirtsTime;
    }

    private void onNotShowAreaQuestYet(Quest quest)
    {
        // Only the start of the quest named ch01q03 detaches this handler and creates a RateApp;
        // other quests leave it attached.
        if (quest.getName() == "ch01q03")
        {
            OnQuestStart -= onNotShowAreaQuestYet;
            new RateApp(1f);
        }
    }
}
