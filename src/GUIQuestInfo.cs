/*
 * Shows the chapter's selected quest: its map marker images, task text with progress placeholders
 * filled in, reward icons, and either an action button or a status message chosen by the node's
 * state. Each refreshFields call moves the OnQuestSelectedChanged subscription to the current
 * chapter, so only that chapter triggers refreshes. The button handler accepts or claims the
 * quest, asking for confirmation through BothGUIManager when another quest is active or the loot
 * won't fit. Both paths change chapter and quest-system state, send a command through
 * ChapterPerArea, then refresh or hide the dialog.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GUIQuestInfo : MonoBehaviour
{
    protected TextMeshProUGUI taskText;
    protected TextMeshProUGUI windowTitleText;
    protected Transform[] nodeImgDistArr;
    protected Image gemsRewardImage;
    protected GameObject _prefab;
    protected UIList _list;
    protected Button acceptQuestButton;
    protected TextMeshProUGUI questMessageText;

    private Chapter chapter;
    private GUIChapterInfoDialog dialog;

    /// <summary>
    /// Must run before refreshFields, because every widget reference and the reward prefab loaded
    /// from Resources are set here.
    /// </summary>
    public void init(GUIChapterInfoDialog dialog)
    {
        this.dialog = dialog;

        Transform t = base.transform;

        taskText = t.Search<TextMeshProUGUI>("TaskText");
        gemsRewardImage = t.Search<Image>("GemsRewardImage");
        acceptQuestButton = t.Search<Button>("AcceptQuestButton");
        questMessageText = t.Search<TextMeshProUGUI>("QuestMessageText");

        // Holder 0 shows a single marker image and holder 1 a pair; refreshFields activates one of
        // them.
        nodeImgDistArr = new Transform[2]
        {
            t.Search<Transform>("1Node"),
            t.Search<Transform>("2Node"),
        };

        _list = t.Search<UIList>("Rewards01");
        _prefab = Resources.Load<GameObject>("gui/quest/ResourceReward"); ;
    }


    public void refreshFields(ChapterPerArea chapterPerArea)
    {
        if (chapter != null)
            chapter.OnQuestSelectedChanged -= handleOnQuestSelectedChanged;
        
        chapter = chapterPerArea.getChapter();
        QuestSys questSys = chapterPerArea.getQuestSys();

        Quest quest = chapter.getQuestSel();

        chapter.OnQuestSelectedChanged += handleOnQuestSelectedChanged;

        QuestModel questModel = quest.getQuestModel();
        string spriteName = quest.getQuestModel().NodeImage;
        // The count of comma-separated names picks the holder: one name uses "1Node" and two use
        // "2Node". Three or more would index past nodeImgDistArr.
        string[] sprites = spriteName.Split(',');
        // show correct node image
        int showIdx = sprites.Length - 1;
        for (int i = 0; i < nodeImgDistArr.Length; i++)
        {
            nodeImgDistArr[i].gameObject.SetActive(i == showIdx);
        }

        Transform selectedImage = nodeImgDistArr[showIdx];
        for (int i = 0; i < sprites.Length; i++)
        {
            // A single-image holder is searched itself, while the two-image holder gives one child
            // per sprite.
            Transform img_tr = sprites.Length > 1 ? selectedImage.GetChild(i) : selectedImage;

            Sprite mapMarkerS = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(sprites[i], "textures/bigmap");
            Image questImage = img_tr.Search<Image>("QuestImage");
            questImage.sprite = mapMarkerS;
            questImage.SetNativeSize();
        }

        // The three placeholders take the quest's current value, its target ActionCount and
        // ActionDataFromLevel.
        taskText.text =
            TextModel.findByNameAndReplaceLbs(questModel.TaskSummaryTID.ToString(),
            new[]{
                new System.Collections.Generic.KeyValuePair<string, string>("<current>", quest.getValue().ToString()),
                new System.Collections.Generic.KeyValuePair<string, string>("<count>", questModel.ActionCount.ToString()),
                new System.Collections.Generic.KeyValuePair<string, string>("<level>", questModel.ActionDataFromLevel.ToString())
                });


        generateRewardIcons(questModel);

        QuestGraphNode.State state = chapter.getQuestNodeSelected().getState(); ;

        // Rule for what shows: Available shows the accept button; Doing shows the claim button if
        // a quest can be claimed, or else a white in-progress message; NotAvaliable shows a red
        // message; Complete hides both.
        bool hasAQuestAndCanBeClaimed = questSys.isThereAnyQuestToClaim();

        bool hideQuestStateInformation = false;
        bool isNotCompleted = true;
        switch (state)
        {
            case QuestGraphNode.State.Available:
                string strAccept = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_QUEST_ACCEPT);
                acceptQuestButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = strAccept;
                hideQuestStateInformation = false;
                break;
            case QuestGraphNode.State.Doing:
                if (hasAQuestAndCanBeClaimed)
                {
                    string strClaim = TextModel.findByNameAndReplaceLbs(TID.TID_RECLAIM_QUEST);
                    acceptQuestButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = strClaim;
                    hideQuestStateInformation = false;
                }
                else
                {
                    questMessageText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_QUEST_IN_PROGRESS);
                    questMessageText.color = Color.white;
                    hideQuestStateInformation = true;
                }
                break;
            case QuestGraphNode.State.NotAvaliable:
                questMessageText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_QUEST_NOT_AVALIABLE);
                questMessageText.color = Color.red;
                hideQuestStateInformation = true;
                break;
            case QuestGraphNode.State.Complete:
                isNotCompleted = false;
                break;
        }

        // For Complete, isNotCompleted is false, so both the message and the button are hidden.
        SwapVisibilityHelper.setVisibleRecursive(questMessageText.transform, hideQuestStateInformation && isNotCompleted);
        SwapVisibilityHelper.setVisibleRecursive(acceptQuestButton.transform, !hideQuestStateInformation && isNotCompleted);
    }
    
    /// <summary>
    /// Reloads from the main player's current chapter rather than from the chapter that raised the
    /// event.
    /// </summary>
    private void handleOnQuestSelectedChanged()
    {
        refreshFields(Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea());
    }

    /// <summary>
    /// Clears the list, then adds icons. A daily quest shows two entries, gems and its own reward
    /// resource, both looked up in the chapter model by the quest's QualityTag. A regular quest
    /// shows gems only when GemsReward is above 0.
    /// </summary>
    private void generateRewardIcons(QuestModel questModel)
    {
        _list.transform.DestroyAllChildren(true);

        bool isDaily = questModel.IsDailyChapterQuest;
        if (isDaily)
        {
            // The selected node's index is used as the position in dailyQuests.arr, so daily node
            // indices must match their array slots.
            int questIdx = chapter.getQuestNodeSelected().getIndex();
            TID tid = chapter.getDailyQuests().arr[questIdx].rewardTID;
            string type = chapter.getDailyQuests().arr[questIdx].node.getQuest().getQuestModel().QualityTag;
            int gems = chapter.getChModel().getRewardLoot(type, TID.TID_GEMS);
            int val = chapter.getChModel().getRewardLoot(type, tid);

            EResource res = ResourceManager.TIDToEResource(TID.TID_GEMS);

            setRewardValue(gems, res);
            res = ResourceManager.TIDToEResource(tid);
            setRewardValue(val, res);
        }
        else
        {
            int gemsReward = questModel.GemsReward;
            if (gemsReward > 0)
            {
                const EResource res = EResource.GEMS;

                setRewardValue(gemsReward, res);
            }
        }

        _list.Reposition(true);

    }

    /// <summary>
    /// A real resource shows the plain amount and an empty level text; EResource.SIZE instead shows
    /// "X" + amount plus a level label built from rewardLevel.
    /// </summary>
    private void setRewardValue(int val, EResource res = EResource.SIZE, string rewardName = null, int rewardLevel = 0)
    {
        GameObject newPrefab = Instantiate(_prefab) as GameObject;
        newPrefab.transform.SetParent(_list.transform);
        newPrefab.transform.localScale = Vector3.one;

        Sprite sprite = getSprite(res, rewardName);

        string amount;
        string rewardLvlText;
        if (res != EResource.SIZE)
        {
            rewardLvlText = string.Empty;
            amount = val.ToString();
        }
        else
        {
            var levelKVP = new System.Collections.Generic.KeyValuePair<string, string>("<level>", rewardLevel.ToString());
            rewardLvlText = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, levelKVP);
            amount = "X" + val.ToString();
        }

        newPrefab.transform.FindChild("RewardText").GetComponent<TextMeshProUGUI>().text = amount;
        newPrefab.transform.FindChild("RewardLevel").GetComponent<TextMeshProUGUI>().text = rewardLvlText;
        newPrefab.transform.FindChild("RewardImage").GetComponent<UnityEngine.UI.Image>().sprite = sprite;
    }

    /// <summary>
    /// Returns the resource icon, or null when res is EResource.SIZE.
    /// </summary>
    public Sprite getSprite(EResource res, string rewardName)
    {
        Sprite sprite = null;

        if (res != EResource.SIZE)
        {
            sprite = ResourceModel.getResourceIcon(res);
        }

        return sprite;
    }

    /// <summary>
    /// Acts only on Available and Doing. Accepting while the quest system is running or holding a
    /// claimable quest asks for confirmation first; Doing claims only when something is claimable.
    /// </summary>
    public void onButtonPressHandler()
    {
        ChapterPerArea chapterPerArea = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
        QuestSys questSys = chapterPerArea.getQuestSys();
        QuestGraphNode.State state = chapter.getQuestNodeSelected().getState();

        switch (state)
        {
            case QuestGraphNode.State.Available:
                bool hasAQuestFinishedButNotClaimedYet = questSys.isDoingAQuest() || questSys.isThereAnyQuestToClaim();
                if (hasAQuestFinishedButNotClaimedYet)
                {
                    GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
                    info.oneButton = false;
                    info.headerText = TID.TID_TEXT_CONFIRMATION_NEW_QUEST_HEADER;
                    info.mainText = TID.TID_TEXT_CONFIRMATION_NEW_QUEST_TEXT;
                    info.acceptMethod = confirmAcceptTheQuest;
                    SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
                }
                else
                    confirmAcceptTheQuest();
                break;
            case QuestGraphNode.State.Doing:
                bool doingAQuestAnItIsFinished = questSys.isThereAnyQuestToClaim();
                if (doingAQuestAnItIsFinished)
                    claimQuestReward();

                break;
        }
    }

    /// <summary>
    /// If not all loot fits, the player confirms first; accepting still claims.
    /// </summary>
    private void claimQuestReward()
    {
        bool canLootAllItems = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().canCollectAllTheLoot();
        if (canLootAllItems)
            confirmClaimQuestReward();
        else
        {
            GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
            info.headerText = TID.TID_CONFIRMATION_SELECT_REWARD_CANNOT_STORAGE_HEADER;
            info.mainText = TID.TID_CONFIRMATION_SELECT_REWARD_CANNOT_STORAGE;
            info.acceptMethod = confirmClaimQuestReward;
            info.cancelMethod = null;
            info.oneButton = false;
            SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
        }
    }

    /// <summary>
    /// The reward message is built from getCurQuest before claimQuestReward runs. The chapter is
    /// marked claimed before the quest system claims, and another node is selected before the
    /// command is sent and the dialog refreshed.
    /// </summary>
    private void confirmClaimQuestReward()
    {
        var questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
        string rewardMessage; 
        if(questSys.getCurQuest().getQuestModel().IsDailyChapterQuest)
        {
            rewardMessage = TextModel.findByNameAndReplaceLbs(TID.TID_REWARD_RECEIVED);
        }
        else
        {
            int gemsReward = questSys.getCurQuest().getQuestModel().GemsReward;
            System.Collections.Generic.KeyValuePair<string, string> kvp =
                new System.Collections.Generic.KeyValuePair<string, string>("<count>", gemsReward.ToString());
            rewardMessage = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_REWARD_CLAIMED, kvp);
        }

        SingletonMono<BothGUIManager>.Instance.showMessage(rewardMessage, Color.white);

        EffectManager.Instance.addEffectAndPlay("Win Item", 0f, 0f, 0f, 0f, 0f, null);

        chapter.setQuestClaimed();
        questSys.claimQuestReward();
        chapter.selectAnotherNode();
        Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().sendCmd();
        dialog.forceUpdate();
    }

    /// <summary>
    /// Any active quest is cancelled in both chapter and quest system before the selected one is
    /// accepted; both branches make the same calls.
    /// </summary>
    private void confirmAcceptTheQuest()
    {
        ChapterPerArea chapterPerArea = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
        QuestSys questSys = chapterPerArea.getQuestSys();

        if (chapter.isDoingAQuest())
        {
            if (questSys.isThereAnyQuestToClaim())
            {
                chapter.cancelCurQuest();// Cancels Chapter window info
                questSys.cancelCurQuest(); // But don't erase loot to send it in the 'QuestReward' Tag
            }
            else
            {
                chapter.cancelCurQuest();
                questSys.cancelCurQuest();
            }
        }

        Quest quest = chapter.getQuestSel();
        // The quest system accepts the quest before the chapter does, and the command is sent once
        // both have changed.
        questSys.acceptQuest(quest);
        chapter.acceptQuest();

        chapterPerArea.sendCmd();

        // open quest log
        dialog.hide();
        // Needs an active object named QuestLogButton in the scene, because GameObject.Find
        // returns null otherwise.
        GameObject.Find("QuestLogButton").GetComponent<GUIQuestLogButton>().playAnim();
        EffectManager.Instance.addEffectAndPlay("Quest Pick Up", 0f, 0f, 0f, 0f, 0f, null);
    }
}
