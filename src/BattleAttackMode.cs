/*
 * Runs an attack battle against a big-map node. While the battle runs it turns controller and
 * entity events into quest trigger actions on the main player's trigger system. When the battle
 * ends it sends an analytics event, records the spawned army as dead on the main player's army
 * move, and sends that army home. Outside the tutorial it also settles crowns, builds the
 * end-battle JSON for the server, and recalls a scout headed to the same node. The constructor
 * subscribes to most events, but the unit and spell handlers are attached only once the battle map
 * scene has loaded.
 */
using PelriTor.Framework.TriggerSys;
using UnityEngine;
using System.Collections.Generic;
using GarnoVik;
using Warlanders;
using SimpleJSON;
using GarnoVik.Replay;
using Facebook.Unity;

public class BattleAttackMode : BattleScoutMode {

	/// <summary>
	/// Set only by updateMana, as the mana held after the battle minus the mana held before it.
	/// </summary>
	private int manaBattleDiff;
	/// <summary>
	/// The main player's army move toward the current scene's player, fetched in the constructor.
	/// endBattle writes the dead army into it, and checkDestroyedNode compares its destination
	/// node.
	/// </summary>
	private BigMapUnitMoveInfo attackUnitMoveInfo;
	/// <summary>
	/// Lets the quest-target trigger fire at most once per battle; startBattle clears it.
	/// </summary>
	private bool questNotifyOnce;
	private GarnoVikTriggerSys triggerSys;

	//move
	protected Point origin;
	protected Point dest;

	#region public functions

	/// <summary>
	/// The base BattleScoutMode constructor has already set nodeInfo and battleCtrl by the time
	/// these subscriptions run.
	/// </summary>
	public BattleAttackMode (BattleManager attackM) : base(attackM)
	{
		battleCtrl.OnCurStarsChanged += onCurStarsChanged;
		battleCtrl.OnStartBattle += startBattle;
		BattleMapGameEntity.ResourceStolenEvent += onResourceStolenHandler;
		BattleMapGameEntity.BuildingDestroyedEvent += onBuildingDestroyed;
		// When the buildings finish loading, prepareForBattle builds the attack items for the
		// controller.
		SingletonMono<JSONManager>.Instance.OnBuildingsWereLoaded += prepareForBattle;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		SingletonMono<SceneManager>.Instance.OnMapSceneStartLoading += onBigMapStartLoading;
		triggerSys = Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys();

		string movingPlayerID = SingletonMono<SceneManager>.Instance.getCurScenePlayerID();
		string mainPlayerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		// The move is looked up by main player, scene player and army unit type. The cast throws
		// if the stored move info is of another type, and a null result fails at the next line.
		attackUnitMoveInfo = (BigMapUnitMoveInfo)SingletonMono<BigMap>.Instance.getMoveController().getMoveInfo(mainPlayerID, movingPlayerID, TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY);
		origin = attackUnitMoveInfo.origin;
		dest = attackUnitMoveInfo.dest;
	}

	#endregion

	#region ListenerHandlers
	
	void onBattleMapSceneWasLoaded() {

		// Tutorial battles send no NodeUpdate to the server.
		if(!SingletonMono<GameInfo>.Instance.playingTutorial) {
			Point playerPosition = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getMapCell();
			
			JSONNode jsonNode =  JSONNode.Parse("{}").AsObject;
			jsonNode["i"] = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID();
			// SimpleJSON creates the nested "m" and "n" objects on assignment through a missing
			// key, so no explicit object setup is needed.
			jsonNode["m"]["x"] = playerPosition.x.ToString();
			jsonNode["m"]["y"] = playerPosition.y.ToString();
			// The current time in seconds plus 240, truncated to an int and sent as a string; e.g.
			// nowSec 1000.7 gives "1240".
			jsonNode["n"]["ua"] = ((int)(SingletonMono<GlobalTimePlanner>.Instance.nowSec() + 4 * 60)).ToString();		
			
			Warlanders.Networking.Client.emitCmd(Warlanders.Networking.CMD.NodeUpdate, jsonNode.ToString());
		}

		// Spawns, deaths and spells that happen before this subscription are not reported as
		// triggers; onGameClose detaches these handlers.
		BattleMapGameEntity.UnitPostSpawnEvent += onUnitSpawnHandler;
		BattleMapGameEntity.UnitDiedEvent += onUnitDiedHandler;
		BattleMapGameEntity.SpellSpawnEvent += onSpellSpawnHandler;

		loadUnitInBattleCount();
	}

	/// <summary>
	/// Ignores changes before the battle starts and changes that add no stars. For stars going from
	/// 1 to 3, take_stars is triggered with the count 2.
	/// </summary>
	void onCurStarsChanged(int curStars, int incremented) {
		if(battleCtrl.isBattleStarted() && incremented >= 1) {
			bool isTargetQuest = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys().isNodeATargetOfQuestSys(nodeInfo);
			if(isTargetQuest && !questNotifyOnce) {
				questNotifyOnce = true;
				triggerSys.trigger((int)TAction.attack_specific_quest_target, nodeInfo.model.Name, nodeInfo.model.Level, 1);
			}
			triggerSys.trigger((int)TAction.take_stars, nodeInfo.model.Name, nodeInfo.model.Level, incremented);
		}
	}

	/// <summary>
	/// Only gold, food and stones map to a steal action; any other resource TID leaves none and
	/// triggers nothing.
	/// </summary>
	void onResourceStolenHandler(BuildingResource buildingResource, int stolen) {
		TID eResource = buildingResource.resourceModel.TID;
		TAction tAction = TAction.none;
		switch(eResource){
			case TID.TID_GOLD:
				tAction = TAction.steal_gold;
				break;
			case TID.TID_FOOD:
				tAction = TAction.steal_food;
				break;
			case TID.TID_STONES:
				tAction = TAction.steal_stones;
				break;
		}
		
		if(tAction != TAction.none) {
			triggerSys.trigger((int)tAction, nodeInfo.model.Name, nodeInfo.model.Level, stolen);
		}
	}

	void onBuildingDestroyed(Building building) {
		// Walls are not counted as destroyed buildings.
		if(building.buildingModel.TID != TID.TID_BUILDING_WALL) {
			triggerSys.trigger((int)TAction.destroy_building, nodeInfo.model.Name, nodeInfo.model.Level, 1);
		}
	}

	void onUnitDiedHandler(Unit unit){
		// Only units whose team action is attack count toward destroy_unit.
		if(unit.getTeamAction() == TeamAction.attack) {
			triggerSys.trigger((int)TAction.destroy_unit, nodeInfo.model.Name, nodeInfo.model.Level, 1);
		}
	}

	void onUnitSpawnHandler(Unit unit){
		// Each spawned unit reports its own name and level, then its housing space under an action
		// with an empty name and level -1.
		triggerSys.trigger((int)TAction.attack_with_specific_unit, unit.unitModel.Name, unit.unitModel.Level, 1);
		triggerSys.trigger((int)TAction.amount_of_housing_space_used, string.Empty, -1, unit.unitModel.HousingSpace);
	}

	void onSpellSpawnHandler(Spell spell) {
		// Spells follow the same pattern, with the mana cost as the amount.
		triggerSys.trigger((int)TAction.cast_specific_spell, spell.spellModel.Name, spell.spellModel.Level, 1);
		triggerSys.trigger((int)TAction.amount_of_mana_used, string.Empty, -1, spell.spellModel.ManaCost);
	}

	#endregion

	void startBattle(){
		questNotifyOnce = false;
	}

	/// <summary>
	/// The base call runs first; then analytics, then the big-map result, then the destroyed-node
	/// check, in that order.
	/// </summary>
	protected override void endBattle ()
	{
		base.endBattle ();

		// The destroyed fraction is scaled to a whole percent; e.g. 0.456 becomes 45.6 and rounds
		// to 46.
		int curDestroyedPct = Mathf.RoundToInt(battleCtrl.getBattleInfo().getCurPercentageDestroyed() * 100);
		
		string targetType = string.Empty;
		// A node TID not listed here leaves targetType as an empty string.
		switch(nodeInfo.model.TID){
		case TID.TID_BIG_MAP_NODE_PVP:
			targetType = "pvp";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_GOLD_A:
			targetType = "pve_gold";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_FOOD_A:
			targetType = "pve_food";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_A:
			targetType = "pve_goldfood";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_CHEST_A:
			targetType = "pve_chest";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_BOSS_A:
			targetType = "pve_boss";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_FOOD_MINE_A:
			targetType = "pve_food_mine";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_GOLD_MINE_A:
			targetType = "pve_gold_mine";
			break;
		case TID.TID_BIG_MAP_NODE_PVE_GOLDFOOD_MINE_A:
			targetType = "pve_goldfood_mine";
			break;
		}
		
		int lvl = battleCtrl.getBattleInfo().getLevel();

		//calculate units and squads
		int unitsUsed = 0;
		IList<AttackItem> items = attackM.getAttackItems().getItems();
		for(int k = 0; k<items.Count; k++){
			TID tid = items[k].getAttackItemTID();
			// A squad adds its own spawn count, not the counts of its member units.
			if(tid == TID.TID_ATTACK_ITEM_UNIT || tid == TID.TID_ATTACK_ITEM_SQUAD){
				int spawnCount = items[k].getSpawnCount();
				unitsUsed += spawnCount;
			}
		}
		
		//calculate mana
		int mana = Mathf.Min(battleCtrl.getAttackItems().getCurrentMana(),Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA));
		// Mana is capped at the player's maximum, and mana stolen during the battle is subtracted
		// from it. For example, 50 before the battle, 30 remaining and 10 stolen give 50 - (30 -
		// 10) = 30 used.
		int manaUsed = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys().getManaBeforeBattle() - (mana - battleCtrl.getManaStolenOnBattle());
		
		//loot
		int goldLoot = battleCtrl.getBattleInfo().getCurResourceReward(EResource.GOLD);
		int foodLoot = battleCtrl.getBattleInfo().getCurResourceReward(EResource.FOOD);

		//analytics event end_battle
		CustomEventsSystem.sendEvent_end_battle(curDestroyedPct, targetType, lvl, unitsUsed, manaUsed, goldLoot, foodLoot);
		
		generateBigMapBattleInfo();
		
		if(!SingletonMono<GameInfo>.Instance.playingTutorial) {
			checkDestroyedNode();
		}
	}

	/// <summary>
	/// Applies the battle outcome to the main player's big-map state and sends it to the server.
	/// Spawned army items are recorded as dead and the army move is recalled home. Outside the
	/// tutorial the method also updates crowns and leagues, builds and sends the EndBattle JSON,
	/// pushes the quest state, and logs the first-battle Facebook achievement.
	/// </summary>
	void generateBigMapBattleInfo(){
		
		Player mainP = Singleton<DataPersistent>.Instance.getMainPlayer();

		#region update lootsy
		BattleInfo battleInfo = battleCtrl.getBattleInfo();
		
		//calculate gold, food and stones to give during battle and add it to the player
		int goldLoot = battleInfo.getCurResourceReward(EResource.GOLD);
		int foodLoot = battleInfo.getCurResourceReward(EResource.FOOD);
		int stonesLoot = battleInfo.getCurResourceReward(EResource.STONES);
		//extra loot per star
		int goldExtraLootPerStars = battleInfo.getCurExtraLootPerStarReward(EResource.GOLD);
		int foodExtraLootPerStars = battleInfo.getCurExtraLootPerStarReward(EResource.FOOD);
		int stonesExtraLootPerStars = battleInfo.getCurExtraLootPerStarReward(EResource.STONES);
		
		//generate mission info
		
		int retrievedStars = battleInfo.getCurStars();
		IDictionary<ChestModel, int> retrievedTreasures = battleInfo.getCurTreasures();
		
		AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
		AttackItems attackItems = attackM.getAttackItems();
		IList<AttackItem> items = attackItems.getItems();

		// Every spawned unit item is treated as dead and added to armyDead with its TID, level and
		// spawn count. Any spawned squad marks the whole support army as dead.
		for(int i=0; i<items.Count; i++){
			AttackItem item = items[i];
			switch(item.getAttackItemTID()){
			case TID.TID_ATTACK_ITEM_UNIT:
			case TID.TID_ATTACK_ITEM_SQUAD:
				
				bool isUnit = (item.getAttackItemTID() == TID.TID_ATTACK_ITEM_UNIT);
				int spawnCount = item.getSpawnCount();
				// Here break only leaves the switch, so the loop moves on to the next item.
				if(spawnCount == 0){
					//didnt spawn this units
					break;
				}
				if(isUnit){
					// armyDead is created lazily, so earlier entries on the move info are kept and
					// added to.
					if(attackUnitMoveInfo.armyDead == null){
						attackUnitMoveInfo.armyDead = new UnitProfiles();
					}
					attackUnitMoveInfo.armyDead.addUnits(item.getTID(), item.getLevel(), spawnCount);
				}else{
					attackUnitMoveInfo.supportArmyDead = true;
				}
				break;
			}
		}
		#endregion
		
		MovableItem unitMove = null;
		// sendUnitMoveToMyBase fills unitMove through the ref. Only when it succeeds is the move
		// stepped once with zero elapsed time.
		bool canMove = attackSys.sendUnitMoveToMyBase(ref unitMove, BigMapMoveInfo.Action.SendInmediate, BigMapMoveInfo.Action.MoveRecall);
		if(canMove){
			unitMove.update(0);		
		}
		
		#region rivalry
		// Returning here also skips the JSON, the EndBattle command, the quest command and the
		// achievement check.
		if(SingletonMono<GameInfo>.Instance.playingTutorial){
			//no crowns during the tutorial
			return;
		}
		
		int playerOldCrowns = mainP.getPlayerInfo().getCrowns();
		int targetOldCrowns = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getCrowns();
		int playerCurCrowns = 0;
		int targetCurCrowns = 0;

		// Returns the new crown totals of both sides, computed from their old totals, the stars
		// taken and the node model.
		BattleUtils.calculateCrownsAfterBattle(nodeInfo.model, playerOldCrowns, targetOldCrowns, retrievedStars, out playerCurCrowns, out targetCurCrowns);

		//quest crowns
		if(playerCurCrowns > playerOldCrowns){
			triggerSys.trigger((int)TAction.take_crowns, string.Empty, -1, playerCurCrowns - playerOldCrowns);
		}		

		//quest Leagues
		mainP.getLeagues().checkStateChanged(playerCurCrowns);
		
		//generate json
		JSONNode anObj = new JSONClass();
		JSONArray buildingArr = new JSONArray();
		anObj["r"]["b"] = buildingArr;
		// Written with two decimals; e.g. 0.456 becomes "0.46".
		anObj["d"] = battleInfo.getCurPercentageDestroyed().ToString("0.00");
		
		IList<Building> buildings = SingletonMono<BattleMap>.Instance.getAllBuidings();
		int totalBuildingLoot = 0;
		int totalFoodLoot = 0;
		int totalGoldLoot = 0;
		// Each food collector and gold mine adds its id and stolen amount to "r.b", and its amount
		// to the matching total.
		for(int i = 0; i<buildings.Count; i++){
			if(buildings[i].buildingModel.TID == TID.TID_BUILDING_FOOD_COLLECTOR){
				BuildingResource buildingR = (BuildingResource)buildings[i];
				totalFoodLoot += buildingR.getLootyStolen();
				JSONNode buildingJson = JSONNode.Parse("{}").AsObject;
				buildingJson["i"] = buildingR.getID().ToString();
				buildingJson["v"] = buildingR.getLootyStolen().ToString();
				buildingArr.Add(buildingJson);
			}else if(buildings[i].buildingModel.TID == TID.TID_BUILDING_GOLD_MINE){
				BuildingResource buildingR = (BuildingResource)buildings[i];
				totalGoldLoot += buildingR.getLootyStolen();
				JSONNode buildingJson = JSONNode.Parse("{}").AsObject;
				buildingJson["i"] = buildingR.getID().ToString();
				buildingJson["v"] = buildingR.getLootyStolen().ToString();
				buildingArr.Add(buildingJson);
			}
		}
		
		#region get max barn capacity
		//calculate max storage capacibilty
		int goldSpace = goldLoot - totalGoldLoot;
		int foodSpace = foodLoot - totalFoodLoot;
		int stonesSpace = stonesLoot - totalBuildingLoot;
		
		// Capacity is max minus current. The loot plus the per-star extra is clamped to it: max
		// 1000 and current 900 give capacity 100, so 80 + 40 = 120 is sent as 100.
		int curGoldCapacity = mainP.getResourceM().getMaxValue(EResource.GOLD) - mainP.getResourceM().getCurrentValue(EResource.GOLD);
		int goldReturnForEachStar = Mathf.Clamp(goldLoot + goldExtraLootPerStars, 0, curGoldCapacity);
		int curFoodCapacity = mainP.getResourceM().getMaxValue(EResource.FOOD) - mainP.getResourceM().getCurrentValue(EResource.FOOD);
		int foodReturnForEachStar = Mathf.Clamp(foodLoot + foodExtraLootPerStars, 0, curFoodCapacity);
		int curStonesCapacity = mainP.getResourceM().getMaxValue(EResource.STONES) - mainP.getResourceM().getCurrentValue(EResource.STONES);
		int stonesReturnForEachStar = Mathf.Clamp(stonesLoot + stonesExtraLootPerStars, 0, curStonesCapacity);
		#endregion

		// "ai" holds the attacker id and "di" the defender id, taken from the battle-map player.
		anObj["ai"] = mainP.getPlayerInfo().getPlayerID();
		anObj["di"] = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getPlayerID();
		anObj["r"]["g"] = goldSpace.ToString(); 
		anObj["r"]["f"] = foodSpace.ToString();
		anObj["r"]["s"] = stonesSpace.ToString();
		JSONNode stolenObj = JSONNode.Parse("{}").AsObject;
		anObj["r"]["l"] = stolenObj;
		stolenObj["g"] = goldReturnForEachStar.ToString(); 
		stolenObj["f"] = foodReturnForEachStar.ToString();
		stolenObj["s"] = stonesReturnForEachStar.ToString();
		// Each chest key writes its TID as an int string and its level under "r.ch".
		if(retrievedTreasures.Count > 0){
			//t: chest type
			//l: chest level
			foreach(ChestModel cm in retrievedTreasures.Keys){
				anObj["r"]["ch"]["t"] = cm.TID.ToStringAsInt();
				anObj["r"]["ch"]["l"] = cm.Level.ToString();
			}
		}
		anObj["s"] = battleInfo.getCurStars().ToString();
		
		//calculate mana and queue size
		int mana = Mathf.Min(battleCtrl.getAttackItems().getCurrentMana(),mainP.getResourceM().getMaxValue(EResource.MANA));
		// Unlike the capped mana above, this uses the raw current mana: 50 before the battle, 10
		// stolen and 30 remaining give 30 used.
		int manaUsed = mainP.getAvaliableManaSys().getManaBeforeBattle() + battleCtrl.getManaStolenOnBattle() - battleCtrl.getAttackItems().getCurrentMana();
		anObj["mau"].AsInt = manaUsed;
		anObj["ma"].AsInt = mana;
		
		JSONArray unitsArr = new JSONArray();
		anObj["u"] = unitsArr;
		JSONArray supportUnitsArr = new JSONArray();
		anObj["su"] = supportUnitsArr;
		// "u" lists only unit items that spawned. Squads are reported in "su" as the full support
		// army profile, and only when a squad spawned and a support army exists.
		for(int i = 0; i < items.Count; i++){
			TID tid = items[i].getAttackItemTID();
			if(tid == TID.TID_ATTACK_ITEM_UNIT){
				int spawnCount = items[i].getSpawnCount();
				if(spawnCount == 0){
					continue;
				}
				TID t = items[i].getTID();
				int l = items[i].getLevel();
				JSONNode unitNode = JSONNode.Parse("{}").AsObject;
				unitsArr.Add(unitNode);
				unitNode["t"] = t.ToStringAsInt();
				unitNode["l"] = l.ToString();
				unitNode["s"] = spawnCount.ToString();
			}
		}
		if(attackUnitMoveInfo.supportArmy != null && attackUnitMoveInfo.supportArmyDead){
			IIterator iter = attackUnitMoveInfo.supportArmy.getIterator();
			while(iter.hasNext()){
				UnitProfiles.UnitP p = (UnitProfiles.UnitP)iter.next();
				JSONNode unitNode = JSONNode.Parse("{}").AsObject;
				supportUnitsArr.Add(unitNode);
				unitNode["t"] = p.tid.ToStringAsInt();
				unitNode["l"] = p.level.ToString();
				unitNode["s"] = p.count.ToString();
			}
		}

		anObj["acr"] = playerCurCrowns.ToString();
		anObj["dcr"] = targetCurCrowns.ToString();

		MediaRecorder mediaRec = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaRecorder();
		JSONNode replays = JSONNode.Parse("{}").AsObject;
		replays["sry"] = mediaRec.getShortReplay();
		replays["lry"] = mediaRec.getLongReplay();
		anObj["ry"] = replays;

		JSONNode analiticsObj = generateAnaliticsData();

		anObj["an"] = analiticsObj;
		
		Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.EndBattle,Warlanders.Networking.CMDExtensions.saredObjCMD, anObj.ToString());
		
		// The chapter state is sent only while a quest is in progress or has a reward to claim.
		QuestSys qSys = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
		if(qSys.isDoingAQuest() || qSys.isThereAnyQuestToClaim()){
			Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().sendCmd();
		}

		#region check achievements
		string fbPassiveQuests = null;
		// An empty attack replay log counts as the player's first battle.
		int lastAchievement = mainP.getReplaySys().getAttackReplaysLog().Count;
		
		
		if(lastAchievement == 0){
			//first battle FaceBook achievement
			fbPassiveQuests = "1";
		}
		
		#endregion

		#region send FaceBook achievements
		if(fbPassiveQuests != null)
		{
			Dictionary<string, object> fbLogEventParameters = new Dictionary<string, object>(1);
			fbLogEventParameters["fb_description"] = fbPassiveQuests;
			// Logged through the Facebook SDK as a standard achievement app event, with no value
			// to sum.
			FB.LogAppEvent("fb_mobile_achievement_unlocked", null, fbLogEventParameters);
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Loads that start before the battle ends are ignored. The first one after the end
	/// unsubscribes this handler.
	/// </summary>
	void onBigMapStartLoading(IScene oldScene, IScene newScene) {
		if(!battleCtrl.isBattleEnded())
			return;

		SingletonMono<SceneManager>.Instance.OnMapSceneStartLoading -= onBigMapStartLoading;
	}


	/// <summary>
	/// After a battle with at least one star, a scout that is heading to or waiting at the same
	/// destination node as the army is sent home with the node-destroyed action.
	/// </summary>
	void checkDestroyedNode(){
		int curStars = battleCtrl.getBattleInfo().getCurStars();
		if(curStars > 0){
			ScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
			if(scoutSys.getMoveInfo() != null) {
				if(scoutSys.getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest
				   || scoutSys.getMoveInfo().moveState == BigMapMoveInfo.MoveState.GoToDest) {
					
					bool isSameDestNode = scoutSys.getMoveInfo().nodeDestinationID == attackUnitMoveInfo.nodeDestinationID;
					if(isSameDestNode) {
						//stop scout
						MovableItem movable = null;
						scoutSys.sendUnitMoveToMyBase(ref movable, BigMapMoveInfo.Action.SendInmediate, BigMapMoveInfo.Action.MoveOnNodeDestroyed);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Does nothing without a spell house. Otherwise it applies the after-minus-before mana
	/// difference to the player's mana; e.g. 40 before and 25 after gives -15.
	/// </summary>
	void updateMana(){
		//mana calc
		ManaSys manaSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
		if(!manaSys.hasSpellHouse()){
			return;
		}
		
		
		int manaBeforeBattle = manaSys.getManaBeforeBattle();
		int manaAfterBattle = battleCtrl.getAttackItems().getCurrentMana();
		
		manaBattleDiff = manaAfterBattle - manaBeforeBattle;
		bool weConsumeMana = manaBattleDiff > 0;
		int manaInQueueBeforeBattle = manaSys.getManaUnitsInQueueBeforeBattle();
		// curMana and maxMana are read before modifyCurrentValue, so they hold the values from
		// before the update.
		int curMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);
		int maxMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);
		//update with the proper value
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.MANA, manaBattleDiff);
		
		//check forValid queues
		bool areTherePendingQueues = manaInQueueBeforeBattle > 0;
		
		int manaToAdd = 0;
		int manaManufactured = 0;
		// pendingManaToCreate cancels out in manaToAdd, leaving queued mana plus capped
		// after-battle mana minus max. For example, queue 20, before 40, diff 10 and max 45 cap
		// the after value to 45, giving 20 + 45 - 45 = 20.
		if(areTherePendingQueues && weConsumeMana){
			//were spend queues
			int pendingManaToCreate = curMana - manaBeforeBattle;
			manaManufactured = pendingManaToCreate;
			int manaAfterSpenSomeQueues = manaBeforeBattle + manaBattleDiff;
			manaAfterSpenSomeQueues = manaAfterSpenSomeQueues > maxMana ? maxMana : manaAfterSpenSomeQueues;
			manaToAdd = manaInQueueBeforeBattle - pendingManaToCreate + manaAfterSpenSomeQueues + pendingManaToCreate - maxMana;
		}
		
		int curManaAfter = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);
		int maxManaAfter = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);
	}

	#region IScene impl

	/// <summary>
	/// The base call detaches endBattle and turns move notifications back on; then the entity and
	/// scene handlers subscribed here are removed.
	/// </summary>
	public override void onGameClose ()
	{
		base.onGameClose ();
		if(battleCtrl != null) {
			battleCtrl.OnStartBattle -= startBattle;
			BattleMapGameEntity.ResourceStolenEvent -= onResourceStolenHandler;
			BattleMapGameEntity.BuildingDestroyedEvent -= onBuildingDestroyed;
			BattleMapGameEntity.UnitPostSpawnEvent -= onUnitSpawnHandler;
			BattleMapGameEntity.UnitDiedEvent -= onUnitDiedHandler;
			BattleMapGameEntity.SpellSpawnEvent -= onSpellSpawnHandler;
		}
		SingletonMono<JSONManager>.Instance.OnBuildingsWereLoaded -= prepareForBattle;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
	}

	#endregion

	#region Analitics
	
	/// <summary>
	/// Builds the "an" node of the EndBattle JSON, reading the controller and items from the
	/// BattleMap singleton's attack manager.
	/// </summary>
	private JSONNode generateAnaliticsData()
	{
		JSONNode analiticsObj = new JSONClass();

		BattleController bController = SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController();
		BattleInfo battleInfo = bController.getBattleInfo();
		
		AttackItems attackItems = SingletonMono<BattleMap>.Instance.getAttackManager().getAttackItems();
		IList<AttackItem> items = attackItems.getItems();

		//calculate housingSpace per army/supportArmy
		int housingSpaceUsed = 0;
		int currentUnits = 0;
		int mana = 0;
		int manaUsed = 0;
		int housingSpaceAvailable = 0;
		// A unit with housing 2, start count 10 and spawn count 6 adds 12 used and 20 available,
		// so "hab" becomes 8. Squads add the same amounts for each member unit.
		for(int i = 0; i<items.Count; i++){
			AttackItem item = items[i];
			switch(item.getAttackItemTID()){
			case TID.TID_ATTACK_ITEM_UNIT:
				UnitModel uModel = BaseModel<UnitModel>.getByTID(item.getTID(), item.getLevel());
				housingSpaceUsed += uModel.HousingSpace * item.getSpawnCount();
				housingSpaceAvailable += uModel.HousingSpace * item.getStartCount();
				break;
			case TID.TID_ATTACK_ITEM_SQUAD:
				SquadItem squad = (SquadItem)item;
				IList<UnitItem> unitsS = squad.getUnitItems();
				for(int j = 0; j<unitsS.Count; j++){
					uModel = BaseModel<UnitModel>.getByTID(unitsS[j].getTID(), unitsS[j].getLevel());
					housingSpaceUsed += uModel.HousingSpace * unitsS[j].getSpawnCount();
					housingSpaceAvailable += uModel.HousingSpace * unitsS[j].getStartCount();
				}
				break;
			}
		}

		IList<Unit> enemyUnits = SingletonMono<BattleMap>.Instance.getAttackerTeam().getUnits();
		// Counts the housing space of attacker-team units still on the field, skipping any that
		// are spawning, dead or disabled.
		for(int i = 0; i<enemyUnits.Count; i++) {
			if(enemyUnits[i].state != BattleMapGameEntity.Status.spawn
			   && enemyUnits[i].state != BattleMapGameEntity.Status.dead
			   && enemyUnits[i].state != BattleMapGameEntity.Status.disabled) {
				currentUnits += enemyUnits[i].unitModel.HousingSpace;
			}
		}

		// Same capped mana and raw-mana usage formulas as in generateBigMapBattleInfo.
		mana = Mathf.Min(bController.getAttackItems().getCurrentMana(), Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA));
		manaUsed = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys().getManaBeforeBattle() + bController.getManaStolenOnBattle() - bController.getAttackItems().getCurrentMana();

		//Logs of army at the start of the battle: Housing space, Mana.		
		analiticsObj["hd"] = housingSpaceUsed.ToString(); //From player
		analiticsObj["hab"] = (housingSpaceAvailable - housingSpaceUsed).ToString(); //From player
		analiticsObj["ha"] = currentUnits.ToString(); //From player
		analiticsObj["mu"] = manaUsed.ToString(); //From player
		analiticsObj["mab"] = mana.ToString(); //From player
		
		//Logs at the end of the battle
		analiticsObj["bl"] = "-1"; //Battle lenght in seconds
		analiticsObj["d"] = battleInfo.getCurPercentageDestroyed().ToString();  //Destroyed in %
		analiticsObj["v"] = "-1"; //Victory 0 to 3

		return analiticsObj;
	}
	
	#endregion

}
