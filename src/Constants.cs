/*
 * Holds the game's fixed numbers: tile geometry for the battle map and big map, grid sizes,
 * placement limits, connection timings and app metadata. Most sizes are derived from one another,
 * and the four GridSpace fields near the end combine them into the grids the maps are built on.
 * Static fields that are not const are initialized in declaration order, so any static value that
 * a later initializer reads must stay declared above it.
 */
using System.Runtime.CompilerServices;

public static class Constants
{
	//GAME CONSTANTS
	public const int FRAME_RATE = 60;

	//BATTLE MAP CONSTANTS
	public const int SMALL_TILE_PER_BIG_TILE = 4;
	public const float BATTLE_MAP_TILE_SIZE_X = 0.275f;
	public const float BATTLE_MAP_TILE_SIZE_Y = 0.16375f;
	/// <summary>
	/// The half tile sizes are exactly half of the full sizes above: 0.275 / 2 = 0.1375 and 0.16375
	/// / 2 = 0.081875.
	/// </summary>
	public const float HALF_TILE_SIZE_X = 0.1375f;
	public const float HALF_TILE_SIZE_Y = 0.081875f;
	/// <summary>
	/// The diagonal is sqrt(0.275² + 0.16375²) = sqrt(0.1024391) ≈ 0.32006.
	/// </summary>
	public const float TILE_SIZE_DIAGONAL = 0.32006f;
	/// <summary>
	/// Built from the half sizes: 0.1375² + 0.081875² = 0.025609765..., so this is half of
	/// TILE_SIZE_DIAGONAL.
	/// </summary>
	public static float HYPOTENUSE_TILE_SIZE = UnityEngine.Mathf.Sqrt(0.025609765f); //equals to 0.16003f
	public const int BATTLE_MAP_TILES_PER_ROW = 180;
	public const int BATTLE_MAP_TILES_PER_COL = 160;
	public static LimitSpace TREE_LIMIT_SPACE = new LimitSpace(0, 20, 160, 180);
	/// <summary>
	/// Each bound of the building space lies 8 tiles inside the matching bound of the tree space
	/// (0→8, 20→28, 160→152, 180→172).
	/// </summary>
	public static LimitSpace BUILDING_LIMIT_SPACE = new LimitSpace(8, 28, 152, 172);
	public const int LIMIT_LEFT_BUILDING_PER_ROW = 28;
	public const int LIMIT_RIGHT_BUILDING_PER_ROW = 8;
	public const int LIMIT_LEFT_BUILDING_PER_COL = 8;
	public const int LIMIT_RIGHT_BUILDING_PER_COL = 8;
	public const int LIMIT_LEFT_SPAWN_UNIT_PER_ROW = 19;
	public const float BATTLE_MAP_LEFT_POINT_X = 0f;
	public const float BATTLE_MAP_LEFT_POINT_Y = 16.94f;
	/// <summary>
	/// The lower-left X is minus one half tile width.
	/// </summary>
	public const float BATTLE_MAP_LOWER_LEFT_X = -0.1375f;
	/// <summary>
	/// The lower-left Y is the left point Y minus half the column height: 16.94 − 160 × 0.16375 / 2
	/// = 16.94 − 13.1 = 3.84.
	/// </summary>
	public const float BATTLE_MAP_LOWER_LEFT_Y = 3.840001f;
	public const int TILE_SPAWN_PROTECTION = 1; //to decrease the range of cell where you can spawn to avoid problems in the border of the battlemap

	//HIERARCHY MAP CONSTANTS
	public const float BATTLE_MAP_HRCHY_TILE_SIZE_X = 1.1f;
	/// <summary>
	/// A hierarchy tile spans SMALL_TILE_PER_BIG_TILE (4) battle tiles: 4 × 0.275 = 1.1, 4 ×
	/// 0.16375 = 0.655, and the diagonal is 4 × 0.32006 = 1.28024.
	/// </summary>
	public const float BATTLE_MAP_HRCHY_TILE_SIZE_Y = 0.655f;
	public const float BATTLE_MAP_HRCHY_SIZE_DIAGONAL = 1.28024f;
	/// <summary>
	/// For the same reason, the hierarchy grid has a quarter of the battle tiles per side: 180 / 4
	/// = 45 and 160 / 4 = 40.
	/// </summary>
	public const int BATTLE_MAP_HRCHY_TILES_PER_ROW = 45;
	public const int BATTLE_MAP_HRCHY_TILES_PER_COL = 40;
	public const float BATTLE_MAP_LEFT_HRCHY_POINT_X = 0.41250002f;
	public const float BATTLE_MAP_LEFT_HRCHY_POINT_Y = 16.94f;

	//BIG MAP CONSTANTS
	public const int BIG_MAP_TILES_PER_ROW = 1369;
	/// <summary>
	/// 1369 = 37 × 37, which matches 37 sector tiles per side, each 37 big-map tiles wide.
	/// </summary>
	public const int BIG_MAP_TILES_PER_COL = 1369;
	public static int BIG_MAP_FILE_TILES_PER_ROW = -1;
	/// <summary>
	/// These fields are static rather than const and start at -1, so they can be assigned at run
	/// time.
	/// </summary>
	public static int BIG_MAP_FILE_TILES_PER_COL = -1;
	public const int BIG_MAP_EXTRA_TILES_PER_HOR_SIDE = 74;
	public const int BIG_MAP_EXTRA_TILES_PER_VER_SIDE = 74;
	public static float BIG_MAP_MAX_ZOOM_OUT = 7f;
	/// <summary>
	/// The limit space trims BIG_MAP_EXTRA_TILES (74, twice 37) from each side: 1369 − 74 = 1295.
	/// </summary>
	public static LimitSpace BIG_MAP_LIMIT_SPACE = new LimitSpace(74, 74, 1295, 1295);
	public const float BIG_MAP_LEFT_POINT_X = 439.98004f;
	public const float BIG_MAP_LEFT_POINT_Y = 895.97156f;
	public const float BIG_MAP_TILE_SIZE_X = 2.1999002f;
	public const float BIG_MAP_TILE_SIZE_Y = 1.3098999f;
	/// <summary>
	/// A sector tile spans 37 big-map tiles: 37 × 2.1999002 ≈ 81.3963 and 37 × 1.3098999 ≈ 48.4663.
	/// </summary>
	public const float BIG_MAP_SECTOR_TILE_SIZE_X = 81.39631f;
	public const float BIG_MAP_SECTOR_TILE_SIZE_Y = 48.466297f;
	public const int BIG_MAP_SECTOR_NUM_BIG_TILES_COL = 37;
	public const int BIG_MAP_SECTOR_NUM_BIG_TILES_ROW = 37;
	/// <summary>
	/// CeilToInt(37f) is 37. These fields are static rather than const, so they must stay above
	/// BIG_MAP_SECTOR_GRID_SPACE, whose initializer reads them.
	/// </summary>
	public static int BIG_MAP_SECTOR_TILES_PER_ROW = UnityEngine.Mathf.CeilToInt(37f);
	public static int BIG_MAP_SECTOR_TILES_PER_COL = UnityEngine.Mathf.CeilToInt(37f);
	public const float BIG_MAP_SECTOR_LEFT_POINT_X = 479.57825f;
	public const float BIG_MAP_SECTOR_LEFT_POINT_Y = 895.97156f;

	//CROSS CONSTANTS
	public const float TILES_PER_UNITY_UNIT_X = 3.6363635f;
	/// <summary>
	/// These are the reciprocals of the battle tile sizes, 1 / 0.275 ≈ 3.63636 and 1 / 0.16375 ≈
	/// 6.10687, and convert a world distance into a tile count.
	/// </summary>
	public const float TILES_PER_UNITY_UNIT_Y = 6.1068707f;

	//GRID CELL SPACE (used for creations of bigmap grids, battlemap grids and hierarchy maps)
	public static GridSpace BATTLE_MAP_GRID_SPACE = new GridSpace(TID.TID_BATTLE_MAP_GRID_SPACE, BATTLE_MAP_LEFT_POINT_X, BATTLE_MAP_LEFT_POINT_Y, BATTLE_MAP_LOWER_LEFT_X, BATTLE_MAP_LOWER_LEFT_Y, BATTLE_MAP_TILE_SIZE_X, BATTLE_MAP_TILE_SIZE_Y, BATTLE_MAP_TILES_PER_COL, BATTLE_MAP_TILES_PER_ROW);
	/// <summary>
	/// The hierarchy grid reuses the battle map's left Y and lower-left corner, with its own left
	/// X, tile sizes and counts.
	/// </summary>
	public static GridSpace BATTLE_MAP_HRCHY_GRID_SPACE = new GridSpace(TID.TID_BATTLE_MAP_HRCHY_GRID_SPACE, BATTLE_MAP_LEFT_HRCHY_POINT_X, BATTLE_MAP_LEFT_POINT_Y, BATTLE_MAP_LOWER_LEFT_X, BATTLE_MAP_LOWER_LEFT_Y, BATTLE_MAP_HRCHY_TILE_SIZE_X, BATTLE_MAP_HRCHY_TILE_SIZE_Y, BATTLE_MAP_HRCHY_TILES_PER_COL, BATTLE_MAP_HRCHY_TILES_PER_ROW);
	/// <summary>
	/// The literal corner follows the battle-map rule: 439.98004 − 2.1999002 / 2 ≈ 438.8801 and
	/// 895.97156 − 1369 × 1.3098999 / 2 ≈ −0.655.
	/// </summary>
	public static GridSpace BIG_MAP_GRID_SPACE = new GridSpace(TID.TID_BIG_MAP_GRID_SPACE, BIG_MAP_LEFT_POINT_X, BIG_MAP_LEFT_POINT_Y, 438.8801f, -0.65496826f, BIG_MAP_TILE_SIZE_X, BIG_MAP_TILE_SIZE_Y, BIG_MAP_TILES_PER_COL, BIG_MAP_TILES_PER_ROW);
	/// <summary>
	/// Here the lower-left Y is computed inline with the same rule: 895.97156 − 37 × 48.466297 / 2
	/// ≈ −0.655, which matches the big map's lower edge.
	/// </summary>
	public static GridSpace BIG_MAP_SECTOR_GRID_SPACE = new GridSpace(TID.TID_BIG_MAP_SECTOR_GRID_SPACE, BIG_MAP_SECTOR_LEFT_POINT_X, BIG_MAP_SECTOR_LEFT_POINT_Y, 438.8801f, BIG_MAP_SECTOR_LEFT_POINT_Y - (BIG_MAP_SECTOR_TILES_PER_COL * BIG_MAP_SECTOR_TILE_SIZE_Y / 2f), BIG_MAP_SECTOR_TILE_SIZE_X, BIG_MAP_SECTOR_TILE_SIZE_Y, BIG_MAP_SECTOR_TILES_PER_COL, BIG_MAP_SECTOR_TILES_PER_ROW);

	//quest guy
	public const int QUEST_GUY_OFFSET_BMCELL_FROM_SECTOR_X = 9;
	public const int QUEST_GUY_OFFSET_BMCELL_FROM_SECTOR_Y = 7;
	public const int QUEST_GUY_QUEST_ROUND_COUNT = 1;

	//CONNECTION CONSTANTS
	public const short AUTO_ARE_YOU_HERE_SEC = 180;
	public const short AUTO_DISCONECT_SEC = 30;
	public const short ONLINE_TIME_REFRESH = 120;
	public const float ONLINE_TIME_REFRESH_INTERVAL = 110f;
	public const float MAX_ALLOWED_PAUSED_SEC = 60f;

	//FACEBOOK
	public const string privacyPolicy = "http://studio.example/privacy-policy";
	public const string termsOfUse = "http://studio.example/terms-of-use";
	public const string customerSupport = "http://studio.example/customer-support";
	public const string credits = "http://studio.example/";
	public const string marketDir = "market://details?id=com.example.app";

	//VERSION
	public const string gameVersion = "0.1.82";
	public const bool IS_PRODUCTION_OR_STAGING = true;

}
