/// <summary>
/// Cell checks against the nodes of the world map graph.
/// </summary>
public static class BigMapNodeExtensions
{
	/// <summary>
	/// True when a node (other than the one at ignoredCell, the player's own village) stands on
	/// one of the eight cells around cell.
	/// </summary>
	public static bool isThereAnyNeighbourNodeAt(this Point cell, Point ignoredCell)
	{
		BigMapSparseGraph graph = SingletonMono<BigMap>.Instance.getGraph();
		for (int dy = -1; dy <= 1; dy++)
		{
			for (int dx = -1; dx <= 1; dx++)
			{
				Point neighbour = new Point(cell.x + dx, cell.y + dy);
				if (neighbour == cell || neighbour == ignoredCell) continue;
				BigMapNodeInfo info = graph.getNodeInfo(neighbour);
				if (info != null && info.model.TID != TID.TID_BIG_MAP_NODE_MOVE_BASE && !info.model.isEnv())
				{
					return true;
				}
			}
		}
		return false;
	}
}
