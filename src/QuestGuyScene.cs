/// <summary>
/// The quest giver's scene for a big map node. It opens in Scout mode, so GUISceneActivation's inQuest
/// flag decides what shows there.
/// </summary>
public class QuestGuyScene : IScene
{
	private string nodeID;

	public QuestGuyScene(string nodeID)
	{
		this.nodeID = nodeID;
	}

	public TID getTID()
	{
		return TID.TID_SCENE_QUEST_GUY;
	}

	public EScene getOpenMode()
	{
		return EScene.Scout;
	}

	public string getPlayerID()
	{
		return nodeID;
	}
}
