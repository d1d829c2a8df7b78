/*
 * A mouse-driven debug editor for placing and removing big-map nodes. A combo box lists every node
 * model as "Name (Level)", and picking one rebuilds a preview object that follows the mouse each
 * frame. A left click outside the two screen rectangles spawns a real node of the chosen type on
 * the grid tile under the cursor, replacing any node already there. Environment nodes are saved to
 * their sector file at once, while the other types hand off to a save window and switch the editor
 * off through the static active flag. A right click removes the node under the cursor, rewrites
 * its sector file and posts a removal request to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using static Warlanders.Networking.Client;
using Warlanders.Networking;
using SimpleJSON;

public class BigMapNodeCreator : SingletonMono<BigMapNodeCreator> {

	public GameObject PVEExPrefabRef;
	/// <summary>
	/// This is the preview instance that tracks the mouse; it is destroyed and rebuilt whenever the
	/// node type changes.
	/// </summary>
	private GameObject examplePrefab;

	private BigMapNodeInfo bigMapNodeInfo;

	private bool inputEnabled = true;


	/// <summary>
	/// These flags are set by readMouseInput and reset by Update as soon as they are handled, so
	/// one click acts once.
	/// </summary>
	private bool leftMouseHold;
	private bool rightMouseHold;
	private bool selectingItems;
	private bool creatingItems;
	private bool deletingItems;

	private const string PVP = "PVP";
	private const string PVE = "PVE";
	private const string QUEST_GUY = "Quest Guy";

	private GUIContent[] nodeTypesBoxList;
	private ComboBox comboNodeTypesBoxControl;
	private int nodeTypesModelIndx;

	/// <summary>
	/// These are screen areas in GUI coordinates (y grows downward) where clicks are ignored: a
	/// right-hand column 250 px wide starting 200 px from the top, and a full-width strip 25 px
	/// high along the top.
	/// </summary>
	private Rect testRect = new Rect(UnityEngine.Screen.width-250, 200, 250, 10000);
	private Rect testRect2 = new Rect(0, 0, UnityEngine.Screen.width, 25);

	Vector2 mouseScreenPos;
	Vector2 mouseWorldPos;
	Camera _camera;


	public BMPVXSaveWinDebug bmPVXSaveWinDebug;
	public BMQuestGuySaveWinDebug bmQuestGuySaveWinDebug;

	public Transform lowerLeft;
	public Transform topRight;

	public GUIStyle winStyle;

	private GUIContent[] comboBoxList;
	IList<BigMapNodeModel> bigMapNodes;
	private int mapModelIndx = 0;
	GUIStyle listStyle = new GUIStyle();
	private int pvpLevels;

	/// <summary>
	/// The quest-giver save window clears this flag after a successful save.
	/// </summary>
	public static bool debugOn;

	public BigMapNodeCreator() {
	}

	/// <summary>
	/// Update returns immediately unless this is true; spawning a non-environment node sets it back
	/// to false.
	/// </summary>
	public static bool active = false;

	public override void Awake() {
		_camera = Camera.main;
		Destroy(gameObject);

	}

	private void Start() {

		initList();
		initNodeTypesList();
	}

	/// <summary>
	/// The old index is compared with the new one so the preview is rebuilt only when the user
	/// picks a different type.
	/// </summary>
	private void mainWindowHandler(int windowID) {

		GUILayout.BeginHorizontal();
		GUILayout.Label("Node types:");
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		// Draw the combocontrol
		int oldSelectedItemIndex = nodeTypesModelIndx;
		nodeTypesModelIndx = comboNodeTypesBoxControl.Show();


		if(oldSelectedItemIndex != nodeTypesModelIndx) {
			onNodeTypeChanged();
		}


		GUILayout.EndHorizontal();

	}

	/// <summary>
	/// Labels are built in getAllExcelRows order, and createBigMapNodeInfoType indexes that same
	/// list with nodeTypesModelIndx, so the two orders must match. An empty model list makes the
	/// [0] default throw.
	/// </summary>
	private void initNodeTypesList() {
		IList<BigMapNodeModel> nodeTypes = BigMapNodeModel.getAllExcelRows();

		nodeTypesBoxList = new GUIContent[nodeTypes.Count];

		for(int i =0; i < nodeTypes.Count; i++) {
			nodeTypesBoxList[i] = new GUIContent(nodeTypes[i].Name + 
				" (" + nodeTypes[i].Level + ")");
		}


		GUIStyle listStyle = new GUIStyle();
		listStyle.normal.textColor = Color.white; 
		listStyle.onHover.background =
			listStyle.hover.background = new Texture2D(2, 2);
		listStyle.padding.left =
			listStyle.padding.right =
				listStyle.padding.top =
				listStyle.padding.bottom = 1;




		comboNodeTypesBoxControl = new ComboBox(new Rect(20, 45, 200, 20), nodeTypesBoxList[0], nodeTypesBoxList, "button", "box", listStyle);
	}

	/// <summary>
	/// This builds comboBoxList with the same "Name (Level)" labels and styles the shared listStyle
	/// field with 2 px padding.
	/// </summary>
	private void initList() {
		bigMapNodes = BigMapNodeModel.getAllExcelRows();

		int tmpCnt = 0;
		for(int i=0; i<bigMapNodes.Count; i++) {
			tmpCnt++;
		}
		comboBoxList = new GUIContent[tmpCnt];

		int cnt = 0;
		for(int i=0;i< bigMapNodes.Count; i++) {
				comboBoxList[cnt] = new GUIContent(bigMapNodes[i].Name + " (" + bigMapNodes[i].Level + ")");
				cnt++;
		}


		listStyle.normal.textColor = Color.white; 
		listStyle.onHover.background =
			listStyle.hover.background = new Texture2D(2, 2);
		listStyle.padding.left =
			listStyle.padding.right =
				listStyle.padding.top =
				listStyle.padding.bottom = 2;



		new ComboBox(new Rect(10, 250, 170, 20), comboBoxList[0], comboBoxList, "button", "box", listStyle);
	}


	/// <summary>
	/// This coroutine steps one tile per frame over up to 1521 offsets from the starting tile.
	/// After step i, the next offset is ((i+1) % 19, (i+1) / 19), so step 18 moves to (0, 1), which
	/// starts a new row.
	/// </summary>
	private IEnumerator  createALotOfNodes() {

		Point tile = mouseWorldPos.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
		createExamplePrefab();

		Point updatedTile = tile;
		for(int i =0 ; i < 1521 ; i++) {
			yield return null;
			mouseWorldPos = updatedTile.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);

			if(SingletonMono<BigMap>.Instance.isNodeAt(mouseWorldPos)) {
				continue;
			}
			
			spawnExamplePrefab();
			bmPVXSaveWinDebug.save();
			int x = (i+1) % 19;
			int y = (i+1) / 19;



			updatedTile = tile + new Point(x,y);
		}




		yield return null;
	}

	/// <summary>
	/// Input is read first, then the mouse position and preview are updated, and clicks are handled
	/// last, so a click acts on this frame's cursor position.
	/// </summary>
	private void Update() {

		if(!active) {
			return;
		}


		if(inputEnabled) {
			readMouseInput();
		}

		mouseScreenPos = Input.mousePosition;

		mouseWorldPos = _camera.ScreenToWorldPoint(mouseScreenPos);

		if(examplePrefab != null) {
			moveExamplePrefab(mouseWorldPos);
		}



		if(leftMouseHold) {
			leftMouseHold = false;
			// Input.mousePosition measures y from the bottom, but GUI rects measure it from the
			// top, so y is flipped; for example, on a 1080 px screen, mouse y 1070 becomes 10,
			// which falls inside the 25 px top strip.
			if(testRect.Contains(new Vector2(mouseScreenPos.x, 
				UnityEngine.Screen.height-mouseScreenPos.y))) {
				return;
			}

			if(testRect2.Contains(new Vector2(mouseScreenPos.x, 
				UnityEngine.Screen.height-mouseScreenPos.y))) {
				return;
			}



			spawnExamplePrefab();
		}

		if(rightMouseHold) {
			rightMouseHold = false;
			// This draws a short red diagonal at the cursor as a marker for where the removal was
			// tried.
			DebugUtils.drawLine(mouseWorldPos, mouseWorldPos+new Vector2(1f, 1f),
				Color.red);
			BigMapGraphNode bigMapNodeAt = SingletonMono<BigMap>.Instance.getNodeAt(mouseWorldPos);
			if(bigMapNodeAt != null) {
				// The node is removed before the cell state is read, so the rewritten file no
				// longer contains it.
				SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapNodeAt.getNodeID(), true);
				Point cellTile = bigMapNodeAt.getPos().worldSpaceToGridSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE);
				int cellID = cellTile.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
				Debug.Log("cellID " + cellID + "cellL1 " + cellTile);
				SimpleJSON.JSONNode save = SingletonMono<JSONManager>.Instance.
					getBigMapCellIDState(cellID);

				string fileName = "/level/bigmap/" + "bm_cell_id" + 
					cellID.ToString("00000")+ ".json";

				InputOutputString.saveFile(fileName, save.ToString());

				// The removal payload is a JSON object whose key "a" holds "nodeID,x,y"; it is
				// posted to DEBUG_REMOVE with no callback.
				string[] createParams = new string[] { bigMapNodeAt.getNodeID(),
					bigMapNodeAt.cell.x.ToString(), bigMapNodeAt.cell.y.ToString() }; 
				
				string combineWithDelimeter = string.Join(",", createParams);
				SimpleJSON.JSONNode singleNode = SimpleJSON.JSONNode.Parse("{}").AsObject;
				singleNode.Add("a", combineWithDelimeter);
				string sigleNodeJSON = singleNode.ToString();
				Debug.Log("REMOVE " + sigleNodeJSON);
				Client.GameClient.POST(URL.DEBUG_REMOVE, new Dictionary<string, string>(){{ "Content-Type", "application/json" }}, sigleNodeJSON, null);
			}
		}
	}

	/// <summary>
	/// A fresh node info object is built for each call. The tile uses the fine BIG_MAP_GRID_SPACE
	/// grid, and any node already on that tile is destroyed first, so each tile holds one spawned
	/// node.
	/// </summary>
	private void spawnExamplePrefab() {
		
		createBigMapNodeInfoType();
		Point cellTile = mouseWorldPos.worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
		
		if(SingletonMono<BigMap>.Instance.getGraph().getNode(cellTile) != null) {
			SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(SingletonMono<BigMap>.Instance.getGraph().getNode(cellTile).getNodeID(), true);
			Debug.Log("Node THERE, but has been destroyed!");
		}
		
		bigMapNodeInfo.cell = cellTile;
		// Each spawned node gets a new GUID, so it never reuses the ID of the node it replaced.
		bigMapNodeInfo.ID = System.Guid.NewGuid().ToString();
		bigMapNodeInfo.playerName = string.Empty;



		BigMapGraphNode bigMapNode = SingletonMono<BigMap>.Instance.createAndAddBigMapNode(bigMapNodeInfo);
		BigMapNodeInfo info = bigMapNode.getBigMapNodeInfo();

		// Environment nodes return early, which keeps the preview and the editor active so several
		// can be placed in a row.
		if(info.model.isEnv()) {
			autoSave(bigMapNode);
			return;
		} else if(info.model.isQuestGuy()) {

			bmQuestGuySaveWinDebug.open(bigMapNode);
		} else {
			bmPVXSaveWinDebug.open(bigMapNode);
		}
		
		deleteExamplePrefab();		
		// Clearing active stops Update until something enables the editor again.
		active = false;

		
	}

	/// <summary>
	/// The node's world position is converted to a sector cell index, and the save goes through the
	/// cellID overload.
	/// </summary>
	public void autoSave(BigMapGraphNode graphNode) {

		Point cellTile = graphNode.getPos().worldSpaceToGridSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int cellID = cellTile.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);

		autoSave(cellID);
		
	}
	
	/// <summary>
	/// This writes the current JSON state of one sector cell to bm_cell_idNNNNN.json, with the
	/// index zero-padded to five digits.
	/// </summary>
	public void autoSave(int cellID) {
		
		SimpleJSON.JSONNode save = SingletonMono<JSONManager>.Instance. 
			getBigMapCellIDState(cellID);
		
		string fileName = "/level/bigmap/" + "bm_cell_id" + 
			cellID.ToString("00000")+ ".json";
		
		InputOutputString.saveFile(fileName, save.ToString());
	}

	/// <summary>
	/// The preview must carry a BaseGameEntity component, because GetComponent here is not
	/// null-checked.
	/// </summary>
	private void moveExamplePrefab(Vector2 mouseWorldPos) {
		BaseGameEntity gameEntity = examplePrefab.GetComponent<BaseGameEntity>();
		gameEntity.setPos(mouseWorldPos);
	}

	/// <summary>
	/// createExamplePrefab also destroys any existing preview, so the delete here only matters if
	/// creation fails.
	/// </summary>
	private void onNodeTypeChanged() {
		initList();
		deleteExamplePrefab();
		createExamplePrefab();
	}

	/// <summary>
	/// A left press over a UI element is dropped, so clicking the GUI does not place a node; right
	/// presses are never filtered.
	/// </summary>
	private void readMouseInput() {
			
		if(Input.GetMouseButtonDown(0)) {

			if(EventSystem.current != null) {
				// set the selected GameObject to be the same as the currently selected GameObject when I select anything
				EventSystem.current.SetSelectedGameObject(gameObject);
				if(EventSystem.current.IsPointerOverGameObject())
				{
					Debug.Log("left-click over a GUI element!");
					return;
				}
			}

			leftMouseHold = true;

		}

		if(Input.GetMouseButtonDown(1)) {

			rightMouseHold = true;
		}
			
		if(Input.GetMouseButtonUp(0)) {

			leftMouseHold = false;
		}
		
		if(Input.GetMouseButtonUp(1)) {

			rightMouseHold = false;
		}
	}
		
	/// <summary>
	/// Only the GameObject of the created graph node is kept, and it serves as the preview.
	/// </summary>
	private void createExamplePrefab() {

		if(examplePrefab != null) {
			DestroyImmediate(examplePrefab);
		}
		createBigMapNodeInfoType();
		BigMapGraphNode bigMapNode = SingletonMono<BigMap>.Instance.createBigMapGraphNode(bigMapNodeInfo);
		examplePrefab  = bigMapNode.gameObject;
	}

	private void deleteExamplePrefab() {
		if(examplePrefab != null) {
			DestroyImmediate(examplePrefab);
		}
	}

	/// <summary>
	/// This always returns true.
	/// </summary>
	private bool setMeOnly() {


		return true;
	}




	public void setInputEnabled(bool input) {
		inputEnabled = input;
	}

	/// <summary>
	/// The model is chosen by the current combo index, and the name, area and shield time start
	/// empty or zero.
	/// </summary>
	private void createBigMapNodeInfoType() {
		bigMapNodeInfo = new BigMapNodeInfo();

		BigMapNodeModel bigMapNodeType = BigMapNodeModel.getAllExcelRows()[nodeTypesModelIndx];

		bigMapNodeInfo.playerName=  string.Empty;
		bigMapNodeInfo.model = bigMapNodeType;
		bigMapNodeInfo.area =  string.Empty;
		bigMapNodeInfo.shieldCompleteTime = 0;

	}




}
