/*
 * Drives the quest giver: it builds a QuestGraphNode for each quest in the player's current quest
 * round and lets the player pick and accept one. Awake finds the quest log button, gets the
 * player's DailyQuestSys and listens for changes in the number of available quests. Start and each
 * change call speakWithPlayer, which may refill the round for the player's level, rebuilds the
 * nodes, marks the quest in progress as Doing, and raises OnChapterInfoLoaded. Accepting settles
 * any current quest, records the choice, reports the new state to the server and loads the big map
 * scene.
 */
using UnityEngine;
using Warlanders.Networking;
using System;
using GarnoVik.Loading;

public class QuestGuy : MonoBehaviour
{
    public delegate void InfoLoaded();

    public event InfoLoaded OnChapterInfoLoaded;

    private DailyQuestSys questSys;

    private GUIQuestLogButton questLogBtn;

    /// <summary>
    /// Replaced with new nodes on every speakWithPlayer call.
    /// </summary>
    private QuestGraphNode[] questGraphNodes;

    /// <summary>
    /// Defaults to 0, so before any selection, accepting uses the first offer.
    /// </summary>
    private int questGraphNodeSel;

    /// <summary>
    /// Turns a big-map cell into sector coordinates, scales those by the number of big tiles per
    /// sector row and column to get the sector's corner cell, then moves 18 cells in each axis.
    /// Example: sector (2,3) gives (2·rows + 18, 3·cols + 18) with the Constants values.
    /// </summary>
    public static Point getClossestCellTo(Point bmCell)

    {
        Point p = bmCell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        Point clossestCell = new Point(p.x * Constants.BIG_MAP_SECTOR_NUM_BIG_TILES_ROW, p.y * Constants.BIG_MAP_SECTOR_NUM_BIG_TILES_COL);
        clossestCell.set(clossestCell.x + 18f, clossestCell.y + 18f);
        return clossestCell;
    }

    //---------------------------------------
    //--- MonoBehaviours
    //---------------------------------------

    private void Awake()
    {
        questLogBtn = GameObject.Find("QuestLogButton").GetComponent<GUIQuestLogButton>();
        Player player = DataPersistent.Instance.getMainPlayer();
        questSys = player.getDailyQuestSys();
        // Removed in confirmAcceptTheQuest and in OnDestroy.
        questSys.OnNumQuestAvailableChanged += onNumQuestAvailableChanged;
    }

    private void Start()
    {
        speakWithPlayer();
    }

    /// <summary>
    /// Both counts are ignored; any change rebuilds everything.
    /// </summary>
    private void onNumQuestAvailableChanged(int available, int total)
    {
        speakWithPlayer();
    }

    private void speakWithPlayer()
    {
        // The refill must come first so the nodes are built from the current round.
        checkFillQuestModelRound();
        createQuestsAndSelect();
        if (OnChapterInfoLoaded != null)
        {
            OnChapterInfoLoaded();
        }
    }

    private void checkFillQuestModelRound()
    {
        QuestHistory questGuyHist = questSys.getQuestGuyHistory();
        int playerLevel = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
        bool refilled = QuestModel.fillRandomGivenPlayerLevel(playerLevel, questGuyHist);
        if (refilled)
        {
            // The quest state is sent to the server only when the round was actually refilled.
            Client.sendCmd(CMD.DebugQuestStatus, GameStateVP400.getQuestStateNode(questSys).ToString());
        }
    }


    private void createQuestsAndSelect()
    {
        //new or new round
        QuestHistory hist = questSys.getQuestGuyHistory();
        // One node per quest model in the round, indexed like the round.
        questGraphNodes = new QuestGraphNode[hist.getQuestRound().Length];
        int sel = hist.getSelected();
        for (int i = 0; i < hist.getQuestRound().Length; i++)
        {
            Quest q = null;
            //special case: if it's doing quest, get the personal/custom one
            if (sel == i)
            {
                q = questSys.getCurQuest();
            }
            else
            {
                q = new Quest(hist.getQuestRound()[i], 0);
            }
            questGraphNodes[i] = new QuestGraphNode(q, i);
        }
        //select default
        if (sel >= 0)
        {
            setDoing(sel);
        }
    }

    public void acceptTheQuest()
    {
        // The confirmation dialog only appears when a quest is already in progress; accepting it
        // runs confirmAcceptTheQuest.
        bool doingAQuest = questSys.isDoingAQuest();
        if (doingAQuest)
        {
            GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
            info.oneButton = false;
            info.headerText = TID.TID_TEXT_CONFIRMATION_NEW_QUEST_HEADER;
            info.mainText = TID.TID_TEXT_CONFIRMATION_NEW_QUEST_TEXT;
            info.acceptMethod = confirmAcceptTheQuest;
            BothGUIManager.Instance.showConfirmationDialog(info);
        }
        else
        {
            confirmAcceptTheQuest();
        }
    }

    private void confirmAcceptTheQuest()
    {
        // A finished quest with an unclaimed reward is claimed; otherwise an unfinished current
        // quest is cancelled before the new one replaces it.
        bool doingAQuest = questSys.isDoingAQuest() || questSys.isThereAnyQuestToClaim();
        if (doingAQuest)
        {
            bool completeAndForceClaim = questSys.isThereAnyQuestToClaim();
            if (completeAndForceClaim)
            {
                questSys.claimQuestReward();
            }
            else {
                questSys.cancelCurQuest();
            }
        }

       
        QuestHistory hist = questSys.getQuestGuyHistory();
        // Records the chosen index as the quest in progress after the old one has been settled.
        hist.setSelected(questGraphNodeSel);
        Quest q = questGraphNodes[questGraphNodeSel].getQuest();
            questSys.acceptQuest(q);
        Client.sendCmd(CMD.DebugQuestStatus, GameStateVP400.getQuestStateNode(questSys).ToString());

        questLogBtn.setAnimateWhenShow(true);
        BigMap.Instance.gotoCellWhenBigMapOpens(DataPersistent.Instance.getMainPlayer().getPlayerInfo().getMapCell());
        
        // The pick-up effect plays only when a BattleMap instance exists.
        if (BattleMap.Instance != null)
        {
            EffectManager.Instance.addEffectAndPlay("Quest Pick Up", 0, 0, 0, 0, 0, null);
        }
        // Stops listening before leaving for the big map scene.
        questSys.OnNumQuestAvailableChanged -= onNumQuestAvailableChanged;
        SceneManager.Instance.loadBigMapScene();
    }

    //--------------------------------------------------------
    //--- Getters
    //--------------------------------------------------------

    public QuestSys getQuestSys() { return questSys; }

    public QuestGraphNode[] getQuestOffers()
    {
        return questGraphNodes;
    }

    //--------------------------------------------------------
    //--- states
    //--------------------------------------------------------

    public void selectNode(int selIndx)
    {
        // Clears the old node's selection before setting the new one, so only one node is selected
        // at a time. Nodes must already be built.
        questGraphNodes[questGraphNodeSel].setSelected(false);
        questGraphNodeSel = selIndx;
        questGraphNodes[questGraphNodeSel].setSelected(true);
    }

    public void setDoing(int selIndx)
    {
        // Changes the state only and raises no selection event.
        questGraphNodeSel = selIndx;
        questGraphNodes[questGraphNodeSel].setState(QuestGraphNode.State.Doing);
    }

    void OnDestroy() 
    {
        // Skipped during a reload or while quitting.
        if (StartGameFlow.reLoading) return;
        if (GameApplication.quitting) return;
        ScoutSys ss = DataPersistent.Instance.getMainPlayer().getScoutSys();
        if (ss != null)
        {
            MovableItem movedItem = null;
            // When a scouting unit is sent back to the player's base, the server is told that the
            // scout has ended.
            if (ss.sendUnitMoveToMyBase(ref movedItem, BigMapMoveInfo.Action.SendInmediate, BigMapMoveInfo.Action.MoveOnFinishScout))
            {
                Client.sendCmd(CMD.EndScout);
            }
        }
        OnChapterInfoLoaded = null;
        if (questSys != null)
        {
            questSys.OnNumQuestAvailableChanged -= onNumQuestAvailableChanged;
        }
    }

};
