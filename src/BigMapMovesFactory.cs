/*
 * Builds move infos for units, resource carts and moving bases. Every builder goes through one
 * generic routine that fills the shared fields, derives the duration from distance and housing
 * space, rebuilds progress from the complete time and the current clock, and picks the starting
 * move state. Type-specific fields are set afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigMapMovesFactory
{
    public BigMapMovesFactory()
    { }

    T createBigMapMoveInfo<T>(int ID, TID moveTID, int level, string playerName, string playerID, string nodeOriginID, string nodeDestID, Point origin, Point destination,
                               BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete, double completeTime, int hs, BigMapPositionGroup posGroup) where T : BigMapMoveInfo, new()
    {
        T bmMovesInfo = new T();
        bmMovesInfo.moveID = ID;
        bmMovesInfo.name = playerName;
        bmMovesInfo.playerID = playerID;
        bmMovesInfo.moveTID = moveTID;
        bmMovesInfo.level = level;
        bmMovesInfo.nodeOriginID = nodeOriginID;
        bmMovesInfo.nodeDestinationID = nodeDestID;
        bmMovesInfo.origin = origin;
        bmMovesInfo.dest = destination;
        bmMovesInfo.completeTime = completeTime;
        bmMovesInfo.durationMove = BigMapExtensions.getDuration( moveTID, level, origin, destination, hs);
        // A move counts as returning when the player id equals the destination node id.
        bmMovesInfo.comingBack = bmMovesInfo.playerID == nodeDestID;

        //Elapsed &moveState logic
        float sec = bmMovesInfo.durationMove;
        double nowSec = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
        // Moves not destroyed on arrival wait for a global number of seconds, which is taken off
        // the complete time before progress is computed.
        float msHome = actionOnComplete == BigMapMoveInfo.Action.Destroy ? 0f : BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue;
        // Elapsed is the duration minus the time still left. Example: duration 60, completeTime
        // 1000, wait 10, now 970 gives 60 − (1000 − 10 − 970) = 40 s elapsed.
        bmMovesInfo.elapsedMove = sec - (float)(completeTime - msHome - nowSec);

        // Elapsed is capped at the duration; if more time is left than the move lasts,
        // completeTime is pulled earlier by the excess and elapsed becomes 0.
        if (bmMovesInfo.elapsedMove > sec) bmMovesInfo.elapsedMove = sec;
        if (bmMovesInfo.elapsedMove < 0) {
            bmMovesInfo.completeTime += bmMovesInfo.elapsedMove;
            bmMovesInfo.elapsedMove = 0f;
        }
        bool compesation = !playerID.Equals(nodeDestID);
        // Elapsed 0 gives NotStarted either way. A finished outbound move gives WaitAtDest or
        // ToBeDestroyed depending on actionOnComplete. A returning move gives GoToOrigin whether
        // finished or not, and an unfinished outbound move gives GoToDest.
        if (bmMovesInfo.elapsedMove == 0)
        {
            bmMovesInfo.moveState = BigMapMoveInfo.MoveState.NotStarted;
        }
        else if (bmMovesInfo.elapsedMove >= bmMovesInfo.durationMove && compesation)
        {
            if (actionOnComplete == BigMapMoveInfo.Action.WaitThenReturn)
            {
                bmMovesInfo.moveState = BigMapMoveInfo.MoveState.WaitAtDest;
            }
            else if (actionOnComplete == BigMapMoveInfo.Action.Destroy)
            {
                bmMovesInfo.moveState = BigMapMoveInfo.MoveState.ToBeDestroyed;
            }
            else UnityEngine.Debug.LogError("Unespecified action ");
        }
        else if (bmMovesInfo.elapsedMove >= bmMovesInfo.durationMove && !compesation)
        {
            bmMovesInfo.moveState = BigMapMoveInfo.MoveState.GoToOrigin;
        }
        else if (bmMovesInfo.elapsedMove < bmMovesInfo.durationMove && compesation)
        {
            bmMovesInfo.moveState = BigMapMoveInfo.MoveState.GoToDest;
        }
        else if (bmMovesInfo.elapsedMove < bmMovesInfo.durationMove && !compesation)
        {
            bmMovesInfo.moveState = BigMapMoveInfo.MoveState.GoToOrigin;
        }
        else UnityEngine.Debug.LogError("Unknow state!");

        bmMovesInfo.actionOnStart = actionOnStart;
        bmMovesInfo.actionOnComplete = actionOnComplete;
        bmMovesInfo.posGroup = posGroup;
        // Each info gets its own boost timestamp list and joins its position group when one is
        // given.
        bmMovesInfo.boostsTimeStamps = new List<double>();
        if (posGroup != null)
        {
            posGroup.add(bmMovesInfo);
        }
        return bmMovesInfo;
    }

    public BigMapUnitMoveInfo createBigMapUnitMoveInfo(int ID, string playerName, string playerID, string nodeOriginID, string nodeDestID, Point origin, Point destination,
                               BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete, double completeTime, UnitProfiles armyV, UnitProfiles armyS,
                               TID moveUnitTID, int level, BigMapPositionGroup posGroup)
    {
        // Housing space adds both armies, counting a null army as 0, and feeds the duration.
        int hs = 0;
        hs += armyV != null ? armyV.getHousingSpace() : 0;
        hs += armyS != null ? armyS.getHousingSpace() : 0;

        BigMapUnitMoveInfo bmUnitMoveInfo = createBigMapMoveInfo<BigMapUnitMoveInfo>(ID, moveUnitTID, level, playerName, playerID, nodeOriginID, nodeDestID, origin, destination, actionOnStart, actionOnComplete, completeTime, hs, posGroup);
        bmUnitMoveInfo.army = armyV;
        bmUnitMoveInfo.supportArmy = armyS;

        return bmUnitMoveInfo;
    }

    public BigMapResourceMoveInfo createBigMapResourceMoveInfo(int id, string playerName, string playerID, string nodeOriginID, string nodeDestID, Point origin, Point dest,
                              BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete,
                              double completeTime, int goldReward, int foodReward, int gemsReward, int stonesReward, IList<ChestModel> chestM, BigMapPositionGroup posGroup)
    {
        // Resource carts are built with level −1 and housing space 0.
        BigMapResourceMoveInfo bmResourceMoveInfo = createBigMapMoveInfo<BigMapResourceMoveInfo>(id, TID.TID_BIG_MAP_MOVABLE_RESOURCE, -1, playerName, playerID, nodeOriginID, nodeDestID, origin, dest, actionOnStart, actionOnComplete, completeTime, 0, posGroup);
        bmResourceMoveInfo.goldReward = goldReward;
        bmResourceMoveInfo.foodReward = foodReward;
        bmResourceMoveInfo.gemsReward = gemsReward;
        bmResourceMoveInfo.stonesReward = stonesReward;
        bmResourceMoveInfo.chestsModels = chestM;

        //Get the cart model to draw
        IList<CartModel> allCarts = BaseModel<CartModel>.getAllLevelsByTID(TID.TID_RESOURCE_KART);
        // Picks a cart whose content flags match exactly which rewards are positive; if several
        // match the last wins, and if none match cartModel stays unset.
        for (int i = 0; i < allCarts.Count; i++)
        {
            if ((goldReward > 0) == allCarts[i].ContainsGold && (foodReward > 0) == allCarts[i].ContainsFood
                && (stonesReward > 0) == allCarts[i].ContainsStones && (gemsReward > 0) == allCarts[i].ContainsGem)
            {
                bmResourceMoveInfo.cartModel = allCarts[i];
            }
        }

        return bmResourceMoveInfo;
    }

    public BigMapMoveInfo createBigMapBaseMoveInfo(int id, string playerName, string playerID, string nodeOriginID, string nodeDestID, Point origin, Point dest, BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete, float completeTime)
    {
        // Bases use level 1, housing space 0 and no position group.
        BigMapMoveInfo bmBaseInfo = createBigMapMoveInfo<BigMapMoveInfo>(
            id, TID.TID_BIG_MAP_MOVABLE_BASE, 1, playerName, playerID, nodeOriginID, nodeDestID, origin, dest, actionOnStart, actionOnComplete,
            completeTime, 0, null);
        return bmBaseInfo;
    }
}
