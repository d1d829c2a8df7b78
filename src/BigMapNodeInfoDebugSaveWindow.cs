/*
 * A debug window for editing and saving one big-map graph node. open stores the node, looks up the
 * scene's node creator, pushes the current name onto the node and shows the window. While the
 * window is active, Update turns off the creator's input every frame. The window callback renames
 * the node live, shows its type and takes a level as text. Save checks the fields, stores name,
 * level model and cell, then hides the window and clears the creator's debug flag; Close removes
 * the node from the graph instead.
 */
using System;
using UnityEngine;

public class BigMapNodeInfoDebugSaveWindow : MonoBehaviour
{
	private const string savePVEMap = "Save Node";
	
	/// <summary>
	/// Placeholder values that the public fields start with; Save refuses to run while either field
	/// still equals its placeholder.
	/// </summary>
	private const string nameMapExample  = "example";
	private const string levelMapExample = "-1";

	private BigMapNodeCreator nodeCreator;
	private BigMapGraphNode bigMapGraphNode;

	public string nodeName = "example";

	public string levelStr = "-1";

	private Vector2 mainScrollPosition;

	private int mapIndx;
	
	private void Awake()
	{	
		Destroy(gameObject);
	}
	
	public void open(BigMapGraphNode bigMapGraphNode)
	{
		this.bigMapGraphNode = bigMapGraphNode;
		// GameObject.Find returns null when no object has this name, so GetComponent would then
		// throw.
		nodeCreator = GameObject.Find("BigMapNodeCreatorDebug").GetComponent<BigMapNodeCreator>();
		loadPVEMaps();
		// Copies the name already in the field onto the node, so the node is labelled before any
		// typing.
		onMapSelectedChanged();
		gameObject.SetActive(true);
	}
	
	private void close()
	{
		gameObject.SetActive(false);
	}

	void Update()
	{
		// Runs each frame while active, so the creator cannot take input as long as the window is
		// open.
		nodeCreator.setInputEnabled(false);
	}
	
    void saveWindowHandler(int windowID)
	{
		if(bigMapGraphNode == null)
		{
			return;
		}
		
		BigMapNodeInfo nodeInfo = bigMapGraphNode.getBigMapNodeInfo();
		
		// Name
		GUILayout.BeginHorizontal();
		GUILayout.Label("Node name:");
		var prevName = nodeName;
		nodeName = GUILayout.TextField(nodeName);
		// The node is renamed only when the text actually changed, not on every GUI pass.
		if(!prevName.Equals(nodeName))
		{
			bigMapGraphNode.setName(nodeName);
		}
		GUILayout.EndHorizontal();
		
		// Node type
		GUILayout.BeginHorizontal();
		GUILayout.Label("Node type: ");
		GUILayout.Label(nodeInfo.model.TID.ToString());
		GUILayout.EndHorizontal();
		
		// Level (PVE)
		GUILayout.BeginHorizontal();
		GUILayout.Label("Level:");
		levelStr = GUILayout.TextField(levelStr);
		GUILayout.EndHorizontal();
		
		// Select scene.
		GUILayout.BeginHorizontal();
		GUILayout.Label("BattleMap Sel.:");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Battle Maps:");
		GUILayout.EndHorizontal();
		GUILayout.BeginVertical("box");

		GUILayout.BeginHorizontal();
		mainScrollPosition = GUILayout.BeginScrollView(mainScrollPosition);
		GUILayout.EndScrollView();
    	GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		GUILayout.Space(200);
		GUILayout.EndVertical();

		// Buttons
		GUILayout.BeginHorizontal();
		if(GUILayout.Button(savePVEMap))
		{
			if( nodeName.Equals(nameMapExample) )
			{
				Debug.Log("Enter a Name for the map!");
				return;
			}
			
			if( levelStr.Equals(levelMapExample) )
			{
				Debug.Log("Enter a Level for the map!");
				return;
			}

			save();
			BigMapNodeCreator.debugOn = false;
			gameObject.SetActive(false);
		}

		if(GUILayout.Button("Close"))
		{
			SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(bigMapGraphNode.getNodeID(), true);

			gameObject.SetActive(false);
			BigMapNodeCreator.debugOn = false;
		}
		GUILayout.EndHorizontal();	
	}

	private void save()
	{
		BigMapNodeInfo nodeInfo = bigMapGraphNode.getBigMapNodeInfo();

		nodeInfo.playerName = nodeName;
		
		// Non-numeric or out-of-range level text makes int.Parse throw, as does a level that the
		// node type has no model for, and then nothing is saved.
		int level = int.Parse(levelStr);
		// For a PVE model, level text "0" becomes level 1; other node types keep 0.
		if(nodeInfo.model.isPVE() && level == 0) level = 1;
		nodeInfo.model = BaseModel<BigMapNodeModel>.getByTID(nodeInfo.model.TID, level) ?? throw new ArgumentOutOfRangeException("levelStr");

		// The node is stored under its ID with its cell's x and y and the updated info.
		SaveLoadBigMapGraphNodeHelper.addGraphNode(bigMapGraphNode.getID(), bigMapGraphNode.getCell().x, bigMapGraphNode.getCell().y, nodeInfo);
		Debug.Log("Node Saved! Press stop/play when finish creating nodes");
	}

	private void loadPVEMaps()
	{
	}

	private void onMapSelectedChanged()
	{
		bigMapGraphNode.setName(nodeName);
	}
}
