namespace GarnoVik.Ai.TPS
{
	/// <summary>
	/// A spot around a target is free or taken by the unit attacking from it.
	/// </summary>
	public enum TPointState : byte
	{
		POINT_STATE_UNLOCK = 0,
		POINT_STATE_LOCK = 1
	}
}
