using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NPCModel : BaseModel<NPCModel>
{
    private static readonly string BIG_MAP_NAME = "bigmap";
    private static readonly string MAIN_PLAYER_NAME = "main_player";
    private static readonly string BIGM_MAP_TILES_NAME = "bigmaptiles";

    private static readonly string EMPTY_BASE_NAME = "empty";
    private static readonly string STARTING_TUTORIAL = "starting_tutorial";

	public string	Name;
	public string	TID;
	public string	LevelFile;
	public string	BaseLevelFile;
	public string	Loot;
	public int      ExpLevel;

    public NPCModel()
    {
    }

    public static NPCModel getBigMap()
    {
        return FindByName(BIG_MAP_NAME, 1);
    }

    public static string getBigMapLevelFile()
    {
        return getBigMap().LevelFile;
    }

    public static NPCModel getMainPlayerBase()
    {
        return FindByName(MAIN_PLAYER_NAME, 1);
    }

    public static string getMainPlayerLevelFile()
    {
        return getMainPlayerBase().LevelFile;
    }

    public static NPCModel getBigMapTiles()
    {
        return FindByName(BIGM_MAP_TILES_NAME, 1);
    }

    public static string getBigMapTilesLevelFile()
    {
        return getBigMapTiles().LevelFile;
    }


    public static NPCModel getEmptyBase()
    {
        return FindByName(EMPTY_BASE_NAME, 1);
    }

    public static string getEmptyBaseFile()
    {
        return getEmptyBase().LevelFile;
    }

    public static NPCModel getStartingTutorial()
    {
        return FindByName(STARTING_TUTORIAL, 1);
    }

    public static string getStartingTutorialFile()
    {
        return getStartingTutorial().LevelFile;
    }

    /// <summary>
    /// Diz se o mapa NAO eh um mapa de player PvE. Cuidado!!
    /// Mapas que tem inimigos hardcoded sao considerados pvp -> ver PvPMapProcessor
    /// Para sinalizar claramente que eh um mapa NAO PVE.
    /// </summary>
    /// <returns><c>true</c> se eh um mapa PvP, <c>false</c> otherwise</returns>
    /// <param name="mapName">Nome do mapa para consultar.</param>
    public static bool isEmptyMapBase(string mapName)
    {
        return EMPTY_BASE_NAME.Equals(mapName);
    }

    public static void loadMapsFromRecentFolderDEBUG()
    {
        if (cacheSeqLevels == null)
        {
            cacheSeqLevels = new Dictionary<string, Dictionary<object, NPCModel[]>>(10);
			cacheSeqLevels.Add("Name", new Dictionary<object, NPCModel[]>(5));
		}

        string[] searchInPaths = null;
#if UNITY_EDITOR || UNITY_STANDALONE
        searchInPaths = new string[] { "Assets/StreamingAssets/_maps/recently_saved/" };
#elif UNITY_IPHONE || UNITY_IOS || UNITY_ANDROID
        searchInPaths = new string[] { System.IO.Path.Combine(ProtoPaths.BASE_FOLDER, "_maps/recently_saved") };
#endif
        try
        {
            IList<NPCModel> list = SaveLoadBattleMapsHelper.readBattleMaps(searchInPaths);
            rowsDoc = new NPCModel[list.Count];
            for (int i=0; i<list.Count; i++)
            {
                NPCModel[] entry = new NPCModel[1];
                entry[0] = list[i];
                if (!cacheSeqLevels["Name"].ContainsKey(list[i].Name))
                    cacheSeqLevels["Name"].Add(list[i].Name, entry);
                rowsDoc[i] = list[i];
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error loading debug maps: " + e);
        }
    }
}
