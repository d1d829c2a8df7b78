using System.Collections.Generic;

/// <summary>
/// The builders of the village: each timed work (construction, upgrade, removal, repair) holds one
/// builder until it ends. The free count is the player's current BUILDER value. Outside the
/// village (an attacked base being loaded) works are tracked but hold no builder of the player.
/// </summary>
public class WorkersManager
{
	private readonly bool isVillage;
	private readonly List<BattleMapGameEntity> busyEntities = new List<BattleMapGameEntity>();

	public WorkersManager(bool isVillage)
	{
		this.isVillage = isVillage;
	}

	public bool hasFreeBuilder()
	{
		return resources().getCurrentValue(EResource.BUILDER) > 0;
	}

	public void occupy(BattleMapGameEntity entity)
	{
		if (busyEntities.Contains(entity))
		{
			return;
		}
		busyEntities.Add(entity);
		if (isVillage)
		{
			resources().modifyCurrentValue(EResource.BUILDER, -1, null);
		}
	}

	public void release(BattleMapGameEntity entity)
	{
		if (busyEntities.Remove(entity) && isVillage)
		{
			resources().modifyCurrentValue(EResource.BUILDER, 1, null);
		}
	}

	/// <summary>
	/// The work that ends first, the one to speed up when every builder is busy.
	/// </summary>
	public BattleMapGameEntity getEntityWithMinCompleteTime()
	{
		BattleMapGameEntity best = null;
		double bestTime = double.MaxValue;
		for (int i = 0; i < busyEntities.Count; i++)
		{
			BarHelper bar = busyEntities[i].getController().getBarHelper();
			if (bar != null && bar.getCompletedTimeSec() < bestTime)
			{
				bestTime = bar.getCompletedTimeSec();
				best = busyEntities[i];
			}
		}
		return best;
	}

	/// <summary>
	/// Builders are not drawn on the map, so a moved work site keeps its builder as it is.
	/// </summary>
	public void entityMoved(BattleMapGameEntity entity)
	{
	}

	private static ResourceManager resources()
	{
		return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
	}
}
