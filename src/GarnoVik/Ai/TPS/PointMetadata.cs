namespace GarnoVik.Ai.TPS
{
	/// <summary>
	/// A spot around a target, relative to the target's pivot cell: as a cell offset and as an offset
	/// of battle map cell indexes (offset.y * numCols + offset.x).
	/// </summary>
	public class PointMetadata
	{
		public Point offset;
		public int normalizedIndx;
		public Side side;

		public PointMetadata(Point offset, Side side)
		{
			this.offset = offset;
			this.side = side;
			normalizedIndx = offset.y * Constants.BATTLE_MAP_GRID_SPACE.numCols + offset.x;
		}
	}
}
