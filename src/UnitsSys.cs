using SimpleJSON;
using UnityEngine;
using Warlanders.Networking;

/// <summary>
/// The main player's units of one kind of march (army, support, scout, base): the ones at home in
/// unitsInVillage and the march under way in moveInfo (null while everything is at home). Marches
/// are created on the big map first and then sent to the server.
/// </summary>
public class UnitsSys
{
	protected TID moveTID;
	protected UnitProfiles unitsInVillage = new UnitProfiles();
	protected BigMapUnitMoveInfo moveInfo;

	public UnitsSys(TID moveTID)
	{
		this.moveTID = moveTID;
	}

	public BigMapUnitMoveInfo getMoveInfo()
	{
		return moveInfo;
	}

	public void setBigMapMoveInfo(BigMapUnitMoveInfo moveInfo)
	{
		this.moveInfo = moveInfo;
	}

	/// <summary>
	/// True while no march is under way: none sent, or the last one is over (arrived home, delivered
	/// or cancelled: its item is then ToBeDestroyed).
	/// </summary>
	public bool isAtMyBase()
	{
		return moveInfo == null || moveInfo.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed;
	}

	public UnitProfiles getUnitProfiles()
	{
		return unitsInVillage;
	}

	public int getUnitsCount()
	{
		return unitsInVillage.getUnitCount();
	}

	public IIterator getCurUnitsIter()
	{
		return unitsInVillage.getIterator();
	}

	public virtual int getHousingSpaceAllUnits()
	{
		return unitsInVillage.getHousingSpace();
	}

	/// <summary>
	/// Takes up to removeCount units of that kind and level off the home count.
	/// </summary>
	public virtual void removeAnyUnits(TID tid, int level, int removeCount)
	{
		int indx = unitsInVillage.getUnitPrototypeIndx(tid, level);
		if (indx >= 0 && removeCount > 0)
		{
			unitsInVillage.removeUnits(indx, Mathf.Min(removeCount, (int)unitsInVillage.getPrototypeAt(indx).count));
		}
	}

	public void removeAnyUnits(UnitProfiles units)
	{
		var prototypes = units.getUnitPrototypes();
		for (int i = prototypes.Count - 1; i >= 0; i--)
		{
			removeAnyUnits(prototypes[i].tid, prototypes[i].level, (int)prototypes[i].count);
		}
	}

	public virtual void clearUnitsThatAreInVillage()
	{
		unitsInVillage.clear();
	}

	public virtual void dispose()
	{
	}

	private static MoveController moves()
	{
		return SingletonMono<BigMap>.Instance.getMoveController();
	}

	/// <summary>
	/// A march that waits at its destination (WaitThenReturn) stays BIG_MAP_MOVE_WAIT_SEC there, and its
	/// complete time includes the wait (as MovableItem counts it); any other march ends on arrival.
	/// </summary>
	private static double completeTimeOf(float duration, BigMapMoveInfo.Action actionOnComplete)
	{
		double t = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + duration;
		if (actionOnComplete == BigMapMoveInfo.Action.WaitThenReturn)
		{
			t += BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue;
		}
		return t;
	}

	/// <summary>
	/// Sends the march to the node; null when the node is not on the map.
	/// </summary>
	public MovableItem sendUnitsToDest(string nodeDestinationID, UnitProfiles army, UnitProfiles supportArmy, BigMapMoveInfo.Action actionOnComplete)
	{
		BigMapNodeInfo node = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo(nodeDestinationID);
		if (node == null)
		{
			return null;
		}
		return sendUnitsToDest(node.cell, nodeDestinationID, army, supportArmy, actionOnComplete, false);
	}

	/// <summary>
	/// Starts a march from the player's cell to the cell, taking copies of the armies; with finishNow
	/// it arrives at once.
	/// </summary>
	public MovableItem sendUnitsToDest(Point cell, string nodeDestinationID, UnitProfiles army, UnitProfiles supportArmy, BigMapMoveInfo.Action actionOnComplete, bool finishNow)
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		string playerID = player.getPlayerInfo().getPlayerID();
		Point origin = player.getPlayerInfo().getMapCell();
		int level = (int)player.getReserachInfo().getLevel(moveTID);
		UnitProfiles armyCopy = army != null ? army.clone() : null;
		UnitProfiles supportCopy = supportArmy != null ? supportArmy.clone() : null;
		int hs = (armyCopy != null ? armyCopy.getHousingSpace() : 0) + (supportCopy != null ? supportCopy.getHousingSpace() : 0);
		double completeTime = completeTimeOf(BigMapExtensions.getDuration(moveTID, level, origin, cell, hs), actionOnComplete);
		MovableItem item = moves().createAndRegisterUnitMove(AdminID.getNextValidID(), moveTID, level, player.getPlayerInfo().getPlayerName(), playerID,
			playerID, nodeDestinationID, origin, cell, BigMapMoveInfo.Action.ReadyToSend, actionOnComplete, completeTime, armyCopy, supportCopy);
		moveInfo = (BigMapUnitMoveInfo)item.getMoveInfo();
		Client.emitCmd(CMD.CreateMove, GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo));
		if (finishNow)
		{
			item.finishNow();
		}
		return item;
	}

	/// <summary>
	/// Turns the march under way back home from its destination with the survivors (the army less the
	/// dead the battle counted, so a village loaded on the way and the arrival count each unit once);
	/// false when there is no march or it is already on its way back. The march's own item turns
	/// round (refreshState raises its recall event, which its menu and march button follow); newMove
	/// is that item.
	/// </summary>
	public bool sendUnitMoveToMyBase(ref MovableItem newMove, BigMapMoveInfo.Action actionOnStart, BigMapMoveInfo.Action actionOnComplete)
	{
		if (moveInfo == null || moveInfo.comingBack || moveInfo.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed)
		{
			return false;
		}
		BigMapUnitMoveInfo old = moveInfo;
		if (old.army != null && old.armyDead != null)
		{
			UnitProfiles survivors = old.army.clone();
			foreach (UnitProfiles.UnitP dead in old.armyDead.getUnitPrototypes())
			{
				int indx = survivors.getUnitPrototypeIndx(dead.tid, dead.level);
				if (indx >= 0)
				{
					survivors.removeUnits(indx, Mathf.Min((int)dead.count, (int)survivors.getPrototypeAt(indx).count));
				}
			}
			old.army = survivors;
			old.armyDead = null;
		}
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		string playerID = player.getPlayerInfo().getPlayerID();
		Point home = player.getPlayerInfo().getMapCell();
		int hs = old.getHousingSpace();
		double completeTime = completeTimeOf(BigMapExtensions.getDuration(moveTID, old.level, old.dest, home, hs), actionOnComplete);
		BigMapUnitMoveInfo back = moves().getBigMapMovesFactory().createBigMapUnitMoveInfo(old.moveID, old.name, playerID, old.nodeDestinationID, playerID,
			old.dest, home, actionOnStart, actionOnComplete, completeTime, old.army, old.supportArmy, moveTID, old.level, null);
		// The way back starts now: the factory takes a wait off every complete time that is not
		// Destroy, which a way home has not.
		back.elapsedMove = 0;
		if (actionOnStart == BigMapMoveInfo.Action.SendInmediate)
		{
			back.moveState = BigMapMoveInfo.MoveState.GoToOrigin;
		}
		newMove = moves().getMovableItemOfMoveInfo(old);
		if (newMove != null)
		{
			newMove.refreshState(back);
		}
		else
		{
			newMove = moves().createAndAddMovableItem(back, back.moveID);
			moveInfo = back;
			moveInfo.supportArmyDead = old.supportArmyDead;
		}
		Client.emitCmd(CMD.RecallMove, GameStateVP400.getBigMapMoveInfoAsJSON(moveInfo));
		return true;
	}

	/// <summary>
	/// Cancels the march under way; its units are put back by the march's finish behaviour.
	/// </summary>
	protected virtual bool cancelMove()
	{
		if (moveInfo == null)
		{
			return false;
		}
		int moveID = moveInfo.moveID;
		moves().cancelMove(moveID);
		JSONNode msg = JSONNode.Parse("{}").AsObject;
		msg["i"] = moveID.ToString();
		Client.emitCmd(CMD.CancelMove, msg.ToString());
		return true;
	}

	/// <summary>
	/// The march is dropped after cancelMove, since the subclasses' cancelMove still reads it.
	/// </summary>
	public void doCancel()
	{
		if (cancelMove())
		{
			moveInfo = null;
		}
	}

	/// <summary>
	/// Pays gems for the time left, then the march arrives at once.
	/// </summary>
	public void doFinishNow()
	{
		MovableItem item = moveInfo != null ? moves().getMovableItemOfMoveInfo(moveInfo) : null;
		if (item == null)
		{
			return;
		}
		if (!SingletonMono<GUIManager>.Instance.spendGems(GlobalsModel.getGemsForTime(item.getTimeSec())))
		{
			return;
		}
		if (moves().finishNowMove(moveInfo.moveID))
		{
			JSONNode msg = JSONNode.Parse("{}").AsObject;
			msg["i"] = moveInfo.moveID.ToString();
			Client.emitCmd(CMD.FinishNowMove, msg.ToString());
		}
	}

	/// <summary>
	/// The march stops where it is while its battle is fought.
	/// </summary>
	public void setMovementToStandBy()
	{
		if (moveInfo != null)
		{
			moveInfo.moveState = BigMapMoveInfo.MoveState.StandBy;
		}
	}

	/// <summary>
	/// A battle that could not be played leaves the march waiting at its destination.
	/// </summary>
	public void setMovementToWaitAtDest()
	{
		if (moveInfo != null)
		{
			moveInfo.moveState = BigMapMoveInfo.MoveState.WaitAtDest;
		}
	}
}
