/*
 * Runs the big map as a scene-wide singleton that ties together a sparse node graph, a movement
 * controller, a refresh component and a scroll controller, all built in Awake before other members
 * use them. Scene-manager and disconnect events drive its state. A battle-map load records whether
 * the village is showing, and a later big map pre-load requests nodes around the stored target
 * cell. While the map is open, Update advances movements and LateUpdate feeds the camera's grid
 * cell to scrolling and refreshing. onOpen and onClose toggle that flag and reset graph, GUI and
 * camera, while static helpers compute march durations and gem costs and resolve an id to a cell
 * before opening the map there.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Loading;
using System;
using System.Linq;

public class BigMap : SingletonMono<BigMap>
{
    /// <summary>
    /// Holds node representations by cell; filled through createAndAddBigMapNode and emptied by
    /// onClose or clearGraph.
    /// </summary>
    BigMapSparseGraph graph;   
    BigMapNodeFactory bigMapNodeFact;    
    BigMapInfoCtrl bigMapInfoCtrlDebug;
	MoveController movesController;
    PVEBigMapNodeEnterBattle PVEBigMapNodeEnterBattle;
    public BigMapScroll scrollController;
 	BigMapRefresh bigMapResfresh;

    /// <summary>
    /// When set, getNodeCellToGoTo prefers this node's cell over the main player's map cell; null
    /// until setLastVisitedNodeInfo is called.
    /// </summary>
    BigMapNodeInfo lastVisitedNodeInfo;

    bool isVillage = false; // Note: Since we need ti set this even when it's not awake (or better, when BigMap is not enabled). Logic is wrong here, but it's a different issue.
    /// <summary>
    /// Set by onOpen and cleared by onClose; it gates LateUpdate entirely and, together with
    /// isVillage, gates Update.
    /// </summary>
    public bool bigMapOpen = false;
    /// <summary>
    /// Target for the next opening: onOpen moves the camera here and onPreLoadingScene requests
    /// nodes here; stays a default Point until gotoCellWhenBigMapOpens sets it.
    /// </summary>
    Point cellToGoOnOpen = new Point();

    public override void Awake()
    {
        base.Awake();
        // The graph is constructed with the node factory, so the factory has to exist before the
        // graph line runs.
        this.bigMapNodeFact = new BigMapNodeFactory(this);
        this.movesController = new MoveController(this);
        this.graph = new BigMapSparseGraph(this.bigMapNodeFact);
		this.bigMapResfresh = new BigMapRefresh(this);
        this.scrollController = new BigMapScroll();

        // These two subscriptions are removed in OnDestroy unless the game is reloading or
        // quitting.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
        SceneManager.Instance.OnPreLoadingScene += onPreLoadingScene;

        // The handler unsubscribes itself on its first call, so one disconnect disables this
        // component once.
        Warlanders.Networking.Client.NetworkStatus.OnGameClientIsAboutToDisconnect += onDisconnecting;
    }

    /// <summary>
    /// Passes both template arrays to the scroll controller and returns its success flag unchanged.
    /// </summary>
    public bool setup(Grid[] bigMapTmpls, Grid[] sectorTmpls) {
        bool success = scrollController.setup(bigMapTmpls, sectorTmpls);
        return success;
    }

    void onDisconnecting()
    {
        this.enabled = false; // we don't want big map doing anything during loading after connection is gone (which leads to many generating exceptions)
        Warlanders.Networking.Client.NetworkStatus.OnGameClientIsAboutToDisconnect -= onDisconnecting;
    }

    void onBattleMapSceneWasLoaded()
    {
        this.isVillage = SingletonMono<SceneManager>.Instance.isVillage();
    }

    void onPreLoadingScene(IScene scene) {
        // Skipped on the first load; on later entries to the big map scene, refresh is told the
        // target cell before nodes are requested at that same cell.
        if (scene.getTID() == TID.TID_SCENE_BIGMAP && !SingletonMono<SceneManager>._instance.isLoadingForTheFirstTime()) {
            Warlanders.Networking.Client.turnBigMapNodeNotificationsOn(true);
            bigMapResfresh.goingToBigMapTargetCell(cellToGoOnOpen);
            bigMapResfresh.reqNodesAt(cellToGoOnOpen);
        }
    }

    void Update()
    {
        // Movements keep advancing while the village is showing, not only while the map is open.
        if (bigMapOpen || isVillage) {
            float dt = Time.deltaTime;
            movesController.update(dt);
        }
    }

    public void LateUpdate() {
        if (bigMapOpen) {
            float dt = Time.deltaTime;
            // The camera position is converted to a big-map cell once per frame, and that cell
            // drives both tile scrolling and node refresh.
            Point cell = GridExtensions.worldSpaceToGridSpace(Camera.main.transform.position, Constants.BIG_MAP_GRID_SPACE);

            scrollController.update(cell);
            bigMapResfresh.update(dt, cell);
        }
    }

    /// <summary>
    /// The initial Point is overwritten in both branches: the last visited node's cell if any,
    /// otherwise the main player's map cell.
    /// </summary>
    public Point getNodeCellToGoTo() {
        Point cell = new Point();

        if (lastVisitedNodeInfo != null) {
            cell = lastVisitedNodeInfo.cell;
        } else {
            cell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
        }

        return cell;
    }

    public void gotoCellWhenBigMapOpens(Point cell) {
        cellToGoOnOpen = cell;
    }

    /// <summary>
    /// Builds a node through the factory without adding its info to the graph, unlike
    /// createAndAddBigMapNode.
    /// </summary>
    public BigMapGraphNode createBigMapGraphNode(BigMapNodeInfo bigMapNodeInfo)
    {
        return this.bigMapNodeFact.createBigMapNode(bigMapNodeInfo);
    }

    /// <summary>
    /// Stores the info first and then builds the representation by looking it up at the info's
    /// cell, so the cell must be set before this call.
    /// </summary>
    public BigMapGraphNode createAndAddBigMapNode(BigMapNodeInfo bigMapNodeInfo)
    {
        this.graph.addNodeInfo(bigMapNodeInfo);
        return this.graph.createRepresentation(bigMapNodeInfo.cell);
    }

    public MovableItem createAndAddMovableItem(BigMapMoveInfo bigMapMoveInfo, int ID)
    {
        return this.movesController.createAndAddMovableItem(bigMapMoveInfo, ID);
    }

    public BigMapSparseGraph getGraph()
    {
        return this.graph;
    }

    public bool isNodeAt(Vector2 worldPos)
    { 
        return getNodeAt(worldPos) != null;
    }

    /// <summary>
    /// Nodes whose model TID is TID_BIG_MAP_NODE_MOVE_BASE are treated as empty cells and give
    /// null, so isNodeAt is false for them too.
    /// </summary>
    public BigMapGraphNode getNodeAt(Vector2 worldPos)
    {
        Point cell = GridExtensions.worldSpaceToGridSpace(worldPos, Constants.BIG_MAP_GRID_SPACE);
        BigMapGraphNode bgn = this.graph.getNode(cell);
        //The movements inherit from node, but they are not nodes and they shouldnt be selectable
        if (bgn != null && bgn.getBigMapNodeInfo().model.TID != TID.TID_BIG_MAP_NODE_MOVE_BASE)
            return bgn;
        return null;
    }

    public bool isMovementAt(Vector2 worldPos)
    {
        //Nodes and movements cannot coexit in the same cell
        return this.movesController.isMovementAt(worldPos);
    }

    public MovableItem getMovementAt(Vector2 worldPos)
    {
        //Nodes and movements cannot coexit in the same cell
        return this.movesController.getMovementAt(worldPos);
    }

    public IList<MovableItem> getMovableItems() {
        return this.movesController.getMovableItems();
    }

	public MoveController getMoveController()
	{
		return this.movesController;
	}

    public MovableItem getMovableItemByMoveInfoID( int moveID )
    {
        return movesController.getMovableItemByID( moveID );
    }
    
    public MovableItem getMovableItemOfMoveInfo( BigMapMoveInfo moveInfo ) 
    {
        return movesController.getMovableItemOfMoveInfo( moveInfo );
    }


    /// <summary>
    /// Notifications are switched off only when a scene manager exists and is past its first load.
    /// The graph is cleared, so nodes must be added again after the next opening, and camera
    /// following is stopped.
    /// </summary>
    public void onClose() {
        if(SingletonMono<SceneManager>.Instance != null && !SingletonMono<SceneManager>.Instance.isLoadingForTheFirstTime()) {
            Warlanders.Networking.Client.turnBigMapNodeNotificationsOn(false);
        }
        hideNodeGUI();
        bigMapResfresh.onClose();
        bigMapOpen = false;
        graph.clearAll();
		SingletonMono<TouchController>.Instance.getTouchOnBigMap().onBigmapClosses();
        scrollController.onClose();
        Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
    }

    /// <summary>
    /// The camera is moved to cellToGoOnOpen before tiles are set up, and notifications are
    /// switched on only after the map is marked open.
    /// </summary>
    public void onOpen()
    {
		Vector3 cameraPos = GridExtensions.gridSpaceToWorldSpace(cellToGoOnOpen, Constants.BIG_MAP_GRID_SPACE);
        Camera.main.GetComponent<TouchCameraInertiaTest>().moveCameraToPosition(cameraPos, true);
        scrollController.setupTilesOnCamera(bigMapResfresh);
        bigMapOpen = true;
        Warlanders.Networking.Client.turnBigMapNodeNotificationsOn(true);
    }

    public BigMapScroll getScrollController()                       { return scrollController; }
    private void preprocessBigMapInfo()                             { 
        QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys(); questSys.preprocessBigMap( this ); 
    }
    private void postprocessBigMapInfo()                            {
        QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys(); questSys.postprocessBigMap( this ); 
    }
    public void clearGraph()                                        { graph.clearAll(); }

    /// <summary>
    /// Looks up each selection, attack and enter-battle GUI object by name and hides it; objects
    /// not found in the scene are skipped.
    /// </summary>
    private void hideNodeGUI()
    {
        GameObject go = null;
        go = GameObject.Find("PVEBigMapNodeSelectedGUI");
        if (go != null)
        {
            var gui = go.GetComponent<PVEBigMapNodeSelectedGUI>();
            gui.hideButtons();
        }

        go = GameObject.Find("PVEMovableItemSelectedGUI");
        if (go != null)
        {
            var gui = go.GetComponent<PVEMovableItemSelectedGUI>();
            gui.hideButtons();
        }
        go = GameObject.Find("PVEBigMapNodeAttackGUI");
        if (go != null)
        {
            var gui = go.GetComponent<PVEBigMapNodeAttackGUI>();
            gui.hide();
        }
        go = GameObject.Find("PVEBigMapMyVillageNodeSelectedGUI");
        if (go != null)
        {
            var gui = go.GetComponent<PVEBigMapMyVillageNodeSelectedGUI>();
            gui.hide();
        }
        go = GameObject.Find("PVEBigMapNodeEnterBattleGUI");
        if (go != null)
        {
            var gui = go.GetComponent<PVEBigMapNodeEnterBattleGUI>();
            gui.hide();
        }
    }

	public BigMapRefresh getBigMapRefresh()
	{
		return this.bigMapResfresh;
	}

    public BigMapNodeInfo getLastVisitedNodeInfo() {
        return lastVisitedNodeInfo;
    }

    public void setLastVisitedNodeInfo(BigMapNodeInfo nodeInfo) {
        lastVisitedNodeInfo = nodeInfo;
    }

    /// <summary>
    /// While reloading or quitting it returns early and leaves the scene-manager handlers
    /// subscribed; otherwise it removes both handlers added in Awake.
    /// </summary>
    void OnDestroy() {
        if(StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }

        var sm = SingletonMono<SceneManager>.Instance;
        sm.OnPreLoadingScene -= onPreLoadingScene;
        sm.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
    }
}

public static class BigMapExtensions
{
    /// <summary>
    /// Duration is tile distance times seconds per tile for this housing space, times the research
    /// time multiplier for this TID and level, or 1 when there is none. Example: 5 tiles at 12 s
    /// per tile with multiplier 0.5 gives 5 × 12 × 0.5 = 30 s; equal origin and destination give 0.
    /// </summary>
    public static float getDuration(TID moveTID, int level, Point origin, Point dest, int hs) {
        ResearchesMiscModel resMisc = ResearchesMiscModel.getByTID(moveTID, level);
        float velMultiplier = 1.0f;
        if (resMisc != null) {
            velMultiplier = resMisc.TimeMultiplier;
        }
        int tiles = origin.dist(dest);
        return tiles *  getDisplacementTime( moveTID, hs ) * velMultiplier;
    }

    /// <summary>
    /// Both cells are converted to world space before subtracting; equal cells give a zero vector,
    /// since Unity normalizes near-zero vectors to zero.
    /// </summary>
    public static Vector2 dir(this Point origin, Point dest)
    {
        Vector2 or =  GridExtensions.gridSpaceToWorldSpace(origin, Constants.BIG_MAP_GRID_SPACE);
        Vector2 de =  GridExtensions.gridSpaceToWorldSpace(dest, Constants.BIG_MAP_GRID_SPACE);
        return (de - or).normalized;
    }

    public static float getDisplacementTime(TID moveTID, int hs) {
        return GlobalsModel.getSecPerTileForMarchHousingSpace(moveTID, hs);
    }

    /// <summary>
    /// Elapsed over duration; the factory clamps elapsed to the range 0 to duration, so this stays
    /// between 0 and 1 for a positive duration, while a duration of 0 yields NaN.
    /// </summary>
    public static float getNormalizedDone( BigMapMoveInfo moveInfo )
    {
        return moveInfo.elapsedMove / moveInfo.durationMove;
    }

    public static float getNormalizedRemaining( BigMapMoveInfo moveInfo )
    {
        return getNormalizedDone(moveInfo);
    }

    /// <summary>
    /// Cost depends on move type. Returning scouts and armies cost by loot, the gold plus food of
    /// the resource move in the same position group, or 0 without one. Outgoing ones cost by the
    /// main army's housing space. Resource carts cost by their own gold plus food, a moving base
    /// uses a fixed global value, and any other TID costs 0.
    /// </summary>
    public static int getBigMapMoveInfoCost( BigMapMoveInfo moveInfo )
    {
        int cost = 0;
        bool comingBack = moveInfo.comingBack;
        switch (moveInfo.moveTID)
        {
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                if ( comingBack )
                {
                    int loot = 0;
                    if ( moveInfo.posGroup != null ) {
                        BigMapResourceMoveInfo rmi = (BigMapResourceMoveInfo)moveInfo.posGroup.getMoveInfo( TID.TID_BIG_MAP_MOVABLE_RESOURCE );
                        if ( rmi != null ) {
                            loot = rmi.goldReward + rmi.foodReward;
                        }
                    }
                    cost =  GlobalsModel.getGemsForMarchCaravanResourceLoot( loot );
                }
                else
                {
                    // Unchecked casts: an outgoing scout or army must be a BigMapUnitMoveInfo, and
                    // a resource move must be a BigMapResourceMoveInfo.
                    BigMapUnitMoveInfo bmUnitMoveInfo = (BigMapUnitMoveInfo)moveInfo;
                    int hs = bmUnitMoveInfo.army.getHousingSpace();
                    cost =  GlobalsModel.getGemsForMarchHousingSpace( hs );
                }
                break;
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                BigMapResourceMoveInfo bmResMoveInfo = (BigMapResourceMoveInfo)moveInfo;
                int res = bmResMoveInfo.goldReward + bmResMoveInfo.foodReward;
                cost = GlobalsModel.getGemsForMarchCaravanResourceLoot(res);
                Debug.Log("COST: MISSING TAKE ACCOUNT CHESTS");
                break;
            case TID.TID_BIG_MAP_MOVABLE_BASE:
                cost =  BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_BASE_BOOST_COST", 1).NumberValue;
                break;
        }
        return cost;
    }

    /// <summary>
    /// Refresh is told the target first; camera following is stopped before the transition starts,
    /// which is called with 0.5 and 0.
    /// </summary>
    public static void moveToCell(this Point bmCell) {
        SingletonMono<BigMap>.Instance.getBigMapRefresh().goingToBigMapTargetCell(bmCell);
        Vector3 cameraPos = GridExtensions.gridSpaceToWorldSpace(bmCell, Constants.BIG_MAP_GRID_SPACE);
        Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
        Camera.main.GetComponent<TouchCameraInertiaTest>().transitionMoveToPosIn(cameraPos, 0.5f, 0f);
    }

    /**
     * Accepts callbacks to perform once the cell has been obtained. Click on the node item is one example, just after movements were done.
     */
    public static void idToCellThenMove(this string id, params Action<Point>[] callBack) {
        // The caller's callbacks are copied into an array one slot longer with openBigMapAtCell in
        // the last slot, so every caller callback runs before the map opens. With no callbacks the
        // array holds only openBigMapAtCell.
        Action<Point>[] callBacks = new System.Action<Point>[callBack.Length + 1];

        if (callBack.Length > 0) {
            Array.Copy(callBack, callBacks, callBack.Length);
        }

        callBacks[callBack.Length] = openBigMapAtCell;

        // The constructor sends the request itself, so the object needs no reference kept here.
        new BigMapIdToCellReq(id, callBacks);
    }

    /// <summary>
    /// The cell is stored before the scene load starts because the pre-load handler and onOpen both
    /// read it.
    /// </summary>
    public static void openBigMapAtCell(Point p) {
        SingletonMono<BigMap>.Instance.gotoCellWhenBigMapOpens(p);
        SingletonMono<SceneManager>.Instance.loadBigMapScene();
    }

    /// <summary>
    /// On success x and y are copied into cell and true is returned; on failure cell is left
    /// untouched and false is returned.
    /// </summary>
    public static bool getCellFromRequest(ref Point cell, Warlanders.Networking.ClientAction clientAction) {
        if (clientAction.success()) {
            JSONNode response = clientAction.getResponse();

            int cx = response["x"].AsInt;
            int cy = response["y"].AsInt;

            cell.set(cx, cy);

            return true;
        }
        return false;
    }

    //Position of the center of the sector
    public static Point getClossestCellTo(Point bmCell) {
        //Using sector grid means making a simple subdivision of the 
        //normal grid, every cell of sector grid will contain
        //a NxN square cells of the normal grid      
        //Inverse process (worldSpaceToGridSpace)
        //flooting the result, returning back to global coordinates (bot big map and sector map grids)
        Point sp = bmCell.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        // Sector coordinates are scaled back to big-map cells using tiles per row for x and tiles
        // per column for y.
        Point sectGridSpace = new Point(sp.x * Constants.BIG_MAP_SECTOR_NUM_BIG_TILES_ROW, sp.y * Constants.BIG_MAP_SECTOR_NUM_BIG_TILES_COL);  
        //The center of the sector is in floating point
        sectGridSpace.set(  sectGridSpace.x + 18f,
                            sectGridSpace.y + 18f);
        
        return sectGridSpace;
    }
} 

/// <summary>
/// Sends one IdToCell command when constructed and, on success, passes the resolved cell to each
/// callback in array order.
/// </summary>
public class BigMapIdToCellReq {
    Action<Point>[] cellCallBack = null;

    public BigMapIdToCellReq(string id, params Action<Point>[] cellCallBack) {
        // A null array is rejected here; an empty array is accepted and leaves nothing to run on
        // completion.
        if(cellCallBack == null) {
            throw new UnityException("cellCallBack can't be null!");
        }

        this.cellCallBack = cellCallBack;

        Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.IdToCell, onCmdComplete, new string[] { id });
    }

    void onCmdComplete(Warlanders.Networking.ClientAction clientAction) {      
        if (clientAction.success()) {
            Point cell = new Point();
            BigMapExtensions.getCellFromRequest(ref cell, clientAction);

            // An x or y of -1 means the id has no cell. The code then uses the camera's cell when
            // already in the big map scene, otherwise the main player's map cell, shows a failure
            // message, and still passes that fallback to every callback.
            bool cellNotFound = cell.x == -1 || cell.y == -1;
            if(cellNotFound) {
                if(SingletonMono<SceneManager>.Instance.isBigMapScene()) {
                    cell = GridExtensions.worldSpaceToGridSpace(Camera.main.transform.position, Constants.BIG_MAP_GRID_SPACE);
                }  else {
                    cell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
                }
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_VIEW_CELL_IN_BIG_MAP_FAIL, Color.red);
            }

            for (int i = 0; i < cellCallBack.Length; i++) {
                cellCallBack[i](cell);
            }
        } else {
            // On a failed command no callback runs, so the map is not opened.
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_MSG_POSITION_NOT_AVAILABLE, Color.red);
        }
    }

}
