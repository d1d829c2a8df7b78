/*
 * Additively loads the loading scene from a coroutine run on StartGameFlow. It waits one frame,
 * then becomes ReadyToComplete.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GarnoVik.Loading {
public class LoadLoadingSceneTask : Task {

	public LoadLoadingSceneTask(params Task[] taskDependences) : base (TaskState.LoadLoadScene, taskDependences) {
	}

	public override void execute() {
		state = State.Doing;
		SingletonMono<StartGameFlow>.Instance.StartCoroutine(loadLoadingSceneAdditiveCo());
	}

	public override void executeComplete() {
		state = State.Completed;
	}

	private IEnumerator loadLoadingSceneAdditiveCo() {
		UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene", LoadSceneMode.Additive);

		// Unity finishes a non-async LoadScene on the next frame, so the task reports readiness
		// only after that frame.
		yield return null;

		state = State.ReadyToComplete;
	}
}
}
