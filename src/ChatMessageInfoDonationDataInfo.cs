/// <summary>
/// One kind of unit in a donation chat message: how many of which unit at which level.
/// </summary>
public class ChatMessageInfoDonationDataInfo
{
	public TID unit;
	public int level;
	public int amount;
}
