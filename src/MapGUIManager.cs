/*
 * Map screen actions; only returnToHome does anything, loading the main player's game state
 * through SceneManager.
 */
using UnityEngine;

public class MapGUIManager : SingletonMono<MapGUIManager> {
	

	public void returnToHome()
	{
		SingletonMono<SceneManager>.Instance.loadMainPlayerGameState();
	}

	public void returnToOccupyHome()
	{
	}

	public void returnToScoutVillage()
	{
	}
}
