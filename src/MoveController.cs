/*
 * Keeps the list of moving items on the big map and is the one place they are created, looked up,
 * cancelled and removed. Both create-and-register methods build a move info with
 * BigMapMovesFactory, then pass it to createAndAddMovableItem, which turns it into a MovableItem
 * via MovableItemFactory, appends it and raises OnMoveAdded. update ticks every item each frame.
 * Lookups search the same list by move ID, map position, nodes or a fuzzy match, and the
 * index-based methods expect an index from indxOfMoveInfo. Removal also stops camera follow and
 * clears the touch selection when the removed item is selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoveController {

    public delegate void MoveAdded(MovableItem move);
    /// <summary>
    /// Raised only after the new item is already in movableItems, so a handler that queries this
    /// controller finds it.
    /// </summary>
    public event MoveAdded OnMoveAdded;

    private IList<MovableItem> movableItems;
    private MovableItemFactory movableItemFact;
    private BigMapMovesFactory moveFact;

    public MoveController(BigMap bigMap) {
        this.movableItems = new List<MovableItem>();
        this.movableItemFact = new MovableItemFactory(bigMap);
        this.moveFact = new BigMapMovesFactory();
    }

    public void update(float dt) {
        // Walks from the end, so if an item's update removes it from the list, no item that has
        // not yet been updated is skipped.
        for (int i = movableItems.Count - 1; i >= 0; i--) {
            movableItems[i].update(dt);
        }
    }

    public MovableItem createAndAddMovableItem(BigMapMoveInfo bigMapMoveInfo, int ID) {
        // The ID given here should match the moveID in the info, since every later lookup by ID
        // reads moveInfo.moveID.
        MovableItem item = this.movableItemFact.createMovableItem(bigMapMoveInfo, ID);
        movableItems.Add(item);
        if (OnMoveAdded != null) {
            OnMoveAdded(item);
        }
        return item;
    }

    public bool isMovementAt(Vector2 worldPos) {
        MovableItem mov = getMovementAt(worldPos);
        return mov != null;
    }
    
    public MovableItem getMovementAt(Vector2 worldPos) {
        // Collects every hit first, because a main-player item later in the list must still win
        // over an earlier one.
        List<MovableItem> candidates = new List<MovableItem>(movableItems.Count);
        
        for (int i = 0; i < movableItems.Count; i++) {
            // Items marked ToBeDestroyed cannot be picked even if they still overlap the point.
            if (movableItems[i].moveInfo.moveState != BigMapMoveInfo.MoveState.ToBeDestroyed) {
                if (Geometry.circleOverlapPoint( movableItems[i].position, 
                    movableItems[i].getBoundingRadius(), worldPos)) {
                    candidates.Add(movableItems[i]);
                }
            }
        }
        
        // main player units win over others
        for (int i = 0; i < candidates.Count; i++) {
            if (candidates[i].getMoveInfo().isMainPlayer()) {
                return candidates[i];
            }
        }
        
        // With no main-player hit, list order decides and the earliest added item wins; for
        // example, if the items at indices 2 and 5 both contain the point and neither belongs to
        // the main player, index 2 is returned.
        if (candidates.Count > 0) {
            return candidates[0];
        }
        return null;
    }
    
    public void clearMovesButInvolvesMainPlayer() {
        // Moves whose origin or destination node ID equals the main player's ID are kept; all
        // others are destroyed.
        string mainPlayerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        // Backwards, so RemoveAt only shifts entries that have already been visited.
        for (int i = (movableItems.Count - 1); i >= 0; i--) {
            MovableItem movi = movableItems[i];
            if (!movi.getMoveInfo().nodeOriginID.Equals(mainPlayerID) && 
                !movi.getMoveInfo().nodeDestinationID.Equals(mainPlayerID)) {
                // A selected move has the camera following it and a touch selection, so both are
                // released before its GameObject goes away.
                if (movi.isSelected()) {
                    Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
                    SingletonMono<TouchController>.Instance.getTouchOnBigMap().removeMoveSelection(movi.getMoveInfo().moveID);
                }
                GameObject.Destroy(movi.gameObject);
                movableItems.RemoveAt(i);
            }
        }
    }

    public BigMapMoveInfo getMoveInfo(string playerId, string nodeDest, TID TID) {
        // Searches from the newest entry, so when several moves match the type, player and
        // destination, the most recently added one is returned.
        for (int i = movableItems.Count - 1; i >= 0; i--) {
            if (movableItems[i].getMoveInfo().moveTID == TID
                && movableItems[i].getMoveInfo().playerID.Equals(playerId)
                && movableItems[i].getMoveInfo().nodeDestinationID.Equals(nodeDest)) {
                return movableItems[i].getMoveInfo();
            }
        }

        return null;
    }
    
    public void removeAndDestroyMovableItem(MovableItem movableItem) {
        BigMapMoveInfo moveInfo = movableItem.getMoveInfo();
        for (int i = 0; i < movableItems.Count; i++) {
            // Matches by moveID rather than by the passed reference, and the break stops after the
            // first match, so only one entry is removed.
            if (movableItems[i].moveInfo.moveID == moveInfo.moveID) {
                if (movableItems[i].isSelected()) {
                    Camera.main.GetComponent<TouchCameraInertiaTest>().stopFollow();
                    SingletonMono<TouchController>.Instance.getTouchOnBigMap().removeMoveSelection(movableItems[i].getMoveInfo().moveID);
                }
                MovableItem mov = movableItems[i];
                // The entry is taken out of the list before its GameObject is destroyed, so no
                // later lookup can return it.
                movableItems.RemoveAt(i);
                GameObject.Destroy(mov.gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers see later additions and removals;
    /// getMoves returns the same list.
    /// </summary>
    public IList<MovableItem> getMovableItems() {
        return movableItems;
    }

    public MovableItem getMovableItemByID(int moveID) {
        for (int i = 0; i < movableItems.Count; i++) {
            if (movableItems[i].getMoveInfo().moveID == moveID) {
                return movableItems[i];
            }
        }
        return null;
    }

    public IList<MovableItem> getMoves() {
        return movableItems;
    }

    public BigMapMoveInfo getMoveInfo(int moveID) {
        MovableItem mov = getMovableItemByID(moveID);
        if (mov != null) {
            return mov.getMoveInfo();
        }
        return null;
    }
    
    public MovableItem getMovableItemOfMoveInfo(BigMapMoveInfo moveInfo) {
        for (int i = 0; i < movableItems.Count; i++) {
            if (movableItems[i].getMoveInfo() == moveInfo) {
                return movableItems[i];
            }
        }
        return null;
    }

    public MovableItem createAndRegisterUnitMove(int ID, TID unitMoveTID, int level, string playerName, string playerID, string nodeOriginID, string nodeDestID,
                                                 Point origin, Point destination, BigMapMoveInfo.Action actionOnStart,
                                                 BigMapMoveInfo.Action actionOnComplete,
                                                 double completeTime,
                                                 UnitProfiles armyV,
                                                 UnitProfiles armySupport,
                                                 bool markAsSeleted = false, BigMapPositionGroup pgroup = null) {

        BigMapUnitMoveInfo mapMoveInfo = this.moveFact.createBigMapUnitMoveInfo(ID, playerName, playerID, nodeOriginID, nodeDestID, origin, destination, actionOnStart, actionOnComplete, completeTime, armyV, armySupport, unitMoveTID,
                                                                                level, pgroup);
        MovableItem item = createAndAddMovableItem(mapMoveInfo, ID);

        // The march effect plays only for the main player's outgoing moves (not ones coming back)
        // and never during the tutorial.
        if (mapMoveInfo.isMainPlayer() && !mapMoveInfo.comingBack && !SingletonMono<GameInfo>.Instance.playingTutorial) {
            EffectManager.Instance.addEffectAndPlay("Unit March", 0, 0, 0, 0, 0, null);
        }
        return item;
    }

    public MovableItem createAndRegisterResourceMove(int id, string playerName, string playerID, string nodeOriginID, string nodeDestID,
                                                     Point origin, Point dest, BigMapMoveInfo.Action actionOnStart,
                                                     BigMapMoveInfo.Action actionOnComplete,
                                                     double completeTime,
                                                     int goldReward,
                                                     int foodReward,
                                                     int gemsReward,
                                                     int stonesReward,
                                                     IList<ChestModel> chests,
                                                     bool markAsSeleted = false, BigMapPositionGroup pgroup = null) {
        BigMapResourceMoveInfo mapResourceMoveInfo = this.moveFact.createBigMapResourceMoveInfo(id, playerName, playerID, nodeOriginID, nodeDestID,
            origin, dest, actionOnStart, actionOnComplete, completeTime, goldReward, foodReward, gemsReward, stonesReward, chests, pgroup);

        MovableItem item = createAndAddMovableItem(mapResourceMoveInfo, id);

        return item;
    }

    /// <summary>
    /// Returns -1 when no item has this move ID; the index-based methods below expect a valid
    /// index.
    /// </summary>
    public int indxOfMoveInfo(int id) {
        for (int i = 0; i < movableItems.Count; i++) {
            if (movableItems[i].getMoveInfo().moveID == id) {
                return i;
            }
        }
        return -1;
    }

    public MovableItem getMovableItemAt(int indx) {
        // No range check is made here, so an index of -1 or one past the end throws from the list.
        return movableItems[indx];
    }
    
    public int indxOfMoveInfo(TID moveTID, Point origin, Point dest, string playerID, double completeTime) {
        for (int i = 0; i < movableItems.Count; i++) {
            // completeTime may differ by up to 4, which tolerates small timing differences: stored
            // 100 against a given 103.5 matches, but 104.5 does not. Moves marked ToBeDestroyed
            // are never matched.
            if (movableItems[i].getMoveInfo().moveTID == moveTID &&
                movableItems[i].getMoveInfo().origin == origin &&
                movableItems[i].getMoveInfo().dest == dest &&
                movableItems[i].getMoveInfo().playerID == playerID &&
                movableItems[i].getMoveInfo().moveState != BigMapMoveInfo.MoveState.ToBeDestroyed && 
                (Mathf.Abs((float)(movableItems[i].getMoveInfo().completeTime - completeTime)) <= 4) ) {
                    
                return i;
            }
        }
        return -1;
    }
    
    public void updateMoveAt(int i, BigMapMoveInfo newMoveInfo) {
        // refreshState receives the new info; the item stays at the same index.
        movableItems[i].refreshState(newMoveInfo);
    }

    // CANCEL:
    public void cancelMovesThatInvolveNodes(string nodeOriginId, string nodeDestinationID) {
        IList<MovableItem> toCancel = getMovesThatInvolve(nodeOriginId, nodeDestinationID);
        // Cancels in reverse of the collected order, which is itself newest-first.
        for (int i = toCancel.Count - 1; i >= 0; i--) {
            toCancel[i].cancel();
        }
    }
    public bool cancelMove(int moveID) {
        MovableItem mov = getMovableItemByID(moveID);
        // Reports true whenever the item exists, regardless of what cancel does with it.
        if (mov != null) {
            mov.cancel();
            return true;
        }
        return false;
    }
    public bool finishNowMove(int moveID) {
        MovableItem mov = getMovableItemByID(moveID);
        if (mov != null) {
            // Unlike cancelMove, the result comes from finishNow itself.
            return mov.finishNow();
        }
        return false;
    }

    public bool cancelMoveAt(int i) {
        movableItems[i].cancel();
        return true;
    }


    public IList<MovableItem> getMovesThatInvolve(string nodeOriginId, string nodeDestinationID) {
        IList<MovableItem> result = new List<MovableItem>(2);
        for (int i = movableItems.Count - 1; i >= 0; i--) {
            BigMapMoveInfo moveInfo = movableItems[i].getMoveInfo();
            if (moveInfo.moveState != BigMapMoveInfo.MoveState.ToBeDestroyed) {
                // Either condition is enough: a move is included if it starts at nodeOriginId or
                // ends at nodeDestinationID. Example: a move from A to B is returned for the pair
                // (A, C) and also for (C, B).
                if (moveInfo.nodeOriginID == nodeOriginId ||
                    moveInfo.nodeDestinationID == nodeDestinationID) {
                    result.Add(movableItems[i]);
                }
            }
        }
        return result;
    }

    public void cancelMoveInfo(int moveInfoID) {
        for (int i = 0; i < movableItems.Count; i++) {
            // Stops at the first item with this ID.
            if (movableItems[i].getMoveInfo().moveID == moveInfoID) {
                movableItems[i].cancel();
                break;
            }
        }
    }

    public BigMapMovesFactory getBigMapMovesFactory() {
        return moveFact;
    }
}
