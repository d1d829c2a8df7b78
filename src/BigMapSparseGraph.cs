using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The nodes of the loaded sectors, by cell and by id; only the ones near the camera have a scene
/// object (a representation).
/// </summary>
public class BigMapSparseGraph
{
	private BigMapNodeFactory nodeFactory;
	private IDictionary<Point, BigMapNodeInfo> infosByCell = new Dictionary<Point, BigMapNodeInfo>();
	private IDictionary<string, BigMapNodeInfo> infosById = new Dictionary<string, BigMapNodeInfo>();
	private IDictionary<Point, BigMapGraphNode> nodesByCell = new Dictionary<Point, BigMapGraphNode>();

	public BigMapSparseGraph(BigMapNodeFactory nodeFactory)
	{
		this.nodeFactory = nodeFactory;
	}

	/// <summary>
	/// A node on a cell that already holds another replaces it.
	/// </summary>
	public void addNodeInfo(BigMapNodeInfo nodeInfo)
	{
		BigMapNodeInfo old;
		if (infosByCell.TryGetValue(nodeInfo.cell, out old) && old.ID != nodeInfo.ID)
		{
			removeRepresentationOrDestroyNode(old.ID, true);
		}
		infosByCell[nodeInfo.cell] = nodeInfo;
		infosById[nodeInfo.ID] = nodeInfo;
	}

	public void addNodeInfosBatch(BigMapNodeInfo[] nodeInfos, int cellID, int count)
	{
		for (int i = 0; i < count; i++)
		{
			addNodeInfo(nodeInfos[i]);
		}
	}

	public BigMapNodeInfo getNodeInfo(Point cell)
	{
		BigMapNodeInfo info;
		infosByCell.TryGetValue(cell, out info);
		return info;
	}

	public BigMapNodeInfo getNodeInfo(string id)
	{
		BigMapNodeInfo info;
		infosById.TryGetValue(id, out info);
		return info;
	}

	public BigMapGraphNode getNode(Point cell)
	{
		BigMapGraphNode node;
		nodesByCell.TryGetValue(cell, out node);
		return node;
	}

	public BigMapGraphNode getNode(string id)
	{
		BigMapNodeInfo info = getNodeInfo(id);
		return info != null ? getNode(info.cell) : null;
	}

	public bool isRepresented(Point cell)
	{
		return nodesByCell.ContainsKey(cell);
	}

	public BigMapGraphNode createRepresentation(Point cell)
	{
		BigMapGraphNode node = getNode(cell);
		if (node == null)
		{
			node = nodeFactory.createBigMapNode(infosByCell[cell]);
			nodesByCell[cell] = node;
		}
		return node;
	}

	/// <summary>
	/// Drops the node's scene object but keeps the node, as when it leaves the camera.
	/// </summary>
	public void removeRepresentation(Point cell, bool immediate)
	{
		BigMapGraphNode node;
		if (!nodesByCell.TryGetValue(cell, out node)) return;
		nodesByCell.Remove(cell);
		if (node.isSelected())
		{
			SingletonMono<TouchController>.Instance.getTouchOnBigMap().removeNodeSelection(cell);
		}
		if (immediate) Object.DestroyImmediate(node.gameObject);
		else Object.Destroy(node.gameObject);
	}

	/// <summary>
	/// Removes the node and its scene object; immediate destroys the object in this frame, for a
	/// node that is rebuilt on the same cell at once.
	/// </summary>
	public void removeRepresentationOrDestroyNode(string id, bool immediate = false)
	{
		BigMapNodeInfo info = getNodeInfo(id);
		if (info == null) return;
		removeRepresentation(info.cell, immediate);
		infosById.Remove(id);
		if (getNodeInfo(info.cell) == info)
		{
			infosByCell.Remove(info.cell);
		}
	}

	public void replaceNodeID(string oldID, string newID)
	{
		BigMapNodeInfo info = getNodeInfo(oldID);
		if (info == null) return;
		infosById.Remove(oldID);
		infosById[newID] = info;
	}

	/// <summary>
	/// Returns false when no node stands on the cell.
	/// </summary>
	public bool updateNodeByCell(Point cell, BigMapNodeInfo newNodeInfo)
	{
		BigMapNodeInfo info = getNodeInfo(cell);
		if (info == null) return false;
		updateNode(info, newNodeInfo);
		return true;
	}

	public bool updateNodeById(string id, BigMapNodeInfo newNodeInfo)
	{
		BigMapNodeInfo info = getNodeInfo(id);
		if (info == null) return false;
		updateNode(info, newNodeInfo);
		return true;
	}

	private void updateNode(BigMapNodeInfo info, BigMapNodeInfo newNodeInfo)
	{
		BigMapGraphNode node = getNode(info.cell);
		if (node != null)
		{
			node.updateNode(newNodeInfo);
		}
		else
		{
			removeRepresentationOrDestroyNode(info.ID);
			addNodeInfo(newNodeInfo);
		}
	}

	public void updateAllNodesNames()
	{
		foreach (BigMapGraphNode node in nodesByCell.Values)
		{
			node.triggerName();
		}
	}

	/// <summary>
	/// Gives a scene object to every node within radius cells of center and drops the others.
	/// </summary>
	public void representNodesAround(Point center, int radius)
	{
		List<Point> far = new List<Point>();
		foreach (Point cell in nodesByCell.Keys)
		{
			if (!isNear(cell, center, radius)) far.Add(cell);
		}
		for (int i = 0; i < far.Count; i++)
		{
			removeRepresentation(far[i], false);
		}
		List<Point> near = new List<Point>();
		foreach (Point cell in infosByCell.Keys)
		{
			if (isNear(cell, center, radius) && !isRepresented(cell)) near.Add(cell);
		}
		for (int i = 0; i < near.Count; i++)
		{
			createRepresentation(near[i]);
		}
	}

	private static bool isNear(Point cell, Point center, int radius)
	{
		return Mathf.Abs(cell.x - center.x) <= radius && Mathf.Abs(cell.y - center.y) <= radius;
	}

	/// <summary>
	/// Drops the nodes of a sector that is no longer loaded.
	/// </summary>
	public void removeNodesOfSector(int sectorIndex)
	{
		List<BigMapNodeInfo> infos = new List<BigMapNodeInfo>();
		foreach (BigMapNodeInfo info in infosByCell.Values)
		{
			Point sector = info.cell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
			if (sector.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE) == sectorIndex) infos.Add(info);
		}
		for (int i = 0; i < infos.Count; i++)
		{
			removeRepresentationOrDestroyNode(infos[i].ID);
		}
	}

	public void clearAll()
	{
		foreach (BigMapGraphNode node in nodesByCell.Values)
		{
			Object.Destroy(node.gameObject);
		}
		nodesByCell.Clear();
		infosByCell.Clear();
		infosById.Clear();
	}
}
