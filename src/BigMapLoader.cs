/*
 * Switches the game to the big map scene, and on later openings waits until a map refresh request
 * has been accepted before showing it. The constructor picks the start state and, unless the game
 * is loading for the first time, subscribes to the refresh's request event. load() then tears down
 * the current scene, activates the big map root and either opens the map at once, replays queued
 * requests, or leaves the handler to finish the opening. The BigMap behaviour stays disabled from
 * construction until one of these opening paths completes.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.SceneManagement;
using UnityEngine;

public class BigMapLoader : SceneLoader {
	private IList<JSONNode> requests;
	public BigMapLoader(SceneManager sceneManager, IScene newScene) : base(sceneManager, newScene) {
		// On the first load no request is awaited, so load() opens the map directly from the LOAD
		// state.
		if (SingletonMono<SceneManager>.Instance.isLoadingForTheFirstTime()) {
			state = LOAD;
			Debug.Log("Ever goes inside?!!!!!!!!!!!!!!!!!!!!? " + state);
		} else {
			// Requests can arrive before load() runs; until then they are kept in requests.
			SingletonMono<BigMap>.Instance.getBigMapRefresh().OnReqArrived += handleOnReqArrived;
			requests = new List<JSONNode>(1);
			state = WAIT_FOR_REQUEST;
		}
		// Turned back on only at the end of an opening sequence in load() or handleOnReqArrived.
		SingletonMono<BigMap>.Instance.enabled = false;
	}

	private void handleOnReqArrived(JSONNode reqComplete) {
		// Before load() has run, each request is only stored; REQUEST_ARRIVED tells load() there
		// is a queue to try.
		if (state == WAIT_FOR_REQUEST || state == REQUEST_ARRIVED) {
			requests.Add(reqComplete);
			state = REQUEST_ARRIVED;
		} else if (state == WAIT_FOR_REQUEST_AND_LOAD && SingletonMono<BigMap>.Instance.getBigMapRefresh().prepareReq(reqComplete)) {
			SingletonMono<BigMap>.Instance.getBigMapRefresh().OnReqArrived -= handleOnReqArrived;
			SingletonMono<BigMap>.Instance.onOpen();
			SingletonMono<BigMap>.Instance.getBigMapRefresh().loadRequestSync();
			SingletonMono<BigMap>.Instance.getScrollController().getBigMapNodeScroll().representNodesOnCamera();
			sceneManager.onMapSceneWasLoaded();
			SingletonMono<BigMap>.Instance.enabled = true;
		}
	}

	public override void load() {
		IScene curScene = sceneManager.getCurScene();
		switch (curScene.getTID()) {
			case TID.TID_SCENE_QUEST_GUY: UnityEngine.SceneManagement.SceneManager.UnloadScene("QuestGuyScene"); break;
			case TID.TID_SCENE_BATTLEMAP:
				sceneManager.battleMapScene.transform.GetChild(0).gameObject.SetActive(false);
				if (curScene.getOpenMode() == EScene.Attack || curScene.getOpenMode() == EScene.Scout) {
					GameObject attackObjects = GameObject.Find("AttackObjects");
					if (attackObjects != null) {
						Object.Destroy(attackObjects);
					}
				}
				break;
			case TID.TID_SCENE_BIGMAP:
				// When the big map itself is current, it is closed here before onOpen runs again
				// below.
				SingletonMono<BigMap>.Instance.onClose();
				break;
		}
		sceneManager.bigMapScene.transform.GetChild(0).gameObject.SetActive(true);
		sceneManager.onMapSceneStartLoading(newScene);
		sceneManager.setCurScene(newScene);
		SingletonMono<TouchController>.Instance.init();

		switch (state) {
			case WAIT_FOR_REQUEST: state = WAIT_FOR_REQUEST_AND_LOAD; break;
			case REQUEST_ARRIVED:
				int sizeRequests = requests.Count;
				// Walks the queue from newest to oldest and stops at the first request prepareReq
				// accepts. With two queued requests it tries index 1, then index 0; if neither is
				// accepted, the post-decrement leaves sizeRequests at -1.
				while (sizeRequests-- > 0) {
					if (SingletonMono<BigMap>.Instance.getBigMapRefresh().prepareReq(requests[sizeRequests])) {
						SingletonMono<BigMap>.Instance.getBigMapRefresh().OnReqArrived -= handleOnReqArrived;
						SingletonMono<BigMap>.Instance.onOpen();
						SingletonMono<BigMap>.Instance.getBigMapRefresh().loadRequestSync();
						SingletonMono<BigMap>.Instance.getScrollController().getBigMapNodeScroll().representNodesOnCamera();
						sceneManager.onMapSceneWasLoaded();
						SingletonMono<BigMap>.Instance.enabled = true;
						break;
					}
				}
				// A negative count means no request was accepted, so the handler opens the map on
				// the next accepted request.
				if (sizeRequests < 0) {
					state = WAIT_FOR_REQUEST_AND_LOAD;
				}
				requests.Clear();
				break;
			case LOAD:
				// First load: no refresh request is loaded before the nodes are shown.
				SingletonMono<BigMap>.Instance.onOpen();
				SingletonMono<BigMap>.Instance.getScrollController().getBigMapNodeScroll().representNodesOnCamera();
				sceneManager.onMapSceneWasLoaded();
				SingletonMono<BigMap>.Instance.enabled = true;
				break;
		}
	}
}
