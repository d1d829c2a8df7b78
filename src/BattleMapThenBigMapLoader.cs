using System.Collections;

/// <summary>
/// Goes home first and then on to the big map, for example when leaving a battle through the map
/// button. Both loads run under the same transition cover.
/// </summary>
public class BattleMapThenBigMapLoader : SceneLoader
{
	private IScene bigMapScene;

	public BattleMapThenBigMapLoader(SceneManager sceneManager, IScene battleMapScene, IScene bigMapScene) : base(sceneManager, battleMapScene)
	{
		this.bigMapScene = bigMapScene;
	}

	public override void load()
	{
		sceneManager.loadScene(newScene);
		sceneManager.StartCoroutine(loadBigMapWhenHomeLoaded());
	}

	private IEnumerator loadBigMapWhenHomeLoaded()
	{
		while (sceneManager.isLoadingScene())
		{
			yield return null;
		}
		// A home load that failed has already sent the player elsewhere.
		if (sceneManager.isVillage())
		{
			sceneManager.loadScene(bigMapScene);
		}
	}
}
