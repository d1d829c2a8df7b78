/*
 * Holds PvE loot amounts per star for each node level; rows are named by the node level as text.
 */
using System;

[System.Serializable]
public class PVEResourceLootPerStarModel : BaseModel<PVEResourceLootPerStarModel>
{

    public string	Name;
	public int		RewardGoldFood;
	public int		RewardStones;

    public PVEResourceLootPerStarModel()
    {
    }

    /// <summary>
    /// Gold and food share RewardGoldFood, and every other resource uses RewardStones. The per-star
    /// value is multiplied by stars; for example, 50 per star × 3 stars gives 150.
    /// </summary>
    public static int getResourceLootTotal(int nodeLevel, EResource res, int stars)
    {
        if (res == EResource.GOLD || res == EResource.FOOD)
        {
            return FindByName(nodeLevel.ToString(), 1).RewardGoldFood * stars;
        }
        else
        {
            return FindByName(nodeLevel.ToString(), 1).RewardStones * stars;
        }
    }

    /// <summary>
    /// Uses the same row and column choice as getResourceLootTotal, without the star multiplier.
    /// </summary>
    public static int getResourceLootPerStar(int nodeLevel, EResource res)
    {
        if (res == EResource.GOLD || res == EResource.FOOD)
        {
            return FindByName(nodeLevel.ToString(), 1).RewardGoldFood;
        }
        else
        {
            return FindByName(nodeLevel.ToString(), 1).RewardStones;
        }
    }
}
