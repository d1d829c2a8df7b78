using UnityEngine;

/// <summary>
/// Builds the scene object of a world map node from the node prefab.
/// </summary>
public class BigMapNodeFactory
{
	private BigMap bigMap;
	private GameObject nodeRef;
	private Transform nodesContainer;

	public BigMapNodeFactory(BigMap bigMap)
	{
		this.bigMap = bigMap;
		nodeRef = Resources.Load<GameObject>("items/big_map/BigMapNode");
		nodesContainer = GameObject.Find("WorldGUI").transform.Find("NodesContainer");
	}

	public BigMapGraphNode createBigMapNode(BigMapNodeInfo nodeInfo)
	{
		GameObject go = (GameObject)Object.Instantiate(nodeRef);
		go.name = nodeInfo.ID;
		go.transform.SetParent(nodesContainer);

		// A destroyed PVE node becomes a respawning one when its shield runs out.
		BigMapNodeInfo other = null;
		if (nodeInfo.model.TID == TID.TID_BIG_MAP_NODE_PVE_DESTROYED)
		{
			other = new BigMapNodeInfo(nodeInfo);
			other.model = BaseModel<BigMapNodeModel>.getByTID(TID.TID_BIG_MAP_NODE_PVE_RESPAWN, 1);
		}

		QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
		BigMapGraphNode node = go.GetComponent<BigMapGraphNode>();
		node.init(bigMap, nodeInfo, questSys.isNodeATargetOfQuestSys(nodeInfo), other);
		go.GetComponent<BigMapGraphNodeGUI>().init();
		return node;
	}
}
