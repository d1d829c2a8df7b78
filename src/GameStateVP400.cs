/*
 * Converts a player's saved game state between SimpleJSON nodes and the live game objects, in both
 * directions. Loading starts at loadPlayerGameState, which reads the meta node and then branches
 * on the scene. In the village it builds the main player from the whole state; in scout, attack or
 * replay it builds an enemy player from its research, clan and battle map, filling BattleMap,
 * GlobalTimePlanner, AdminID and other singletons as it goes. The load steps run in a fixed order:
 * battle map, then attack and support units, then items, productions and the research queue, and
 * stored resources last. Saving runs the other way through getPlayerGameState, whose per-part
 * getters write the same short keys the loaders read. Static helpers convert big map nodes, big
 * map moves, unit profiles and clan info on their own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Keeps no game state of its own besides jsonManager; every load writes into newly built player
/// systems or into singletons.
/// </summary>
public class GameStateVP400
{
	/// <summary>
	/// Receives the start and finish notifications for replays, environment, buildings, support
	/// units and defense units.
	/// </summary>
	protected JSONManager jsonManager;

	public GameStateVP400 (JSONManager jsonManager)
	{
		this.jsonManager = jsonManager;
	}

	/// <summary>
	/// Rebuilds the quest history from the 'qst' node written by getQuestStateNode: 'r' is the
	/// quest round as TID and level pairs, 'qi' a byte of quest info, 'c' the saved progress and
	/// 'ct' the next available time.
	/// </summary>
	protected void loadQuestSys(JSONNode node, DailyQuestSys questSys, int playerLvl){
		JSONNode qsArrN = node ["r"];
		byte questInfo = (byte)node["qi"].AsInt;
		int currentValue = node ["c"].AsInt;
		int nextAvalTime = node ["ct"].AsInt;
		// The array has one slot per saved quest, but at least one. Example: 3 saved quests give
		// length 3, while a missing or empty 'r' gives length 1, which is filled with the default
		// daily quest below.
		QuestModel[] qms = new QuestModel[qsArrN != null && qsArrN.Count > 1 ? qsArrN.Count : 1];
		// The default is the level-1 QuestModel whose IsDailyQuest property is true; it fills the
		// round when nothing was saved.
		QuestModel defQuests = BaseModel<QuestModel>.findByProperty("IsDailyQuest", true, 1);
		if(qsArrN != null){ 
			int i = 0;
			for (; i < qsArrN.Count; i++) {
				TID tid = (TID)qsArrN[i]["t"].AsInt;
				int level = qsArrN[i]["l"].AsInt;
				qms [i] = BaseModel<QuestModel>.getByTID((object)tid, level);
			}	
			// Continues from where the first loop stopped, so it runs only when 'r' was present
			// but empty (i is still 0) and then puts the default into slot 0.
			for(; i < 1; i++){
				qms [i] = defQuests;
			}
		}
		else{ 
			for(int i = 0; i < 1; i++){
				qms [i] = defQuests;
			}
		}

		QuestHistory hisQuests = new QuestHistory(qms, questInfo, nextAvalTime);
		questSys.init(hisQuests, currentValue);
	}

  /// <summary>
  /// Rebuilds every chapter of an area from the 'aqst' array written by getChapterPerAreaNode. Each
  /// chapter gets its path, the index of its quest in progress ('d'), its progress ('c') and, for
  /// chapters whose model has daily quests, the daily quest set in 'daq'. A null array adds no
  /// chapters but still runs the final checks.
  /// </summary>
  protected void loadChapterPerArea(JSONArray areaQuests, ChapterPerArea chPerArea){

		bool updated = false;
		if(areaQuests != null) {
			for(int i = 0; i < areaQuests.Count; i++){ 
				JSONNode quest = areaQuests[i];
				TID tid = (TID)quest["t"].AsInt;
				int level = quest["l"].AsInt;
				QuestChapterModel qcm = BaseModel<QuestChapterModel>.getByTID((object)tid, level);

				// 'p' holds the chapter's path as integers, copied in order.
				JSONArray pathI = quest["p"].AsArray;
				IList<int> path = new List<int>(pathI.Count);

				for(int j = 0; j < pathI.Count; j++){ 
					path.Add(pathI[j].AsInt);
				}
					
				DailyQuests dailyQuests = null;
				bool isDailyQuest = false;
                int indxDoing = quest ["d"].AsInt;
                int questValue = quest ["c"].AsInt;

				// Daily quests are read only when the chapter model says it has them; an empty
				// 'daq' leaves dailyQuests null and isDailyQuest false.
				if(qcm.hasDailyQuests()){ 
					JSONNode dqJson = quest ["daq"];
					if(!string.IsNullOrEmpty(dqJson.ToString())){
						JSONArray dqArr = dqJson ["ar"].AsArray;

						int nextAvailable = dqJson ["ct"].AsInt;
						isDailyQuest = (dqJson ["dd"].AsInt == 1);
						// Exactly Chapter.MAX_DAILY_QUESTS entries are read from 'ar' by position,
						// the same count getChapterPerAreaNode writes.
						dailyQuests = new DailyQuests(nextAvailable, Chapter.MAX_DAILY_QUESTS);

						for(int k = 0; k < Chapter.MAX_DAILY_QUESTS; k++){ 
							JSONNode node = dqArr [k];
							TID tidReward = (TID)node ["rt"].AsInt;
							TID tidQuestModel = (TID)node ["t"].AsInt;
							// Each daily quest model is looked up at level 1, and its quest starts
							// with progress 0. An empty model is marked DoneOrEmpty and any other
							// model Available.
							QuestModel qm = BaseModel<QuestModel>.getByTID ((object)tidQuestModel, 1);
							Quest q = new Quest (qm, 0);
							dailyQuests.arr [k] = new DailyQuests.DQ (tidReward);
							dailyQuests.arr [k].setGraphNode (q, k, qm.IsEmpty ? QuestGraphNode.State.DoneOrEmpty : QuestGraphNode.State.Available);

						}
					}
				}

				Chapter chapter = new Chapter(qcm, chPerArea, path, indxDoing, questValue, dailyQuests, isDailyQuest);
				chPerArea.addChapter(chapter);
				// The flag is ORed over all chapters, and each chapter's own flag is reset at
				// once, so a single command covers every chapter whose daily quests changed while
				// loading.
				updated |= chapter.hasDailyQuestsUpdated ();
				chapter.resetDailyQuestsUpdated ();
		    }
	    } 
				
		// Runs after every chapter is added, so the check sees the whole area.
		chPerArea.checkIfDoingChapterQuest ();

		// sendCmd is issued only when at least one chapter reported updated daily quests.
		if (updated) {
			chPerArea.sendCmd ();
		}
  }
	//Load items from gameStates
  protected void loadItemInventory(JSONNode invNode, ItemInventory itemInv){
		// Reads the 'ii' node written by getItemInventoryNode: 'k' is the start index of the
		// locked slots and 'i' the item list. Each item is created through BattleMap and given its
		// contained item if its model holds one. Its complete time then decides whether it becomes
		// active, becomes new or is dropped.
		itemInv.setIndexStartLocked (invNode ["k"].AsInt);
		JSONArray items = invNode ["i"].AsArray;
		for (int i = 0; i < items.Count; i++) {//precess each item in save file
			JSONClass item = items [i].AsObject;
			int id = item["i"].AsInt;
			TID tid = (TID)item ["t"].AsInt;
			int lvl = item ["l"].AsInt;
			double completeTime = item ["ct"].AsDouble;
			// An item is in use when its complete time is positive or equals -1, while a saved 0,
			// as written for unused items, marks a new item. Example: ct 0 goes to
			// addNewItemToList; ct 1500 or -1 goes through the timer branch.
			bool inUse = (completeTime > 0 || completeTime == -1);
			Item iModel = SingletonMono<BattleMap>.Instance.createItem(id, tid, lvl);

			if(iModel._model.ContainsItem){// load contains item
				JSONNode contai = item ["c"];
				TID tidC = (TID)contai ["t"].AsInt;
				int lvlC = contai ["l"].AsInt;
				Debug.Log ("containsItemTID " + tidC);
				ItemModel c = BaseModel<ItemModel>.getByTID ((object)tidC, lvlC);
				iModel.setContainsItemModel (c);
			}

			iModel.setUsing(inUse);

			if (inUse) {//if the item is using the item will start running
				// An in-use item whose time has already passed is marked as using but added to
				// neither list, so it does not come back into the inventory.
				if(SingletonMono<GlobalTimePlanner>.Instance.isComplete(completeTime)){//if the item is completed don`t load it
					/*COMPLETE*/
				}
				else{ 
					// 'ei' lists the IDs of the entities the item affects; the behavior gets them
					// with the complete time so it can resume its effect.
					JSONArray entitiesArr = item ["ei"].AsArray;
					IList<int> entitiesID = new List<int> (entitiesArr.Count);
					for (int j = 0; j < entitiesArr.Count; j++) {
						entitiesID.Add(entitiesArr [j].AsInt);
					}
					iModel.getBehavior ().loadFromJson (entitiesID, completeTime);
					itemInv.addItemToActive (iModel);
				}
			} else {//if is not using is is new item
				itemInv.addNewItemToList (iModel, true);
			}	
			// Each item ID is reported to AdminID, whichever branch the item took.
			AdminID.lastUsedID (id);
		}
	}
	//Load the spells from gamestates
	protected void loadSpellsEquipped(JSONNode spellEpNode, SpellEquipped spellEquipped){
		// Puts each saved spell TID into the slot matching its array position. Because
		// getSpellsEquipped skips empty slots, gaps close up: slots [5, 0, 7] are saved as ["5",
		// "7"] and come back in slots 0 and 1.
		JSONArray spellEArr = spellEpNode.AsArray;
		for (int i = 0; i < spellEArr.Count; i++) {
			spellEquipped.equipSpell ((TID)spellEArr [i].AsInt, i, true);
		}
	}
	//process research from gamestates
	protected void loadResearchInfo(JSONNode node, ResearchInfo researchInfo){
		// Sets one research level per entry from its 't' and 'l' keys.
		JSONArray researchInfoArr = node.AsArray;
		for (int i = 0; i < researchInfoArr.Count; i++) {
			researchInfo.setLevel ((TID)researchInfoArr [i]["t"].AsInt, researchInfoArr [i]["l"].AsInt);
		}
	}
	//process VillageCapture data from game states
	protected void loadCaptureManager(JSONNode node, CaptureManager captureMan){
		// Builds one CaptureInfo per entry in 'pves' and registers it with the CaptureManager.
		// Each entry carries its ID as a string, its level, its map position from 'm', its type,
		// its capture time and its last process time.
		JSONArray capN = node.AsArray;
		for(int i = 0; i < capN.Count; i++){ 
			CaptureInfo cInfo = new CaptureInfo ();
			cInfo.PVEId = capN [i]["i"].Value;
			cInfo.PVELvl = capN [i]["l"].AsInt;
			cInfo.PVEPos = new Point(capN [i]["m"]["x"].AsInt, capN [i]["m"]["y"].AsInt);
			cInfo.PVEType = (TID)capN [i]["t"].AsInt;
			cInfo.timeCaptured = capN [i]["cpt"].AsDouble;
			cInfo.lastProcessTime = capN [i]["s"].AsDouble;

			captureMan.addCaptureInfo (cInfo);
		}
	}
	//process replays from the game state
	protected void loadReplays(JSONNode node, GarnoVik.Replay.ReplaySys replaySys){
		// Each entry is parsed into a replay log and added in array order; the loaded callback
		// fires once, after the loop.
		JSONArray rpN = node.AsArray;
		for (int i = 0; i < rpN.Count; i++) {
			JSONNode rL = rpN [i];
			GarnoVik.Replay.ReplayLog rpL = new GarnoVik.Replay.ReplayLog (rL);
			replaySys.addReplayLog (rpL);
		}

		jsonManager.onReplaysWereLoaded ();
	}
	//load BattleMap
	protected void loadBattleMap(JSONNode battleMap, JSONNode gameState, IDictionary<int, UnitProfiles> supportUnitsDict){
		// Order matters here: traps and environment come first, then buildings, and defense units
		// last. loadDefenseUnits finds each DefenseArmy by the building ID stored in 'du', which
		// exists only after loadBuildings has added that building.
		JSONNode tN = battleMap ["t"];
		loadTraps(tN);
		JSONNode eN = battleMap ["e"];
		loadEnvEntities(eN);
		JSONNode bN = battleMap ["b"];
		loadBuildings(bN, gameState, supportUnitsDict);
		JSONNode duN = battleMap ["du"];
		loadDefenseUnits (duN, SingletonMono<BattleMap>.Instance );
	}
	//load Traps in the BattleMap
	protected void loadTraps(JSONNode trapsNode){
		// Traps are added to the defender team. 'l', 'i' and 'tr' go through int.Parse on their
		// string value, so they must hold numeric text, as getTrapsNode writes them; a non-numeric
		// value throws and ends the loop.
		BattleMap bMap = SingletonMono<BattleMap>.Instance;
		JSONArray trapsArr = trapsNode.AsArray;
		for (int i = 0; i < trapsArr.Count; i++) {
			JSONNode trap = trapsArr [i];
			TID tid = (TID)trap ["t"].AsInt;
			int level = int.Parse((string)trap ["l"]);
			Point cell = new Point(trap ["x"].AsInt, trap ["y"].AsInt);
			int id = int.Parse ((string)trap ["i"]);
			bool isAlive = int.Parse ((string)trap ["tr"]) == 1;
            double completeTime = trap["ct"].AsDouble;
            bool inCreation = false;
            // A level of 0 or less marks a trap still being built: it is created at level 1 and
            // its timer resumes with inCreation set. Example: l = 0 and ct = 900 give a level-1
            // trap whose creation continues until time 900.
            if(level <= 0)
            {
                inCreation = true;
                level = 1;
            }
			TrapModel tModel = BaseModel<TrapModel>.getByTID ((object)tid, level);
			Trap tAdded = bMap.addTrap (tModel, cell, bMap.getDefenderTeam(), id, isAlive);
            if (completeTime > 0)
                tAdded.getController().continueToUpgrade(completeTime, inCreation);

			AdminID.lastUsedID (id);
		}
	}
	//load enviroment in the battleMap
	protected void loadEnvEntities(JSONNode envNode){

		// The load is bracketed by the jsonManager start and finish callbacks; in between, each
		// entity is placed on the bottom layer using its level-1 model.
		jsonManager.onEnvStartLoading ();

		BattleMap battleMap = SingletonMono<BattleMap>.Instance;
		JSONArray envArr = envNode.AsArray;
		for (int i = 0; i < envArr.Count; i++) {
			// Each entity has its own try block, so a bad entry is logged and skipped while the
			// rest still load.
			try{
			JSONNode eNode = envArr [i];
			TID tid = (TID)eNode ["t"].AsInt;
			Point cell = new Point(eNode ["x"].AsInt, eNode ["y"].AsInt);
			int id = int.Parse ((string)eNode ["i"]);
			double completeTime = eNode["ct"].AsDouble;
			EnvironmentModel eModel = BaseModel<EnvironmentModel>.getByTID ((object)tid, 1);
			EnvironmentEntity eAdded = battleMap.addEnvEntity(EntityProcessor.EntityState.Bottom, eModel, cell, id);
			    // A positive complete time means the entity was being removed when saved, so its
			    // removal resumes from that time.
			    if (completeTime > 0) 
				 eAdded.getController().continueToRemove(completeTime);
			
				AdminID.lastUsedID (id);
		}catch(Exception ex){
                Debug.Log(ex.ToString());
            }
	}

		// Runs after every environment entity is placed, so the water pass sees all of them.
		EntityProcessor.processEntities (TID.TID_ENV_WATER);
		jsonManager.onEnvWereLoaded ();
	}

	//load buildings in the battleMap
	protected void loadBuildings(JSONNode buildingsNode, JSONNode gameState, IDictionary<int, UnitProfiles> supportUnitsDict){

		// Creates every saved building through BattleMap, restores its timer or completion, runs
		// the type-specific load and reports its ID to AdminID, all between the buildings start
		// and finish callbacks.
		jsonManager.onBuildingsStartLoading ();

		JSONArray buildingsArr = buildingsNode.AsArray;
		BattleMap battleMap = SingletonMono<BattleMap>.Instance;

		for (int i = 0; i < buildingsArr.Count; i++) {
			
				JSONNode bNode = buildingsArr [i].AsObject;
				TID tid = (TID)bNode ["t"].AsInt;
				Point cell = new Point(bNode ["x"].AsInt, bNode ["y"].AsInt);
				int id = int.Parse ((string)bNode ["i"]);
				int lvl = bNode ["l"].AsInt;
				bool complete = bNode ["u"].AsInt == 1;
				double upgradeTime = bNode ["ct"].AsDouble;
				// A saved level 0 marks a building under construction, which is created at level
				// 1. Levels above the highest one the model table has are cut down to that level.
				// Example: l = 0 gives level 1 with isCreating true; l = 9 with 6 levels gives
				// level 6.
				bool isCreating = lvl == 0;
				lvl = lvl == 0 ? 1 : lvl;
			
				int heighestLevel = BaseModel<BuildingModel>.getLevelCount (tid);
				lvl = lvl > heighestLevel ? heighestLevel : lvl;

				Building bAdded = battleMap.createAndAddBuilding (tid, lvl, cell, id);
			// A complete flag adds the building's ConstructionXP to the main player's experience
			// and plays the effect. buildingData writes 'u' as 0, so states saved by this class
			// take the timer branch.
			if (complete) {//if the building is completed so no creation state and no upgrading state is needed
				int xpEarned = bAdded.buildingModel.ConstructionXP;
				Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ().modifyCurrentValue (EResource.EXPERIENCE, xpEarned, null);
				EffectManager.Instance.addEffectAndPlay ("Building Complete", 0, 0, 0, 0, 0, null);//So the user knows what happen 
			} else {//is not complete continue the timer
				// Only a positive time restarts the timer; with ct 0 the building stays at its
				// loaded level with no timer.
				if (upgradeTime > 0)
					bAdded.getController ().continueToUpgrade (upgradeTime, isCreating);
			} 
			// finishLoadFromServer runs for each building after its timer is set and before the
			// type-specific load.
			bAdded.getController ().finishLoadFromServer ();
				loadBuildingsByType (bAdded, bNode, gameState, supportUnitsDict);
				AdminID.lastUsedID (bAdded.getID ());
		}

		jsonManager.onBuildingsWereLoaded ();
	}
	// some building need special load
	protected void loadBuildingsByType(Building building, JSONNode node, JSONNode gameState, IDictionary<int, UnitProfiles> supportUnitsDict){
		// Dispatches on the building's TID to load the extra data some types keep. gameState is
		// read only in the defense branch under attack or replay; the main player load passes null
		// for it.
		TID tid = building.buildingModel.TID;

		switch(tid){ 
		case TID.TID_BUILDING_DEFENSE_ARMY://if the building is a defense army, so it has a unit model so it can be loaded.
		case TID.TID_BUILDING_PVE_DEFENSE_ARMY:
			if (SingletonMono<SceneManager>.Instance.isAttackOrReplay()) {//ON attack the defense units will be loaded from the bm defense units
				DefenseArmy dArmy = (DefenseArmy)building;

				// The unit type comes from the 'bm'.'du' entry whose 'i' equals this building's
				// ID, and its level from the research info of the battle map's player; the first
				// match ends the search.
				JSONArray defU = gameState ["bm"] ["du"].AsArray;
				for (int i = 0; i < defU.Count; i++) {
					JSONNode unit = defU [i];
					int id = unit ["i"].AsInt;
					if (id == dArmy.getID ()) {
						TID tidU = (TID)unit ["t"].AsInt;
						int lvl = (int)Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap ().getReserachInfo ().getLevel (tidU);
						UnitModel uModel = BaseModel<UnitModel>.getByTID ((object)tidU, lvl);
						dArmy.setUnitModel (uModel);
						break;
					}
				}
			}
			break;
		case TID.TID_BUILDING_SUPPORT_ARMY://the support building can load billions of units
			// Every support building gets its own profile in supportUnitsDict, keyed by building
			// ID, even when it has no units; Dictionary.Add throws if two buildings share an ID.
			// Only units whose complete time has passed are counted, one per entry. In attack or
			// replay their models are also added to the building for battle.
			bool pve = SingletonMono<SceneManager>.Instance.isAttackOrReplay();
			JSONArray supportUnits = node ["p"].AsArray;
			SupportArmy suppArmy = (SupportArmy)building;
			UnitProfiles suppUnitProf = new UnitProfiles ();

			supportUnitsDict.Add (suppArmy.getID (), suppUnitProf);

			for (int i = 0; i < supportUnits.Count; i++) {
				JSONNode unit = supportUnits [i];
				TID tidS = (TID)unit ["t"].AsInt;
				int lvlS = unit ["l"].AsInt;
				double completeTimeS = unit ["ct"].AsDouble;
				bool complete = SingletonMono<GlobalTimePlanner>.Instance.isComplete (completeTimeS);
				if(complete){ 
						if (pve) {//only make the unit model if is pve scene
							UnitModel modelS = BaseModel<UnitModel>.getByTID ((object)tidS, lvlS);
							suppArmy.addUnitModelForBattle (modelS);
						}
					suppUnitProf.addUnits (tidS, lvlS, 1);
				}
			}
			break;
		case TID.TID_BUILDING_TOWN_HALL:
			// Town hall: its storage is refreshed and its saved lives are set. Below the lives
			// maximum, the repair timer is resumed.
			TownHall tRef = building as TownHall;
			tRef.updateStorage (true);
            //load the current lifes of the building
            int th_current_lives = node["thl"].AsInt;
			tRef.setCurrentLifes(th_current_lives);
            //here will keep that the timer needs to be run even if login out
            if (th_current_lives < BaseModel<GlobalsModel>.FindByName ("MAX_TOWN_HALL_LIVES", 1).NumberValue)
            {
                double ct_t_h = node["rct"].AsDouble;
                double secRemaining_t_h = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(ct_t_h);
                if (secRemaining_t_h > 0)
                    tRef.getController().continueToRepair(ct_t_h);
            }
			break;
		default://some buildings have an aditional property this can stop it from recolect.
			// Resource buildings refresh their storage. Collectors first take the stored amount
			// from 'v', which buildingDataByType writes for the food and gold collectors.
			if (tid.isBuildingResource ()) {
				BuildingResource bRef = (BuildingResource)building;
				if (bRef.isBuildingCollector ()) {//the collector has aditional things that needs to be serialized, like the amount
					bRef.setCurrentAmount (node ["v"].AsInt);
					bRef.updateStorage (true);
				} else {
					bRef.updateStorage (true);
				}
			}
			break;
		}
	}
	//process the caravans
	public static void loadCaravans(JSONNode caravansNode){
		// Being static, this can run without an instance; it adds caravans to the main player's
		// CaravanManager. Caravans whose complete time has passed are skipped, and their IDs are
		// not reported to AdminID.
		JSONArray cArr = caravansNode.AsArray;
		CaravanManager cM = Singleton<DataPersistent>.Instance.getMainPlayer ().getCaravanM ();
		for (int i = 0; i < cArr.Count; i++) {
			JSONNode cNode = cArr [i];
			double completeTime = cNode ["ct"].AsDouble;
			bool tComplete = SingletonMono<GlobalTimePlanner>.Instance.isComplete (completeTime);
			if (!tComplete) {//if the caravan is complete dont load it
				int id = cNode ["i"].AsInt;
				TID tid = (TID)cNode ["t"].AsInt;
				// Resource karts carry only the positive amounts among gold, food, stones and
				// gems; support karts carry the sender's name and a unit profile.
				switch(tid){
				case TID.TID_RESOURCE_KART:
					Dictionary<EResource, int> resources = new Dictionary<EResource, int> ();
					int tGold = cNode ["g"].AsInt;
					int tFood = cNode ["f"].AsInt;
					int tStones = cNode ["s"].AsInt;
					int tGems = cNode ["ge"].AsInt;
					if (tGold > 0) {
						resources.Add (EResource.GOLD, tGold);
					}
					if (tFood > 0) {
						resources.Add (EResource.FOOD, tFood);
					}
					if (tStones > 0) {
						resources.Add (EResource.STONES, tStones);
					}
					if (tGems > 0) {
						resources.Add (EResource.GEMS, tGems);
					}
					CartModel cM1 = null;
					// Picks the cart model whose gold, food and gem flags match which of those
					// amounts are positive. Stones are not part of the test, and with several
					// matches the last one in the list wins. Example: gold 200, food 0 and gems 0
					// select the last model with ContainsGold true and both ContainsFood and
					// ContainsGem false.
					IList<CartModel> cModels = BaseModel<CartModel>.getAllLevelsByTID ((object)tid);
					for (int u = 0; u < cModels.Count; u++) {
						if (tGold > 0 == cModels [u].ContainsGold && tFood > 0 == cModels [u].ContainsFood && tGems > 0 == cModels [u].ContainsGem) {
							cM1 = cModels [u];
						}
					}
					cM.addCaravan (cM1, resources, id, completeTime);
					break;
				case TID.TID_SUPPORT_ARMY_KART:
					string playerName = cNode ["pn"].Value;
					JSONArray units = cNode ["u"].AsArray;
					UnitProfiles cUP = new UnitProfiles ();
					for (int j = 0; j < units.Count; j++) {
						JSONNode u = units [j];
						cUP.addUnits ((TID)u ["t"].AsInt, u ["l"].AsInt, u ["c"].AsInt);
					}
					cM.addCaravan (BaseModel<CartModel>.getByTID ((object)tid, 1), id, cUP, completeTime, playerName);
					break;
				}
				// Reached for any unfinished caravan, including TIDs the switch does not handle.
				AdminID.lastUsedID(id);
			}
	  	}
	}
	//serializes the building
	protected SimpleJSON.JSONNode buildingData(Building building){
		// Writes one building in the shape loadBuildings reads, mostly as strings. 'h' is always
		// 1, 's' is the current time, 'ct' is the upgrade completion time or 0, and 'u' is always
		// 0.
		BuildingModel bModel = building.buildingModel;
		SimpleJSON.JSONNode buildingData = JSONNode.Parse("{}").AsObject;
		buildingData ["i"] = building.getID ().ToString();

		buildingData["t"] = ((int)bModel.TID).ToString();
		buildingData ["h"] = 1.ToString();
		double upgradeTime = 0;
		if (building.getController().isUpgrading()) {
			upgradeTime = building.getController ().getBarHelper ().getCompletedTimeSec ();
		}
		buildingData ["ct"] = upgradeTime.ToString();
		buildingData ["s"] = SingletonMono<GlobalTimePlanner> .Instance.nowSec().ToString();
		int level = bModel.Level;
		// A building still being created is saved with level 0, which loadBuildings reads back as
		// level 1 with creation resumed.
		if (building.getController().isCreating()){ 
			level = 0;
		}
		buildingData ["l"] = level.ToString();
		buildingData ["x"].AsInt = building.getCell().x;
		buildingData ["y"].AsInt = building.getCell().y;
		buildingData ["u"].AsInt = 0;
		// Type-specific fields are added last, into the same node.
		buildingDataByType (buildingData, building);
		return buildingData;
	}
	//special nodes serialization
	protected void buildingDataByType(JSONNode buildingNode, Building building){
		// Only the four collector TIDs save their collected amount under 'v'; all other buildings
		// get no extra field.
		if(building.buildingModel.TID == TID.TID_BUILDING_FOOD_COLLECTOR
			|| building.buildingModel.TID == TID.TID_BUILDING_GOLD_MINE
			|| building.buildingModel.TID == TID.TID_BUILDING_ANCIENT_FOOD_COLLECTOR
			|| building.buildingModel.TID == TID.TID_BUILDING_ANCIENT_GOLD_MINE){
			BuildingResource bR = (BuildingResource)building;
			buildingNode ["v"].AsInt = bR.getCollector().getAmount();
		}
	}
	//load the units inside the player squad
	protected void loadAttackUnits(JSONNode AUFANode, AttackSys attackSys){

		// 't' is parsed with Enum.Parse, which accepts either a TID name or its number as text,
		// and the level comes from the main player's research info. Each of the 'c' units gets a
		// fresh ID. Example: an entry with c = 3 instantiates three units with three new IDs.
		JSONArray AUFAArr = AUFANode.AsArray;
		for (int i = 0; i < AUFAArr.Count; i++) {
			JSONNode node = AUFAArr[i];
			TID tid = (TID)System.Enum.Parse(typeof(TID), (string)node["t"]);
			int count = node ["c"].AsInt;
			int lvl = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(tid);
			while (count-- > 0) {
				int id = AdminID.getNextValidID ();
				attackSys.instantiateUnit (id, tid, lvl, -1);
				AdminID.lastUsedID (id);
			}
		}
	}
	//instantiate the units that are needed inside the support Army
	protected void loadSupportUnits(IDictionary<int, UnitProfiles> supportUnitsDict, SupportSys supportSys){

		// Instantiates each support building's profile from supportUnitsDict at point (-1, -1)
		// with that building's ID. The dictionary is filled by loadBuildingsByType, so this must
		// run after the battle map is loaded.
		jsonManager.onSupportUnitsStartLoading ();

		foreach (int bID in supportUnitsDict.Keys) {

			UnitProfiles unitSup = supportUnitsDict[bID];
			supportSys.instantiateUnitAt (unitSup, new Point (-1, -1), bID);
		}

		jsonManager.onSupportUnitsWereLoaded ();
	}
	//the units that are sent to attack needs to be put in a special list called cur units so the user can remember the next
	//time it attacks what units he used to attack
	private void identifyWhichUnitsAreSentToAttakOrSupport(SupportSys supportSys, AttackSys attackSys){

		if (!attackSys.isAtMyBase ()) {//on attack the units are identify before this loading process
			attackSys.identifyWhichUnitsAreSentToAttack();
		}
	}

	//load the research added in the research lab at the moment of save
	protected void loadResearchLabQueue(JSONNode researchLabQ, BattleMap battleMap){
		// Restores at most one research. It acts only when the queue holds exactly one entry and
		// the map has exactly one research lab, and it throws if the saved lab ID differs from
		// that lab's ID.
		JSONArray rArr = researchLabQ.AsArray;
		if (rArr.Count == 1) {
			IList <Building> researchs = battleMap.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB);
			if(researchs.Count == 1){ 
				ResearchLab lab = (ResearchLab)researchs [0];
				JSONNode node = rArr [0];
				int labID = node ["i"].AsInt;
				int lvl = node ["l"].AsInt;
				// The saved 'l' is lowered by one before the model lookup. Example: a saved l of 4
				// loads the level-3 model of that research.
				lvl--;
				TID tid = (TID)node ["t"].AsInt;
				TID tidType = (TID)node ["ty"].AsInt;
				double completeTime = node ["ct"].AsDouble;
				double timeInSec = 0;
				if (labID != lab.getID ()) {
					throw new UnityException ("Research lab Ids are not equal"); 
				}
				ICommonModel cModel = null;
				// 'ty' decides which model table is searched: unit, spell or misc research.
				if (tidType == TID.TID_RESEARCH_TYPE_UNIT) {
					cModel = BaseModel<UnitModel>.getByTID ((object)tid, lvl);
				} else if (tidType == TID.TID_RESEARCH_TYPE_SPELL) {
					cModel = BaseModel<SpellModel>.getByTID ((object)tid, lvl);
				} else if (tidType == TID.TID_RESEARCH_TYPE_MISC) {
					cModel = BaseModel<ResearchesMiscModel>.getByTID ((object)tid, lvl);
				}
				lab.setElementResearching (cModel);
				timeInSec = cModel.getTotalUpgradeInSec ();
				// A time planner already registered under the lab ID is reused; otherwise one is
				// registered with the model's total upgrade seconds and the saved complete time.
				TimePlanner timeP = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(lab.getID());
				if(timeP == null){ 
				timeP = SingletonMono<GlobalTimePlanner> .Instance.createAndRegisterTimePlanner (lab.getID(), timeInSec, completeTime, new ResearchLabTimeFinish(lab), 1f);
				}
				lab.setResearching (true);
				lab.setTimePlanner (timeP);
			}
		}
	}
	//load the productions of the village from save
	protected void loadProductions(JSONNode prodNode, UnitProductionManager UPM){
		
		// Reads the 'pq' node written by getProductions: 'aq' holds one entry per building with
		// its unit queue 'q', and 'rq' holds the single resource production.
		JSONArray aq = prodNode ["aq"].AsArray;//not resource Productions
		JSONNode rq = prodNode ["rq"].AsObject;//resource so only one may be at most


		// first is reset for each building, so only the first unit of a building's queue gets the
		// saved remaining seconds 'tl' and complete time 'ct'; the rest get -1. Example: a queue
		// of 2 archers and 1 knight makes three addProduction calls, and only the first archer
		// carries times.
		bool first = true;
		int buildingID = 0;
		for (int i = 0; i < aq.Count; i++) {
			JSONArray arr = aq [i] ["q"].AsArray;
			buildingID = aq[i]["i"].AsInt;
			// The building's upgrading state is passed to every production. The building must
			// already be on the map, so this runs after the battle map load.
			bool upgrading = SingletonMono<BattleMap>.Instance.getBuidingByID (buildingID).getController ().isUpgrading ();
			first = true;
			for (int j = 0; j < arr.Count; j++) {
				JSONNode p = arr [j]; 
				TID tid = (TID)p ["t"].AsInt;
				int lvl = p ["l"].AsInt;
				int count = p ["c"].AsInt;

				for (int k = 0; k < count; k++) {
					// Each queued unit takes a fresh ID that is reported to AdminID at once.
					int idP = AdminID.getNextValidID ();
					AdminID.lastUsedID (idP);

					if (first) {
						first = false;
						int remainingSecPerUnit = aq [i] ["tl"].AsInt;
						double completeTimeFirstUnit = aq[i]["ct"].AsDouble;
						UPM.addProduction (buildingID, 1, idP, tid, lvl, remainingSecPerUnit, completeTimeFirstUnit, upgrading);
					} else {
						UPM.addProduction (buildingID, 1, idP, tid, lvl, -1, -1, upgrading);
					}
				}
			}
		}

		// The resource production is added only when units are left. An empty 'rq' object, as
		// written when there is none, reads 'n' as 0 and adds nothing. The production is
		// registered as the spell house producing mana.
		if (rq != null) {
			buildingID = rq ["i"].AsInt;
			int remainingSec = rq ["tl"].AsInt;
			double completeTimeSec = rq["ct"].AsDouble;
		   int unitsLeft =  rq ["n"].AsInt;
			if (unitsLeft > 0) {
				UPM.addResourceProduction (buildingID, 1, TID.TID_BUILDING_SPELL_HOUSE, TID.TID_MANA, unitsLeft, completeTimeSec, remainingSec);
			}
		}
	}
	//serialize the item inventory
	protected JSONNode getItemInventoryNode(ItemInventory itemInventory){
		
		// Saves the listed items together with every active item from each category. Locked and
		// empty items are left out, and in-use items also save their timer's complete time and the
		// IDs of the entities they affect.
		List <Item> itemArr = itemInventory.getAllItems();

		Dictionary <EItemCategory ,ItemCategory> iCD = itemInventory.getAllActiveItems ();
		foreach (KeyValuePair<EItemCategory, ItemCategory> p in iCD) {
			for (int i = 0; i < p.Value.getActiveItems ().Count; i++) {
				Item iTemp = p.Value.getActiveItems () [i];
				Debug.Log (iTemp.getTID () + " item is lock " + iTemp.isLock () + " item is Empty " + iTemp.isEmpty ());
				itemArr.Add (iTemp);
			}
		}

		SimpleJSON.JSONNode iRoot = JSONNode.Parse ("{}");
		SimpleJSON.JSONArray iArr = new JSONArray ();

		iRoot ["k"].AsInt =  itemInventory.getIndexStartLocked();

		for (int i = 0; i < itemArr.Count; i++) {
			Item item = itemArr [i];
		if (!item.isLock () && !item.isEmpty ()) {
			SimpleJSON.JSONClass iItem = new JSONClass ();

			iItem ["i"] = item.getID ().ToString();
			iItem ["t"] = ((int)item._model.TID).ToString();
			iItem ["l"] = (item._model.Level).ToString();
				if (item._model.ContainsItem) {

					SimpleJSON.JSONClass iItemC = new JSONClass ();
					ItemModel iContains = item.getContainsItemModel ();
					// When an item that holds another has no contained model yet, the best item of
					// its chest is chosen here with the Choosen probability type and saved, so the
					// load gets a fixed contained item.
					if (iContains == null) {
						ChestProb cProb = new ChestProb ();
						TID tid = item.getChestTID ();
						int lvl = item.getlevel ();
						iContains = cProb.getBestItemModel (BaseModel<ChestModel>.getByTID ((object)tid, lvl), ChestProb.ProbType.Choosen);
					}
					iItemC ["t"] = ((int)iContains.TID).ToString ();
					iItemC ["l"] = (iContains.Level).ToString ();
					iItem ["c"] = iItemC;
				} 

			// 'ct' stays "0" for items not in use, which loadItemInventory reads as a new item.
			iItem ["ct"] = "0";
			if (item.isInUse ()) {
				IItemBehavior iB = item.getBehavior ();
				TimePlanner tempT = iB.getTimePlanner ();
				iItem ["ct"] = (tempT.completeTimeSec).ToString ();
				SimpleJSON.JSONArray iEntitiesID = new JSONArray ();
				IList <int> eID = iB.getAffectedEntitiesID ();
				for (int j = 0; j < eID.Count; j++) {
					iEntitiesID.Add (eID [j].ToString ());
				}
				iItem ["ei"] = iEntitiesID;
			}
			iArr.Add (iItem);
		    }
		}
		iRoot ["i"] = iArr;
		return iRoot;
	}
	//equipped spell serialization
	protected JSONNode getSpellsEquipped(SpellEquipped spellEquipped){
		// Skips slots whose TID is 0, so only equipped spells are written, in slot order.
		JSONArray spellsArr = new JSONArray ();
		List<TID> tids = spellEquipped.getSpells ();
		for (int i = 0; i < tids.Count; i++) {
			if ((int)tids [i] != 0)
				spellsArr.Add (((int)tids [i]).ToString ());
		}
			
		return spellsArr;
	}
	//research info of the player
	protected JSONNode getReserachInfo(ResearchInfo researchInfo){
		// Writes one object per research TID, with its level converted from ObscuredInt to int and
		// its keys taken from JSONMapping.
		JSONArray attackGamestateArr = new JSONArray ();
		foreach (KeyValuePair<TID, ObscuredInt> p in researchInfo.getAllResearch()) {
			TID tid = p.Key;
			int level = p.Value;
			SimpleJSON.JSONNode riNode = JSON.Parse ("{}");
			riNode [JSONMapping.RI_TID] = Utils.getIntAsStringFromTID (tid);
			riNode [JSONMapping.RI_LEVEL] = level.ToString();
			attackGamestateArr.Add (riNode);
		}
		return attackGamestateArr;
	}
	//buildings serialization
	protected JSONNode getBuildingsNode(BattleMap battleMap){
		// Writes one node per building from buildingData, in the order BattleMap returns them.
		JSONArray buildingsNode = new JSONArray ();
		foreach (Building b in battleMap.getAllBuidings()) {
			buildingsNode.Add (buildingData (b));
		}
		return buildingsNode;
	}
	//enviroment entities serialization
	protected JSONNode getEnvEntitiesNode(BattleMap battleMap){
		JSONArray envEntitiesNode = new JSONArray ();
		foreach (EnvironmentEntity eEntity in SingletonMono<BattleMap>.Instance.getEnvEntities()) {
			envEntitiesNode.Add (getJSONNodeOf (eEntity));
		}
		return envEntitiesNode;
	}
	//an an entity serialization
	protected JSONNode getJSONNodeOf(EnvironmentEntity envEntity){
		// Writes an environment entity's ID, TID and cell, and in 'ct' its removal completion
		// time, or 0 when it is not being removed; loadEnvEntities resumes removal only for a
		// positive 'ct'.
		JSONNode pNode = JSONNode.Parse ("{}").AsObject;
		EnvironmentModel eModel = envEntity.envModel;
		BattleMapEntityController beController = envEntity.getController();
		pNode ["i"] = (envEntity.getID ().ToString());
		pNode ["t"] = ((int)eModel.TID).ToString();
		pNode ["x"] = envEntity.cell.x.ToString();
		pNode ["y"] = envEntity.cell.y.ToString();
		double upgradeTime = 0;
		if (beController.isRemoving()) {
			upgradeTime = beController.getBarHelper ().getCompletedTimeSec ();
		}
		pNode ["ct"] = upgradeTime.ToString();
		return pNode;
	}
	//trap sirializations
	protected JSONNode getTrapsNode(BattleMap battleMap){
		JSONArray trapsNode = new JSONArray ();
		// Each trap saves its level, its alive flag as "1" or "0", and an upgrade completion time
		// that is 0 unless it is upgrading, matching what loadTraps parses.
		foreach (Trap t in SingletonMono<BattleMap>.Instance.getAllTraps()) {
			JSONNode pNode = JSONNode.Parse ("{}").AsObject;
			TrapModel tModel = t.trapModel;
			BattleMapEntityController beController = t.getController();
			pNode ["i"] = (t.getID ().ToString());
			pNode ["t"] = ((int)tModel.TID).ToString();
			pNode ["l"] = (tModel.Level).ToString();
			pNode ["x"] = t.cell.x.ToString();
			pNode ["y"] = t.cell.y.ToString();
			pNode ["tr"] = t.isAlive() ? "1" : "0";
			double upgradeTime = 0;
			if (beController.isUpgrading()) {
				upgradeTime = beController.getBarHelper ().getCompletedTimeSec ();
			}
			pNode ["ct"] = upgradeTime.ToString();
			trapsNode.Add (pNode);
		}
		return trapsNode;
	}
	//caravan serialization
	protected JSONNode getCaravansNode(){
		// Starts from an empty list, so a missing CaravanManager yields an empty array; unoccupied
		// slots are skipped.
		IList<CaravanSlot> slotsArr = new List<CaravanSlot> ();

		CaravanManager cM = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
		if (cM != null) {
			CaravanManager cM1 = Singleton<DataPersistent>.Instance.getMainPlayer ().getCaravanM ();
			if (cM1 != null) {
				slotsArr = cM1.getCaravanSlots ();
			}
		}

		JSONArray caravans = JSONNode.Parse ("[]").AsArray;
		for (int i = 0; i < slotsArr.Count; i++) {
			CaravanSlot cSlot = slotsArr [i];
			if (!cSlot.occupy) {
				continue;
			}
			Caravan c = cSlot.caravan;
			string id = c.getID ().ToString ();
			TimePlanner tPlanner = c.getTimePlanner ();
			CartModel cModel = c._model;
			JSONNode cNode = JSONNode.Parse ("{}");
			cNode ["i"] = id;
			cNode ["t"] = ((int)cModel.TID).ToString();
			cNode ["ct"] = tPlanner.completeTimeSec.ToString();

			switch (cModel.TID) {
			case TID.TID_RESOURCE_KART:
				// Resource amounts are written only when the cart model contains resources, and a
				// treasure TID and level ('tt', 'cl') only when the model names a loot item.
				if (cModel.containsResource ()) {
					string gold = c.getResourceLoot (EResource.GOLD).ToString();
					string food = c.getResourceLoot (EResource.FOOD).ToString();
					string stones = c.getResourceLoot (EResource.STONES).ToString();
					string gems = c.getResourceLoot (EResource.GEMS).ToString();

					cNode ["g"] = gold;
					cNode ["f"] = food;
					cNode ["s"] = stones;
					cNode ["ge"] = gems;
				}

				if(!string.IsNullOrEmpty(cModel.LootItem)){ 
					TID tTemp = c.getTreasure();
					int lvl = c.getTreasureLevel();
					cNode ["tt"] = tTemp.ToStringAsInt ();
					cNode ["cl"] = (lvl).ToString();
				}
				break;
			case TID.TID_SUPPORT_ARMY_KART:
				// Support karts save the sender's name and their support army as a unit profile
				// array.
				cNode ["pn"] = c.getPlayerName ();
				cNode ["u"] = unitProfilesToJsonNode(c.getSquadRepresentation ().getSupportArmy());
				break;
			}
			caravans.Add (cNode);
		}

		return caravans;
	}
	//distribute the scouted resources among the storages
	protected void distributeAttackScoutCurResources(JSONNode playerInfoNode){
		// Spreads the gold, food and stones of the given player info over the storages through
		// BuildingManager; gems are not read.
		int gold = playerInfoNode ["g"].AsInt;
		int food = playerInfoNode ["f"].AsInt;
		int stones = playerInfoNode ["s"].AsInt;
		Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages (EResource.GOLD, gold);
		Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages (EResource.FOOD, food);
		Singleton<BuildingManager>.Instance.distributeResourcesAmoungStorages (EResource.STONES, stones);
	}
	//attack units serialization node
	protected JSONNode getAttackUnitsData(){
		// Writes one entry per current unit type with its TID, level and count; loadAttackUnits
		// reads only 't' and 'c' back.
		JSONArray AttackUnitsArrNode = new JSONArray();
		AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
		IIterator iter = attackSys.getCurUnitsIter ();
		while (iter.hasNext()) {
			JSONNode unitNode = JSONNode.Parse ("{}").AsObject;
			UnitProfiles.UnitP crr = (UnitProfiles.UnitP)iter.next();
			TID tid = crr.tid;
			int level = crr.level;
			int count = (int)crr.count;
			unitNode ["t"] = ((int)tid).ToString();
			unitNode ["l"] = level.ToString();
			unitNode ["c"] = count.ToString();
			AttackUnitsArrNode.Add (unitNode);
		}

		return AttackUnitsArrNode;
	}
	//quest info serialization
	public static SimpleJSON.JSONNode getQuestStateNode(DailyQuestSys questSys){
		// Writes the quest history in the form loadQuestSys reads: 'qi' holds the quest info and
		// 'ct' the next available time.
		SimpleJSON.JSONNode questNode = new SimpleJSON.JSONClass ();
		SimpleJSON.JSONNode qsArrN = new SimpleJSON.JSONArray ();

		QuestHistory qh = questSys.getQuestGuyHistory();
		bool isDoing = qh.isDoingAQuest ();

		questNode ["qi"] = qh.getQuestInfo ().ToString();
		questNode ["ct"] = qh.getNextAvailableQuestCt ().ToString();
		// The progress value is saved only while a quest is in progress, otherwise it is zero. "r"
		// holds the round's quests as loadQuestSys reads them.
		questNode ["c"] = isDoing ? questSys.getCurQuest ().getValue ().ToString() : "0";
		foreach (QuestModel qm in qh.getQuestRound ()) {
			SimpleJSON.JSONNode qmNode = new SimpleJSON.JSONClass ();
			qmNode ["t"] = qm.TID.ToStringAsInt ();
			qmNode ["l"] = qm.Level.ToString ();
			qsArrN.Add (qmNode);
		}
		questNode ["r"] = qsArrN;
		return questNode;
	}
	//chapter array info serialization
	public static SimpleJSON.JSONNode getChapterPerAreaNode(ChapterPerArea chPerArea){
		// Writes each chapter of the area with its model TID and level, its path, the index of its
		// quest in progress and its progress value. Chapters whose model has daily quests also get
		// a 'daq' object, in the form loadChapterPerArea reads.
		SimpleJSON.JSONArray questsNode = new SimpleJSON.JSONArray ();
		IList <Chapter> chApters = chPerArea.getAreaChapters ();
		for (int i = 0; i < chApters.Count; i++) {
			SimpleJSON.JSONNode questNode = new SimpleJSON.JSONClass ();
			Chapter c = chApters [i];
			QuestChapterModel qcModel = c.getChModel ();
			questNode ["t"] = qcModel.TID.ToStringAsInt ();
			questNode ["l"] = qcModel.Level.ToString ();
			JSONArray pathArrNode = new JSONArray ();
			IList <int> path = c.getPath ();
			for (int j = 0; j < path.Count; j++) {
				pathArrNode.Add (path [j].ToString ());
			}
			questNode ["p"] = pathArrNode;
			questNode ["d"] = c.getIndxDoing ().ToString ();

			if (c.getChModel ().hasDailyQuests ()) {
				SimpleJSON.JSONNode dNode = new SimpleJSON.JSONClass ();
				dNode ["dd"] = (c.isDailyQuest () ? "1" : "0");
				DailyQuests dq = c.getDailyQuests ();
				JSONArray dqArr = new JSONArray ();
				// Exactly Chapter.MAX_DAILY_QUESTS entries are written, each with its reward TID
				// and the TID of its quest model; no level is saved, and the loader uses level 1.
				for (int k = 0; k < Chapter.MAX_DAILY_QUESTS; k++) {
					DailyQuests.DQ currentDQ = dq.arr [k];
					SimpleJSON.JSONNode curDQNode = new SimpleJSON.JSONClass ();
					curDQNode ["rt"] = currentDQ.rewardTID.ToStringAsInt ();
					curDQNode ["t"] = currentDQ.node.getQuest ().getQuestModel ().TID.ToStringAsInt ();
					dqArr.Add (curDQNode);
				}
				dNode ["ar"] = dqArr;
			    dNode ["ct"] = dq.nextAvailable.ToString () ;
				questNode ["daq"] = dNode;
			}

			int val = 0;
			if (c.getIndxDoing () != -1) {//if the chapter is not doing a quest current value will be zero
				val = c.getQuestDoing ().getValue ();
			}
			questNode ["c"] = val.ToString ();
			questsNode.Add (questNode);
		}

		return questsNode; 
	}
	//battle map node serialization
	protected JSONNode getBattleMapNode(BattleMap battleMap, bool isVillage){
		// Writes the same four keys loadBattleMap reads: 'e', 't', 'b' and 'du'.
		JSONNode battleNode = JSONNode.Parse ("{}");
		battleNode ["e"] = getEnvEntitiesNode (battleMap);
		battleNode ["t"] = getTrapsNode(battleMap);
		battleNode ["b"] = getBuildingsNode(battleMap);
		battleNode["du"] = getDefenseUnits (SingletonMono<BattleMap>.Instance);
		return battleNode;
	}
	//resarch lab queue serialization
	protected JSONNode getResearchLabQueue(BattleMap battleMap){
		JSONArray researchQueue= new JSONArray ();
		// Writes at most one entry, and only when the map has exactly one lab that is researching
		// or paused. 'l' is the player's current level of the researched TID, which
		// loadResearchLabQueue lowers by one, and 'ct' comes from the time planner registered
		// under the lab's ID.
		IList <Building> researchLabs = battleMap.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB);
		if (researchLabs.Count == 1) {
			ResearchLab lab = (ResearchLab)researchLabs [0];
			if (lab.isResearchingOn () || lab.isResearchPaused ()) {
				JSONNode q = JSONNode.Parse ("{}").AsObject;
				q ["i"] = lab.getID ().ToString ();
				ICommonModel rModel = lab.getElementResearching ();
				q ["l"].AsInt = (int)Singleton<DataPersistent> .Instance.getMainPlayer().getReserachInfo().getLevel(rModel.getTID ());
				q ["t"] = ((int)(rModel.getTID ())).ToString ();
				q ["ty"] = ((int)(rModel.getTIDType ())).ToString ();
				TimePlanner tp = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner (lab.getID ());
				q ["ct"] = (tp.completeTimeSec).ToString ();
				researchQueue.Add (q);
			}
		}
		return researchQueue;

	}
	//production queue serialization
	private SimpleJSON.JSONNode getProductions(UnitProductionManager UPM){

		// Builds 'aq' with one node per unit production and 'rq' with at most one resource
		// production; with no resource production, 'rq' stays an empty object.
		IList<Productions.Production> productions = UPM.getAllProductions ();

		SimpleJSON.JSONNode prodNode = JSONNode.Parse ("{}").AsObject;
		JSONArray arrNode = new JSONArray ();
		JSONNode resourceProd = JSONNode.Parse ("{}").AsObject;
		// The remaining and complete times are written for the unit in progress of each
		// building's unit production queue.
		bool first = true;
		bool f = true;
		for (int i = 0; i < productions.Count; i++) {
			Productions.Production p = productions [i];
			first = true;
			SimpleJSON.JSONNode node = JSONNode.Parse ("{}").AsObject;
			node ["i"] = (p.buildingID).ToString ();
			JSONArray pMProd = new JSONArray ();
			if (p.isUnitProdution ()) {
				Productions.UnitProduction uProd = (Productions.UnitProduction)p;
				IIterator iter = uProd.getUnitProfiles ().getIterator ();
				if (first) {
					// Both times are truncated to whole seconds before being written.
					node ["tl"] = ((int)uProd.getTimeProtoypeInProgress ().remainingSecPerUnit).ToString ();
					node ["ct"] = ((int)uProd.getTimeProtoypeInProgress ().completeTimeFirstUnit).ToString ();
					first = false;
				}
				while (iter.hasNext()) {
					UnitProfiles.UnitP unitP = (UnitProfiles.UnitP)iter.next();
					int count = (int)unitP.count;
					TID tid = unitP.tid;
					int level = unitP.level;
					JSONNode pMU = new JSONClass ();

					pMU ["t"] = ((int)tid).ToString ();
					pMU ["l"] = (level).ToString ();
					pMU ["c"] = (count).ToString ();
					pMProd.Add (pMU);
				}	
				node ["q"] = pMProd;
				arrNode.Add (node);
			}else{ 
				Productions.ResourceProduction rP = (Productions.ResourceProduction)p;
				if (f) {
					f = false;//only need one
					node ["n"] = rP.nResourceUnits.ToString ();
					// The float and double times are truncated to whole seconds.
					node ["tl"] = ((int)((float)rP.remainingSec)).ToString ();
					node ["ct"] = ((int)((double)rP.completeTime)).ToString ();
					resourceProd = node;
				}
			}
		}
		prodNode ["aq"] = arrNode;
		prodNode ["rq"] = resourceProd;
		return prodNode;
	}
	//defense units serialization
	private SimpleJSON.JSONNode getDefenseUnits(BattleMap battleMap){
		IList<Building> cBuildings = battleMap.getAllBuidings ();//get all buildings of the battlemap
		JSONArray defenseUnitList = new JSONArray ();
		for (int i = 0; i < cBuildings.Count; i++) {
			if (cBuildings [i].buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY || cBuildings [i].buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY) { //if a defense unit is found serialize it with its squad
				DefenseArmy dAr = (DefenseArmy)cBuildings [i];
				JSONNode node = JSONNode.Parse ("{}").AsObject;
				JSONArray squadList = new JSONArray ();
				node ["i"] = dAr.getID ().ToString();
				// 't' is the unit TID, and 'is' lists the IDs of the current squad.
				node ["t"] = dAr.getUnitModel().TID.ToStringAsInt ();
				if (dAr.buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY) {//only need if is pve because attack will be loaded from the bm.du tag
					node ["l"] = dAr.getUnitModel ().Level.ToString ();
				}
					IList <Unit> squad = dAr.getSquad ();
					for (int j = 0; j < squad.Count; j++) {
				      squadList.Add (squad [j].getID ().ToString());
				    }
				node ["is"] = squadList;
				defenseUnitList.Add (node);
			}
		}
		return defenseUnitList;
	}
	//defense Units need to be loaded otherwise the unit will not spawn
	private void loadDefenseUnits(JSONNode defenseUnitsNode, BattleMap battleMap){
		// Sets each defense building's unit model and spawns its squad. The entry's 'i' is the
		// building's ID, looked up in EntityManager, so buildings must be loaded first; the unit
		// level comes from the battle map player's research info.
		jsonManager.onDefUnitsStartLoading ();
		JSONArray uNodeAr = defenseUnitsNode.AsArray;
		for (int i = 0; i < uNodeAr.Count; i++) {
			JSONNode dUnitNode = uNodeAr [i];
			int unitID = dUnitNode ["i"].AsInt;
			TID tid = (TID)dUnitNode ["t"].AsInt;
			DefenseArmy dArmy = (DefenseArmy)Singleton<EntityManager>.Instance.getEntityFromID (unitID);
			int lvl = (int)Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getReserachInfo().getLevel(tid);
			UnitModel uModel = null;
			uModel = BaseModel<UnitModel>.getByTID ((object)tid, lvl);
			dArmy.setUnitModel (uModel);
			// The squad size is the maximum for this unit's name in the DefenseArmyLevelModel
			// named after the building's level.
			DefenseArmyLevelModel DALM = BaseModel<DefenseArmyLevelModel>.FindByName (dArmy.buildingModel.Level.ToString(), 1);
			int unitsMax = DALM.getMaxUnits(uModel.Name);
			bool inCreation = dArmy.getController().isCreating() || dArmy.getController().isUpgrading();
			// IDs are taken and reported for every slot, but units are created only when the
			// building is neither being created nor upgrading. Example: a maximum of 4 on an
			// upgrading building reserves 4 IDs and creates no units.
			for (int j = 0; j < unitsMax; j++) {
				int id = AdminID.getNextValidID ();
				if(!inCreation)
					dArmy.createUnit(id);
				AdminID.lastUsedID(id);
			}
		}

		jsonManager.onDefUnitsWereLoaded ();
	}
	//load the meta-gameState necessary for the player
	protected void loadMetaGameState(JSONNode metaGameState){

		if (SingletonMono<SceneManager>.Instance.isVillage()) {//at the momentn only village has a timer that uses the globaltimeplanner
			double serverTime = metaGameState ["s"].AsDouble;
			// The deterministic random generator is seeded with 0 on each village load, before the
			// first-load check.
			Utils.initDeterministicRandom (0);
			if (!SingletonMono<SceneManager>.Instance.isLoadingForTheFirstTime ()) {//this check is made to avoid two consecutive sets if the serverTime
				SingletonMono<GlobalTimePlanner>.Instance.startWithServerTimeSec (serverTime);
			} 
		} 
	}
	//serialize of the meta-gameState
	protected JSONNode getMetaGameState(){
		// Writes fixed values: 'vp' as "4.00", and 's' and 'sd' as "0". The 's' that
		// loadMetaGameState reads as server time is therefore "0" in states saved here.
		JSONNode rNode = JSONNode.Parse ("{}").AsObject;
		rNode["vp"] = "4.00";

		rNode["s"] = "0";
		rNode["sd"] = "0";
		return rNode;
	}
	//load gamestate for the main player
	protected void loadMainPlayerGameState(JSONNode gameState){



		//gamestate nodes to process
		JSONNode pInfoNode = gameState["pi"];
		// Builds a new main player from the whole village state. The numbers in 'pi' are read up
		// front, but gold, food, mana and stones are applied only at the end, once the storages
		// exist.
		int gold = pInfoNode ["g"].AsInt;//read gold value
		int food = pInfoNode ["f"].AsInt;// read food value
		int gems = pInfoNode ["ge"].AsInt;// read gem value
		int stones = pInfoNode ["s"].AsInt;// read stone value
		string b = pInfoNode ["b"].Value;// read maxBuilders value
		int mana = pInfoNode ["ma"].AsInt;// read the player current mana value
		string playerXP = pInfoNode ["xp"].Value;// read player experience for the power level
		string playerLvl = pInfoNode ["l"].Value;// read player level
		int honor = pInfoNode ["h"].AsInt;
		short honorChange = (short)pInfoNode["hc"].AsInt ;
		// int.Parse throws if 'l' is missing or not numeric.
		int playerLvlI = int.Parse(playerLvl);

		//game state class
		Player.PlayerInfo mainPlayerInfo = getPlayerInfo(gameState["pi"]);
		ResourceManager mainPlayerResourceMan = new ResourceManager ();

		mainPlayerResourceMan.setCurrentValue (EResource.GEMS, gems);
		mainPlayerResourceMan.setMaxValue (EResource.BUILDER, int.Parse (b));
		mainPlayerResourceMan.setCurrentValue (EResource.BUILDER, int.Parse (b));//not all builders are busy at the start.

		// Experience is held as a total: the accumulated XP of all levels below the current one
		// plus the XP within it. Example: level 3 with xp 40 gives 540 if getAcumXP(2) returns
		// 500; getPlayerGameState subtracts the same sum when saving.
		int totalXP = PowerLevelExperienceModel.getAcumXP(playerLvlI - 1) + int.Parse(playerXP);
		mainPlayerResourceMan.setCurrentValue (EResource.EXPERIENCE, totalXP);

		SupportSys mainPlayerSupportSys = new SupportSys ();
		AttackSys mainPlayerAttackSys = new AttackSys (mainPlayerSupportSys);
		MoveBaseSys baseSys = new MoveBaseSys (gameState ["mbcdct"].AsInt);

		ScoutSys mainPlayerScoutSys = new ScoutSys ();
		ManaSys mainPlayerManaSys = new ManaSys ();
		DailyQuestSys questSys = new DailyQuestSys ();
		ChapterPerArea chPerArea = new ChapterPerArea ();
		GarnoVik.Replay.ReplaySys replaySys = new GarnoVik.Replay.ReplaySys ();

		CaravanManager cX = new CaravanManager (6, 3, 5f, 2f);

		// On a reload, the big map move info of the previous player's attack, scout, support and
		// base systems is copied to the new ones, so moves on the big map carry over.
		if (!SingletonMono<SceneManager>.Instance.isLoadingForTheFirstTime ()) {
			Player pRef = Singleton<DataPersistent>.Instance.getMainPlayer ();
			/*Save big map info of the units*/
			BigMapUnitMoveInfo ba = pRef.getAttackSys ().getMoveInfo ();
			BigMapUnitMoveInfo ca = pRef.getScoutSys ().getMoveInfo ();
			BigMapUnitMoveInfo da = pRef.getSupportSys ().getMoveInfo ();
			BigMapUnitMoveInfo ea = pRef.getBigMapMoveBaseSys ().getMoveInfo ();
			/*set it back*/
			mainPlayerAttackSys.setBigMapMoveInfo (ba);
			mainPlayerScoutSys.setBigMapMoveInfo (ca);
			mainPlayerSupportSys.setBigMapMoveInfo (da);
			baseSys.setBigMapMoveInfo (ea);
			// The previous player's army and mana stop taking the production events, which the new ones take.
			pRef.getAttackSys ().dispose ();
			UnitProductionManager.Instance.OnProduceAUnit -= pRef.getAvaliableManaSys ().onProduceAUnitHandler;
		}

		ItemInventory mainPlayerItemInventory = new ItemInventory ();
		SpellEquipped mainPlayerSpellsEquipped = new SpellEquipped ();
		ResearchInfo mainPlayerResearchInfo = new ResearchInfo ();
		Honor honorH = new Honor ();
		honorH.setHonor (honor, honorChange);
		ClanSys clanSys = new ClanSys (true);

		loadClanInfo (gameState["clan"], clanSys);

		// Achievements are built straight from the 'ach' node.
		AchievementSys achievementSys = new AchievementSys (gameState["ach"], 0);

		CaptureManager captureManager = new CaptureManager ();
		JSONNode captureN = gameState["pves"];
		loadCaptureManager (captureN, captureManager);//load massive data

		JSONNode rResarchInfoNode = gameState["ri"];
		loadResearchInfo (rResarchInfoNode, mainPlayerResearchInfo);

		JSONNode spellEpNode = gameState["se"];
		loadSpellsEquipped (spellEpNode, mainPlayerSpellsEquipped);

		loadReplays (gameState ["ry"], replaySys);
		// Replays are removed from the state node once loaded, so later steps and the caller's
		// node no longer hold them.
		gameState.Remove ("ry");

		Player mainPlayer = new Player (true, mainPlayerInfo, mainPlayerAttackSys, mainPlayerScoutSys, mainPlayerSupportSys, baseSys, mainPlayerManaSys, questSys, chPerArea, mainPlayerItemInventory, mainPlayerSpellsEquipped, mainPlayerResearchInfo
			, mainPlayerResourceMan, replaySys, cX, captureManager, honorH, clanSys, achievementSys);
		DataPersistent.Instance.setPlayer (mainPlayer, true);//set the player in the singleton for all scripts to have access to it.


		// In the tutorial's enter state the load stops here. The player exists, but its level,
		// quests, base, units, items, productions and stored resources are not loaded.
		if (SingletonMono<GameInfo>.Instance.playingTutorial && SingletonMono<TutorialDirector>.Instance.getState() == TutorialDirector.TutorialStates.enterTutorial) {
			return;
			}

		mainPlayer.getPlayerInfo ().setPlayerLevel (int.Parse (playerLvl));//set player experience and level
		mainPlayer.getPlayerInfo ().setPlayerXP (int.Parse (playerXP));
			
		JSONNode questSNode = gameState ["qst"];
		if (questSNode != null) {
		if(!string.IsNullOrEmpty(questSNode.ToString())){//only process the not null quests
			loadQuestSys (questSNode, questSys, int.Parse (playerLvl));
		  }
		}

		JSONArray chapterPerArea = 	gameState ["aqst"].AsArray;
		loadChapterPerArea (chapterPerArea, chPerArea);
	    /********************************************************************************************************/
		/*The supports need to be loaded first so the units can be assigned to the support base if this happen*/
		/********************************************************************************************************/
		IDictionary<int, UnitProfiles> supportUnitsDict = new Dictionary<int, UnitProfiles> (3);//support unit profile MAP

		JSONNode bmN = gameState ["bm"];//load the battleMap
		loadMainPlayerBase (bmN, supportUnitsDict);

		JSONNode AUFANode = gameState ["au"];

	    loadAttackUnits (AUFANode, mainPlayerAttackSys);//load the unit for the main player, general arr of data
		loadSupportUnits (supportUnitsDict, mainPlayerSupportSys);//load the units for the support
		identifyWhichUnitsAreSentToAttakOrSupport (mainPlayerSupportSys, mainPlayerAttackSys);//identify
		/*After all the previous operation are made the items can be loaded*/
		JSONNode iiN = gameState ["ii"];
		loadItemInventory (iiN, mainPlayerItemInventory);//load item inventory

		/*After all the previous operation are made the productions can be loaded if this is made before the building will produce double*/
		JSONNode pqN = gameState ["pq"];
		loadProductions (pqN, SingletonMono<UnitProductionManager> .Instance);//load productionQueues of all buildings
		JSONNode rlqN = gameState ["rq"];
		loadResearchLabQueue (rlqN, SingletonMono<BattleMap> .Instance);//load the queue of the research
		/*set the values calculated in the resourceM because now that everything is ready the storage should be calculated*/
		mainPlayerResourceMan.setCurrentValue (EResource.GOLD, gold);
		mainPlayerResourceMan.setCurrentValue (EResource.FOOD, food);
		mainPlayerResourceMan.setCurrentValue (EResource.MANA, mana);
		mainPlayerResourceMan.setCurrentValue (EResource.STONES, stones);
		// Population is the housing space of the units loaded above, so it is set after
		// loadAttackUnits.
		mainPlayerResourceMan.setCurrentValue (EResource.POBLATION, mainPlayerAttackSys.getHousingSpaceAllUnits());
		// Each stored amount is then spread over the storage buildings loaded with the base.
		mainPlayerResourceMan.distributeResourcesAmountStorages (EResource.GOLD);
		mainPlayerResourceMan.distributeResourcesAmountStorages (EResource.FOOD);//distribute food again
		mainPlayerResourceMan.distributeResourcesAmountStorages (EResource.MANA);//distribute mana again
		mainPlayerResourceMan.distributeResourcesAmountStorages (EResource.STONES);	
	}
	//load the main player base
	protected void loadMainPlayerBase(JSONNode battleMapNode, IDictionary<int, UnitProfiles> supportUnitsDict){
		// Passes null for gameState; the main player's defense armies get their units from the
		// 'du' node through loadDefenseUnits instead.
		loadBattleMap(battleMapNode, null, supportUnitsDict);
	}
	//get dictionary with updated player info
    private Player.PlayerInfo getPlayerInfo(JSONNode playerInfoNode){
		// Copies the 18 'pi' fields into a dictionary under the same keys. Numbers are stored as
		// int and 'sct' as double, 'm' becomes a Point, and 'ai', 'mi', 'pn' and 'pid' are kept as
		// strings; getPlayerInfoAsJson writes them back.
		Dictionary<string, object> data = new Dictionary<string, object>(18);
	    data["t"] = playerInfoNode ["t"].AsInt;
		data["l"] = playerInfoNode ["l"].AsInt;
		data["m"] = new Point(playerInfoNode["m"]["x"].AsInt, playerInfoNode["m"]["y"].AsInt);
		data["sct"] = playerInfoNode["sct"].AsDouble;
		data["ai"] = playerInfoNode["ai"].Value;
		data["mi"] = playerInfoNode["mi"].Value;
		data["xp"] = playerInfoNode ["xp"].AsInt;
		data["ma"] = playerInfoNode ["ma"].AsInt;
		data["b"] = playerInfoNode ["b"].AsInt;
		data["ge"] = playerInfoNode ["ge"].AsInt;
		data["f"] = playerInfoNode ["f"].AsInt;
		data["g"] = playerInfoNode ["g"].AsInt;
		data["s"] = playerInfoNode ["s"].AsInt;
		data["pn"] = playerInfoNode ["pn"].Value;
		data["pid"] = playerInfoNode["pid"].Value;
		data["h"] = playerInfoNode["h"].AsInt;
		data["hc"] = playerInfoNode["hc"].AsInt;
		data ["cr"] = playerInfoNode ["cr"].AsInt;
		return new Player.PlayerInfo(data);
	}
	//get a JsonNode with all the player data
	public static JSONNode getPlayerInfoAsJson(Player.PlayerInfo playerInfo){
		// Inverse of getPlayerInfo: writes every dictionary entry as a string and 'm' as a nested
		// x, y object. The casts need 't' stored as int and 'm' as Point, as getPlayerInfo stores
		// them.
		JSONNode pInfo = new JSONClass();
		IDictionary<string, object> data = playerInfo.getData();
		pInfo["t"] = ((int)(data["t"])).ToString();
		pInfo["l"] = (data["l"]).ToString();
		pInfo["m"]["x"] = ((Point)data["m"]).x.ToString();
		pInfo["m"]["y"] = ((Point)data["m"]).y.ToString();
		pInfo["sct"] = (data["sct"]).ToString();
		pInfo["ai"] = (data["ai"]).ToString();
		pInfo["mi"] = (data["mi"]).ToString();
		pInfo["xp"] = (data["xp"]).ToString();
		pInfo["ma"] = (data["ma"]).ToString();
		pInfo["b"] = (data["b"]).ToString();
		pInfo["ge"] = (data["ge"]).ToString();
		pInfo["f"] = (data["f"]).ToString();
		pInfo["g"] = (data["g"]).ToString();
		pInfo["s"] = (data["s"]).ToString();
		pInfo["pn"] = (data["pn"]).ToString();
		pInfo["pid"] = (data["pid"]).ToString();
		pInfo["h"] = (data["h"]).ToString();
		pInfo["hc"] = (data["hc"]).ToString();
		pInfo ["cr"] = (data ["cr"]).ToString ();
		return pInfo;
	}
		
	/// <summary>
	/// Builds the opponent player and loads its base. In a replay the state sits under 'dgs', as
	/// prepareReplayLog stores it, while pCurGameState keeps the outer node for prepareReplayLog.
	/// </summary>
	protected void loadEnemyPlayerGameState(JSONNode gameState){
		JSONNode pCurGameState = gameState;
		if (SingletonMono<SceneManager>.Instance.isReplay()) {
			gameState = gameState ["dgs"];
		} 

		Player.PlayerInfo pInfo = getPlayerInfo(gameState ["pi"]);
		ResearchInfo ri = new ResearchInfo ();
		JSONNode resInfo = gameState ["ri"];
		loadResearchInfo (resInfo, ri);
		ClanSys clanSys = new ClanSys (false);
		loadClanInfo(gameState["clan"], clanSys);
		// The opponent player gets only its info, research and clan; every other system is null.
		Player player = new Player (false, pInfo, null, null, null, null, null, null, null, null, null, ri, null, null, null, null, null, clanSys, null);
		DataPersistent.Instance.setPlayer (player, false);
		IDictionary<int, UnitProfiles> supportUnitsDict = new Dictionary<int, UnitProfiles> (3);//support unit profile MAP
		JSONNode bmN = gameState ["bm"];//load the battleMap
		loadBattleMap (bmN, gameState, supportUnitsDict);
		JSONNode curP = gameState ["pi"];
		// The opponent's gold, food and stones are spread over its storages after its buildings
		// exist.
		distributeAttackScoutCurResources (curP);
		SupportSys sp = new SupportSys ();
		loadSupportUnits (supportUnitsDict, sp);
		if (SingletonMono<SceneManager>.Instance.isAttack()) {//this only on attack
			Singleton<DataPersistent>.Instance.getMainPlayer ().getReplaySys ().setMediaRecorder (true);//only in attack the mediaRecord is turn on
			prepareReplayLog (pCurGameState, Singleton<DataPersistent>.Instance.getMainPlayer ().getReplaySys ());
		}
	}

    /**
     * load the clan info from a gamestate node
     * 
     * */
    private void loadClanInfo(JSONNode node, ClanSys clanSys)
    {
        ClanInfo ci = getGameStateClanInfo(node);
        clanSys.setClanInfo(ci);
    }

    /**
     * get a node and return the clan info
     * 
     * */
    public static ClanInfo getGameStateClanInfo(JSONNode node)
    {
        // Returns null when the node is null; otherwise copies the name, tag, icon fields, honor
        // and ID.
        ClanInfo info = null;
        if (node != null)
        {
            info = new ClanInfo();
            info.name = node["cn"].Value;
            info.tag = node["ct"].Value;
            info.iconBannerColor = node["cbc"].AsInt;
            info.iconSymbol = node["cic"].AsInt;
            info.iconSymbolColor = node["cicc"].AsInt;
            info.honor = node["ch"].AsInt;
            info.id = node["ci"].Value;
        }

        return info;
    }

    /**
     * get a clanInfo and returns a clanInfo node
     * 
     * */
    private JSONNode getGameStateClanInfoNode(ClanSys clanSys)
    {
        // Writes the same seven keys getGameStateClanInfo reads.
        JSONNode node = new JSONClass();

        ClanInfo info = clanSys.getClanInfo();
        node["cn"] = info.name;
        node["ct"] = info.tag;
        node["cbc"] = info.iconBannerColor.ToString();
        node["cic"] = info.iconSymbol.ToString();
        node["cicc"] = info.iconSymbolColor.ToString();
        node["ch"] = info.honor.ToString();
        node["ci"] = info.id;

        return node;
    }

	/// <summary>
	/// Builds the skeleton replay log of an attack and hands it to the media recorder. The log
	/// holds an ID, an expiry time, the attacker's info and clan under 'ai', a copy of the defender
	/// state under 'dgs' and an empty battle info under 'bi'.
	/// </summary>
	private void prepareReplayLog(JSONNode playerState, GarnoVik.Replay.ReplaySys replaySys){
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		SimpleJSON.JSONNode rLog = JSONNode.Parse("{}").AsObject;
		rLog["i"] = AdminID.getNextValidID().ToString();
		// The expiry is the current time plus REPLAY_EXPIRES_DAYS days in seconds. Example: a
		// current time of 1000 and 7 days give 1000 + 7 * 86400 = 605800.
		rLog["ex"] = ((int)(SingletonMono<GlobalTimePlanner>.Instance.nowSec()) + BaseModel<GlobalsModel>.FindByName("REPLAY_EXPIRES_DAYS", 1).NumberValue * 86400).ToString();
		rLog["ai"]["pi"] = getPlayerInfoAsJson(mainPlayer.getPlayerInfo());
		//this special values are from villageRes because the main player Player info is from the scout phase and this values get to 0 because there are no resources
		rLog["ai"]["pi"]["ma"] = (mainPlayer.getResourceM().getCurrentValue(EResource.MANA)).ToString();
		rLog["ai"]["pi"]["g"] = (mainPlayer.getResourceM().getCurrentValue(EResource.GOLD)).ToString();
		rLog["ai"]["pi"]["f"] = (mainPlayer.getResourceM().getCurrentValue(EResource.FOOD)).ToString();
		rLog["ai"]["pi"]["s"] = (mainPlayer.getResourceM().getCurrentValue(EResource.STONES)).ToString();
		rLog["ai"]["pi"]["ge"] = (mainPlayer.getResourceM().getCurrentValue(EResource.GEMS)).ToString();
		rLog["ai"]["pi"]["b"] = (mainPlayer.getResourceM().getMaxValue(EResource.BUILDER)).ToString();
		rLog["ai"]["pi"]["ma"] = (mainPlayer.getResourceM().getCurrentValue(EResource.MANA)).ToString();
		rLog["ai"]["pi"]["xp"] = (mainPlayer.getResourceM().getCurrentValue(EResource.EXPERIENCE)).ToString();
        if (mainPlayer.getClanSys().hasClan())
            rLog["ai"]["clan"] = getGameStateClanInfoNode(mainPlayer.getClanSys());
		// The copy is made through a string round trip, so the removals below do not touch the
		// loaded state. Queues, units, quests, spells, items, replays, captures and caravans are
		// dropped from the copy.
		SimpleJSON.JSONNode gsCopy = JSONNode.Parse(playerState.ToString()).AsObject; 
		gsCopy.Remove("pq");
		gsCopy.Remove("rq");
		gsCopy.Remove("au");
		gsCopy.Remove("qst");
		gsCopy.Remove("se");
		gsCopy.Remove("ii");
		gsCopy.Remove("ry");
		gsCopy.Remove("pves");
		gsCopy.Remove("c");
		rLog["dgs"] = gsCopy;

		JSONNode battleInfo = JSONNode.Parse("{}").AsObject;
		// The node is attached before it is filled; the writes below still reach rLog because it
		// holds the same node. Times start at -1, loot and 'd' at 0, and the 'ai' and 'sq' lists
		// start empty.
		rLog["bi"] = battleInfo;
		battleInfo["ts"]["st"] = "-1";
		battleInfo["ts"]["ct"] = "-1";
		battleInfo["r"]["g"] = "0";
		battleInfo["r"]["f"] = "0";
		battleInfo["d"] = "0";
		battleInfo["ai"] = new JSONArray();
		battleInfo["sq"] = new JSONArray();
		replaySys.getMediaRecorder().createReplayLog(rLog);
	}

	/// <summary>
	/// Parses the whole state as a replay log and passes it to aboutToPlayReplay;
	/// loadPlayerGameState calls this before loading the enemy from 'dgs'.
	/// </summary>
	private void loadReplayLog (JSONNode gameState, GarnoVik.Replay.ReplaySys replaySys){
		GarnoVik.Replay.ReplayLog log = new GarnoVik.Replay.ReplayLog (gameState);
		replaySys.aboutToPlayReplay(log);
	}
	//serializate the village gamestate
	public JSONNode getPlayerGameState(Player player){
		// Writes the village state under the keys loadMainPlayerGameState reads. The player info
		// is refreshed from the ResourceManager before writing, so the saved amounts are the live
		// ones.
		JSONNode metaGameState = getMetaGameState();
		
		Player.PlayerInfo pInfo = player.getPlayerInfo();
		ResourceManager rM = player.getResourceM();

		JSONNode playerInfo = getPlayerInfoAsJson(pInfo);
		playerInfo["g"] = (rM.getCurrentValue(EResource.GOLD)).ToString();
		playerInfo["f"] = (rM.getCurrentValue(EResource.FOOD)).ToString();
		playerInfo["s"] = (rM.getCurrentValue(EResource.STONES)).ToString();
		playerInfo["ge"] = (rM.getCurrentValue(EResource.GEMS)).ToString();
		playerInfo["b"] = (rM.getMaxValue(EResource.BUILDER)).ToString();
		playerInfo["ma"] = (rM.getCurrentValue(EResource.MANA)).ToString();
		// Saves XP relative to the current level by subtracting the accumulated XP of the lower
		// levels, the inverse of the load.
		playerInfo["xp"] = (rM.getCurrentValue(EResource.EXPERIENCE) - PowerLevelExperienceModel.getAcumXP(playerInfo["l"].AsInt - 1)).ToString();

		JSONNode AttackUnitsV = new JSONArray();
		JSONNode questInfo = new SimpleJSON.JSONClass (); 

		AttackUnitsV = getAttackUnitsData ();
		questInfo = getQuestStateNode (player.getDailyQuestSys());

		JSONNode itemInventory = getItemInventoryNode(player.getItemInventory());
		JSONNode spellsEquipped = getSpellsEquipped (player.getSpellEquipped());
		JSONNode rInfo = getReserachInfo(player.getReserachInfo());
		JSONNode battleMap = getBattleMapNode(SingletonMono<BattleMap>.Instance, true);
		JSONNode productionQueue = getProductions(SingletonMono<UnitProductionManager>.Instance);
		JSONNode researchLabQueue = getResearchLabQueue(SingletonMono<BattleMap>.Instance);

		JSONNode gameState = JSONNode.Parse ("{}").AsObject;
		gameState ["meta"] = metaGameState;
		gameState ["pi"] = playerInfo;
		gameState ["au"]= AttackUnitsV;
		gameState ["qst"] = questInfo;
		gameState ["se"] = spellsEquipped;
		gameState ["ii"] = itemInventory;
		gameState ["ri"] = rInfo;
		gameState ["bm"] = battleMap;
		gameState ["pq"] = productionQueue;
		gameState ["rq"] = researchLabQueue;
		gameState ["c"] = getCaravansNode();

		return gameState;
	}
    //process the big map nodes
    public void loadBigMapNodesState(SimpleJSON.JSONNode cellIDState, int fromIndx, int count, BigMap bigMap)
    {
        // Reads count nodes of 'n', starting at fromIndx, into a fixed array of 1369 slots and
        // adds the successful ones to the cell's graph in one batch.
        SimpleJSON.JSONArray nodes = cellIDState ["n"].AsArray;
        int cellID = cellIDState["i"].AsInt;

        BigMapNodeInfo[] nodeInfos = new BigMapNodeInfo[1369];

        int succesLoaded = 0;
        for (int i = 0; i < count; i++)
        {
            SimpleJSON.JSONClass node = nodes[i + fromIndx].AsObject;
            // A node that fails to parse leaves its slot to be overwritten by the next one, so
            // successes stay packed at the front. Example: count 3 with the second node failing
            // fills slots 0 and 1 and passes 2.
            nodeInfos[succesLoaded] = new BigMapNodeInfo();
            if (!setBigMapNodeInfoFromJSON(nodeInfos[succesLoaded], node))
                continue;
            succesLoaded++;
        }

        bigMap.getGraph().addNodeInfosBatch(nodeInfos, cellID, succesLoaded);
    }

	/// <summary>
	/// This is the public entry point for loading. It sets the battle map's player for the scene
	/// and applies the meta node. It then loads the main player in the village, the enemy in scout
	/// or attack, or the replay log followed by the enemy in a replay.
	/// </summary>
	public void loadPlayerGameState(JSONNode gameState){
		SceneManager SM = SingletonMono<SceneManager>.Instance;
		bool isVillage = SM.isVillage ();
		bool isAttack = SM.isAttack ();
		bool isScout = SM.isScout ();
		bool isReplay = SM.isReplay ();
		Singleton<DataPersistent>.Instance.updatePlayerOfTheBattleMap (isVillage);
		JSONNode metaGS = gameState ["meta"];
		loadMetaGameState (metaGS);
	 
		if (isVillage) {
			loadMainPlayerGameState (gameState);
			// The state node is recycled after village, scout and attack loads, but not after a
			// replay.
			gameState.recycle ();
		} else if (isScout || isAttack) {
			loadEnemyPlayerGameState (gameState);
			gameState.recycle ();
		} else if (isReplay) {
			loadReplayLog(gameState, Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys());
			loadEnemyPlayerGameState (gameState);
		}
	}
    //serialize the big map nodes of a cell, skipping moving bases and environment
    public SimpleJSON.JSONNode getBigMapNodesCellIDState(IList<BigMapNodeInfo> cellIdNodes)
    {
        SimpleJSON.JSONArray nodes = new SimpleJSON.JSONArray();
        for (int i = 0; i < cellIdNodes.Count; i++)
        {
            if (cellIdNodes[i].model.TID != TID.TID_BIG_MAP_NODE_MOVE_BASE && !cellIdNodes[i].model.isEnv())
            {
                SimpleJSON.JSONNode node = getBigMapGNState(cellIdNodes[i]);
                nodes.Add(node);
            }
        }
        return nodes;
    }

    public SimpleJSON.JSONNode getBigMapCellIDState(int cellID)
    {
        return null;
    }
    //serialize one big map node
    protected SimpleJSON.JSONNode getBigMapGNState(BigMapNodeInfo nodeInfo)
    {
        // Writes one big map node, with times truncated to whole seconds. The capture ID and name
        // are prefixed with an empty string, so null values are saved as empty text.
        SimpleJSON.JSONClass node = new SimpleJSON.JSONClass().AsObject;
        node["i"] = nodeInfo.ID.ToString();
        node["t"] = nodeInfo.model.TID.ToStringAsInt();
        node["m"]["x"] = nodeInfo.cell.x.ToString();
        node["m"]["y"] = nodeInfo.cell.y.ToString();
        node["n"] = nodeInfo.playerName;
        node["sct"] = ((int)nodeInfo.shieldCompleteTime).ToString();
        node["fct"] = ((int)nodeInfo.fireCompleteTime).ToString();
        node["dct"] = ((int)nodeInfo.deadCompleteTime).ToString();
        node["ai"] = nodeInfo.area;
        node["o"] = ((int)nodeInfo.online).ToString();
        node["ua"] = nodeInfo.underAttack.ToString();
        node["l"] = nodeInfo.model.Level.ToString();
        node["c"]["i"] = string.Empty + nodeInfo.capturedId;
        node["c"]["n"] = string.Empty + nodeInfo.capturedName;
        node["c"]["fct"] = nodeInfo.freeCt.ToString();
        return node;
    }

    /// <summary>
    /// Returns the move as JSON text rather than a node. The common fields come first; army and
    /// support moves then add their unit profiles, resource moves add rewards and chests, and base
    /// and scout moves add nothing.
    /// </summary>
    public static string getBigMapMoveInfoAsJSON(BigMapMoveInfo moveInfo)
    {
        SimpleJSON.JSONNode move = JSONNode.Parse("{}").AsObject;
        move["i"] = moveInfo.moveID.ToString();
        move["t"] = moveInfo.moveTID.ToStringAsInt();
        move["l"] = (moveInfo.level).ToString();
        // Appending an empty string turns a null name or player ID into empty text.
        move["n"] = moveInfo.name + string.Empty;
        move["pid"] = moveInfo.playerID + string.Empty;
        move["oid"] = moveInfo.nodeOriginID;
        move["did"] = moveInfo.nodeDestinationID;
        move["ox"] = moveInfo.origin.x.ToString();
        move["oy"] = moveInfo.origin.y.ToString();
        move["dx"] = moveInfo.dest.x.ToString();
        move["dy"] = moveInfo.dest.y.ToString();
        move["ct"] = moveInfo.completeTime.ToString();

        switch (moveInfo.moveTID)
        {
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                BigMapUnitMoveInfo b = (BigMapUnitMoveInfo)moveInfo;
                move["u"] = unitProfilesToJsonNode(b.army);
                move["su"] = unitProfilesToJsonNode(b.supportArmy);
                break;
            case TID.TID_BIG_MAP_MOVABLE_BASE:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
                break;
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                BigMapResourceMoveInfo bmrmi = (BigMapResourceMoveInfo)moveInfo;
                SimpleJSON.JSONNode reward = new SimpleJSON.JSONClass();
                reward["g"] = bmrmi.goldReward.ToString();
                reward["f"] = bmrmi.foodReward.ToString();
                reward["s"] = bmrmi.stonesReward.ToString();
                reward["ge"] = bmrmi.gemsReward.ToString();
                SimpleJSON.JSONArray chests = new SimpleJSON.JSONArray();
                IList<ChestModel> chestsRef = bmrmi.chestsModels;
                // With no chest list, the 'ch' array is written empty.
                if (chestsRef != null)
                {
                    for (int i = 0; i < chestsRef.Count; i++)
                    {
                        SimpleJSON.JSONNode chest = JSONNode.Parse("{}").AsObject;
                        chest["t"] = chestsRef[i].TID.ToStringAsInt();
                        chest["l"] = chestsRef[i].Level.ToString();
                        chests.Add(chest);
                    }
                }
                move["ch"] = chests;
                move["r"] = reward;
                break;
        }
        return move.ToString();
    }

    /// <summary>
    /// Inverse of getBigMapMoveInfoAsJSON: the factory of the given MoveController builds the move,
    /// which starts in ReadyToSend.
    /// </summary>
    public static BigMapMoveInfo getBigMapMoveInfoFromJSON(SimpleJSON.JSONNode moveN, MoveController moveController)
    {
        int moveID = moveN["i"].AsInt;
        TID moveTID = (TID)moveN["t"].AsInt;
        int level = moveN["l"].AsInt;
        // Levels of 0 or less are raised to 1.
        level = level > 0 ? level : 1;
        string name = moveN["n"].Value;
        string pid = moveN["pid"].Value;
        string originN_ID = moveN["oid"].Value;
        string destN_ID = moveN["did"].Value;
        Point origin = new Point(moveN["ox"].AsInt, moveN["oy"].AsInt);
        Point dest = new Point(moveN["dx"].AsInt, moveN["dy"].AsInt);
        double completeTime = moveN["ct"].AsDouble;
        BigMapMoveInfo move = null;
        switch (moveTID)
        {
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
            case TID.TID_BIG_MAP_MOVABLE_BASE:
                UnitProfiles army = null;
                UnitProfiles suppArmy = null;
                if (moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY || moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT)
                {
                    army = jsonNodeToUnitProfiles(moveN["u"].AsArray);
                    suppArmy = jsonNodeToUnitProfiles(moveN["su"].AsArray);
                }
                else if (moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT)
                {
                    army = new UnitProfiles();
                    army.addUnits(TID.TID_SCOUTER, 1, 1);
                }
                else if (moveTID == TID.TID_BIG_MAP_MOVABLE_BASE)
                {
                    army = new UnitProfiles();
                    army.addUnits(TID.TID_DONKEY, 1, 1);
                }
                BigMapMoveInfo.Action action;
                // The follow-up action is Destroy when the player ID equals the destination node
                // ID, and for base and support moves; otherwise the move waits and then returns.
                if(pid == destN_ID || moveTID == TID.TID_BIG_MAP_MOVABLE_BASE || moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT)
                {
                    action = BigMapMoveInfo.Action.Destroy;
                }
                else
                {
                    action = BigMapMoveInfo.Action.WaitThenReturn;
                }
                move = moveController.getBigMapMovesFactory().createBigMapUnitMoveInfo(moveID,
                                                                                name,
                                                                                pid,
                                                                                originN_ID,
                                                                                destN_ID,
                                                                                origin,
                                                                                dest,
                                                                                BigMapMoveInfo.Action.ReadyToSend,
                                                                                action,
                                                                                completeTime,
                                                                                army,
                                                                                suppArmy,
                                                                                moveTID,
                                                                                level,
                                                                                null);
                break;
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                int rGold = moveN["r"]["g"].AsInt;
                int rFood = moveN["r"]["f"].AsInt;
                int rGems = moveN["r"]["ge"].AsInt;
                int rStones = moveN["r"]["s"].AsInt;
                SimpleJSON.JSONArray chestNodes = moveN["ch"].AsArray;
                IList<ChestModel> chestModels = null;
                // An empty chest array gives a null chest list.
                if (chestNodes.Count > 0)
                {
                    chestModels = new List<ChestModel>();
                    for (int i = 0; i < chestNodes.Count; i++)
                    {
                        SimpleJSON.JSONNode chest = chestNodes[i];
                        chestModels.Add(BaseModel<ChestModel>.getByTID((TID)chest["t"].AsInt, chest["l"].AsInt));
                    }
                }
                move = moveController.getBigMapMovesFactory().createBigMapResourceMoveInfo(moveID,
                                                                                    name,
                                                                                    pid,
                                                                                    originN_ID,
                                                                                    destN_ID,
                                                                                    origin,
                                                                                    dest,
                                                                                    BigMapMoveInfo.Action.ReadyToSend,
                                                                                    BigMapMoveInfo.Action.Destroy,
                                                                                    completeTime,
                                                                                    rGold,
                                                                                    rFood,
                                                                                    rGems,
                                                                                    rStones,
                                                                                    chestModels,
                                                                                    null);
                break;

        }
        // Each loaded move starts with an empty list of boost time stamps.
        move.boostsTimeStamps = new List<double>();
        return move;
    }

    /**
     *   set the node info that has to be downloaded from the big map
     * */
    public static bool setBigMapNodeInfoFromJSON(BigMapNodeInfo nodeInfo, SimpleJSON.JSONNode bigMapNode)
    {
        // Fills nodeInfo from one big map node and returns true. Any exception, such as
        // non-numeric 'x' or 'y' text, is logged and returns false, leaving nodeInfo partly
        // filled.
        try
        {
            SimpleJSON.JSONClass n_x_y = bigMapNode["m"].AsObject;
            Point cell = new Point(int.Parse((string)n_x_y["x"]), int.Parse((string)n_x_y["y"]));
            TID nodeTID = (TID)bigMapNode["t"].AsInt;
            int level = bigMapNode["l"].AsInt;
            level = level > 0 ? level : 1;
            // The model is looked up at level 1 or above.
            nodeInfo.model = BaseModel<BigMapNodeModel>.getByTID((object)nodeTID, level);
            nodeInfo.ID = bigMapNode["_id"].Value;
            nodeInfo.cell = cell;
            nodeInfo.playerName = bigMapNode["n"].Value;
            nodeInfo.shieldCompleteTime = bigMapNode["sct"].AsInt;
            nodeInfo.fireCompleteTime = bigMapNode["fct"].AsInt;
            nodeInfo.deadCompleteTime = bigMapNode["dct"].AsInt;
            nodeInfo.crowns = bigMapNode["cr"].AsInt;
            nodeInfo.online = bigMapNode["o"].AsInt;
            nodeInfo.underAttack = bigMapNode["ua"].AsInt;
            nodeInfo.honorPoints = bigMapNode["h"].AsInt;
            nodeInfo.repairCompleteTime = bigMapNode["rct"].AsInt;
			nodeInfo.lifes = bigMapNode["thl"].AsByte;
			// Zero lives are read as the MAX_TOWN_HALL_LIVES global.
			if (nodeInfo.lifes <= 0) {
				nodeInfo.lifes = (byte)BaseModel<GlobalsModel>.FindByName ("MAX_TOWN_HALL_LIVES", 1).NumberValue;
			}
            SimpleJSON.JSONNode clan = bigMapNode["clan"];
            if (clan != null)
            {
                nodeInfo.clanId = clan["ci"].Value;
                nodeInfo.clanTag = clan["ct"].Value;
                nodeInfo.clanHonor = clan["ch"].AsInt;
                nodeInfo.clanBannerColor = clan["cbc"].AsByte;
                nodeInfo.clanIcon = clan["cic"].AsByte;
                nodeInfo.clanIconColor = clan["cicc"].AsByte;

            }
            else
            {
                // Without a clan node, the clan fields are reset to empty text and 0.
                nodeInfo.clanId = nodeInfo.clanTag = string.Empty;
                nodeInfo.clanHonor = nodeInfo.clanBannerColor = nodeInfo.clanIcon = nodeInfo.clanIconColor = 0x0;
            }
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error loading the Node: " + bigMapNode.ToString() + " e " + e);

        }
        return false;
    }

    /// <summary>
    /// Writes one object per unit entry with its TID, level and count, and a null profile gives an
    /// empty array; jsonNodeToUnitProfiles reads it back.
    /// </summary>
    public static SimpleJSON.JSONArray unitProfilesToJsonNode(UnitProfiles uph)
    {
        SimpleJSON.JSONArray unitProfiles = new SimpleJSON.JSONArray();
        if (uph != null)
        {
            IIterator iter = uph.getIterator();
            while (iter.hasNext())
            {
                UnitProfiles.UnitP unit = (UnitProfiles.UnitP)iter.next();
                SimpleJSON.JSONNode u = new SimpleJSON.JSONClass();
                u["t"] = unit.tid.ToStringAsInt();
                u["l"] = unit.level.ToString();
                u["c"] = unit.count.ToString();
                unitProfiles.Add(u);
            }
        }


        return unitProfiles;
    }

    public static UnitProfiles jsonNodeToUnitProfiles(SimpleJSON.JSONArray unitsArr)
    {
        // Adds each entry's count of units of that TID and level to a new profile.
        UnitProfiles profile = new UnitProfiles();
        for (int i = 0; i < unitsArr.Count; i++)
        {
            SimpleJSON.JSONNode node = unitsArr[i].AsObject;
            TID moveTID = (TID)node["t"].AsInt;
            int level = node["l"].AsInt;
            int count = node["c"].AsInt;
            profile.addUnits(moveTID, level, count);
        }
        return profile;
    }

    public static SimpleJSON.JSONArray unitControllerToJsonArr(UnitInfoController unitController)
    {
        // Groups units by TID: the level is taken from the first unit of each type, and the count
        // is the number of units. Example: three units of one TID at levels 2, 2 and 3 are written
        // as level 2, count 3. Each list must hold at least one unit.
        IDictionary<TID, List<UnitInfoController.UnitInfo>> unitsDict = unitController.getUnitInfosByTID();
        SimpleJSON.JSONArray arr = new SimpleJSON.JSONArray();
        foreach (TID tid in unitsDict.Keys)
        {
            IList<UnitInfoController.UnitInfo> unitsFromType = unitsDict[tid];
            int nivel = unitsFromType[0].level;
            int count = unitsFromType.Count;
            SimpleJSON.JSONNode u = new SimpleJSON.JSONClass();
            u["t"] = tid.ToStringAsInt();
            u["l"] = nivel.ToString();
            u["c"] = count.ToString();
            arr.Add(u);
        }

        return arr;
    }

    public static UnitInfoController jsonNodeToUnitController(SimpleJSON.JSONArray unitsArr)
    {
        // Expands each entry into count single units, each with a new ID from
        // AdminID.getNextValidID. Example: an entry with count 3 adds three units of that TID and
        // level.
        UnitInfoController unitInfoCont = new UnitInfoController();
        for (int i = 0; i < unitsArr.Count; i++)
        {
            SimpleJSON.JSONNode node = unitsArr[i].AsObject;
            TID moveTID = (TID)node["t"].AsInt;
            int level = node["l"].AsInt;
            int count = node["c"].AsInt;
            while(count-- > 0)
            {
                int ID = AdminID.getNextValidID();
                unitInfoCont.addUnitInfo(ID, moveTID, level);
            }
        }

        return unitInfoCont;
    }
}
