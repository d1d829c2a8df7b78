namespace GarnoVik.MemStream
{
	/// <summary>
	/// Battle objects whose state a replay records and later checks against the replayed battle.
	/// </summary>
	public interface ITMemoryStream
	{
		void SaveState(TMemoryStream memStream);
		void RestoreState(TMemoryStream memStream);
		void AssertState(TMemoryStream memStream);
	}
}
