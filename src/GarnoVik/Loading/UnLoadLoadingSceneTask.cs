/*
 * Synchronously within execute, unloads the loading scene, starts the scene transition's first
 * play, frees unused assets and forces a garbage collection, then becomes ReadyToComplete.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GarnoVik.Loading {
public class UnLoadLoadingSceneTask : Task {

	public UnLoadLoadingSceneTask(params Task[] taskDependences) : base (TaskState.UnLoadLoadScene, taskDependences) {
	}

	public override void execute() {
		state = State.Doing;
		unload();
	}

	private void unload() {
		UnityEngine.SceneManagement.SceneManager.UnloadScene("LoadingScene");

		SingletonMono<SceneManager>.Instance.getTransition().playForFirstTime();

		// Unloading assets and collecting garbage right after the scene is removed lets memory
		// held only by that scene be freed.
		Resources.UnloadUnusedAssets();
		GC.Collect();

		state = State.ReadyToComplete;
	}

	public override void executeComplete() {
		state = State.Completed;
	}
}
}
