/*
 * An IMGUI debug window for a quest-giver node that was just placed on the big map. It lets the
 * user rename the node and shows the node's model name. On save, it writes the JSON state of the
 * sector cell that holds the node to a per-cell file, clears the creator's static debug flag and
 * hides its own GameObject. The node, the name buffer and the button constants are inherited
 * fields that open fills in.
 */
using UnityEngine;
using static Warlanders.Networking.Client;
using Warlanders.Networking;

public class BMQuestGuySaveWinDebug : BMNodeSaveWinDebug {

	public BMQuestGuySaveWinDebug() {

	}


	protected override void saveWindowHandler(int windowID) {

		// Nothing is drawn until open has set a node, so the window is empty before that.
		if(bigMapGraphNode == null) {
			return;
		}

		BigMapNodeInfo bigMapNodeInfo = bigMapGraphNode.getBigMapNodeInfo();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Node name:");

		string old = playerName;
		playerName = GUILayout.TextField(playerName);


		// setName runs only on frames where the text field actually changed, not on every repaint.
		if(!old.Equals(playerName)) {
			bigMapGraphNode.setName(playerName);
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Node type: ");
		GUILayout.Label(bigMapNodeInfo.model.Name);
		GUILayout.EndHorizontal();


		GUILayout.BeginVertical();
		GUILayout.Space(200);
		GUILayout.EndVertical();

		GUILayout.BeginHorizontal();
		if(GUILayout.Button(SAVE_NODE)) {

			// Saving is refused while the name still equals EXAMPLE; the window stays open so the
			// user can type a name.
			if(playerName.Equals(EXAMPLE)) {
				Debug.Log("Enter a Name for the Node!");
				return;
			}


			save();
			BigMapNodeCreator.debugOn=false;
			gameObject.SetActive(false);

		}

		// Close window
		if(GUILayout.Button("Close")) {
			close();
		}

		GUILayout.EndHorizontal();


	}

	public override void open(BigMapGraphNode bigMapGraphNode) {
		base.open(bigMapGraphNode);
	}

	public override void save() {
		// The node position is mapped to the coarse sector grid and then to a flat cell index, so
		// the file holds the whole cell; for example, cell 42 gives bm_cell_id00042.json.
		Point cellTile = bigMapGraphNode.getPos().worldSpaceToGridSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int cellID = cellTile.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);

		SimpleJSON.JSONNode save = SingletonMono<JSONManager>.Instance.
			getBigMapCellIDState(cellID);

		string fileName = "/level/bigmap/" + "bm_cell_id" + 
			cellID.ToString("00000")+ ".json";

		InputOutputString.saveFile(fileName, save.ToString());
	}



}
