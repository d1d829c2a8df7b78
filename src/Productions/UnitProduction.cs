/*
 * Trains a queue of unit types at a building. unitProfiles holds each type and level with its
 * count, and timePrototypeHelper holds a time entry at the same index, so both are added to and
 * removed at matching positions. Index 0 (IN_PROGRESS) is the type in training. update follows
 * only entry 0 against its completion timestamp and raises produceThisFrame when it is due.
 * removeUnitAndUpdateTimeForNextUnit drops one unit and restarts the timer for whatever is now
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Productions
{
	public class UnitProduction : Production
	{
		public UnitProfiles unitProfiles;
		public TimePrototypeHelper timePrototypeHelper;
		/// <summary>
		/// Set when a type leaves the queue; read and cleared by hasUnitPrototypeInProgressChanged.
		/// </summary>
		private bool unitPrototypeChangedThisFrame = false;

		public UnitProduction(int buildingID, int buildingLvl, int unitID, TID tid, int unitLevel, bool paused, float remainingSecFirstUnit, double completeTimeFirstUnit)
		{
			this.paused = paused;
			isUnitProd = true;
			this.buildingID = buildingID;
			unitProfiles = new UnitProfiles();
			timePrototypeHelper = new TimePrototypeHelper();
			//the fist unit is already with some production time so dont calculate  !! completeTimeFirstUnit>=0 && remainingSecFirstUnit >=0
			createAndAddUnitAndTimePrototype(tid, unitLevel, 1, unitID, remainingSecFirstUnit, completeTimeFirstUnit);
		}

		public override void update( float dt )
		{
			TimePrototypeHelper.TimePrototype timeP = timePrototypeHelper.getPrototypeAt( 0 );
			float oldR = timeP.remainingSecPerUnit;
			
			// The remaining time is recomputed from the timestamp each frame rather than by
			// subtracting dt, then clamped at 0.
			timeP.remainingSecPerUnit = (float) SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(timeP.completeTimeFirstUnit);
			timeP.remainingSecPerUnit = timeP.remainingSecPerUnit < 0 ? 0 : timeP.remainingSecPerUnit;
			float newR = timeP.remainingSecPerUnit;

			// Only the drop since the last frame is charged: 10 s before and 7.5 s now takes 2.5
			// from the group and from remainingSec. Once the time is clamped at 0, the drop is 0.
			float diff = oldR - newR;
			timeP.remainingSecGroup -= diff;
			
			takeProductionRemainingTime( diff );
			if ( SingletonMono<GlobalTimePlanner>.Instance.isComplete(timeP.completeTimeFirstUnit ) )
			{
				produceThisFrame = true;
			}
		}

		
		public void removeUnitAndUpdateTimeForNextUnit()
		{
			// A true result means the first type ran out, so its time entry is removed too and the
			// flag is raised.
			bool unitPChange = unitProfiles.removeUnits( 0, 1 );
			TimePrototypeHelper.TimePrototype timeP = timePrototypeHelper.getPrototypeAt( 0 );
			
			if ( unitPChange )
			{
				unitPrototypeChangedThisFrame = true;
				timePrototypeHelper.removeAt( 0 );
			}

			// Runs even when the same type is still first, so each trained unit restarts the timer
			// at a full per-unit time from now.
			if( !isCompleted() )
			{
				timeP = timePrototypeHelper.getPrototypeAt(0);
				timeP.remainingSecPerUnit = timeP.totalSecPerUnit;
				timeP.completeTimeFirstUnit = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + (int)timeP.totalSecPerUnit;
			}
		}

		public UnitProfiles.UnitP getUnitProtoypeInProgress()
		{
			return unitProfiles.getPrototypeAt( IN_PROGRESS );
		}

		public TimePrototypeHelper.TimePrototype getTimeProtoypeInProgress()
		{
			return timePrototypeHelper.getPrototypeAt(IN_PROGRESS);
		}
		

		public override bool isCompleted()
		{
			return unitProfiles.isCompleted();
		}

		public TID getPrototypeInProgressTID()
		{
			return unitProfiles.getPrototypeAt( IN_PROGRESS ).tid;
		}

		public int getPrototypeInProgressLevel()
		{
			return unitProfiles.getPrototypeAt( IN_PROGRESS ).level;
		}

		/// <summary>
		/// A type and level already queued just gains one unit and one unit's time; otherwise a new
		/// entry is created with a fresh timer.
		/// </summary>
		public void addOrIncUnitPrototype(TID tid, int level, int unitID)
		{
			int index = unitProfiles.getUnitPrototypeIndx(tid, level);
			if( index != -1 )
			{
				unitProfiles.addUnits(index, 1);
				int time = calculateTime(tid, level, 1);
				timePrototypeHelper.addTimeTotal(index, time);

				addProductionTime(time);
			}
			else
			{
				// le pongo que el tiempo de entrenamiento es -1 porque es que no estaba creado antes!
				createAndAddUnitAndTimePrototype(tid, level, 1, unitID);
			}
		}

		public void removeOrDecUnitPrototype(TID tid, int level)
		{
			int index = unitProfiles.getUnitPrototypeIndx (tid, level);
			if(index != -1)
			{
				bool changed = unitProfiles.removeUnits(index, 1);
				int time = calculateTime(tid, level, 1);
				timePrototypeHelper.removeTimeTotal(index, time);

				// On true, the type's time entry is removed; on false, one unit's time comes off
				// the production totals.
				if(changed)
				{
					unitPrototypeChangedThisFrame = true;
					time = 0;
					timePrototypeHelper.removeAt(index);
					// Only when the entry in training was removed does the next one start.
					if(index == 0 && !unitProfiles.isCompleted())
					{
						TimePrototypeHelper.TimePrototype tp = timePrototypeHelper.getPrototypeAt(0);
						tp.remainingSecPerUnit = tp.totalSecPerUnit;
						tp.completeTimeFirstUnit = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + (int)tp.totalSecPerUnit;
					}
				}
				else
				{
					takeProductionTime(time);
				}
			}
		}

		private void createAndAddUnitAndTimePrototype(TID TID, int level, int numUnits, int unitID, float reaminingSecPerUnit = -1, double completeTimeFirstUnit = -1)
		{
			unitProfiles.createAndAddUnitPrototype(TID, level, numUnits);
			int secPerUnit = calculateTime(TID, level, 1);
			int timeGroup = secPerUnit * numUnits;
			// A value of -1 marks a unit with no elapsed time, so it starts with the full per-unit
			// time.
			float reaminingSec = reaminingSecPerUnit == -1 ? secPerUnit : reaminingSecPerUnit;
			timePrototypeHelper.createAndAddTimePrototype(timeGroup, secPerUnit, reaminingSec, completeTimeFirstUnit);
			// Adds the whole group, for example 3 units at 20 s is 60. The next step takes back
			// only what a restored first unit has already used, which is 0 for a new one.
			addProductionTime(timeGroup);
			// A restored first unit has already used part of its time.
			takeProductionRemainingTime(secPerUnit - System.Math.Max(0f, reaminingSec));
		}

		private int calculateTime(TID tid, int level, int numUnits)
		{
			UnitModel m = BaseModel<UnitModel>.getByTID(tid, level);
			int time = m.TrainingTime; 
			return (numUnits * time);
		}
		
		public bool hasUnitPrototypeInProgressChanged()
		{
			// Read and clear: a second call before the next change returns false.
			bool ret = unitPrototypeChangedThisFrame;
			unitPrototypeChangedThisFrame = false;
			return ret;
		}

		public List<UnitProfiles.UnitP> getUnitPrototypes()
		{
			return unitProfiles.getUnitPrototypes();
		}

		public UnitProfiles getUnitProfiles()
		{
			return unitProfiles;
		}

		public IList<TimePrototypeHelper.TimePrototype> getTimePrototypes()
		{
			return timePrototypeHelper.getTimePrototypes();
		}
	}
}
