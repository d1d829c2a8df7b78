/// <summary>
/// The quest log button of the HUD: shown in the village and on the big map while a quest is being
/// done or waits to be claimed. It is hidden through its graphics only, so GameObject.Find still
/// reaches it.
/// </summary>
public class GUIQuestLogButton : GUIQuestBtn
{
	protected override void checkVisibility()
	{
		bool visible = false;
		SceneManager sceneManager = SingletonMono<SceneManager>.Instance;
		if (chPerArea != null && (sceneManager.isVillage() || sceneManager.isBigMapScene()))
		{
			QuestSys questSys = chPerArea.getQuestSys();
			visible = questSys.isDoingAQuest() || questSys.isThereAnyQuestToClaim();
		}
		SwapVisibilityHelper.setVisibleRecursive(transform, visible);
	}

	protected override void setupButton()
	{
		checkVisibility();
	}

	public void clickInButton()
	{
		SingletonMono<GUIManager>.Instance.onQuestLogHandler();
	}
}
