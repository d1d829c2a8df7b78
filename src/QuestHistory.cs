/*
 * Stores one round of quest models and the player's progress through it, packed into the byte
 * questInfo: bits 0–1 hold the index of the quest in progress, bit 2 flags that one is in
 * progress, and bits 3 and up flag each quest as complete. nextAvaliableCt is the time, in
 * GlobalTimePlanner seconds, when the next completed quest becomes available again.
 * resetQuestsComplete applies elapsed time by clearing completion flags, while
 * calculateAvailableCount computes the same count without changing anything. The interval comes
 * from the NEXT_QUEST_AVAILABLE_HOURS global.
 */
using System;
using Warlanders.Networking;
using SimpleJSON;

public class QuestHistory
{
    public const byte NONE = 0x00;

    private QuestModel[] questRound;
    private int nextAvaliableCt;

    private byte questInfo;
    /*  0 1 1 1 1 1 1 1
    *      <> <> <> <> ques complete
    *          <><><>  which doing
    *       <>         is doing a quest
    * 
    */

    public QuestHistory(QuestModel[] questRound, byte questInfo, int nextQuestAvaliable)
    {
        this.questInfo = questInfo;
        this.nextAvaliableCt = nextQuestAvaliable;
        this.questRound = questRound;
    }


    /// <summary>
    /// Example: questInfo 0b00000110 has bit 2 set and low bits 2, so the result is 2; without bit
    /// 2 the result is -1.
    /// </summary>
    public int getSelected()
    {
        //is doing a quest
        if ((questInfo & 4) == 4)
        {
            return questInfo & 3;
        }
        return -1;
    }

    public void setSelected(int indx)
    {
        // Clears the index and the in-progress flag, then sets them again. Example: indx 1 adds 1
        // | 4 = 5. A negative index leaves no quest in progress. indx must be 0–3 to fit the two
        // index bits.
        questInfo &= 0xF8;//clear
        if (indx >= 0)
        {
            byte questId = (byte)indx;
            questId |= 4;//is doing a quest
            questInfo |= questId;
        }
    }

    ///sets complete
    public void completeCurrentQuest()
    {
        // Requires a quest in progress. Example: index 2 sets bit 5 (0x20).
        int curIndx = getSelected();
        byte set = (byte)(1 << (curIndx + 3));
        questInfo |= set;//+3 done
    }


    public void setupNextTimeAvaliable()
    {
        nextAvaliableCt = (int)SingletonMono<GlobalTimePlanner>.Instance.nowSec() + getAvailableFreqSec();
    }

    public void cancelCurrentQuest()
    {
        questInfo &= 0xF8;//clear
    }

    public bool isDoingAQuest()
    {
        return (questInfo & 4) == 4;
    }

    //----------------------------------------
    //--- complete status
    //----------------------------------------


    public bool isComplete(int indx)
    {
        // Completion flags use bits 3–7, so a round of up to five quests fits in the byte.
        if (indx >= questRound.Length) throw new UnityEngine.UnityException("Index cannot be greater than len!");

        byte hasIndx = (byte)(1 << (3 + indx));
        return ((questInfo & hasIndx) == hasIndx);
    }

    public void setComplete(int indx, bool complete)
    {
        if(indx >= questRound.Length) throw new UnityEngine.UnityException("Index cannot be greater than len!");

        byte hasIndx = (byte)(1 << (indx + 3));
        if (complete)
        {
            questInfo |= hasIndx;
        }
        else
        {
            // Inverting the mask clears only this quest's flag and keeps all other bits.
            hasIndx = (byte)~hasIndx;
            questInfo &= hasIndx;
        }
    }

    public int getAvailableCount()
    {
        int max = getMaxCount(); 
        // Example: a round of 4 with 1 complete gives 3. Time that has passed is not counted here;
        // calculateAvailableCount adds it.
        return max - getCompleteCount();
    }

    public int getCompleteCount()
    {
        int comp = 0;
        for (int i = 0; i < questRound.Length; i++)
        {
            if (isComplete(i)) comp++;
        }
        return comp;
    }

    public int getMaxCount()
    {
        return questRound.Length;
    }

    /// <summary>
    /// Frees one completed quest for each full interval that has passed since nextAvaliableCt,
    /// moving that time forward by one interval each step. Example: interval 3600, now = next +
    /// 5000, two complete: the first step moves next by 3600 and clears one, 1400 s are still past,
    /// so the second step clears the other. Returns whether any flag was cleared.
    /// </summary>
    public bool resetQuestsComplete()
    {
        int availableCt = getCompleteCount();
        bool somethingResetted = false;
        if (availableCt > 0)
        {
            int sec = QuestHistory.getAvailableFreqSec();
            double nowSec = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
            int nextIndx = 0;
            while (((nowSec - getNextAvailableQuestCt()) > 0) && (availableCt > 0))
            {
                addSecToNextAvailableQuest(sec);
                int retry = questRound.Length;
                while (retry-- > 0)
                {
                    // Scans at most one full round, wrapping around, for a complete flag. nextIndx
                    // stays on the cleared index, so the next step searches from there.
                    if (isComplete(nextIndx))
                    {
                        somethingResetted = true;
                        setComplete(nextIndx, false);
                        availableCt--;
                        break;
                    }
                    nextIndx = (nextIndx + 1) % questRound.Length;
                }
            }
            if (availableCt == 0)
            {
                setSecToNextAvailableQuest(0);
            }
        }
        return somethingResetted;
    }

    public int calculateAvailableCount()
    {
        int max = getMaxCount();
        int ret = max - getCompleteCount();
        // Nothing is complete, so time cannot add more.
        if (ret == max)  return ret;

        int sec = QuestHistory.getAvailableFreqSec();
        int nowSec = (int)SingletonMono<GlobalTimePlanner>.Instance.nowSec();
        int nextSec = getNextAvailableQuestCt();

        int recoveryTime = nowSec - nextSec;
        if (recoveryTime > 0)
        {
            // Rounds up, so any time past nextAvaliableCt counts as one recovery. Example: 1
            // available of 4, interval 3600, 4000 s past: (4000 + 3599) / 3600 = 2, giving 3,
            // capped at the round size.
            int recoveriesAvailable = (recoveryTime + sec - 1) / sec;
            ret += recoveriesAvailable;
            ret = ret > max ? max : ret;
        }

        return ret;
    }

    //--------------------------------------
    //--- next available
    //--------------------------------------

    public void addSecToNextAvailableQuest(int sec)
    {
        nextAvaliableCt += sec;
    }

    public void setSecToNextAvailableQuest(int ct)
    {
        // Adds ct to the stored time, like addSecToNextAvailableQuest.
        nextAvaliableCt += ct;
    }

    public int getNextAvailableQuestCt()
    {
        return nextAvaliableCt;
    }

    public static int getAvailableFreqSec()
    {
         // The global holds hours; multiplying by 3600 gives seconds.
         return BaseModel<GlobalsModel>.FindByName("NEXT_QUEST_AVAILABLE_HOURS", 1).NumberValue * 3600;
    }

    public void setQuestRound(QuestModel[] questR)
    {
        questRound = questR;
    }

    public QuestModel[] getQuestRound()
    {
        return questRound;
    }

    public byte getQuestInfo()
    {
        return questInfo;
    }
};
