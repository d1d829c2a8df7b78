using System.Collections.Generic;
using SimpleJSON;
using Warlanders.Networking;

/// <summary>
/// Keeps the sectors around the camera (or around the cell the camera is heading to) loaded: asks
/// the server for the missing ones, loads its answers into the graph and drops sectors left far
/// behind. Node updates for a sector still on its way wait until it is loaded.
/// </summary>
public class BigMapRefresh
{
	private const int REQUEST_RADIUS = 1;
	private const int KEEP_RADIUS = 2;

	public delegate void ReqArrived(JSONNode req);
	public delegate void CellLoaded(int cellID);
	public event ReqArrived OnReqArrived;
	public event CellLoaded OnCellLoaded;

	private BigMap bigMap;
	private HashSet<int> loadedSectors = new HashSet<int>();
	private HashSet<int> pendingSectors = new HashSet<int>();
	private IDictionary<int, List<BigMapNodeInfo>> queuedUpdates = new Dictionary<int, List<BigMapNodeInfo>>();
	private JSONNode preparedReq;
	private Point targetCell;
	private bool goingToTarget;
	private Point lastSector = new Point(-1, -1);

	public BigMapRefresh(BigMap bigMap)
	{
		this.bigMap = bigMap;
	}

	private static Point toSector(Point cell)
	{
		return cell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
	}

	private static bool validSector(Point sector)
	{
		return sector.x >= 0 && sector.y >= 0
			&& sector.x < Constants.BIG_MAP_SECTOR_GRID_SPACE.numCols && sector.y < Constants.BIG_MAP_SECTOR_GRID_SPACE.numRows;
	}

	public void update(float dt, Point cameraCell)
	{
		Point cell = goingToTarget ? targetCell : cameraCell;
		Point sector = toSector(cell);
		if (goingToTarget && toSector(cameraCell) == sector)
		{
			goingToTarget = false;
		}
		if (sector != lastSector)
		{
			lastSector = sector;
			reqNodesAt(cell);
			unloadFarSectors(sector);
		}
	}

	/// <summary>
	/// While the camera travels to cell, the sectors around cell are the ones kept loaded.
	/// </summary>
	public void goingToBigMapTargetCell(Point cell)
	{
		targetCell = cell;
		goingToTarget = true;
	}

	public void reqNodesAt(Point cell)
	{
		Point center = toSector(cell);
		JSONArray sectors = new JSONArray();
		for (int dy = -REQUEST_RADIUS; dy <= REQUEST_RADIUS; dy++)
		{
			for (int dx = -REQUEST_RADIUS; dx <= REQUEST_RADIUS; dx++)
			{
				Point sector = new Point(center.x + dx, center.y + dy);
				if (!validSector(sector)) continue;
				int indx = sector.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
				if ((loadedSectors.Contains(indx) && !reopening()) || pendingSectors.Contains(indx)) continue;
				pendingSectors.Add(indx);
				sectors.Add(indx.ToString());
			}
		}
		if (sectors.Count > 0)
		{
			JSONNode req = new JSONClass();
			req["c"] = sectors;
			Client.emitCmd(CMD.GetBigMapCellState, req.ToString());
		}
	}

	private void unloadFarSectors(Point center)
	{
		List<int> far = new List<int>();
		foreach (int indx in loadedSectors)
		{
			Point sector = new Point(indx % Constants.BIG_MAP_SECTOR_GRID_SPACE.numCols, indx / Constants.BIG_MAP_SECTOR_GRID_SPACE.numCols);
			if (System.Math.Abs(sector.x - center.x) > KEEP_RADIUS || System.Math.Abs(sector.y - center.y) > KEEP_RADIUS) far.Add(indx);
		}
		for (int i = 0; i < far.Count; i++)
		{
			loadedSectors.Remove(far[i]);
			bigMap.getGraph().removeNodesOfSector(far[i]);
		}
	}

	/// <summary>
	/// The server's answer: {"c":[{"i":sectorIndex,"n":[nodes]}...]}. The scene loader takes it
	/// while the map opens; on the open map it is loaded here.
	/// </summary>
	public void reqDone(JSONNode req)
	{
		if (OnReqArrived != null)
		{
			OnReqArrived(req);
		}
		if (bigMap.bigMapOpen && !reopening() && prepareReq(req))
		{
			loadRequestSync();
			bigMap.getScrollController().getBigMapNodeScroll().representNodesOnCamera();
		}
	}

	/// <summary>
	/// Accepts an answer that brings a sector still asked for; an answer to an older request is
	/// refused.
	/// </summary>
	public bool prepareReq(JSONNode req)
	{
		JSONArray cells = req["c"].AsArray;
		for (int i = 0; i < cells.Count; i++)
		{
			if (pendingSectors.Contains(cells[i]["i"].AsInt))
			{
				preparedReq = req;
				return true;
			}
		}
		return false;
	}

	public void loadRequestSync()
	{
		if (preparedReq == null) return;
		JSONArray cells = preparedReq["c"].AsArray;
		preparedReq = null;
		for (int i = 0; i < cells.Count; i++)
		{
			JSONNode cellState = cells[i];
			int indx = cellState["i"].AsInt;
			if (!pendingSectors.Remove(indx)) continue;
			SingletonMono<JSONManager>.Instance.loadBigMapNodesState(cellState, 0, cellState["n"].Count, bigMap);
			loadedSectors.Add(indx);
			applyQueuedUpdates(indx);
			if (OnCellLoaded != null)
			{
				OnCellLoaded(indx);
			}
		}
	}

	private void applyQueuedUpdates(int sectorIndex)
	{
		List<BigMapNodeInfo> updates;
		if (!queuedUpdates.TryGetValue(sectorIndex, out updates)) return;
		queuedUpdates.Remove(sectorIndex);
		for (int i = 0; i < updates.Count; i++)
		{
			if (!bigMap.getGraph().updateNodeByCell(updates[i].cell, updates[i]))
			{
				bigMap.getGraph().addNodeInfo(updates[i]);
			}
		}
	}

	public bool areTheseCellsLoaded(params int[] sectorIndexes)
	{
		for (int i = 0; i < sectorIndexes.Length; i++)
		{
			if (!loadedSectors.Contains(sectorIndexes[i])) return false;
		}
		return true;
	}

	/// <summary>
	/// Keeps the update of a node whose sector is on its way; updates for sectors nobody asked for
	/// are dropped, the server sends their current state when they are asked for.
	/// </summary>
	public void tryToEnqueNodeUpdate(int sectorIndex, BigMapNodeInfo nodeInfo)
	{
		if (!pendingSectors.Contains(sectorIndex)) return;
		List<BigMapNodeInfo> updates;
		if (!queuedUpdates.TryGetValue(sectorIndex, out updates))
		{
			updates = new List<BigMapNodeInfo>();
			queuedUpdates.Add(sectorIndex, updates);
		}
		updates.Add(nodeInfo);
	}

	/// <summary>
	/// True while the map is loaded again from the open map (a teleport, a cell to view): the loader
	/// closes the map first and then waits for the sectors asked for on the way, so those are asked
	/// for again even if loaded, stay awaited through onClose and are left to the loader.
	/// </summary>
	private static bool reopening()
	{
		SceneManager sceneManager = SingletonMono<SceneManager>.Instance;
		return sceneManager.isLoadingScene() && sceneManager.getLoadingScene().getTID() == TID.TID_SCENE_BIGMAP;
	}

	public void onClose()
	{
		loadedSectors.Clear();
		if (!reopening())
		{
			pendingSectors.Clear();
		}
		queuedUpdates.Clear();
		preparedReq = null;
		goingToTarget = false;
		lastSector = new Point(-1, -1);
	}
}
