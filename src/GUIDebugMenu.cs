using UnityEngine;

/// <summary>
/// Debug switches drawn over the game.
/// </summary>
public class GUIDebugMenu : MonoBehaviour
{
	/// <summary>
	/// When on, the local command source plays NPC bases from the maps saved on this device
	/// (NPCModel.LevelFile) instead of the shipped level files.
	/// </summary>
	public static bool debugTesting;

	private void OnGUI()
	{
		debugTesting = GUILayout.Toggle(debugTesting, "Test saved maps");
	}
}
