/// <summary>
/// Base for scene loaders. It stores the scene manager and target scene, and holds the state byte
/// with its constants, which subclasses use to track waiting for a request, its arrival, loading
/// and cancellation.
/// </summary>
public abstract class SceneLoader {
	protected const byte WAIT_FOR_REQUEST = 0;
	protected const byte REQUEST_ARRIVED = 1;
	protected const byte WAIT_FOR_REQUEST_AND_LOAD = 2;
	protected const byte LOAD = 3;
	protected const byte LOADING_SCENE_CANCELED = 4;

	protected byte state;
	protected SceneManager sceneManager;
	protected IScene newScene;

	public abstract void load();

	protected SceneLoader(SceneManager sceneManager, IScene newScene) {
		this.newScene = newScene;
		this.sceneManager = sceneManager;
	}
}
