public static class PathFinderExtensions
{
	/// <summary>
	/// Whether the value read from a grid is of the given kind: the same TID, or a member of the
	/// category when one side is ANY_BUILDING, ANY_RESOURCE or ANY_DEFENSE.
	/// </summary>
	public static bool isTid(TID kind, TID tid)
	{
		return kind == tid || inCategory(kind, tid) || inCategory(tid, kind);
	}

	private static bool inCategory(TID category, TID tid)
	{
		switch (category)
		{
			case TID.ANY_BUILDING: return TIDExtensions.isBuilding(tid);
			case TID.ANY_RESOURCE: return TIDExtensions.isBuildingResource(tid);
			case TID.ANY_DEFENSE: return TIDExtensions.isBuildingDefense(tid);
		}
		return false;
	}
}
