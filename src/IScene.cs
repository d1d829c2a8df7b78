/// <summary>
/// A scene the SceneManager can load: which scene it is, how it opens and whose map or node it shows.
/// </summary>
public interface IScene
{
	TID getTID();
	EScene getOpenMode();
	string getPlayerID();
}
