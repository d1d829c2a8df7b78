namespace GarnoVik.Replay
{
	/// <summary>
	/// One recorded battle action: the attack item used, where, and when (server seconds).
	/// </summary>
	public class BattleCMD
	{
		public int atkItemIndx;
		public Point cell;
		public double timeStamp;
	}
}
