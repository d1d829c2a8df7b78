/// <summary>
/// A battle map opened for a player or node id: the main player's village, or an enemy base to scout,
/// attack or replay.
/// </summary>
public class BattleMapScene : IScene
{
	private string playerID;
	private EScene openMode;

	public BattleMapScene(string playerID, EScene openMode)
	{
		this.playerID = playerID;
		this.openMode = openMode;
	}

	public TID getTID()
	{
		return TID.TID_SCENE_BATTLEMAP;
	}

	public EScene getOpenMode()
	{
		return openMode;
	}

	public string getPlayerID()
	{
		return playerID;
	}
}
