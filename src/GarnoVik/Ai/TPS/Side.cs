namespace GarnoVik.Ai.TPS
{
	/// <summary>
	/// Sides of a footprint in cell space, as flags: X_MINUS is left of its first column, X_PLUS right
	/// of its last, Y_MINUS below its first row, Y_PLUS above its last. A corner cell has two.
	/// </summary>
	[System.Flags]
	public enum Side : short
	{
		NONE = 0,
		X_MINUS = 1,
		X_PLUS = 2,
		Y_MINUS = 4,
		Y_PLUS = 8,
		ALL = 15
	}

	public static class SideExtensions
	{
		public static bool isAllSides(this Side side)
		{
			return (side & Side.ALL) == Side.ALL;
		}

		/// <summary>
		/// The sides of a width x height footprint at the origin that a cell offset lies beyond.
		/// </summary>
		public static Side sideOf(Point offset, int width, int height)
		{
			Side s = Side.NONE;
			if (offset.x < 0) s |= Side.X_MINUS;
			if (offset.x >= width) s |= Side.X_PLUS;
			if (offset.y < 0) s |= Side.Y_MINUS;
			if (offset.y >= height) s |= Side.Y_PLUS;
			return s;
		}
	}
}
