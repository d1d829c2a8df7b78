using System;

/// <summary>
/// A message between entities. Telegrams are ordered by dispatch time, and by sending order within
/// the same time.
/// </summary>
public class Telegram : IComparable<Telegram>
{
	public int sender;
	public int receiver;
	public MessageType msg;
	public object extraInfo;
	public double dispatchTime;
	public long order;

	public int CompareTo(Telegram other)
	{
		int c = dispatchTime.CompareTo(other.dispatchTime);
		return c != 0 ? c : order.CompareTo(other.order);
	}
}
