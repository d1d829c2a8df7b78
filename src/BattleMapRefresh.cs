/*
 * Fetches a battle map game state from the server before a battle map scene loads, unless that
 * scene is already cached in the same open mode. The request depends on the scene: a replay; the
 * tutorial game state by type and level, on the first tutorial load only; a generic quest node's
 * game state by type and level; or otherwise the player's own game state. The answer is stored and
 * announced through OnReqArrived. The caller polls reqArrived and then calls loadBattleMapSync,
 * which loads the state or falls back to the big map and clears the stored answer.
 */
using UnityEngine;
using Warlanders.Networking;

public class BattleMapRefresh
{
    public delegate void ReqComplete(ClientAction clAction);
    private ClientAction clientAction;

    /// <summary>
    /// Set once the tutorial state has been requested, so later tutorial loads skip that branch.
    /// </summary>
    private bool tutDownloaded;

    public BattleMapRefresh()
    {
        SingletonMono<SceneManager>.Instance.OnPreLoadingScene += request;
    }

    public event ReqComplete OnReqArrived;

    public void request(IScene scene)
    {
        if (scene.getTID() == TID.TID_SCENE_BATTLEMAP)
        {
            var sceneMng = SingletonMono<SceneManager>.Instance;

            bool isCached = sceneMng.isBattleMapSceneCached(scene) && sceneMng.isBattleMapSceneCachedOpenMode(scene.getOpenMode());

            var playerID = scene.getPlayerID();

            if (isCached == false)
            {
                bool isReplay = scene.getOpenMode() == EScene.Replay;
                // A missing main player counts as not doing a quest.
                bool isOPQuest = Singleton<DataPersistent>.Instance.getMainPlayer() == null ? false : Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().isDoingAQuest();
                bool isTut = SingletonMono<GameInfo>.Instance.playingTutorial && !tutDownloaded;

                if (isReplay)
                {
                    Client.sendCmd(CMD.GetReplay, reqComplete, playerID);
                }
                else if (isTut || isOPQuest)
                {
                    TID gameState = TID.TID_NONE;
                    int level = 0;

                    //when doing the tut the first time we will always load the gameState
                    //that correspondes to the tutorial by fetching it from the server and parsing it
                    //on subsequent boots we will load lo the battlemap from the local dir
                    //so the local dir must be cached at least one time in the server in order to download it and serve it
                    //locally
                    if (isTut)
                    {
                        gameState = TID.TID_BIG_MAP_NODE_PVE_TUTORIAL;
                        level = 1;
                        tutDownloaded = true;
                        Client.sendCmd(CMD.GetGameStateByTypeAndLevel, reqComplete, gameState.ToStringAsInt(), level.ToString());
                    }
                    else
                    {
                        var bigMapID = scene.getPlayerID();
                        var graphNode = SingletonMono<BigMap>.Instance.getGraph().getNode(bigMapID);

                        // Only generic nodes are fetched by type and level; other or unknown nodes
                        // load that player's own game state.
                        if (graphNode != null && graphNode.getBigMapNodeInfo().model.IsGenericNode)
                        {
                            gameState = graphNode.getBigMapNodeInfo().model.TID;
                            level = graphNode.getBigMapNodeInfo().model.Level;
                            Client.sendCmd(CMD.GetGameStateByTypeAndLevel, reqComplete, gameState.ToStringAsInt(), level.ToString());
                        }
                        else
                        {
                            Client.sendCmd(CMD.GetPlayerGameState, CMDExtensions.saredObjCMD, reqComplete, playerID);
                        }
                    }
                }
                else
                {
                    Client.sendCmd(CMD.GetPlayerGameState, CMDExtensions.saredObjCMD, reqComplete, playerID);
                }
            }
        }
    }

    /// <summary>
    /// The answer is stored before the event is raised, so handlers already see reqArrived as true.
    /// </summary>
    private void reqComplete(ClientAction clientAction)
    {
        this.clientAction = clientAction;
        if (OnReqArrived != null)
        {
            OnReqArrived(clientAction);
        }
    }

    /// <summary>
    /// Call only after reqArrived is true. On failure the big map scene is loaded instead, and in
    /// both cases the answer is cleared for the next request.
    /// </summary>
    public void loadBattleMapSync()
    {
        if (clientAction.success())
        {
            SingletonMono<JSONManager>.Instance.loadPlayerGameState(clientAction.getResponse());
        }
        else
        {
            SingletonMono<SceneManager>.Instance.loadBigMapScene();
        }

        this.clientAction = null;
    }

    public bool reqArrived()
    {
        return (this.clientAction != null);
    }

    public bool reqArrivedAndSuccess()
    {
        return (this.clientAction != null) && this.clientAction.success() ;
    }

    public void clearRequest()
    {
        this.clientAction = null;
    }

	public void dispose()
    {
        this.OnReqArrived = null;
        // On quit the scene manager may already be gone.
        var sceneManager = SingletonMono<SceneManager>.Instance;
        if (sceneManager != null)
        {
            sceneManager.OnPreLoadingScene -= request;
        }
    }
}
