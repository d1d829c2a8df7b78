/*
 * Times the production of resource units at a building. The total time is the unit count times the
 * per-unit time of that building level, and a GlobalTimePlanner timestamp marks when the next unit
 * is due. update counts the seconds down and, at each due time, raises produceThisFrame and
 * schedules the next unit. The unit count itself only falls through produceResourceUnit or
 * removeResourceUnits.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace Productions
{
	public class ResourceProduction : Production
	{
		public ObscuredInt nResourceUnits;
		public TID resourceTID;
		public TID buildingTID;
		public int buildingLvl;
		public ObscuredInt secPerUnit;
		public ObscuredFloat remainingSecPerUnit;
		
		public ObscuredDouble completeTime;

		public ResourceProduction(int buildingID, int buildingLvl, TID buildingTID, TID resourceTID, int nResourceUnits, double completeTimeFirstUnit, float remainingSecFirstUnit)
		{
			isUnitProd = false;
			this.buildingID = buildingID;
			this.buildingTID = buildingTID;
			this.buildingLvl = buildingLvl;
			this.resourceTID = resourceTID;
			this.nResourceUnits = nResourceUnits;
			completeTime = completeTimeFirstUnit;
			remainingSecPerUnit =  (float)SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeFirstUnit);
			createAndAddResourceAndTime(buildingTID, buildingLvl, nResourceUnits);
			// Removes the part of the first unit that has already elapsed: 3 units at 60 s give
			// 180, and with 20 s left on the first unit 40 is taken, leaving 140.
			takeProductionRemainingTime((int)secPerUnit - System.Math.Max(0f, (float)remainingSecPerUnit));
		}

		public override void update(float dt)
		{
			remainingSecPerUnit -= dt;
			takeProductionRemainingTime(dt);
			
			if(SingletonMono<GlobalTimePlanner>.Instance.isComplete(completeTime))
			{
				produceThisFrame = true;
				remainingSecPerUnit = secPerUnit;
				// The next due time counts from now, not from the previous due time.
				completeTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + (int)secPerUnit;
			}
		}


		public override bool isCompleted()
		{
			// Only an exact count of zero counts as complete.
			return nResourceUnits == 0;
		}

		private void createAndAddResourceAndTime(TID buildingTID, int buildingLvl, int nResourceUnits)
		{
			int time = calculateTime(buildingTID, buildingLvl, nResourceUnits);
			secPerUnit = calculateTime(buildingTID, buildingLvl, 1);
			addProductionTime(time);
		}

		private int calculateTime(TID buildingTID, int buildingLvl, int numResourceUnits)
		{
			BuildingModel m = BaseModel<BuildingModel>.getByTID(buildingTID, buildingLvl);
			int time = m.ManaTrainingTime;
			return (numResourceUnits * time);
		}
		
		public void addResourceUnits(int numResourceUnits)
		{
			nResourceUnits += numResourceUnits;
			int resourceTime = calculateTime(buildingTID, buildingLvl, numResourceUnits);
			addProductionTime(resourceTime);
		}

		public void removeResourceUnits(int numResourceUnits)
		{
			int resourceTime = calculateTime(buildingTID, buildingLvl, numResourceUnits);
			nResourceUnits -= numResourceUnits;
			takeProductionTime(resourceTime);
		}

		public void produceResourceUnit(int numResourceUnits)
		{
			nResourceUnits -= numResourceUnits;
		}
	}
}
