using System.Collections.Generic;
using Warlanders.Networking;

/// <summary>
/// Makes inventory items with the behavior their ItemModel.Behavior names: "SummonUnit" (units
/// join the army at once), "CreateBuilding" (a tower to place, for TowerDurationH hours),
/// "BoostCollector" (collectors produce BuffValuePercentage more for BuffDurationH hours) and
/// "ExtraBattleLoot" (active for BuffDurationH hours). Chests have no behavior of their own.
/// </summary>
public class ItemFactory
{
	/// <summary>
	/// fromCaravanID is the caravan that brought the item (0: none).
	/// </summary>
	public Item createNewItem(int id, int fromCaravanID, TID tid, int level)
	{
		ItemModel model = ItemModel.getByTID(tid, level);
		TimedBehavior behavior = createBehavior(model.Behavior);
		Item item = new Item(id, model, behavior);
		if (behavior != null)
			behavior.item = item;
		return item;
	}

	private static TimedBehavior createBehavior(string behavior)
	{
		switch (behavior)
		{
			case "SummonUnit": return new SummonUnitBehavior();
			case "CreateBuilding": return new CreateBuildingBehavior();
			case "BoostCollector": return new BoostCollectorBehavior();
			case "ExtraBattleLoot": return new TimedBehavior();
		}
		return null;
	}

	/// <summary>
	/// A behavior active for BuffDurationH hours: using it starts the time planner and tells the
	/// server (UseItem id,completeTime,entityIds...). The kinds below change what it does.
	/// </summary>
	private class TimedBehavior : IItemBehavior, TimePlanner.ITimePlannerComplete
	{
		public Item item;
		protected TimePlanner timePlanner;
		protected List<int> affectedEntities = new List<int>();

		protected virtual double getDurationSec() { return item._model.BuffDurationH * 3600.0; }

		public virtual bool canUse() { return true; }

		/// <summary>
		/// A behavior without duration is used up at once.
		/// </summary>
		public bool use()
		{
			double duration = getDurationSec();
			double completeTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + duration;
			apply();
			if (duration > 0)
				start(completeTime, duration);
			List<string> args = new List<string> { item.getID().ToString(), ((long)completeTime).ToString() };
			foreach (int entity in affectedEntities)
				args.Add(entity.ToString());
			Client.sendCmd(CMD.UseItem, args.ToArray());
			return duration > 0;
		}

		/// <summary>
		/// Restores an item that was active when the game state was saved.
		/// </summary>
		public void loadFromJson(IList<int> entitiesID, double completeTime)
		{
			affectedEntities = new List<int>(entitiesID);
			restore();
			start(completeTime, getDurationSec());
		}

		private void start(double completeTime, double duration)
		{
			timePlanner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(AdminID.getNextValidID(), duration, completeTime, this);
		}

		protected virtual void apply() { }
		protected virtual void restore() { }
		public virtual void onTimeComplete() { }

		public TimePlanner getTimePlanner() { return timePlanner; }
		public IList<int> getAffectedEntitiesID() { return affectedEntities; }
		public int getCategoryCost() { return item._model.CategoryCost; }
		public string getUseSuccessfulText() { return TextModel.findByNameAndReplaceLbs("TID_ITEM_USED", new KeyValuePair<string, string>("<current>", item.getName())); }
		public virtual string getCannotUseText() { return TextModel.findByNameAndReplaceLbs("TID_ITEM_CANNOT_USE", new KeyValuePair<string, string>("<current>", item.getName())); }
	}

	private class BoostCollectorBehavior : TimedBehavior
	{
		private List<BuildingResource> collectors = new List<BuildingResource>();

		public override bool canUse()
		{
			return findCollectors().Count > 0;
		}

		private static List<BuildingResource> findCollectors()
		{
			List<BuildingResource> found = new List<BuildingResource>();
			foreach (Building building in SingletonMono<BattleMap>.Instance.getAllBuidings())
			{
				BuildingResource resource = building as BuildingResource;
				if (resource != null && resource.isBuildingCollector())
					found.Add(resource);
			}
			return found;
		}

		protected override void apply()
		{
			collectors = findCollectors();
			foreach (BuildingResource collector in collectors)
			{
				collector.boost(item._model.BuffValuePercentage);
				affectedEntities.Add(collector.getID());
			}
		}

		protected override void restore()
		{
			collectors.Clear();
			foreach (int id in affectedEntities)
			{
				BuildingResource collector = SingletonMono<BattleMap>.Instance.getBuidingByID(id) as BuildingResource;
				if (collector == null)
					continue;
				collector.boost(item._model.BuffValuePercentage);
				collectors.Add(collector);
			}
		}

		public override void onTimeComplete()
		{
			new BoostCollectorTimeFinish(item, collectors).onTimeComplete();
		}
	}

	/// <summary>
	/// Starts placing the tower; when the time is up the towers of that kind go away.
	/// </summary>
	private class CreateBuildingBehavior : TimedBehavior
	{
		protected override double getDurationSec() { return item._model.TowerDurationH * 3600.0; }

		protected override void apply()
		{
			SingletonMono<GUIManager>.Instance.createBuilding(item._model.getModelItemSpawn());
		}

		public override void onTimeComplete()
		{
			BattleMap battleMap = SingletonMono<BattleMap>.Instance;
			foreach (Building tower in battleMap.getAllBuidingsByType(item._model.getModelItemSpawn().getTID()))
			{
				battleMap.removeEntity(tower);
			}
		}
	}

	/// <summary>
	/// UnitCount units of SummonUnit (level UnitLevel) join the army; needs room in the camps.
	/// </summary>
	private class SummonUnitBehavior : TimedBehavior
	{
		private int getHousingSpace()
		{
			return UnitModel.FindByName(item._model.SummonUnit, item._model.UnitLevel).HousingSpace * item._model.UnitCount;
		}

		public override bool canUse()
		{
			ResourceManager resources = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
			return resources.getCurrentValue(EResource.POBLATION) + getHousingSpace() <= resources.getMaxValue(EResource.POBLATION);
		}

		public override string getCannotUseText()
		{
			return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BARRACK_CAPACITY_FULL);
		}

		protected override double getDurationSec() { return 0; }

		protected override void apply()
		{
			UnitModel unit = UnitModel.FindByName(item._model.SummonUnit, item._model.UnitLevel);
			AttackSys army = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
			for (int i = 0; i < item._model.UnitCount; i++)
			{
				army.instantiateUnit(AdminID.getNextValidID(), unit.TID, unit.Level);
			}
		}
	}
}
