/*
 * A debug editor window that creates a big map player node from an NPC battle map template.
 * Opening it reads the node's level (editable for PVP nodes, fixed for the rest), lists the NPC
 * models as selectable maps and rebuilds the node. Each GUI pass redraws the fields and rebuilds
 * the node whenever the name, area or level text changes. Saving fills the chosen template's game
 * state with the node's data and posts a summary to the debug-create endpoint. The response
 * handler then stores the game state under the server id plus a GUID, re-keys the node and writes
 * its big map cell file.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;
using Warlanders.Networking;

public class BMPVXSaveWinDebug : BMNodeSaveWinDebug
{

    /// <summary>
    /// The save button refuses this placeholder level.
    /// </summary>
    private const string levelMapExample = "-1";

    /// <summary>
    /// npcModels and mapNames are parallel, so mapIndx indexes both.
    /// </summary>
    private IList<NPCModel> npcModels;
    private string[] mapNames;
    private int mapIndx = 0;

    private string[] imgNames;
    private int imgIndx = 0;

    private Vector2 mapScrollPos;
    private Vector2 imgpScrollPos;

    /// <summary>
    /// True for non-PVP nodes, whose level is shown read-only as defaultLevel.
    /// </summary>
    private bool blockLevel = false;

    private string defaultLevel;

    private void Awake()
    {
        GameObject.Destroy(this.gameObject);
    }

    public string levelXPStr = "1";
    public string thLevelStr = "-1";

    private bool editLvl;

    /// <summary>
    /// PVP nodes keep the model level in thLevelStr and leave levelXPStr editable; other nodes copy
    /// the level into levelXPStr and defaultLevel, and defaultLevel falls back to "0" when it is
    /// not an integer.
    /// </summary>
    public override void open(BigMapGraphNode bigMapGraphNode)
    {
        base.open(bigMapGraphNode);
        editLvl = bigMapGraphNode.getBigMapNodeInfo().model.isPVP();
        if (editLvl)
        {
            this.blockLevel = false;
            thLevelStr = bigMapGraphNode.getBigMapNodeInfo().model.Level.ToString();
        }
        else
        {
            levelXPStr = bigMapGraphNode.getBigMapNodeInfo().model.Level.ToString();
            this.blockLevel = true;
            defaultLevel = bigMapGraphNode.getBigMapNodeInfo().model.Level.ToString();
            int x = 0;
            bool isNum = int.TryParse(defaultLevel, out x);
            if (!isNum)
                defaultLevel = "0";
        }

        // The maps must be loaded before the GUI draws the selection grid, and onNameChanged
        // rebuilds the node with the current name and level.
        loadMaps();
        onNameChanged();
    }

    /// <summary>
    /// Hides the window and removes the node it was editing from the graph.
    /// </summary>
    private void close()
    {
        this.gameObject.SetActive(false);
        var node = this.bigMapGraphNode;
        var info = node.getBigMapNodeInfo();
        SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(info.ID, true);
    }

    GUIContent isMainPBLabel = new GUIContent(" MainPlayerBase ", "Is Main Player Base");
    private bool isMainPB;
    private SimpleJSON.JSONNode gameStateNode;

    /// <summary>
    /// Disables the node creator's input on every frame while this window is active.
    /// </summary>
    private void Update()
    {
        nodeCreator.setInputEnabled(false);
    }

    /// <summary>
    /// Immediate-mode GUI drawn on each window pass; each text field compares its value before and
    /// after drawing, so the change handlers fire only on edits.
    /// </summary>
    protected override void saveWindowHandler(int windowID)
    {
        if (this.bigMapGraphNode == null)
            return;

        BigMapNodeInfo node = this.bigMapGraphNode.getBigMapNodeInfo();

        GUILayout.BeginHorizontal();
        isMainPB = GUILayout.Toggle(isMainPB, isMainPBLabel, GUILayout.ExpandWidth(false));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Player name:");
        var prevPlayerName = playerName;
        playerName = GUILayout.TextField(playerName);
        if (!prevPlayerName.Equals(playerName))
        {
            onNameChanged();
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Node type: ");
        GUILayout.Label(node.model.Name);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();

        if (this.blockLevel)
        {
            GUILayout.Label("Level XP: " + defaultLevel);
        }
        else
        {
            GUILayout.Label("THLvl: " + thLevelStr);
            GUILayout.Label("Level XP:");
            var preLvl = levelXPStr;
            levelXPStr = GUILayout.TextField(levelXPStr);
            // Empty text is skipped because recreateNode parses levelXPStr as an int.
            if (preLvl != levelXPStr && !string.IsNullOrEmpty(levelXPStr))
            {
                onLvlChanged();
            }
        }

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Area:");
        var prevArea = area;
        area = GUILayout.TextField(area);
        if (!prevArea.Equals(area))
        {
            onAreaChanged();
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
			var imgHeight = 30;

			GUILayout.Label("BattleMap Sel.:");

			if (mapNames != null && mapNames.Length > 0)
				GUILayout.Label(mapNames[mapIndx]);

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
			GUILayout.Label("Battle Maps:");
		GUILayout.EndHorizontal();

		imgHeight = 160;

        GUILayout.BeginVertical("box");
		GUILayout.BeginHorizontal();
		// Each map name takes a 25-pixel row, so the content height is mapNames.Length * 25; e.g.
		// 10 maps give 250 pixels inside a 200-pixel view, so the list scrolls.
		mapScrollPos = GUI.BeginScrollView(new Rect(10, imgHeight, saveWindowRect.width - 30, 200),
			mapScrollPos, new Rect(10, 0, saveWindowRect.width - 30, mapNames.Length * 25));
		mapIndx = GUI.SelectionGrid(new Rect(0, 0, saveWindowRect.width, mapNames.Length * 25), mapIndx, mapNames, 1);
		GUI.EndScrollView();
		GUILayout.EndHorizontal();
        GUILayout.EndVertical();


		GUILayout.BeginVertical();
		GUILayout.Space(150);
		GUILayout.EndVertical();

		GUILayout.BeginVertical();
		GUILayout.Label("Node Imgs:");
		GUILayout.EndVertical();

			imgHeight += 185;


		GUILayout.BeginHorizontal();
        // If any field still holds its placeholder, the save stops with a log message and the
        // window stays open.
        if (GUILayout.Button(SAVE_NODE))
        {
            if (playerName.Equals(EXAMPLE))
            {
                Debug.Log("Enter a Name for the player!");
                return;
            }

            if (levelXPStr.Equals(levelMapExample))
            {
                Debug.Log("Enter a Level for the player!");
                return;
            }

            if (area.Equals(EXAMPLE))
            {
                Debug.Log("Enter the area");
                return;
            }

            // After a save, debug mode is switched off and the window is hidden.
            save();
            BigMapNodeCreator.debugOn = false;
            this.gameObject.SetActive(false);
        }
        if (GUILayout.Button("Close"))
        {
            close();
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Builds gameStateNode before the POST because onPlayerCreated, which runs when the server
    /// answers, stores that same object.
    /// </summary>
    public override void save()
    {
        BigMapNodeInfo bi = this.bigMapGraphNode.getBigMapNodeInfo();

        bi.playerName = playerName;

        int level = int.Parse(levelXPStr);
        // A PVE node entered with level 0 is saved as level 1.
        if (bi.model.isPVE() && level == 0)
        {
            //non main npc's should be level one
            level = 1;
        }
        SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bi.ID, true);
        // The node is re-added with its ID prefixed by the selected model's name without spaces
        // and two underscores, e.g. model "Dark Fort" and ID "12" give "DarkFort__12".
        bi.ID = this.npcModels[this.mapIndx].Name.Replace(" ",string.Empty) + "__" + bi.ID;
        //overwritten just before saving into server
        SingletonMono<BigMap>.Instance.createAndAddBigMapNode(bi);

        // The selected NPC model's level file is the template; its pi object receives the ID,
        // name, level, TID, map cell and area.
        string fileContent = InputOutputString.readFile(this.npcModels[mapIndx].LevelFile);

        gameStateNode = JSONNode.Parse(fileContent).AsObject;

        gameStateNode["pi"]["pid"] = bi.ID;
        gameStateNode["pi"]["pn"] = bi.playerName;
        gameStateNode["pi"]["l"] = level.ToString();
        gameStateNode["pi"]["t"] = bi.model.TID.ToStringAsInt();
        gameStateNode["pi"]["m"]["x"] = bi.cell.x.ToString();
        gameStateNode["pi"]["m"]["y"] = bi.cell.y.ToString();
        gameStateNode["pi"]["ai"] = bi.area;

        // The body is a JSON object with one key, a, whose value joins with commas the model name
        // plus .json, the player name, the TID as an integer, the level, cell x, cell y and the
        // area.
        string dataToSend = "{" +'"'+ "a" +'"'+ ":" +'"'+ npcModels[mapIndx].Name + ".json," +bi.playerName +
            "," + bi.model.TID.ToStringAsInt() + "," +
            level +
             ","+bi.cell.x.ToString() + "," + bi.cell.y.ToString() + ","+ bi.area.ToString() +'"'+"}";


            Debug.Log("XXX " + bi.cell.x + "YYY  " + bi.cell.y);

        Client.GameClient.POST(URL.DEBUG_CREATE, new Dictionary<string, string>
        {
            {"Content-Type", "application/json" }
        }, dataToSend, onPlayerCreated);
    }

    /// <summary>
    /// The new player ID is the response's id followed by a fresh GUID, and it replaces the ID in
    /// both the stored game state and the node.
    /// </summary>
    private void onPlayerCreated(System.Net.HttpStatusCode httpStatus, string responseData, string contentyType)
    {
        Debug.Log("responseData " + responseData);
        var json = JSONNode.Parse(responseData).AsObject;

        var respID = json["id"].Value;
        var playerID = respID + System.Guid.NewGuid().ToString();
        var gameStatePath = "level/gamestates/" + playerID + ".json";

        gameStateNode["pi"]["pid"] = playerID;

        InputOutputString.saveFile(gameStatePath, gameStateNode.ToString());

        // For the main player base, the StartGameState entry in config.txt is replaced with the
        // new ID.
        if (isMainPB)
        {
            IniParser p = new IniParser("config.txt");
            p.Remove("StartGameState");
            p.Set("StartGameState", playerID, "init with gamestate");
            p.saveWithWWW("config.txt");
        }

        var oldNode = bigMapGraphNode.getBigMapNodeInfo();

        SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapGraphNode.getBigMapNodeInfo().ID, true);
        oldNode.ID = playerID;

        bigMapGraphNode = SingletonMono<BigMap>.Instance.createAndAddBigMapNode(oldNode);

        // The node's world position is turned into a big map sector cell and then an index; the
        // file name pads that index to five digits, e.g. index 42 writes bm_cell_id00042.json.
        var gp = bigMapGraphNode.getPos().worldSpaceToGridSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE);
        int indx = gp.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
        var cellToSave = SingletonMono<JSONManager>.Instance.getBigMapCellIDState(indx);

        string path = "/level/bigmap/" + "bm_cell_id" + indx.ToString("00000") + ".json";
        InputOutputString.saveFile(path, cellToSave.ToString());
    }

    private void loadMaps()
    {
        npcModels = BaseModel<NPCModel>.getAllExcelRows();
        mapNames = new string[npcModels.Count];
        for (int i = 0; i < npcModels.Count; i++)
        {
            mapNames[i] = npcModels[i].Name;
        }
    }

    private void onLvlChanged()
    {
        recreateNode();
    }

    private void onNameChanged()
    {
        bigMapGraphNode.getBigMapNodeInfo().playerName = playerName;
        recreateNode();
    }

    private void onAreaChanged()
    {
        bigMapGraphNode.getBigMapNodeInfo().area = area;
        recreateNode();
    }

    private void onNodeImgSelectedChanged()
    {
        recreateNode();
    }

    /// <summary>
    /// Removes the graph node and re-creates it from the same info so name and area edits show;
    /// levelXPStr must parse as an int here or int.Parse throws.
    /// </summary>
    private void recreateNode()
    {
        //destroy old node     
        BigMapNodeInfo nodeInfo = bigMapGraphNode.getBigMapNodeInfo();
        SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(nodeInfo.ID, true);
        bigMapGraphNode = SingletonMono<BigMap>.Instance.createAndAddBigMapNode(nodeInfo);

        //set name and level from controls in gui
        bigMapGraphNode.setLevel(int.Parse(levelXPStr));
        bigMapGraphNode.setName(playerName);
    }
}
