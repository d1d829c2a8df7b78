/*
 * Checks whether the main player may take an action (send attack, scout or support moves, enter a
 * battle, spawn troops or spells, move base, teleport, claim a quest) and returns true when it
 * may. Each check runs its conditions in a fixed order and keeps the localized text of the failing
 * condition from TextModel. When the action is refused, that text is normally shown in red through
 * BothGUIManager. The attack checks share sharedCanAttack, and several move checks share
 * moveBaseConstrains, which passes its text back through a ref parameter. Troop-spawn refusals are
 * rate-limited through static fields that persist between calls.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All members except checkSendScoutMoveConstraints are static, so callers use the class without an
/// instance and share the message-throttle fields below.
/// </summary>
public class ActionConstraints {
    /// <summary>
    /// Value of Time.realtimeSinceStartup when a troop-spawn refusal message was last shown.
    /// </summary>
    public static float _timestamp;
    /// <summary>
    /// Minimum number of seconds before the same troop-spawn refusal message is shown again.
    /// </summary>
    public static float _msgFrequency = 1.0f;
    /// <summary>
    /// Text id of the last troop-spawn refusal message that was actually shown.
    /// </summary>
    public static TID _lastTIDMsg;
    /// <summary>
    /// Text id of the refusal found by the current troop-spawn check; it is compared with
    /// _lastTIDMsg.
    /// </summary>
    public static TID _currentTIDMsg;

    public static bool checkSendAttackMoveConstraints(BigMapNodeInfo nodeInfo, AttackSys attackSys, SupportSys supportSys) {
        bool canAttack = true;
        string msg = null;
        // sharedCanAttack shows its own message when it fails. msg is still null here in that
        // case, so the guard below does not show a second message.
        canAttack = sharedCanAttack(nodeInfo, attackSys, supportSys);
        
        if( canAttack ) {
            if( attackSys.isAtMyBase() ) {
                // Attack and support units are counted together, so an attack can be sent as long
                // as either system has units.
                int count = attackSys.getUnitsCount() + supportSys.getUnitsCount();
                if( count==0 ) {
                    msg = TextModel.findByNameAndReplaceLbs( TID.TID_ATTACK_FAIL_NO_ARMY);
                    canAttack=false;
                }
            } else {
                msg = TextModel.findByNameAndReplaceLbs( TID.TID_ATTACK_FAIL_ARMY_NOT_IN_BASE);
                canAttack=false;
            }
        }

        // msg is only set by this method's own base and army checks, so only those failures are
        // shown here.
        if( !canAttack && msg!=null)
            SingletonMono<BothGUIManager>.Instance.showMessage( msg, Color.red);

        return canAttack;
    }

    /// <summary>
    /// Runs the shared attack rules without the army-at-base and unit-count checks that sending a
    /// move also requires.
    /// </summary>
    public static bool checkOnEnterBattleConstraints(BigMapNodeInfo nodeInfo, AttackSys attackSys, SupportSys supportSys) {
        return sharedCanAttack(nodeInfo, attackSys, supportSys);
    }

    /// <summary>
    /// Every later check is gated on canAttack, so the first rule that fails supplies the message
    /// and the remaining rules are skipped.
    /// </summary>
    private static bool sharedCanAttack(BigMapNodeInfo nodeInfo, AttackSys attackSys, SupportSys supportSys) {
        bool canAttack = true;
        string msg = null;

        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        // Attacking a node whose clanId belongs to the player's own clan is refused first.
        canAttack = !player.getClanSys().belongsToMyClan(nodeInfo.clanId);
        if( !canAttack ) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_ATTACK_FAIL_SAME_CLAN );
        }

        if( canAttack ) {
            int myLevel = player.getPlayerInfo().getPlayerLevel();
            int diffLevel = BaseModel<GlobalsModel>.FindByName( "ATTACK_FAIL_LEVEL_DIFFERENCE_VALUE", 1 ).NumberValue;
            int otherLevel = 0;
            // For PVP the absolute difference applies in both directions. Example: with myLevel 10
            // and a limit of 3, targets at level 14 or 6 give a difference of 4, which is refused,
            // while 13 or 7 are allowed.
            if( nodeInfo.model.isPVP() ) {
                otherLevel = Mathf.Abs( myLevel-nodeInfo.model.Level);
                if( Mathf.Abs(otherLevel) > diffLevel) {
                    msg = TextModel.findByNameAndReplaceLbs( TID.TID_ATTACK_FAIL_LEVEL_DIFFERENCE, new KeyValuePair<string,string>( "<level>", diffLevel.ToString() ));
                    canAttack = false;
                }
            }
            else if( nodeInfo.model.Level > myLevel) {
                otherLevel = Mathf.Abs( myLevel-nodeInfo.model.Level);
                if( otherLevel > diffLevel) {
                    msg = TextModel.findByNameAndReplaceLbs( TID.TID_ATTACK_FAIL_LEVEL_DIFFERENCE, new KeyValuePair<string,string>( "<level>", diffLevel.ToString() ));
                    canAttack = false;                    
                }
            }
        }
        
        // A target whose shield completion time has not been reached cannot be attacked.
        if( canAttack && !SingletonMono<GlobalTimePlanner>.Instance.isComplete(nodeInfo.shieldCompleteTime) ) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_BIG_MAP_SHIELD_ACTIVE );
            canAttack = false;
        }
        // A destroyed PVE node is refused with the same shield-active text.
        if( canAttack && nodeInfo.model.isPVE() && nodeInfo.model.TID == TID.TID_BIG_MAP_NODE_PVE_DESTROYED) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_BIG_MAP_SHIELD_ACTIVE );
            canAttack = false;
        }
        // The online value is treated as a time; until it completes, the target counts as online.
        if( canAttack && !SingletonMono<GlobalTimePlanner>.Instance.isComplete(nodeInfo.online) ) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_ATTACK_FAIL_TARGET_ONLINE );
            canAttack = false;
        }
        
        // Any remaining time on underAttack means another attack is already in progress.
        if( canAttack && SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(nodeInfo.underAttack) > 0 ) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_ATTACK_FAIL_ALREADY_UNDER_ATTACK );
            canAttack = false;
        }

        if( canAttack ) {
            // canAttack is true at this point, so the result of moveBaseConstrains decides the
            // outcome, and it may write msg.
            canAttack &= moveBaseConstrains( nodeInfo, TID.TID_TEXT_ARMY_FAIL_BASE_MOVE_IS_MOVING, ref msg);
        }

        // A generic node of level 1 cannot be attacked.
        if( canAttack && nodeInfo.model.IsGenericNode && nodeInfo.model.Level==1 ) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_BIG_MAP_ATTACK_GENERIC_BOSS_FAIL );
            canAttack = false;
        }

        if( canAttack ) {
            BigMapSectorRulesModel myRules = BigMapSectorRulesModel.getSectorRuleModel( player.getPlayerInfo().getMapCell() );
            BigMapSectorRulesModel otherRules = BigMapSectorRulesModel.getSectorRuleModel( nodeInfo.cell);
            // When both cells share one sector rules model, the check is skipped. Otherwise the
            // player's sector must allow operating on the target's sector, and the refusal text
            // depends on whether the player's own sector is volcano.
            if( myRules!=otherRules && !myRules.canOperate( otherRules ) ) {
                msg = TextModel.findByNameAndReplaceLbs( myRules.IsVolcano ? TID.TID_BIG_MAP_OPERATION_NOT_ALLOWED_IN_VOLCANO_ZONE : TID.TID_BIG_MAP_OPERATION_NOT_ALLOWED_IN_GORGON_ZONE );
                canAttack = false;
            }
        }
        
        if( !canAttack)
            SingletonMono<BothGUIManager>.Instance.showMessage( msg, Color.red);

        return canAttack;
    }

    /// <summary>
    /// This is an instance method, unlike the rest of the class.
    /// </summary>
    public bool checkSendScoutMoveConstraints(BigMapNodeInfo nodeInfo, ScoutSys scoutSys) {
        bool canScout = true;
        string msg = null;

        // A scout that is away from base skips the base-move check, so the first failure keeps the
        // not-in-base text.
        if( !scoutSys.isAtMyBase() ) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_ATTACK_FAIL_SCOUT_NOT_IN_BASE );
            canScout = false;
        } else {
            // The result of moveBaseConstrains replaces canScout, and msg is written only if it
            // fails.
            canScout = moveBaseConstrains( nodeInfo, TID.TID_TEXT_SCOUT_FAIL_BASE_MOVE_IS_MOVING, ref msg);
        }

        if( canScout && nodeInfo.model.isQuestGuy() ) {
            QuestHistory qHist = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().getQuestGuyHistory();
            // When no quest-guy quests are available, the refusal fills the <current> placeholder
            // with the time left until the next one, formatted by TimeUtils.
            if( qHist.getAvailableCount()==0 ) {
                var timeToNextQuest = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec( qHist.getNextAvailableQuestCt() );
                var kvTime = new KeyValuePair<string,string>( "<current>", TimeUtils.getTimeString(timeToNextQuest, false, 2));
                msg = TextModel.findByNameAndReplaceLbs( TID.TID_NEXT_QUEST_AVALIABLE_FAIL_TEXT , kvTime);
                
                canScout = false;
            }
        }
        
        if( !canScout )
            SingletonMono<BothGUIManager>.Instance.showMessage( msg, Color.red);

        return canScout;
    }

    /// <summary>
    /// Only the quest-guy availability rule is applied on entry. It builds the same message as the
    /// scout-move check.
    /// </summary>
    public static bool checkOnEnterScoutConstraints(BigMapNodeInfo nodeInfo, ScoutSys attackSys) {
        bool canAttack = true;
        string msg = null;     

        if( canAttack && nodeInfo.model.isQuestGuy() ) {
            QuestHistory qHist = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().getQuestGuyHistory();
            if( qHist.getAvailableCount()==0 ) {
                var timeToNextQuest = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec( qHist.getNextAvailableQuestCt() );
                var kvTime = new KeyValuePair<string,string>( "<current>", TimeUtils.getTimeString(timeToNextQuest, false, 2));
                msg = TextModel.findByNameAndReplaceLbs( TID.TID_NEXT_QUEST_AVALIABLE_FAIL_TEXT , kvTime);
                
                canAttack = false;
            }
        }
        
        if( !canAttack )
            SingletonMono<BothGUIManager>.Instance.showMessage( msg, Color.red);

        return canAttack;
    }
    
    public static bool checkCanSpawnUnitConstraints(BattleMap battleMap, SpawnProtectionArea spawnProcArea, 
                                                    AttackItems atkItems, AttackItem AItemInfo, int spawnx, int spawny) {
        // Converts the battle grid coordinates to the hierarchy grid, which is the grid used by
        // the protection and blocking lookups.
        Point pointHrch = GridExtensions.gridSpaceToGridSpace( spawnx, spawny, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE); 
        string msg = null;
        bool canSpawn = true;
        
		// The order sets priority: spawn-protection area, then blocked cell, then exhausted troop
		// count. Only a protection-area failure also paints the area red.
		if( battleMap.map.isSpawnProtectionArea( pointHrch)) {
			_currentTIDMsg = TID.TID_INVALID_PLACEMENT;
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_INVALID_PLACEMENT);            
			spawnProcArea.paintRedIfSpawnInProcArea();
            
			canSpawn = false;
		}
        else if( battleMap.map.isHrchCellBlocked( pointHrch) ) {
            _currentTIDMsg = TID.TID_INVALID_PLACEMENT;
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_INVALID_PLACEMENT);            
            canSpawn = false;

        }
		else if( AItemInfo.getRemainingCount() <=0) {
            if( atkItems.areUnitsLeft() ) {
				_currentTIDMsg = TID.TID_OTHER_TROOP_LEFT;
                msg = TextModel.findByNameAndReplaceLbs( TID.TID_OTHER_TROOP_LEFT);
            }
			else {
				_currentTIDMsg = TID.TID_ALL_TROOPS_USED;
				msg = TextModel.findByNameAndReplaceLbs( TID.TID_ALL_TROOPS_USED );
            }
			canSpawn = false;
		}

		if( !canSpawn ) {
			// A refusal is shown when its text id differs from the last shown one, or when more
			// than _msgFrequency seconds have passed. Example: repeated clicks on a blocked cell
			// every 0.3 s show the message about once per second, but switching to an exhausted
			// troop shows its message at once.
			if( _currentTIDMsg != _lastTIDMsg || Time.realtimeSinceStartup-_timestamp > _msgFrequency) {
				_timestamp = Time.realtimeSinceStartup;
				_lastTIDMsg = _currentTIDMsg;
				SingletonMono<BothGUIManager>.Instance.showMessage(msg, Color.red);
			}
		}

        return canSpawn;
    }

    /// <summary>
    /// Spell spawn needs a remaining amount on the item and the item's own canSpawn check. Both
    /// refusals use the all-mana-used text.
    /// </summary>
    public static bool checkCanSpawnSpellConstraints(BattleMap battleMap, AttackItem AItemInfo, Point cell) {
        bool canSpawn = true;
        string msg = null;

        if(!AItemInfo.isMoreThanZero()) {
            msg = TextModel.findByNameAndReplaceLbs(TID.TID_ALL_MANA_USED);
            canSpawn = false;
        } 
        else if( !AItemInfo.canSpawn()) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_ALL_MANA_USED);
            canSpawn = false;
        }

        // This runs even if the mana checks failed, so its message replaces theirs. The
        // building-attack spell needs a non-wall building at the hierarchy cell under the target.
        if( AItemInfo.getAttackItemTID()==TID.TID_ATTACK_ITEM_SPELL && AItemInfo.getTID()==TID.TID_SPELL_ATTACK_BUILDING ) {
            Point hrchCell = GridExtensions.gridSpaceToGridSpace(cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            Building bld=null;
            bool found=false;
            // The TID is read only after TryGetValue succeeds, so an empty cell just leaves found
            // false.
            if( battleMap.map.hrchCellToBuilding.TryGetValue( hrchCell, out bld) && bld.buildingModel.TID!=TID.TID_BUILDING_WALL) {
                found=true;
            }
            if(!found) {
                msg = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CANNOT_SPAWN_ATTACK_BUILDING_SPELL);
                canSpawn = false;
            }
        }

        if(!canSpawn) {
            SingletonMono<BothGUIManager>.Instance.showMessage(msg, Color.red);
        }
        return canSpawn;
    }

    /// <summary>
    /// Moving the base needs scout, attack and support at base, no other moves involving the
    /// player, the base not already moving, no neighbouring node at the target, and a sector that
    /// allows the move at the player's level.
    /// </summary>
    public static bool checkCanSendMoveBaseInfo(BigMapNodeInfo nodeInfoBaseNode, 
                                                MoveBaseSys moveBaseSys, ScoutSys scoutSys, AttackSys attackSys, SupportSys supportSys) {
        bool canMoveBase=true;
        string msg=null;

        if( !scoutSys.isAtMyBase() || !attackSys.isAtMyBase() || !supportSys.isAtMyBase() ) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_MOVE_BASE_FAIL_MOVES_SENT);
            canMoveBase = false;
        }

        if(canMoveBase) {
            // Any move returned for the player's id blocks the move.
            var moves = SingletonMono<BigMap>.Instance.getMoveController().getMovesThatInvolve("-1", Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID() );
            if(moves.Count>0) {
                msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_MOVE_BASE_FAIL_OTHER_MOVES_COME);
                canMoveBase=false;
            }
        }

        // This check is not gated on canMoveBase, so its text replaces an earlier failure message.
        if( !moveBaseSys.isAtMyBase() ) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_BIG_MAP_BASE_MOVE_IS_MOVING);
            canMoveBase = false;
        }

        if( canMoveBase) {
            Point cell = nodeInfoBaseNode.cell;
            // Fails if isThereAnyNeighbourNodeAt finds a node for the target cell and the player's
            // current map cell.
            if( BigMapNodeExtensions.isThereAnyNeighbourNodeAt( cell, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell() ) ) {
                msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_BIG_MAP_BASE_MOVE_NEIGHBOUR_FAIL);
                canMoveBase = false;
            }
        }

        if( canMoveBase) {
            var rules = BigMapSectorRulesModel.getSectorRuleModel( nodeInfoBaseNode.cell );
            if( !rules.allowOperate()) {
                msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_BIG_MAP_BASE_MOVE_SECTOR_NOT_ALLOWED );
                canMoveBase = false;
            } else {
                var playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
                if( !rules.canOperate( playerLevel) ) {
                    // The refusal fills <x> and <y> with the sector's MoveToMinLevel and
                    // MoveToMaxLevel.
                    var kvX = new KeyValuePair<string, string>( "<x>", rules.MoveToMinLevel.ToString() );
                    var kvY = new KeyValuePair<string, string>( "<y>", rules.MoveToMaxLevel.ToString() );
                    msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_BIG_MAP_BASE_MOVE_SECTOR_LEVEL_REQ_FAIL, kvX, kvY);
                    canMoveBase = false;
                }
            }
        }

        if( !canMoveBase)
            SingletonMono<BothGUIManager>.Instance.showMessage( msg, Color.red);

        return canMoveBase;
    }

    /// <summary>
    /// Repeats the move-base checks for units, other moves and base movement, but only for an
    /// active teleport. With showMsg false, the result is computed without showing a message.
    /// </summary>
    public static bool checkCanTeleport( Teleport teleport, bool showMsg=true) {
        bool canTeleport = teleport.isActive();
        string msg=null;

        if( canTeleport ) {
            ScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
            AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
            SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
            MoveBaseSys moveBaseSys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();

            if( !scoutSys.isAtMyBase() || !attackSys.isAtMyBase() || !supportSys.isAtMyBase() ) {
                msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_MOVE_BASE_FAIL_MOVES_SENT);
                canTeleport = false;
            }

            if(canTeleport) {
                var moves = SingletonMono<BigMap>.Instance.getMoveController().getMovesThatInvolve("-1", Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID() );
                if(moves.Count>0) {
                    msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_MOVE_BASE_FAIL_OTHER_MOVES_COME);
                    canTeleport=false;
                }
            }

            // Like the move-base check, this runs regardless of earlier failures and replaces
            // their message.
            if( !moveBaseSys.isAtMyBase() ) {
                msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_BIG_MAP_BASE_MOVE_IS_MOVING);
                canTeleport = false;
            }
        } else {
            msg = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_TELEPORT_INACTIVE);
            canTeleport = false;
        }

        if( !canTeleport && showMsg)
            SingletonMono<BothGUIManager>.Instance.showMessage( msg, Color.red);

        return canTeleport;
    }

    public static bool checkSendSupportMoveConstraints(BigMapNodeInfo nodeInfo, SupportSys supportSys) {
        bool canSend = true;
        string msg = null;

        // canSend is true here, so this equals assigning the base-move result.
        canSend &= moveBaseConstrains( nodeInfo, TID.TID_TEXT_SUPPORT_FAIL_BASE_MOVE_IS_MOVING, ref msg);
        // A support system that is not at base already has a support movement out.
        if( canSend && !supportSys.isAtMyBase() ) {
            canSend=false;
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_ALREADY_HAS_ANOTHER_SUPPORT_MOVEMENT);
        }

        if(!canSend)
            SingletonMono<BothGUIManager>.Instance.showMessage( msg, Color.red);

        return canSend;
    }

    /// <summary>
    /// Leaves msg unchanged when both checks pass. The caller supplies the text for its own base
    /// being in motion, and a fixed text is used when the target node's base is moving.
    /// </summary>
    private static bool moveBaseConstrains( BigMapNodeInfo nodeInfo, TID tidTextFail, ref string msg) {
        bool canSend = true;

        MoveBaseSys _baseSys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();

        if( !_baseSys.isAtMyBase()) {
            msg = TextModel.findByNameAndReplaceLbs( tidTextFail );
            canSend = false;
        } else if( _baseSys.isNodeMovingBase( nodeInfo )){
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_BIG_MAP_OTHER_BASE_IS_MOVING );
            canSend = false;
        }
        return canSend;
    }

    /// <summary>
    /// Both checks always run. If both fail, the base-moving text replaces the finish-to-claim
    /// text.
    /// </summary>
    public static bool checkClaimQuestConstraints(QuestSys questSys, MoveBaseSys moveBaseSys) {
        bool canClaim=true;
        string msg = string.Empty;

        if(!questSys.isThereAnyQuestToClaim()) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_QUEST_MSG_FINISH_TO_CLAIM); 
            canClaim = false;
            
        }
        
        if(!moveBaseSys.isAtMyBase()) {
            msg = TextModel.findByNameAndReplaceLbs( TID.TID_TEXT_BIG_MAP_BASE_MOVE_IS_MOVING); 
            canClaim = false;
        }

        if(!canClaim)
            SingletonMono<BothGUIManager>.Instance.showMessage( msg, Color.red);
        
        return canClaim;
    }
}
