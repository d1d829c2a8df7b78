/*
 * A UI button showing one QuestGraphNode of a Chapter. init places and shows the button,
 * subscribes to the node's selection and state events, applies their current values immediately,
 * then sets the background, icon and label from the node's state and quest model. Later state
 * changes refresh the background and the button's enabled state; selection changes toggle the
 * highlight image. A click forwards the node's index to the chapter, and OnDestroy removes the
 * subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestButtonGUI : MonoBehaviour
{
    public Button button;
    public TextMeshProUGUI text;
    public Image bgImage;
    public Image selImage;
    public Image iconImage;

    private QuestGraphNode questGraphNode;
    private Chapter chapter;

    /// <summary>
    /// Only hides the button; the node subscriptions stay until OnDestroy.
    /// </summary>
    public void reset()
    {
        base.gameObject.SetActive(false);
    }

    public void init(QuestGraphNode questGraphNode, Chapter chapter, Vector2 pos)
    {
        CSTransform.setPosition(transform, pos);
        gameObject.SetActive(true);
        this.questGraphNode = questGraphNode;
        this.chapter = chapter;
        // The events only fire on later changes, so the handlers are also called directly below to
        // show the current state.
        this.questGraphNode.OnSelectionChanged += onSelectedChangedHandler;
        this.questGraphNode.OnStateChanged += onStateChangedHandler;

        onSelectedChangedHandler(0, this.questGraphNode.isSelected());
        onStateChangedHandler(this.questGraphNode.getState());
        initBgImage(questGraphNode);
        iniIconImage(questGraphNode);
        initText(questGraphNode);
    }

    /// <summary>
    /// Picks the background sprite from the node state. Available and DoneOrEmpty share the orange
    /// sprite, and NotDoing matches no branch, which keeps the previous sprite.
    /// </summary>
    private void initBgImage(QuestGraphNode questGraphNode)
    {
        if (questGraphNode.isAvailable())
        {
            bgImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_quest_orange_button");
        }
        else if (questGraphNode.isNotAvaliable())
        {
            bgImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_quest_grey_button");
        }
        else if (questGraphNode.isDoing())
        {
            bgImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_quest_dark_green_button");
        }
        else if (questGraphNode.isComplete())
        {
            bgImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_quest_green_button");
        }
        else if (questGraphNode.isDone())
        {
            bgImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_quest_orange_button");
        }
        // Only DoneOrEmpty nodes get the empty-button tint; every other state resets it to white.
        bgImage.color = questGraphNode.isDone() ? ColorExtensions.QuestEmptyBtnColor : Color.white;
    }

    private void iniIconImage(QuestGraphNode questGraphNode)
    {
        Quest q = questGraphNode.getQuest();
        QuestModel qm = q.getQuestModel();
        iconImage.sprite =SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(qm.IconExportName);
        // The quest icon is hidden for Complete and DoneOrEmpty nodes.
        iconImage.gameObject.SetActive(!questGraphNode.isComplete() && !questGraphNode.isDone());
    }

    private void initText(QuestGraphNode questGraphNode)
    {
        // The assignment inside the condition enables the label only for nodes that are not
        // Complete, and the rest runs only then.
        if ((text.enabled = !questGraphNode.isComplete()))
        {
            Quest q = questGraphNode.getQuest();
            QuestModel qm = q.getQuestModel();
            if (qm.IsDailyChapterQuest)
            {
                // The quality tag is read from the chapter's daily quest at this node's index and
                // picks both the label text and its colour.
                TID tag = ParseUtils.parseEnum<TID>(chapter.getDailyQuests().arr[questGraphNode.getIndex()].node.getQuest().getQuestModel().QualityTag, TID.TID_TAG_NORMAL);
                text.text = TextModel.findByNameAndReplaceLbs(tag);
                // Normal is white, rare dodger blue, epic dark orchid; any other tag keeps the
                // current colour.
                switch (tag)
                {
                    case TID.TID_TAG_NORMAL:
                        text.color = Color.white;
                        break;
                    case TID.TID_TAG_RARE:
                        text.color = ColorExtensions.DodgerBlue;
                        break;
                    case TID.TID_TAG_EPIC:
                        text.color = ColorExtensions.DarkOrchid;
                        break;
                }

            }
            else {
                text.text = TextModel.findByNameAndReplaceLbs(qm.TitleTID);
                // Quests that use the generic node are labelled in red.
                text.color = qm.UsesGenericNode ? Color.red : Color.white;
            }
            // A DoneOrEmpty node is centred and always shows the quest title, replacing a daily
            // quest's tag text.
            if (questGraphNode.isDone())
            {
                text.alignment = TextAlignmentOptions.Midline;
                text.text = TextModel.findByNameAndReplaceLbs(qm.TitleTID);
            }
            else {
                text.alignment = TextAlignmentOptions.Bottom;
            }
        }
    }

    public void onClick()
    {
        // The second argument is true for empty quest models and for daily chapter quests.
        chapter.selectNodeIndx(questGraphNode.getIndex(), questGraphNode.getQuest().getQuestModel().IsEmpty || questGraphNode.getQuest().getQuestModel().IsDailyChapterQuest);
    }

    /// <summary>
    /// The index argument is not used; init passes 0 when applying the current selection.
    /// </summary>
    public void onSelectedChangedHandler(int indx, bool sel)
    {
        selImage.gameObject.SetActive(sel);
    }

    public void onStateChangedHandler(QuestGraphNode.State state)
    {
        // DoneOrEmpty nodes cannot be clicked; any other state enables the button again.
        button.enabled = state != QuestGraphNode.State.DoneOrEmpty;
        button.interactable = state != QuestGraphNode.State.DoneOrEmpty;
        initBgImage(questGraphNode);
    }

    void OnDestroy()
    {
        // questGraphNode is null when init was never called, so there is nothing to remove.
        if (questGraphNode != null)
        {
            questGraphNode.OnSelectionChanged -= onSelectedChangedHandler;
            questGraphNode.OnStateChanged -= onStateChangedHandler;
        }
    }

    public QuestGraphNode getQuestGraphNode()
    {
        return questGraphNode;
    }

}
