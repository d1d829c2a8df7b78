using UnityEngine;

/// <summary>
/// The game's sprite cache, with shortcuts for the GUI, big map and building atlases.
/// </summary>
public class GarnoVikSpriteCache : SpriteCache<GarnoVikSpriteCache>
{
	public const string GUI_PATH = "textures/gui";
	public const string BIG_MAP_PATH = "textures/bigmap";
	public const string BUILDINGS_PATH = "textures/buildings";

	public Sprite getGUISprite(string name)
	{
		return spriteFrameByName(name, GUI_PATH);
	}

	public Sprite getBigMapSprite(string name)
	{
		return spriteFrameByName(name, BIG_MAP_PATH);
	}

	public Sprite getBuildingSprite(string name)
	{
		return spriteFrameByName(name, BUILDINGS_PATH);
	}
}
