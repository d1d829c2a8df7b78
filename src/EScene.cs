/// <summary>
/// How a scene is opened. Battle maps use Village, Attack, Scout or Replay; the quest guy scene opens
/// as Scout and the big map as Map.
/// </summary>
public enum EScene
{
	Village,
	Attack,
	Scout,
	Replay,
	Map
}
