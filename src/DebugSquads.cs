/// <summary>
/// Debug counter of the housing space still free for squad units in a battle.
/// </summary>
public class DebugSquads : SingletonMono<DebugSquads>
{
	public int foodCounter;
}
