using UnityEngine;

/// <summary>
/// The panel over the player's own village on the world map; hidden by moving it off view, so
/// GameObject.Find still finds it.
/// </summary>
public class PVEBigMapMyVillageNodeSelectedGUI : MonoBehaviour
{
	public void hide()
	{
		transform.setPosition(new Vector2(-10f, -10f));
	}
}
