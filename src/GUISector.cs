/*
 * Tile component that the map generator spawns for each sector; its init and updateData bodies are
 * empty.
 */
using UnityEngine;

public class GUISector : MonoBehaviour
{
    private GUIGlobalMapGenerator _mapGenerator;

    public void init(GUIGlobalMapGenerator mapGenerator)
    {
        
	}

    public void updateData()
    {
    }
}
