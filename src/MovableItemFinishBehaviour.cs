/*
 * Finishes a MovableItem's map move after it has ended, either by arriving or by being cancelled.
 * The constructor marks the move ToBeDestroyed with a completion time a few seconds ahead and
 * hides the item and its line, so an instance only exists once the move is over. The caller then
 * invokes moveArrivedDestination or moveCanceled. Each first releases camera follow and selection,
 * then acts only in the village, or on the big map when the main player's battle map scene is
 * cached. There it dispatches on the move's TID to restore units to the main player's attack or
 * support systems, or to rewrite map nodes for a base move.
 */
using UnityEngine;

public class MovableItemFinishBehaviour {

    /// <summary>
    /// Seconds added to the current time to form completeTime when the item is marked
    /// ToBeDestroyed.
    /// </summary>
    public const byte MOVABLE_ITEM_PAST_DEAD_ZONE_SEC = 10;

    MovableItem movableItem;

    public MovableItemFinishBehaviour(MovableItem movableItem){
        this.movableItem = movableItem;
        // Finishing starts in the constructor, so the item is already flagged and hidden before
        // moveCanceled or moveArrivedDestination runs.
        toBeDestroyed();
    }

    void toBeDestroyed() {
        movableItem.moveInfo.moveState = BigMapMoveInfo.MoveState.ToBeDestroyed;
        // For example, nowSec() at 1000 gives a completeTime of 1010.
        movableItem.moveInfo.completeTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + MOVABLE_ITEM_PAST_DEAD_ZONE_SEC;

        // Both the item and its route line are deactivated, not destroyed, so their objects stay
        // in place.
        movableItem.gameObject.SetActive(false);
        movableItem.getMovableItemLine().gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts only on a selected item. If the camera follows it and it is the main player's base
    /// move, the camera jumps to the end position on arrival or to the start position on cancel
    /// before following stops. The move selection is removed by moveID whether or not the camera
    /// was following.
    /// </summary>
    void updateControllerStatus(bool arrivedAtdest) {
        if(movableItem.isSelected()){
            TouchCameraInertiaTest cam = Camera.main.GetComponent<TouchCameraInertiaTest>();
            if(cam.isFollowing()){
				if(movableItem.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE && movableItem.moveInfo.isMainPlayer()){
                    if(arrivedAtdest){
						cam.moveCameraToPosition(movableItem.getEndPos(),false);
					} else {
						cam.moveCameraToPosition(movableItem.getStartPos(),false);
					}
				}
                cam.stopFollow();
            }
            SingletonMono<TouchController>.Instance.getTouchOnBigMap().removeMoveSelection(movableItem.moveInfo.moveID);
        }
    }

    /// <summary>
    /// Army units come back through updateUnitsForAttackFrom with canceled set, which skips the
    /// arrivedAtOwnerBase check. Resource moves need nothing, and outside both scene branches only
    /// the camera and selection update happens.
    /// </summary>
    public void moveCanceled() {
        updateControllerStatus(false);

        BigMapMoveInfo moveInfo = movableItem.moveInfo;
        if(SingletonMono<SceneManager>.Instance.isVillage()){
            switch(moveInfo.moveTID){
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                // Moves with these TIDs must hold a BigMapUnitMoveInfo, or the cast throws
                // InvalidCastException.
                BigMapUnitMoveInfo unitMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                updateUnitsForAttackFrom(unitMoveInfo,true);
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                updateUnitsForCanceledSupport((BigMapUnitMoveInfo) moveInfo);
                break;
            case TID.TID_BIG_MAP_MOVABLE_BASE:
                doCancel();
                break;
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                break;
            }
        } else {
            if(SingletonMono<SceneManager>.Instance.isBigMapScene()){
                // On the big map, nothing is restored unless the main player's battle map scene is
                // cached.
                if(SingletonMono<SceneManager>.Instance.isMainPlayerBattleMapSceneCached()){
                    switch(moveInfo.moveTID){
                    case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                        BigMapUnitMoveInfo unitMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                        updateUnitsForAttackFrom(unitMoveInfo,true);
                        break;
                    case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                        updateUnitsForCanceledSupport((BigMapUnitMoveInfo) moveInfo);
                        break;
                    case TID.TID_BIG_MAP_MOVABLE_BASE:
                        doCancel();
                        break;
                    case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same scene gating as moveCanceled, but army units are restored only if they are back at the
    /// owner base, and base moves rewrite the map nodes at origin and destination.
    /// </summary>
    public void moveArrivedDestination() {
        updateControllerStatus(true);
        
        BigMapMoveInfo moveInfo = movableItem.moveInfo;
        
        if(SingletonMono<SceneManager>.Instance.isVillage()){
            switch(moveInfo.moveTID){
            case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                BigMapUnitMoveInfo attackMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                updateUnitsForAttackFrom(attackMoveInfo);
                break;
            case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                BigMapUnitMoveInfo supportMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                updateUnitsForSupportFrom(supportMoveInfo);
                break;
            case TID.TID_BIG_MAP_MOVABLE_BASE:
                BigMapUnitMoveInfo moveBaseMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                updateMoveBaseFrom(moveBaseMoveInfo);
                break;
            case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                if(moveInfo.isMainPlayer()){
                    // Only the main player's own caravan plays the arrival effect.
                    EffectManager.Instance.addEffectAndPlay("Caravan Arrived",0,0);
                }
                break;
            }
        } else {
            if(SingletonMono<SceneManager>.Instance.isBigMapScene()){
                if(SingletonMono<SceneManager>.Instance.isMainPlayerBattleMapSceneCached()){
                    switch(moveInfo.moveTID){
                    case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                        BigMapUnitMoveInfo attackMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                        updateUnitsForAttackFrom(attackMoveInfo);
                        break;
                    case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                        BigMapUnitMoveInfo supportMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                        updateUnitsForSupportFrom(supportMoveInfo);
                        break;
                    case TID.TID_BIG_MAP_MOVABLE_BASE:
                            BigMapUnitMoveInfo moveBaseMoveInfo = (BigMapUnitMoveInfo) moveInfo;
                            updateMoveBaseFrom(moveBaseMoveInfo);
                        break;
                    case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                        if(moveInfo.isMainPlayer()){
                            EffectManager.Instance.addEffectAndPlay("Caravan Arrived",0,0);
                        }
                        break;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Removes whatever node is at the destination cell, but only when that cell's sector is
    /// loaded. The destination is converted from big-map grid space to sector grid space, then to a
    /// sector index for the loaded check.
    /// </summary>
    void doCancel(){
        BigMapMoveInfo moveInfo = movableItem.moveInfo;

        Point sectorspaceDest = moveInfo.dest.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
        int destIndex = sectorspaceDest.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
        bool destCellLoaded = SingletonMono<BigMap>.Instance.getBigMapRefresh().areTheseCellsLoaded(destIndex);
        if(destCellLoaded){
            BigMapNodeInfo destinationNodeInfo = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo(moveInfo.dest);
            if(destinationNodeInfo != null){
                SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(destinationNodeInfo.ID);
            }
        }
    }

    /// <summary>
    /// Restores the main player's army as attack units, one instance per unit with a fresh ID. This
    /// runs only on return to the owner base or on cancel. Survivors are the sent count minus the
    /// dead count for the same tid and level; for example, 12 sent and 5 dead gives 7 instantiated.
    /// </summary>
    void updateUnitsForAttackFrom(BigMapUnitMoveInfo attackMoveInfo, bool canceled = false) {
        if(attackMoveInfo.isMainPlayer()){
            if(attackMoveInfo.arrivedAtOwnerBase() || canceled){
                AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
                IIterator itUnit = attackMoveInfo.army.getIterator();
                ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo();
                while(itUnit.hasNext()){
                    UnitProfiles.UnitP unit = (UnitProfiles.UnitP) itUnit.next();
                    //handling the dead while moving
                    int unitCount = (int)unit.count;
                    if(attackMoveInfo.armyDead != null){
                        UnitProfiles.UnitP unitDeadP = attackMoveInfo.armyDead.getUnitPrototype(unit.tid,unit.level);
                        if(unitDeadP != null){
                            unitCount = unitCount - (int)unitDeadP.count;
                        }
                    }
                    // The level is overwritten with the current research level only after the dead
                    // lookup above, which needs the level the unit was sent with, so this line
                    // must stay after it.
                    unit.level = (int)researchInfo.getLevel(unit.tid);
                    // The post-decrement loop runs unitCount times; a zero or negative count
                    // creates nothing.
                    while(unitCount-->0){
                        attackSys.instantiateUnit(AdminID.getNextValidID(),unit.tid,unit.level);
                    }
                }
                if(attackMoveInfo.armyDead != null){
                    // Clearing the dead list after use means a later pass over the same move has
                    // nothing left to subtract.
                    attackMoveInfo.armyDead.clear();
                }
				 
				// Without a support army there is nothing more to restore.
				if(attackMoveInfo.supportArmy == null)
				{
					return;
				}
                if(!attackMoveInfo.supportArmyDead){
                    SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
                    supportSys.instantiateUnit(attackMoveInfo.supportArmy);
                }
            }
        }
    }

    /// <summary>
    /// For the main player's own support, a return home turns the army back into attack units,
    /// while arriving elsewhere only recounts population. For another player's support, the army
    /// joins the main player's support system only when its destination ID equals the main player's
    /// ID.
    /// </summary>
    void updateUnitsForSupportFrom(BigMapUnitMoveInfo supportMoveInfo) {
        if(supportMoveInfo.isMainPlayer()){
            if(supportMoveInfo.arrivedAtOwnerBase()){
                instantiateSupportArmyAsAttackUnits(supportMoveInfo);
            }else{
                Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().updatePoblation();
            }
        }else{
            if(supportMoveInfo.nodeDestinationID.Equals(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID())){
                SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
                supportSys.instantiateUnit(supportMoveInfo.supportArmy);
            }
        }
    }

    /// <summary>
    /// A cancelled support of the main player turns back into attack units at once.
    /// </summary>
    void updateUnitsForCanceledSupport(BigMapUnitMoveInfo supportMoveInfo) {
        if(supportMoveInfo.isMainPlayer() && supportMoveInfo.supportArmy != null){
            instantiateSupportArmyAsAttackUnits(supportMoveInfo);
        }
    }

    /// <summary>
    /// Each UnitP expands into count attack units at its stored level. Unlike the army path, no
    /// research level is applied and no dead units are subtracted.
    /// </summary>
    void instantiateSupportArmyAsAttackUnits(BigMapUnitMoveInfo supportMoveInfo) {
        AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
        IIterator itUnit = supportMoveInfo.supportArmy.getIterator();
        while(itUnit.hasNext()){
            UnitProfiles.UnitP unit = (UnitProfiles.UnitP) itUnit.next();
            int unitCount = (int)unit.count;
            while(unitCount-->0){
                attackSys.instantiateUnit(AdminID.getNextValidID(),unit.tid,unit.level);
            }
        }
    }

    /// <summary>
    /// Handles a base move's arrival. The main player's map cell moves to the destination first. If
    /// the destination sector is loaded, a flag there is removed and a node for the player is found
    /// at the origin, looked up by playerID, or rebuilt from the main player's profile. That node
    /// is then placed at the destination, by updating the node already on that cell or by creating
    /// a new one.
    /// </summary>
    void updateMoveBaseFrom(BigMapUnitMoveInfo moveInfo) {

		Point sectorspaceDest = moveInfo.dest.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int destIndex = sectorspaceDest.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		bool destCellLoaded = SingletonMono<BigMap>.Instance.getBigMapRefresh().areTheseCellsLoaded(destIndex);

		
		Point sectorspaceOrigin = moveInfo.origin.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int originIndex = sectorspaceOrigin.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		bool originCellLoaded = SingletonMono<BigMap>.Instance.getBigMapRefresh().areTheseCellsLoaded(originIndex);
		
		bool isMainPlayer = moveInfo.isMainPlayer();
		if(isMainPlayer){ // mainPlayer's cell is updated only when move arrives at destination
			Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setMapCell(moveInfo.dest);
		}	
		if(destCellLoaded){
			// Removing flag
			BigMapNodeInfo destinationNodeInfo = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo(moveInfo.dest);
			if(destinationNodeInfo != null && destinationNodeInfo.model.TID == TID.TID_BIG_MAP_NODE_FLAG){
				SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(destinationNodeInfo.ID);
			} 
			
			// Removing target
			BigMapNodeInfo originNodeInfo = null;
			if(originCellLoaded){
				originNodeInfo = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo(moveInfo.origin);
				if(originNodeInfo != null){
					SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(originNodeInfo.ID);
				} else{
					// When no node is found at the origin cell, the player's node is looked up by
					// playerID instead.
					originNodeInfo = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo(moveInfo.playerID);
				}
			}else if(isMainPlayer){ // mainPlayer's cell is updated only when move arrives at destination
				Player to = Singleton<DataPersistent>.Instance.getMainPlayer();
				Player.PlayerInfo toInfo = to.getPlayerInfo();
				

				// The origin is out of view, so the node is rebuilt from the main player's
				// profile, with online set to now plus ONLINE_TIME_REFRESH.
				originNodeInfo = new BigMapNodeInfo();
				originNodeInfo.ID = moveInfo.playerID;
				originNodeInfo.playerName = moveInfo.name;
				originNodeInfo.model = BaseModel<BigMapNodeModel>.getByTID(toInfo.getType(),toInfo.getPlayerLevel());
				originNodeInfo.crowns = toInfo.getCrowns();
				originNodeInfo.online = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + Constants.ONLINE_TIME_REFRESH;
				originNodeInfo.shieldCompleteTime = toInfo.getShieldCT();
			} else{
				// With the destination loaded but the origin neither loaded nor the main player's,
				// no node is moved.
				return;
			}

			// Both origin lookups returned null, so the same profile-based node is built as in the
			// branch above.
			if(originNodeInfo == null){
				Player target = Singleton<DataPersistent>.Instance.getMainPlayer();
				Player.PlayerInfo nodeI = target.getPlayerInfo();

				originNodeInfo = new BigMapNodeInfo();
				originNodeInfo.ID = moveInfo.playerID;
				originNodeInfo.playerName = moveInfo.name;
				originNodeInfo.model = BaseModel<BigMapNodeModel>.getByTID(nodeI.getType(),nodeI.getPlayerLevel());
				originNodeInfo.crowns = nodeI.getCrowns();
				originNodeInfo.online = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + Constants.ONLINE_TIME_REFRESH;
				originNodeInfo.shieldCompleteTime = nodeI.getShieldCT();
			}

			
			originNodeInfo.cell = moveInfo.dest;
			// updateNodeByCell returns false when it did not update a node, and then a new node is
			// created from the same info.
			bool updated = SingletonMono<BigMap>.Instance.getGraph().updateNodeByCell(moveInfo.dest, originNodeInfo);
			if(!updated){
				SingletonMono<BigMap>.Instance.createAndAddBigMapNode(originNodeInfo);
			}
		} else {
            // With the destination out of view, the player's node is only removed by ID, and only
            // when the origin sector is loaded.
            if (originCellLoaded)
            {
                SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(moveInfo.playerID);
            }
		}
	}
}
