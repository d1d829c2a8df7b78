/// <summary>
/// One place of a leaderboard: a player (with the clan) or, in the clan leaderboard, a clan. An
/// empty id marks a place nobody holds.
/// </summary>
public class LBEntry
{
	public string playerId = string.Empty;
	public string name = string.Empty;
	public string clanId = string.Empty;
	public string clanName = string.Empty;
	public int crows;
}
