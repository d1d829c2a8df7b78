using System.Collections.Generic;

/// <summary>
/// A march on the world map from origin to dest (cells, and node ids), with its timing: the
/// server's complete time and how much of the route is done.
/// </summary>
public class BigMapMoveInfo
{
	/// <summary>
	/// When a move starts (actionOnStart) and what it does on arrival (actionOnComplete).
	/// </summary>
	public enum Action
	{
		ReadyToSend,
		SendWhenBigMapLoads,
		SendInmediate,
		WaitThenReturn,
		Destroy,
		MoveRecall,
		MoveOnFinishScout,
		MoveOnNodeDestroyed
	}

	public enum MoveState
	{
		NotStarted,
		GoToDest,
		WaitAtDest,
		GoToOrigin,
		StandBy,
		ToBeDestroyed
	}

	public int moveID;
	public TID moveTID;
	public int level;
	public string name;
	public string playerID;
	public string nodeOriginID;
	public string nodeDestinationID;
	public Point origin;
	public Point dest;
	public double completeTime;
	public float durationMove;
	public float elapsedMove;
	public bool comingBack;
	public MoveState moveState;
	public Action actionOnStart;
	public Action actionOnComplete;
	public BigMapPositionGroup posGroup;
	public List<double> boostsTimeStamps;
	public int boostTimes;
	public bool applyBoostNextFrame;

	public bool isMainPlayer()
	{
		return playerID == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
	}

	/// <summary>
	/// True on the way out; a move heading to its owner's own node is on the way back.
	/// </summary>
	public bool toDest()
	{
		return !comingBack;
	}

	public bool isMoving()
	{
		return moveState == MoveState.GoToDest || moveState == MoveState.GoToOrigin;
	}

	public float getNormalizedDone()
	{
		return BigMapExtensions.getNormalizedDone(this);
	}
}
