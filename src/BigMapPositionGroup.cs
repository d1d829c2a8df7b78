using System.Collections.Generic;

/// <summary>
/// Moves that travel together (a reward's carts): they are boosted together and drawn one
/// behind the other.
/// </summary>
public class BigMapPositionGroup
{
	private const float OFFSET_PER_ORDER = 0.3f;

	private List<BigMapMoveInfo> moves = new List<BigMapMoveInfo>();

	public static BigMapPositionGroup create(BigMapMoveInfo first)
	{
		BigMapPositionGroup group = new BigMapPositionGroup();
		if (first != null)
		{
			group.add(first);
		}
		return group;
	}

	public void add(BigMapMoveInfo moveInfo)
	{
		moves.Add(moveInfo);
	}

	public BigMapMoveInfo getMoveInfo(TID moveTID)
	{
		for (int i = 0; i < moves.Count; i++)
		{
			if (moves[i].moveTID == moveTID) return moves[i];
		}
		return null;
	}

	public void applyBoost()
	{
		for (int i = 0; i < moves.Count; i++)
		{
			moves[i].applyBoostNextFrame = true;
		}
	}

	/// <summary>
	/// Distance back along the route, in world units, for the move's place in the group.
	/// </summary>
	public float getOffsetOrder(BigMapMoveInfo moveInfo)
	{
		return moves.IndexOf(moveInfo) * OFFSET_PER_ORDER;
	}
}
