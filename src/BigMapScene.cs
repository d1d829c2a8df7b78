/// <summary>
/// The world map scene; it remembers the scene it was opened from.
/// </summary>
public class BigMapScene : IScene
{
	private IScene fromScene;

	public BigMapScene(IScene fromScene)
	{
		this.fromScene = fromScene;
	}

	public TID getTID()
	{
		return TID.TID_SCENE_BIGMAP;
	}

	public EScene getOpenMode()
	{
		return EScene.Map;
	}

	public string getPlayerID()
	{
		return fromScene != null ? fromScene.getPlayerID() : string.Empty;
	}
}
