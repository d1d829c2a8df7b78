/*
 * Holds the game's debug switches as inspector-editable fields on a single SingletonMono instance,
 * grouped in the inspector by Header attributes, and offers drawIt as a shared gate for drawing
 * calls. Awake post-processes the inspector values once: it rebuilds the state-file path, forces
 * two state-file flags off, and ANDs a long list of drawing flags with the master draw flag, so
 * turning draw off silences them. drawIt combines a caller's flag with DebugEntityStates, so while
 * that inspector is shown, drawing narrows to the entity selected there. Code reading these fields
 * after Awake sees the post-processed values, not the raw inspector ones.
 */
using UnityEngine;

public class DebugConstants : SingletonMono<DebugConstants> {
	
	/// <summary>
	/// Within this class it is read only in Awake, so changing it later does not re-gate the flags
	/// that were already combined with it.
	/// </summary>
	[Header("Draw or not")]
	public bool draw = false;

    // This is a false way to deactivate all the debug drawings!
    // Be careful!!!! Better to use all the individual flags to control the drawings
    public static bool WITH_GUI_SCENE = true;

    /// <summary>
    /// Neither of these is among the flags ANDed with draw in Awake, so they keep their inspector
    /// values whatever draw holds.
    /// </summary>
    public bool drawGUI = true;
	public bool drawOnScreen = false;

	[Header("Requisites")]		
	public bool checkNumberBuilding = true;
	public bool checkResources = true;
	public bool allwaysFreeBuilder = true;
	
	[Header("Audio")]		
	public bool showAudioLog = true;
	
	[Header("Attack")]		
	public string mapToLoad = "";
	public bool PVPmap = true;
	public bool abilities = true;
	public bool spells = true;
	public bool debugMana = true;
	public bool debugUnits = true;
	public bool allUnitsInBarracks = true;
	public bool useNewEventSystem = true;
	public bool activateNewCollisionSystem = true;
	public int numUnitsToSpawnPerClick = 5;
    public bool autoCreateModelFromExcel = true;
	
	/// <summary>
	/// All three plain navigation grid flags are gated by draw in Awake.
	/// </summary>
	[Header("Navigation Grid")]						
	public bool drawNavGridLines = false;
	public bool drawNavGridPoints = false;
	public bool drawNavGridBlockPoints = false;
	
	/// <summary>
	/// Lines, points and block points here are gated by draw in Awake; drawHrchyDensity is not.
	/// </summary>
	[Header("Hrchy Navigation Grid")]		
	public bool drawHrchyNavGridLines = false;
	public bool drawHrchyNavGridPoints = false;
	public bool drawHrchyNavGridBlockPoints = false;
	public bool drawHrchyDensity = false;
	
	/// <summary>
	/// Of this group, only drawBigMapNavGridLines is gated by draw in Awake; the others, including
	/// fastBigMapMoves, keep their inspector values.
	/// </summary>
	[Header("BigMap Navigation Grid")]		
	public bool drawBigMapNavGridLines = false;
	public bool drawBigMapNavGridPoints = false;
	public bool drawBigMapNavGridExtraLines = false;
	public bool cameraCellID = false;
	public bool drawBigMapCellsNums = false;
	public bool fastBigMapMoves = true;

	/// <summary>
	/// None of the sector grid flags is gated by draw in Awake.
	/// </summary>
	[Header("BigMap Sector Grid")]
	public bool drawBigMapL1NavGridLines = false;
	public bool drawBigMapL1NavGridPoints = false;
	public bool drawBigMapL1NavGridPointsBlockPoints = false;
	public bool drawBigMapL1CellId = false;
	public bool drawSectorsDepenOnCamera = false;
	public bool cellsIdsStatus = false;
	public bool cellsOnCamera = false;

	/// <summary>
	/// All three range grid flags, like drawHrchyNumGrid below, are gated by draw in Awake.
	/// </summary>
	[Header("Hrchy Range Grid")]					
	public bool drawHrchyRangeGridLines = false;
	public bool drawHrchyRangeGridPoints = false;
	public bool drawHrchyRangeGridBlockPoints = false;
	
	[Header("Hrchy Density Grid")]						
	public bool drawHrchyNumGrid = false;
	
	/// <summary>
	/// Not gated by draw in Awake.
	/// </summary>
	[Header("Hrchy Avg Vel Grid")]							
	public bool drawHrchyAvgVelGrid = false;
	
	[Header("Spawn Protection Area Grid")]								
	public bool drawSpawnProtectionAreaGridLines = false;
	public bool drawSpawnProtectionAreaGridPoints = false;
	public bool drawSpawnProtectionAreaGridBlockPoints = false;
		
	/// <summary>
	/// Most of these are gated by draw in Awake; drawTacticalBuildingsPointsWalls,
	/// drawTacticalPointsScore, drawWallJumpingBezCurve and drawBuildingsProjBezCurve are not, and
	/// the three int fields are never touched there.
	/// </summary>
	[Header("Tactical Position System")]
	public bool drawTacticalPoints = false;
	public bool drawTacticalDefUnitsPoints = false;
	public bool drawTacticalAttUnitsPoints = false;
	public bool drawTacticalBuildingsPoints = false;
	public bool drawTacticalBuildingsPointsWalls = false;
	public bool drawBuildingTacticalPointsIDs = false;
	public bool drawBuildingTacticalPointsNormIndexes = false;
	public bool drawUnitsTacticalPointsIDs = false;
	public bool drawUnitsTacticalPointsNormIndexes = false;
	public bool drawTacticalPointsIDsChecks = false;
	public bool drawTacticalPointsSelected = false;
	public bool drawTacticalPointsScore = false;
	public int ownerRange = 0;
	public int ownerSize = 0;
	public int targetSize = 0;
    public bool drawBuildingPackagesID = false;
    public bool drawWallJumpingBezCurve = false;
    public bool drawBuildingsProjBezCurve = false;
        
	/// <summary>
	/// Of the trigger flags, only drawWallDestroyed is gated by draw in Awake.
	/// </summary>
	[Header("Triggers")]
	public bool drawTriggers = false;
	public bool drawTauntAbility = false;
	public bool drawVolleyAbility = false;
    public bool drawWallDestroyed = false;

	[Header("Spatial grid")]							
	public bool drawSpatialGrid = false;
	
	/// <summary>
	/// drawBuildings, drawBuildingsAttackRange and drawBuildingsCenter are gated by draw in Awake;
	/// the three text flags are not.
	/// </summary>
	[Header("Buildings")]
	public bool drawBuildings = false;
	public bool drawBuildingsAttackRange = false;
	public bool drawBuildingsCenter = false;
    public bool drawBuildingStateText = false;
	public bool drawBuildingsIDText = false;
    public bool drawWallStateText = false;
	
	/// <summary>
	/// Every unit flag is gated by draw in Awake except drawUnitTargetScoresText,
	/// drawUnitsSmallMeleeTargetAttacable and drawUnitsCount.
	/// </summary>
	[Header("Units")]					
	public bool drawUnits = false;
	public bool drawUnitGoalsText = false;
	public bool drawNumUntisAttackingMeText = false;
	public bool drawUnitIDText = false;
    public bool drawUnitTargetScoresText = false;
	public bool drawUnitGoals = false;
	public bool drawUnitAggroRange = false;
	public bool drawUnitAttackRange = false;
	public bool drawUnitPaths = false;
	public bool drawUnitsCanMoveToCellChecks = false;
	public bool drawUnitsSmallMeleeTargetAttacable = false;
	public bool drawUnitsCount = false;

	/// <summary>
	/// Both common flags, and drawProjectiles below, are gated by draw in Awake.
	/// </summary>
	[Header("Common")]
	public bool drawEmptyNeighboursChecks = false;
    public bool drawEntityBoundingRadius = false;
	
	[Header("Projectiles")]
	public bool drawProjectiles = false;
	
	/// <summary>
	/// Every search flag is gated by draw in Awake except drawDijkstraVisitedOrder.
	/// </summary>
	[Header("Search Algorithms")]
	public bool drawPathCellBlocked = false;
	public bool drawAStar = false;
	public bool drawDijkstra = false;
	public bool drawDijkstraWithTarget = false;
	public bool drawDijkstraVisitedOrder = false;
	public bool drawWhiteSquares = false;
	public bool drawProcessedPathPoints = false;
	public bool drawUnitToWallChecks = false;

    // Limit Number of Units
    public bool unlimitedUnits = false;
    public bool neverFinishBattle = false;
		
	/// <summary>
	/// Not gated by draw in Awake.
	/// </summary>
	[Header("Map Scene")]
	public bool drawMapGrid = false;


    /// <summary>
    /// From here down, Awake changes nothing except mainPlayerStatePath, mainPlayerStateToAFile and
    /// loadFakeMainPlayerState.
    /// </summary>
    [Header("--------------------------")]
    [Header("--------------------------")]
    [Header(" Not Related to draw ")]
    public bool removeUnitsCollision = false;
	public bool pauseUnits = false;
	public bool unitSelectedDebug = false;
	public bool usePathCache = false;
	public bool finishBattleFast = false;
	
	[Header("Atlas Improvement")]
    public bool useNewAtlas = false;
	
	public bool THLevelReqSkip = false;

	// Quests
	public bool startWithQuestActivated = false;
	public int questLevel = 1;
	public TID questTID;

    public bool useAnalyticsServer = false;
    public bool debugResourceManListeners = false;
    public bool skipCheckingCMDFromServer = false;
	public bool replayMediaRecorderOn = false;
	public bool attackNodesWithShieldOrOnline = false;
    public bool printEnemyPlayerInfo = false;

	public bool serverLogsOn = true;
	/// <summary>
	/// Awake rewrites this into a full path, so reading it before Awake gives only the inspector
	/// text, and reading it after gives the data-folder-prefixed form.
	/// </summary>
	public string mainPlayerStatePath = "/main_player_gs.txt";

	/// <summary>
	/// Whatever the inspector holds, Awake resets this and loadFakeMainPlayerState to false.
	/// </summary>
	public bool mainPlayerStateToAFile = false;
	public bool loadFakeMainPlayerState = false;
	public bool teleportAlwaysOn = false;
	public bool allUnitsInDefenseArmy = false;
	public bool checkForRepeatedDelegates = false;
	public bool upgradeAllBuildingsOrTraps = false;

    // Network
    [Header("GameClient")]
    public bool showLatency = false;

    [Header("Shop")]
    public bool fakeShop = false;


    /// <summary>
    /// Returns opCheck unchanged unless it is true and the DebugEntityStates inspector is shown; in
    /// that case it returns true only for the entity selected there. Example: drawIt(drawUnits, u)
    /// with drawUnits true yields true for every u while the inspector is hidden, but only for the
    /// selected u while it is shown. A false opCheck is returned without consulting
    /// DebugEntityStates. With the default null entity and the inspector shown, the result is true
    /// only when nothing is selected.
    /// </summary>
    public static bool drawIt(bool opCheck, BaseGameEntity entity = null)
    {
        bool draw = opCheck;
        if(opCheck && SingletonMono<DebugEntityStates>.Instance.isTestingSingle())
        {
            draw = SingletonMono<DebugEntityStates>.Instance.isTestingEntity(entity);
        }
        return draw;
    }

    /// <summary>
    /// Calls the SingletonMono base Awake first, then rewrites fields once; the gating below uses
    /// whatever value draw holds at this moment.
    /// </summary>
    public override void Awake()
	{
        base.Awake();

        // Prefixes the inspector value with the data folder, so a value of "logs/state.txt"
        // becomes Application.dataPath + "/logs/state.txt".
        mainPlayerStatePath = Application.dataPath + "/" + mainPlayerStatePath;

        // In order to have no interference while saving / loading the state.
        mainPlayerStateToAFile = false;
        loadFakeMainPlayerState = false;

		// Each gated flag ends up true only if both draw and its own inspector value are true. For
		// example, draw false with drawNavGridLines true gives false, while draw true with
		// drawNavGridLines true stays true. Flags not named in this block are unaffected by draw.
		drawNavGridLines = draw && drawNavGridLines;
		drawNavGridPoints = draw && drawNavGridPoints;
		drawNavGridBlockPoints = draw && drawNavGridBlockPoints;
		drawHrchyNavGridLines = draw && drawHrchyNavGridLines;
		drawHrchyNavGridPoints = draw && drawHrchyNavGridPoints;
		drawHrchyNavGridBlockPoints = draw && drawHrchyNavGridBlockPoints;		
		
		drawBigMapNavGridLines = draw && drawBigMapNavGridLines;
		
		drawHrchyRangeGridLines = draw && drawHrchyRangeGridLines;
		drawHrchyRangeGridPoints = draw && drawHrchyRangeGridPoints;
		drawHrchyRangeGridBlockPoints = draw && drawHrchyRangeGridBlockPoints;
		
		drawHrchyNumGrid = draw && drawHrchyNumGrid;
		
		drawSpawnProtectionAreaGridLines = draw && drawSpawnProtectionAreaGridLines;
		drawSpawnProtectionAreaGridPoints = draw && drawSpawnProtectionAreaGridPoints;
		drawSpawnProtectionAreaGridBlockPoints = draw && drawSpawnProtectionAreaGridBlockPoints;
		
		drawTacticalPoints = draw && drawTacticalPoints;
		drawTacticalDefUnitsPoints = draw && drawTacticalDefUnitsPoints;
		drawTacticalAttUnitsPoints = draw && drawTacticalAttUnitsPoints;
		drawTacticalBuildingsPoints = draw && drawTacticalBuildingsPoints;
		
		drawBuildingTacticalPointsIDs = draw && drawBuildingTacticalPointsIDs;
		drawBuildingTacticalPointsNormIndexes = draw && drawBuildingTacticalPointsNormIndexes;
		drawUnitsTacticalPointsIDs = draw && drawUnitsTacticalPointsIDs;
		drawUnitsTacticalPointsNormIndexes = draw && drawUnitsTacticalPointsNormIndexes;
		drawTacticalPointsIDsChecks = draw && drawTacticalPointsIDsChecks;
		drawTacticalPointsSelected = draw && drawTacticalPointsSelected;
				
		drawBuildingPackagesID = draw && drawBuildingPackagesID;
				
		drawSpatialGrid = draw && drawSpatialGrid;
		
		drawBuildings = draw && drawBuildings;
		drawBuildingsAttackRange = draw && drawBuildingsAttackRange;
		drawBuildingsCenter = draw && drawBuildingsCenter;
		
		drawUnits = draw && drawUnits;
		drawUnitGoalsText = draw && drawUnitGoalsText;
		drawNumUntisAttackingMeText = draw && drawNumUntisAttackingMeText;
		drawUnitIDText = draw && drawUnitIDText;
		
		drawUnitGoals = draw && drawUnitGoals;
		drawUnitAggroRange = draw && drawUnitAggroRange;
		drawUnitAttackRange = draw && drawUnitAttackRange;
		drawUnitPaths = draw && drawUnitPaths;
		drawUnitsCanMoveToCellChecks = draw && drawUnitsCanMoveToCellChecks;
	 	drawWallDestroyed = draw && drawWallDestroyed;

		drawEmptyNeighboursChecks = draw && drawEmptyNeighboursChecks;
		drawEntityBoundingRadius = draw && drawEntityBoundingRadius;
		
		drawProjectiles = draw && drawProjectiles;
		
		drawPathCellBlocked = draw && drawPathCellBlocked;
		drawAStar = draw && drawAStar;
		drawDijkstra = draw && drawDijkstra;
		drawDijkstraWithTarget = draw && drawDijkstraWithTarget;
		drawWhiteSquares = draw && drawWhiteSquares;
		drawProcessedPathPoints = draw && drawProcessedPathPoints;
		drawUnitToWallChecks = draw && drawUnitToWallChecks;
	}
}
