/// <summary>
/// One node of the world map as the server sends it: who or what stands on the cell, its timers
/// (server seconds) and the owner's clan.
/// </summary>
public class BigMapNodeInfo
{
	public string ID;
	public BigMapNodeModel model;
	public Point cell;
	public string playerName;
	public string area;
	public double shieldCompleteTime;
	public double fireCompleteTime;
	public double deadCompleteTime;
	public double repairCompleteTime;
	public double online;
	public double underAttack;
	public int crowns;
	public int honorPoints;
	public int stars;
	/// <summary>
	/// A byte, so the count only ranges from 0 to 255.
	/// </summary>
	public byte lifes;
	public string capturedId;
	public string capturedName;
	public double freeCt;
	public string clanId;
	public string clanTag;
	public int clanHonor;
	/// <summary>
	/// The clan banner and icon values are bytes here, while chat player cards hold the same clan
	/// values as ints.
	/// </summary>
	public byte clanBannerColor;
	public byte clanIcon;
	public byte clanIconColor;

	/// <summary>
	/// Leaves every field at its default: null strings, zero timers and counts.
	/// </summary>
	public BigMapNodeInfo()
	{
	}

	/// <summary>
	/// Copies field by field, so any field added to the class must also be added here, or copies
	/// will silently lose it.
	/// </summary>
	public BigMapNodeInfo(BigMapNodeInfo other)
	{
		ID = other.ID;
		model = other.model;
		cell = other.cell;
		playerName = other.playerName;
		area = other.area;
		shieldCompleteTime = other.shieldCompleteTime;
		fireCompleteTime = other.fireCompleteTime;
		deadCompleteTime = other.deadCompleteTime;
		repairCompleteTime = other.repairCompleteTime;
		online = other.online;
		underAttack = other.underAttack;
		crowns = other.crowns;
		honorPoints = other.honorPoints;
		stars = other.stars;
		lifes = other.lifes;
		capturedId = other.capturedId;
		capturedName = other.capturedName;
		freeCt = other.freeCt;
		clanId = other.clanId;
		clanTag = other.clanTag;
		clanHonor = other.clanHonor;
		clanBannerColor = other.clanBannerColor;
		clanIcon = other.clanIcon;
		clanIconColor = other.clanIconColor;
	}
}
