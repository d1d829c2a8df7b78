/*
 * A coroutine on StartGameFlow additively loads the start, battle-map, big-map and village scenes,
 * one per frame, raising progress from 0.2 to 1.0. Before each step it stops if
 * StartGameFlow.reLoading is set, which leaves the task in Doing. At the end it stores the
 * big-map, battle-map and village root objects in the game's SceneManager and becomes
 * ReadyToComplete.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GarnoVik.Loading {
public class LoadScenesTask : Task {
	
	public LoadScenesTask(params Task[] taskDependences) : base (TaskState.LoadScenes, taskDependences) {
	}

	public override void execute() {
		state = State.Doing;
		SingletonMono<StartGameFlow>.Instance.StartCoroutine(loadScenes());
	}
	
	public override void executeComplete() {
		state = State.Completed;
	}
	
	private IEnumerator loadScenes() {
		if (StartGameFlow.reLoading)
		{
			yield break;
		}
		SingletonMono<StartGameFlow>.Instance.logoAndLoadingSceneCameraActive(false);
		
		UnityEngine.SceneManagement.SceneManager.LoadScene("StartScene", LoadSceneMode.Additive);
		setProgress(0.2f);

		yield return null;
		if (StartGameFlow.reLoading)
		{
			yield break;
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene("BattleMapScene", LoadSceneMode.Additive);
		setProgress(0.4f);
		
		yield return null;
		if (StartGameFlow.reLoading)
		{
			yield break;
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene("BigMapScene", LoadSceneMode.Additive);
		setProgress(0.6f);

		yield return null;
		if (StartGameFlow.reLoading)
		{
			yield break;
		}
		// BigMapScene was requested a frame earlier, so the BigMap singleton may now exist. It is
		// closed and its first child hidden before the village scene loads.
		if (SingletonMono<BigMap>.Instance != null)
		{
			SingletonMono<BigMap>.Instance.onClose();
			SingletonMono<BigMap>.Instance.transform.GetChild(0).gameObject.SetActive(false);
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene("VillageScene", LoadSceneMode.Additive);
		setProgress(0.8f);

		yield return null;
		if (StartGameFlow.reLoading)
		{
			yield break;
		}

		setProgress(1.0f);

		if (SingletonMono<SceneManager>.Instance != null)
		{
			// BigMap and BattleMap are dereferenced without null checks, so both scenes must have
			// created their singletons by this point.
			SingletonMono<SceneManager>.Instance.bigMapScene = SingletonMono<BigMap>.Instance.gameObject;
			SingletonMono<SceneManager>.Instance.battleMapScene = SingletonMono<BattleMap>.Instance.gameObject;
			SingletonMono<SceneManager>.Instance.villageScene = GameObject.Find("VillageObjects");
		}

		state = State.ReadyToComplete;
	}
}
}
