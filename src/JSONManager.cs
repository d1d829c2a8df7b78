using SimpleJSON;
using UnityEngine;

/// <summary>
/// Loads game states into the battle map (through GameStateVP400) and tells the scene which parts
/// are loaded: environment, buildings, the support and defense armies, then the whole map.
/// </summary>
public class JSONManager : SingletonMono<JSONManager>
{
	public delegate void Loading();

	public event Loading OnMapWasLoaded;
	public event Loading OnBuildingsWereLoaded;
	public event Loading OnDefUnitsWereLoaded;
	public event Loading OnSupportUnitsWereLoaded;
	public event Loading OnHeroEquipmentWereLoaded;

	private GameStateVP400 gameState;
	private float partStartTime;

	public override void Awake()
	{
		base.Awake();
		gameState = new GameStateVP400(this);
	}

	public void loadPlayerGameState(JSONNode state)
	{
		gameState.loadPlayerGameState(state);
		raise(OnMapWasLoaded);
	}

	/// <summary>
	/// Puts count nodes of a big-map sector state, from fromIndx on, on the big map.
	/// </summary>
	public void loadBigMapNodesState(JSONNode cellIDState, int fromIndx, int count, BigMap bigMap)
	{
		gameState.loadBigMapNodesState(cellIDState, fromIndx, count, bigMap);
	}

	public JSONNode getBigMapCellIDState(int cellID)
	{
		return gameState.getBigMapCellIDState(cellID);
	}

	public void onEnvStartLoading() { startPart(); }
	public void onEnvWereLoaded() { endPart("environment", null); }
	public void onBuildingsStartLoading() { startPart(); }
	public void onBuildingsWereLoaded() { endPart("buildings", OnBuildingsWereLoaded); }
	public void onSupportUnitsStartLoading() { startPart(); }
	public void onSupportUnitsWereLoaded() { endPart("support units", OnSupportUnitsWereLoaded); }
	public void onDefUnitsStartLoading() { startPart(); }
	public void onDefUnitsWereLoaded() { endPart("defense units", OnDefUnitsWereLoaded); }
	public void onReplaysWereLoaded() { Debug.Log("JSONManager: replays loaded"); }

	private void startPart()
	{
		partStartTime = Time.realtimeSinceStartup;
	}

	private void endPart(string part, Loading listeners)
	{
		Debug.Log("JSONManager: " + part + " loaded in " + (Time.realtimeSinceStartup - partStartTime) + "s");
		raise(listeners);
	}

	private static void raise(Loading listeners)
	{
		if (listeners != null)
			listeners();
	}
}
