using UnityEngine;
using GarnoVik.Loading;
using Warlanders.Networking;

/// <summary>
/// Scene loader for a battle map. A map still cached for the same player and open mode is shown again
/// as it is; any other waits for the game state that BattleMapRefresh requested when the load began,
/// then the old map is closed and the new state is loaded into it.
/// </summary>
public class BattleMapLoader : SceneLoader
{
	private bool cached;

	public BattleMapLoader(SceneManager sceneManager, IScene newScene) : base(sceneManager, newScene)
	{
		// Same test BattleMapRefresh made before deciding not to ask the server.
		cached = sceneManager.isBattleMapSceneCached(newScene) && sceneManager.isBattleMapSceneCachedOpenMode(newScene.getOpenMode());
		state = WAIT_FOR_REQUEST;
	}

	public override void load()
	{
		BattleMapRefresh refresh = SingletonMono<BattleMap>.Instance.getBattleMapRefresh();
		if (cached || refresh.reqArrived())
		{
			state = LOAD;
			openBattleMap();
		}
		else
		{
			state = WAIT_FOR_REQUEST_AND_LOAD;
			refresh.OnReqArrived += handleOnReqArrived;
		}
	}

	private void handleOnReqArrived(ClientAction clientAction)
	{
		SingletonMono<BattleMap>.Instance.getBattleMapRefresh().OnReqArrived -= handleOnReqArrived;
		if (state == WAIT_FOR_REQUEST_AND_LOAD)
		{
			state = LOAD;
			openBattleMap();
		}
	}

	private void openBattleMap()
	{
		BattleMap battleMap = SingletonMono<BattleMap>.Instance;
		BattleMapRefresh refresh = battleMap.getBattleMapRefresh();
		if (!cached && !refresh.reqArrivedAndSuccess())
		{
			// A failed request sends the player back to the big map instead.
			state = LOADING_SCENE_CANCELED;
			refresh.loadBattleMapSync();
			return;
		}

		leaveCurrentScene();
		sceneManager.battleMapScene.transform.GetChild(0).gameObject.SetActive(true);
		// Start-loading handlers still see the outgoing scene as the current one.
		sceneManager.onBattleMapSceneStartLoading(newScene);
		if (cached)
		{
			sceneManager.setCurScene(newScene);
		}
		else
		{
			if (!sceneManager.isLoadingForTheFirstTime())
			{
				battleMap.onGameClose();
				Singleton<BuildingManager>.Instance.onGameClose();
			}
			// The scene is set before the map opens, because onGameOpen and the state loader read the
			// open mode from it.
			sceneManager.setCurScene(newScene);
			Singleton<BuildingManager>.Instance.init(newScene.getOpenMode() == EScene.Village);
			battleMap.onGameOpen();
			refresh.loadBattleMapSync();
			sceneManager.setBattleMapSceneCached(newScene);
		}
		SingletonMono<TouchController>.Instance.init();

		// The attack and replay HUDs are scenes of their own; their load reports the battle map as
		// loaded. The village HUD stays loaded from the start.
		switch (newScene.getOpenMode())
		{
			case EScene.Attack:
			case EScene.Scout:
				sceneManager.loadAttackGUI();
				break;
			case EScene.Replay:
				sceneManager.loadReplayGUI();
				break;
			default:
				// A closed map's objects go at the end of this frame (Destroy), so then the load is reported on
				// the next one, as the HUD scene loads report it.
				if (cached || sceneManager.isLoadingForTheFirstTime())
					sceneManager.onBattleMapSceneWasLoaded();
				else
					SingletonMono<StartGameFlow>.Instance.waitFramesThenCallFunc(1, sceneManager.onBattleMapSceneWasLoaded);
				break;
		}
	}

	private void leaveCurrentScene()
	{
		IScene curScene = sceneManager.getCurScene();
		switch (curScene.getTID())
		{
			case TID.TID_SCENE_QUEST_GUY:
				UnityEngine.SceneManagement.SceneManager.UnloadScene(SceneManager.QuestGuyScene);
				break;
			case TID.TID_SCENE_BIGMAP:
				SingletonMono<BigMap>.Instance.onClose();
				sceneManager.bigMapScene.transform.GetChild(0).gameObject.SetActive(false);
				break;
			case TID.TID_SCENE_BATTLEMAP:
				// The attack and replay HUD scenes keep their objects under "AttackObjects".
				if (curScene.getOpenMode() != EScene.Village)
				{
					GameObject attackObjects = GameObject.Find("AttackObjects");
					if (attackObjects != null)
					{
						Object.Destroy(attackObjects);
					}
				}
				break;
		}
	}
}
