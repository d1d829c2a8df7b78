using UnityEngine;

/// <summary>
/// Base of the debug windows that name and save a big-map node placed with the node creator. The
/// window is drawn while its object is active; open shows it.
/// </summary>
public abstract class BMNodeSaveWinDebug : MonoBehaviour
{
	protected const string EXAMPLE = "example";
	protected const string SAVE_NODE = "Save Node";

	public string playerName = EXAMPLE;
	public string area = EXAMPLE;
	public Rect saveWindowRect = new Rect(20, 80, 400, 600);

	protected BigMapGraphNode bigMapGraphNode;
	protected BigMapNodeCreator nodeCreator;

	public virtual void open(BigMapGraphNode bigMapGraphNode)
	{
		this.bigMapGraphNode = bigMapGraphNode;
		nodeCreator = GameObject.Find("BigMapNodeCreatorDebug").GetComponent<BigMapNodeCreator>();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Closing without saving drops the node from the map.
	/// </summary>
	protected void close()
	{
		gameObject.SetActive(false);
		SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapGraphNode.getBigMapNodeInfo().ID, true);
		BigMapNodeCreator.debugOn = false;
	}

	public abstract void save();

	protected abstract void saveWindowHandler(int windowID);

	private void OnGUI()
	{
		saveWindowRect = GUILayout.Window(GetInstanceID(), saveWindowRect, saveWindowHandler, SAVE_NODE);
	}
}
