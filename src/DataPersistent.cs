/// <summary>
/// The players the scenes work with: the main (logged-in) player and the other player, whose base
/// is loaded for a scout, an attack or a replay. The battle map shows the main player's village or
/// the other player's base.
/// </summary>
public class DataPersistent : Singleton<DataPersistent>
{
	public delegate void PlayerWasLoaded(Player player, bool mainPlayer);

	public event PlayerWasLoaded OnPlayerWasLoaded;

	private Player mainPlayer;
	private Player otherPlayer;
	private bool battleMapIsVillage = true;

	public void setPlayer(Player player, bool isMainPlayer)
	{
		if (isMainPlayer)
			mainPlayer = player;
		else
			otherPlayer = player;
		if (OnPlayerWasLoaded != null)
			OnPlayerWasLoaded(player, isMainPlayer);
	}

	public Player getMainPlayer()
	{
		return mainPlayer;
	}

	public Player getOtherPlayer()
	{
		return otherPlayer;
	}

	/// <summary>
	/// Set before a game state is loaded: true when the battle map will show the village.
	/// </summary>
	public void updatePlayerOfTheBattleMap(bool isVillage)
	{
		battleMapIsVillage = isVillage;
	}

	public Player getPlayerOfTheBattleMap()
	{
		return battleMapIsVillage ? mainPlayer : otherPlayer;
	}
}
