using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Keeps the big-map nodes placed with the debug windows in a local file, in the shape the server
/// sends nodes ("_id", "t", "l", "m":{"x","y"}, "n", "a").
/// </summary>
public static class SaveLoadBigMapGraphNodeHelper
{
	private const string NODES_FILE = "/BigMap/bigmap_nodes.json";

	/// <summary>
	/// Adds the node to the file, replacing a saved node with the same id.
	/// </summary>
	public static void addGraphNode(int id, int x, int y, BigMapNodeInfo nodeInfo)
	{
		string path = Path.Combine(Application.streamingAssetsPath, NODES_FILE.TrimStart('/'));
		JSONArray nodes = File.Exists(path) ? JSON.Parse(InputOutputString.readFile(path)).AsArray : new JSONArray();

		JSONClass node = new JSONClass();
		node["_id"] = id.ToString();
		node["t"] = nodeInfo.model.TID.ToStringAsInt();
		node["l"] = nodeInfo.model.Level.ToString();
		node["m"]["x"] = x.ToString();
		node["m"]["y"] = y.ToString();
		node["n"] = nodeInfo.playerName;
		node["a"] = nodeInfo.area;

		JSONArray kept = new JSONArray();
		foreach (JSONNode saved in nodes)
		{
			if (saved["_id"].Value != node["_id"].Value)
				kept.Add(saved);
		}
		kept.Add(node);
		InputOutputString.saveFile(NODES_FILE, kept.ToString());
	}
}
