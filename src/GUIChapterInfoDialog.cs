/*
 * Holds the chapter map panel and the selected-quest panel in one dialog; init finds and wires
 * both, updateData refreshes the quest panel and then the chapter panel from the main player's
 * current chapter, and hide disposes the chapter panel so its event handler and countdown stop.
 */
using UnityEngine;

public class GUIChapterInfoDialog : GUIDialogContent
{

    private GUIChapterInfo chapterInfo;

    private GUIQuestInfo questInfo;

    protected override void init()
    {
        base.init();
        Transform t = base.transform;

        chapterInfo = t.Search<GUIChapterInfo>("ChapterInfoGUI");
        questInfo = t.Search<GUIQuestInfo>("QuestInfoGUI");

        chapterInfo.init(this);
        questInfo.init(this);
    }

    public void forceUpdate()
    {
        updateData();
    }

    protected override void updateData()
    {
        base.updateData();

        ChapterPerArea chapterPerArea = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
        questInfo.refreshFields(chapterPerArea);
        chapterInfo.refreshFields(chapterPerArea);
    }

    public void setTitle(string text)
    {
        _dialog.getHeaderText().text = text;
    }

    public override void hide()
    {
        base.hide();
        chapterInfo.dispose();
    }
}
