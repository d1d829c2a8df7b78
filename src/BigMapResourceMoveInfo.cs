using System.Collections.Generic;

/// <summary>
/// A cart carrying loot and chests to a node.
/// </summary>
public class BigMapResourceMoveInfo : BigMapMoveInfo
{
	public int goldReward;
	public int foodReward;
	public int gemsReward;
	public int stonesReward;
	public IList<ChestModel> chestsModels;
	public CartModel cartModel;
}
