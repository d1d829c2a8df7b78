/*
 * Draws a chapter's quest map: each refresh resets the pooled quest buttons, lays them out row by
 * row on a grid whose corners come from marker transforms, and then rebuilds the connector images
 * between buttons from the chapter graph. refreshFields needs init to have run first, since it
 * writes the title through the dialog. It also subscribes to the chapter's status event, whose
 * handler redoes the button layout and the daily-quest countdown. The countdown is a coroutine
 * hosted on the BattleMap singleton. stopCoAndUnregister stops it and drops the subscription when
 * the chapter advances or the dialog is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIChapterInfo : MonoBehaviour
{

    /// <summary>
    /// Pool of quest buttons, filled front to back by setupButtons; with daily quests the daily row
    /// takes the first slots and the chapter levels follow in level order.
    /// </summary>
    public List<QuestButtonGUI> avaliableBtns;

    /// <summary>
    /// These only size the list built in getBtnReferences, which is 5 * 3 = 15 slots.
    /// </summary>
    private const int NUM_COLS = 3, NUM_ROWS = 5;
    public Button nextChapterButton;
    public TextMeshProUGUI nextAvailableText;

    /// <summary>
    /// Number of pool buttons used by the current layout and the index of the next free one;
    /// resetBtns sets it to 0, setupButtons raises it, and setupEdges walks buttons up to it.
    /// </summary>
    private int nextBtnAvalible;
    private SpaceDistribution gridDistribution;

    public GameObject dailyQuestsObjects;
    public GameObject edgeRef;

    private GUIChapterInfoDialog dialog;
    /// <summary>
    /// Time value handed to remainingTimeSec for the next daily quest; 0 means no countdown is
    /// running, and stopCoAndUnregister only stops the coroutine when it is above 0.
    /// </summary>
    private int nextQAvaliableCT;
    private Coroutine nextQAvaliableCo;

    public void init(GUIChapterInfoDialog dialog)
    {
        this.dialog = dialog;
        // edgeRef is the template cloned for every connector, so its own image stays hidden;
        // setupEdges enables it only while cloning so that the clones start visible.
        edgeRef.GetComponent<Image>().enabled = false;
    }

    public void refreshFields(ChapterPerArea chapterPerArea)
    {
        Chapter chapter = chapterPerArea.getChapter();
        QuestChapterModel chModel = chapter.getChModel();
        dialog.setTitle(TextModel.findByNameAndReplaceLbs(chModel.TitleTID));

        // Only the sprite depends on canAdvanceChapter; whether the button shows at all is decided
        // in refreshButtons from isLastChapter.
        string spriteName = chapter.canAdvanceChapter() ? "gui_big_green_button" : "gui_big_grey_button";
        nextChapterButton.GetComponent<Image>().sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(spriteName);

        refreshButtons(chapter);
        // Must follow refreshButtons, because edges read the buttons' positions, nextBtnAvalible
        // and the next-chapter button position that refreshButtons sets.
        setupEdges(chapter);

        // Removed again only in stopCoAndUnregister, which runs when the chapter advances and on
        // dispose.
        chapter.OnChapterStatusChanged += handleOnChapterStatusChanged;

        dailyQuestsObjects.SetActive(chapter.getChModel().hasDailyQuests());
        updateNextAvaliableTimeText(chapter);
    }

    /// <summary>
    /// Shows the label only while the daily quests report a positive nextAvailable, and restarts
    /// the countdown so that a single loop drives the label.
    /// </summary>
    private void updateNextAvaliableTimeText(Chapter chapter)
    {
        if (chapter.getChModel().hasDailyQuests())
        {
            nextQAvaliableCT = chapter.getDailyQuests().nextAvailable;

            bool isEnabled = nextQAvaliableCT > 0;
            nextAvailableText.enabled = isEnabled;
            if (isEnabled)
            {
                // Stopping the old coroutine first keeps two loops from writing the same label.
                if (nextQAvaliableCo != null)
                    SingletonMono<BattleMap>.Instance.StopCoroutine(nextQAvaliableCo);
                nextQAvaliableCo = SingletonMono<BattleMap>.Instance.StartCoroutine(updateNextQuestAvailableSecCo());
            }
        }
        else
        {
            nextAvailableText.enabled = false;
        }
    }

    /// <summary>
    /// Starting remaining at int.MaxValue makes the body run at least once. When remaining reaches
    /// 0 or less, the loop hides the label and clears nextQAvaliableCT, so a later
    /// stopCoAndUnregister skips the stop.
    /// </summary>
    private IEnumerator updateNextQuestAvailableSecCo()
    {
        int remaining = int.MaxValue;
        while (remaining > 0)
        {
            remaining = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(nextQAvaliableCT);
            nextAvailableText.text = TextModel.findByNameAndReplaceLbs(TID.TID_NEXT_QUEST_IN) + " " + TimeUtils.getTimeString(remaining, false, 2);
            if (remaining <= 0)
            {
                nextAvailableText.enabled = false;
                nextQAvaliableCT = 0;
                break;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Redoes the buttons and countdown only; the title, the next-chapter sprite and the connectors
    /// are updated by refreshFields alone.
    /// </summary>
    private void handleOnChapterStatusChanged(Chapter chapter)
    {
        refreshButtons(chapter);
        updateNextAvaliableTimeText(chapter);
    }

    /// <summary>
    /// Resizes the content to width 880. If the viewport is taller than the content, scrolling is
    /// turned off and pinned at normalized position 1, the top.
    /// </summary>
    void setupScroll()
    {
        RectTransform rctScroll = transform.Find("Scroll").GetComponent<RectTransform>();
        RectTransform rctScrollable = transform.Find("Scroll/Scrolleable").GetComponent<RectTransform>();
        rctScrollable.GetComponent<UISize>().resize(880, 0);
        if (rctScroll.sizeDelta.y > rctScrollable.sizeDelta.y)
        {
            rctScroll.GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1;
            rctScroll.GetComponent<UnityEngine.UI.ScrollRect>().vertical = false;
        }
        else
        {
            rctScroll.GetComponent<UnityEngine.UI.ScrollRect>().vertical = true;
        }
    }

    /// <summary>
    /// Walks the "Buttons" children from last to first, so the last child ends up at index 0 of the
    /// pool.
    /// </summary>
    private void getBtnReferences()
    {
        avaliableBtns = new List<QuestButtonGUI>(NUM_ROWS * NUM_COLS);

        Transform grid = transform.Search("Buttons");
        for (int i = grid.childCount; i-- > 0; )
        {
            Transform child = grid.GetChild(i);

            avaliableBtns.Add(child.GetComponent<QuestButtonGUI>());
        }
    }

    /// <summary>
    /// Lays out the optional daily row first and then each non-empty chapter level, each on its own
    /// row. setupButtons places row verLevel at vertical index maxVertLevels - (verLevel + 1), so
    /// rows count down from the top index; e.g. 3 levels plus dailies gives maxLevels 4, and level
    /// 0 on verLevel 1 lands at index 2. It then fills the daily texts and places the next-chapter
    /// button.
    /// </summary>
    private void refreshButtons(Chapter chapter)
    {
        resetBtns();

        bool hasDailyQuests = chapter.getChModel().hasDailyQuests();

        int maxLevels = chapter.getMaxLevels() + (hasDailyQuests ? 1 : 0);

        // Both corners are shifted 40 units up, and daily chapters use their own pair of marker
        // transforms.
        Vector2 bottomLeft = transform.Search(hasDailyQuests ? "DailyBottomLeft" : "BottomLeft").getPosition() + new Vector2(0, 40);
        Vector2 topRight = transform.Search(hasDailyQuests ? "DailyTopRight" : "TopRight").getPosition() + new Vector2(0, 40); ;
        gridDistribution = new SpaceDistribution(bottomLeft, topRight);

        // These are debug draw calls that last 100 seconds.
        DebugUtils.drawLine(gridDistribution.bottomLeft, gridDistribution.topRight, Color.red, 100f);
        DebugUtils.drawLine(bottomLeft, topRight, Color.blue, 100f);

        int verLevel = 0;
        if(hasDailyQuests)
        {
            DailyQuests dailyQuests = chapter.getDailyQuests();
            IList<QuestGraphNode> nodesAtLevel = new List<QuestGraphNode>(dailyQuests.arr.Length);

            for (int i = 0; i < dailyQuests.arr.Length; i++)
                nodesAtLevel.Add(dailyQuests.arr[i].node);

            // The daily row is laid out in a 2-row grid of its own (vertical index 2 - 1 = 1),
            // with one slot per daily quest.
            setupButtons(verLevel++, 2, nodesAtLevel.Count, nodesAtLevel, chapter);
        }
        int numHNodes = 0;

        // Empty levels are skipped and do not consume a row, so verLevel stays dense even if
        // levels are missing.
        IList<QuestGraphNode>[] nodesAtEachLevel = new IList<QuestGraphNode>[Chapter.MAX_LEVELS];
        for (int level = 0; level < Chapter.MAX_LEVELS; level++)
        {
            nodesAtEachLevel[level] = chapter.getNodesAtLevel(level);
            int numberOfElementsAtLevel = nodesAtEachLevel[level].Count;
            if (numberOfElementsAtLevel > 0)
            {
                // With dailies, level 0 is spaced as if it had one more node; e.g. 2 nodes are
                // placed in slots 0 and 1 of 3, and the last slot is left empty.
                if (level == 0 && hasDailyQuests)
                    numberOfElementsAtLevel++;

                setupButtons(verLevel++, maxLevels, numberOfElementsAtLevel, nodesAtEachLevel[level], chapter);
                // Ends as the slot count of the last non-empty level, which positions the
                // next-chapter button below.
                numHNodes = numberOfElementsAtLevel;
            }
        }

        bool isDialogBeingClosedAndItIsTheLastQuest = false;

        bool hasNextChapter = !chapter.isLastChapter();
       // Exactly one hint shows: the reach-level hint on the last chapter, and the higher-reward
       // hint otherwise.
       if(hasDailyQuests)
        {
            TextMeshProUGUI banditQuestsText = dailyQuestsObjects.transform.FindChild("DailyBanditQuestsText").GetComponent<TextMeshProUGUI>();
            banditQuestsText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DAILY_BANDIT_QUESTS);

            TextMeshProUGUI banditBossQuestsText = dailyQuestsObjects.transform.FindChild("BanditBossQuestsText").GetComponent<TextMeshProUGUI>();
            banditBossQuestsText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BANDIT_BOSS_QUESTS);

            Transform reachLevelText = dailyQuestsObjects.transform.FindChild("ReachLevelText");
            Transform getHigherDailyQuestText = dailyQuestsObjects.transform.FindChild("GetHigherDailyQuestText");
            reachLevelText.gameObject.SetActive(!hasNextChapter);
            getHigherDailyQuestText.gameObject.SetActive(hasNextChapter);
            if(!hasNextChapter)
            {
                Player.PlayerInfo playerInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo();
                BigMapSectorRulesModel sectorRuleModel = BigMapSectorRulesModel.getSectorRuleModel(playerInfo.getMapCell());

                int minLevel = sectorRuleModel.FireTeleportMinPlayerLevel;
                int curLevel = playerInfo.getPlayerLevel();
                TextMeshProUGUI reachLevelTextTMPRO = reachLevelText.GetComponent<TextMeshProUGUI>();
                // The required level comes from the rules of the sector at the player's map cell;
                // below it the text names that level, otherwise it shows the teleport hint.
                if(curLevel < minLevel)
                {
                    KeyValuePair<string, string> kvp = new KeyValuePair<string, string>("<level>", minLevel.ToString());
                    reachLevelTextTMPRO.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_REACH_LEVEL_UNLOCK_NEXT_CHAPTER, kvp);
                }
                else
                {
                    reachLevelTextTMPRO.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_TELEPORT_UNLOCK_CHAPTERS);
                }
            }
            else
            {
                TextMeshProUGUI textMeshProUGUI = getHigherDailyQuestText.GetComponent<TextMeshProUGUI>();
                textMeshProUGUI.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_GET_HIGHER_DAILY_QUEST_REWARD);
            }
        }

        nextChapterButton.gameObject.SetActive(hasNextChapter);
        if (hasNextChapter && !isDialogBeingClosedAndItIsTheLastQuest)
        {
            Vector2 nextChapterButtonPos;
            // For 3-level chapters the button sits at p - 0.8 * (p - q), i.e. 80% of the way from
            // column 1 of 3 on vertical index 0 toward the same column on index -1. Otherwise it
            // takes the last slot of the last level's row, e.g. getPos(2, 3, 0, maxLevels) for 3
            // slots.
            if (chapter.getMaxLevels() == 3)
            {
                Vector2 p = gridDistribution.getPos(1, 3, 0, maxLevels);
                Vector2 dif = (p - gridDistribution.getPos(1, 3, -1, maxLevels)) * 0.8f;
                nextChapterButtonPos = p - dif;
            }
            else
                nextChapterButtonPos = gridDistribution.getPos(numHNodes - 1, numHNodes, 0, maxLevels);

            nextChapterButton.transform.setPosition(nextChapterButtonPos);
        }
    }

    /// <summary>
    /// Walks backwards over the children; Destroy removes them at the end of the frame, not
    /// immediately.
    /// </summary>
    private void resetEdges()
    {
        Transform edges = transform.Search("EdgeInstances");
        for (int i = edges.childCount; i-- > 0; )
        {
            GameObject edge = edges.GetChild(i).gameObject;

            Destroy(edge);
        }
    }
    /// <summary>
    /// Starting at MAX_DAILY_QUESTS skips the daily row, which is only right when the daily row
    /// filled exactly that many slots. Each remaining button gets one connector per target: the
    /// next-chapter button for the end of the last level, or the buttons of its outgoing graph
    /// edges.
    /// </summary>
    private void setupEdges(Chapter chapter)
    {
        resetEdges();

        SparseGraph<QuestGraphNode, GraphEdge> graph = chapter.getGraph();

        Transform edges = transform.Search("EdgeInstances");
        bool lastChapter = chapter.isLastChapter();
        Vector3 rotationAxis = new Vector3(0.0f, 0.0f, 1.0f);
        bool hasDailyQuests = chapter.getChModel().hasDailyQuests();

        for (int i = hasDailyQuests ? Chapter.MAX_DAILY_QUESTS : 0; i < nextBtnAvalible; i++)
        {
            QuestButtonGUI btn = avaliableBtns[i];
            QuestGraphNode graphNode = btn.getQuestGraphNode();

            int idxNode = graphNode.getIndex();
            bool lastLevel = graphNode.getLevel() == chapter.getMaxLevels() - 1;
            bool isFirstBtnInLevel = true;

            // Because a level's buttons sit next to each other in the pool, this leaves the flag
            // true only for the last button of that level; without dailies it stays true for every
            // button.
            if (hasDailyQuests)
            {
                for (int j = i + 1; j < nextBtnAvalible; j++)
                {
                    QuestGraphNode qGn2 = avaliableBtns[j].getQuestGraphNode();
                    if (qGn2.getLevel() == graphNode.getLevel())
                    {
                        isFirstBtnInLevel = false;
                        break;
                    }
                }
            }

            IList<Vector2> connectionsSet = new List<Vector2>(2);
            // A last-level button with the flag set links only to the next-chapter button, and to
            // nothing on the last chapter; its graph edges are not drawn.
            if (lastLevel && isFirstBtnInLevel)
            {
                if (!lastChapter)
                    connectionsSet.Add(nextChapterButton.transform.getPosition());
            }
            else
            {
                LinkedList<GraphEdge> edgesFrom = graph.getEdgesFrom(idxNode);

                foreach (GraphEdge edgeFrom in edgesFrom)
                {
                    int idxNodeTo = edgeFrom.getTo();
                    // Finds the first non-daily button whose node index equals the edge target;
                    // targets without a button get no connector.
                    for (int j = hasDailyQuests ? Chapter.MAX_DAILY_QUESTS : 0; j < nextBtnAvalible; j++)
                    {
                        if (!avaliableBtns[j].getQuestGraphNode().getQuest().getQuestModel().IsDailyChapterQuest)
                        {
                            if (avaliableBtns[j].getQuestGraphNode().getIndex() == idxNodeTo)
                            {
                                connectionsSet.Add(avaliableBtns[j].transform.getPosition());
                                break;
                            }
                        }
                    }
                }
            }

            Vector2 posBtn = btn.transform.getPosition();
            GameObject goEdgeRef = edgeRef as GameObject;
            goEdgeRef.GetComponent<Image>().enabled = true;

            // Each connector is centred on the midpoint and stretched along x by length / 100,
            // e.g. a 250-unit gap gives 2.5. Its angle comes from Vector2.Angle against (-1, 0),
            // so a target straight to the right gives 180.
            for (int j = 0; j < connectionsSet.Count; j++)
            {
                Vector2 posTarget = connectionsSet[j];
                Vector2 dif = posTarget - posBtn;

                float width = dif.magnitude;
                float angle = Vector2.Angle(new Vector2(-1, 0), dif.normalized);
                GameObject go = Instantiate(goEdgeRef) as GameObject;

                Transform edgeT = go.transform;
                edgeT.setPosition(posBtn + dif / 2);
                edgeT.setScale(width / 100, edgeT.getLocalScaleY() * edgeT.lossyScale.x, 1.0f);

                edgeT.Rotate(rotationAxis, angle);
                // SetParent keeps the world position, rotation and scale set above, because
                // worldPositionStays defaults to true.
                edgeT.SetParent(edges);

                go.SetActive(true);

                Image imageEdge = edgeT.GetComponent<Image>();
                // The colour follows the source node: green when it is complete and grey
                // otherwise.
                Sprite spriteEdge = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(graphNode.isComplete() ? "gui_quest_green_connector"
                    : "gui_quest_grey_connector");
                imageEdge.sprite = spriteEdge;
            }

            goEdgeRef.GetComponent<Image>().enabled = false;
        }
    }

    /// <summary>
    /// Resets every pooled button, not only the ones used last time, and restarts the count at 0.
    /// </summary>
    private void resetBtns()
    {
        nextBtnAvalible = 0;
        for (int i = 0; i < avaliableBtns.Count; i++)
            avaliableBtns[i].reset();
    }

    /// <summary>
    /// Takes the next free pool buttons in order, with no bound check; if all rows together need
    /// more buttons than the pool holds, the list indexer throws. Example: verLevel 1 with
    /// maxVertLevels 4 places the row at vertical index 2.
    /// </summary>
    private void setupButtons(int verLevel, int maxVertLevels, int numHNodes, IList<QuestGraphNode> levelNodes, Chapter chapter)
    {
        for (int i = 0; i < levelNodes.Count; i++)
        {
            Vector2 pos = gridDistribution.getPos(i, numHNodes, maxVertLevels - (verLevel + 1), maxVertLevels);

            QuestButtonGUI btn = avaliableBtns[nextBtnAvalible];
            btn.init(levelNodes[i], chapter, pos);
            nextBtnAvalible++;
        }
    }

    /// <summary>
    /// Does nothing unless the chapter can advance; a quest in progress first asks for
    /// confirmation, and confirmNextChapter runs on accept.
    /// </summary>
    public void nextChapter()
    {
        Chapter currentChapter = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getChapter();
        if (currentChapter.canAdvanceChapter())
        {
            if (currentChapter.isDoingAQuest())
            {
                GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
                info.oneButton = false;
                info.headerText = TID.TID_TEXT_CONFIRMATION_NEXT_CHAPTER_QUEST_IN_PROGRESS_HEADER;
                info.mainText = TID.TID_TEXT_CONFIRMATION_NEXT_CHAPTER_QUEST_IN_PROGRESS_BODY;
                info.acceptMethod = confirmNextChapter;
                SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
            }
            else
                confirmNextChapter();
        }
    }

    /// <summary>
    /// Cancels the running quest in both the chapter and the quest system before advancing. Only a
    /// successful advance unsubscribes from the old chapter and rebuilds the dialog, which
    /// subscribes to the new one.
    /// </summary>
    private void confirmNextChapter()
    {
        ChapterPerArea chapterPerArea = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
        Chapter currentChapter = chapterPerArea.getChapter();
        if (currentChapter.isDoingAQuest())
        {
            currentChapter.cancelCurQuest();
            chapterPerArea.getQuestSys().cancelCurQuest();
        }
        bool ret = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().tryAdvanceChapter();
        if (ret)
        {
            stopCoAndUnregister(currentChapter);

            dialog.forceUpdate();
        }
    }

    /// <summary>
    /// Called from the dialog's hide; it unsubscribes from whatever chapter is current now.
    /// </summary>
    public void dispose()
    {
        ChapterPerArea chapterPerArea = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
        stopCoAndUnregister(chapterPerArea.getChapter());
    }

    private void stopCoAndUnregister(Chapter chapter)
    {
        chapter.OnChapterStatusChanged -= handleOnChapterStatusChanged;

        // The running countdown is stopped on the BattleMap host that started it.
        if (nextQAvaliableCT > 0)
        {
            nextQAvaliableCT = 0;
            if (nextQAvaliableCo != null)
                SingletonMono<BattleMap>.Instance.StopCoroutine(nextQAvaliableCo);
            nextQAvaliableCo = null;
        }
    }
}
