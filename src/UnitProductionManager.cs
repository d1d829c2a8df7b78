using System.Collections.Generic;
using UnityEngine;
using Productions;

/// <summary>
/// The training queues of the village, one per building: troops in barracks and mana in the
/// spell house. Each frame the running queues advance on the server clock; a finished troop comes
/// out only if the army camps have room for it, otherwise its queue pauses until there is.
/// </summary>
public class UnitProductionManager : SingletonMono<UnitProductionManager>
{
	public delegate void ProduceAUnit(int buildingID, TID tid, int level, int unitID);
	public delegate void ProductionEvent(int buildingID, Production production);

	public event ProduceAUnit OnProduceAUnit;
	public event ProductionEvent OnProductionStart;
	public event ProductionEvent OnProductionChanged;
	public event ProductionEvent OnProductionPaused;
	public event ProductionEvent OnProductionFinish;
	public event ProductionEvent OnUnitPrototypeInProgressChanged;

	private readonly List<Production> productions = new List<Production>();

	public void Update()
	{
		float dt = Time.deltaTime;
		for (int i = productions.Count - 1; i >= 0; i--)
		{
			if (i >= productions.Count)
			{
				continue;
			}
			Production p = productions[i];
			if (p.isPaused())
			{
				continue;
			}
			p.update(dt);
			if (p.needToProduce())
			{
				p.setNeedToProduce(false);
				produce(p, true);
			}
		}
	}

	/// <summary>
	/// Adds a unit to the building's queue, starting the queue if there is none. remainingSecPerUnit
	/// and completeTimeFirstUnit give the progress of a new queue's first unit (-1: none yet).
	/// </summary>
	public void addProduction(int buildingID, int buildingLvl, int unitID, TID tid, int level, float remainingSecPerUnit, double completeTimeFirstUnit, bool paused)
	{
		UnitProduction production = getProduction(buildingID) as UnitProduction;
		if (production != null)
		{
			production.addOrIncUnitPrototype(tid, level, unitID);
			fire(OnProductionChanged, production);
			return;
		}
		production = new UnitProduction(buildingID, buildingLvl, unitID, tid, level, paused, remainingSecPerUnit, completeTimeFirstUnit);
		productions.Add(production);
		fire(OnProductionStart, production);
	}

	public void addResourceProduction(int buildingID, int buildingLvl, TID buildingTID, TID resourceTID, int nUnits, double completeTimeFirstUnit, float remainingSecFirstUnit)
	{
		ResourceProduction production = getProduction(buildingID) as ResourceProduction;
		if (production != null)
		{
			production.addResourceUnits(nUnits);
			fire(OnProductionChanged, production);
			return;
		}
		production = new ResourceProduction(buildingID, buildingLvl, buildingTID, resourceTID, nUnits, completeTimeFirstUnit, remainingSecFirstUnit);
		productions.Add(production);
		fire(OnProductionStart, production);
	}

	public void removePartOfTheProduction(int buildingID, int buildingLvl, TID tid, int level)
	{
		UnitProduction production = (UnitProduction)getProduction(buildingID);
		production.removeOrDecUnitPrototype(tid, level);
		afterQueueShrank(production);
	}

	public void removePartOfTheResouceProduction(int buildingID, int nUnits)
	{
		ResourceProduction production = (ResourceProduction)getProduction(buildingID);
		production.removeResourceUnits(nUnits);
		afterQueueShrank(production);
	}

	/// <summary>
	/// Finishes the unit in progress now (the caller paid for it), whatever its timer says.
	/// </summary>
	public void finishOneUnitOfTheProductionInProgress(int buildingID)
	{
		produce(getProduction(buildingID), false);
	}

	/// <summary>
	/// A paused queue keeps its remaining time: on resume its timers move forward by the time it
	/// spent paused.
	/// </summary>
	public void pauseProduction(int buildingID, bool pause)
	{
		Production production = getProduction(buildingID);
		if (production.isPaused() == pause)
		{
			return;
		}
		if (pause)
		{
			production.setPaused(true);
			fire(OnProductionPaused, production);
			return;
		}
		double pausedFor = SingletonMono<GlobalTimePlanner>.Instance.nowSec() - production.pausedSec;
		UnitProduction unitProduction = production as UnitProduction;
		if (unitProduction != null)
		{
			TimePrototypeHelper.TimePrototype timeP = unitProduction.getTimeProtoypeInProgress();
			timeP.completeTimeFirstUnit = timeP.completeTimeFirstUnit + pausedFor;
		}
		else
		{
			ResourceProduction resourceProduction = (ResourceProduction)production;
			resourceProduction.completeTime = resourceProduction.completeTime + pausedFor;
		}
		production.setPaused(false);
		fire(OnProductionStart, production);
	}

	/// <summary>
	/// Takes the next unit out of the queue. A troop that does not fit the army camps (when
	/// checkRoom) or mana over the maximum pauses the queue instead.
	/// </summary>
	private void produce(Production production, bool checkRoom)
	{
		int buildingID = production.buildingID;
		UnitProduction unitProduction = production as UnitProduction;
		if (unitProduction != null)
		{
			UnitProfiles.UnitP unit = unitProduction.getUnitProtoypeInProgress();
			int housing = BaseModel<UnitModel>.getByTID(unit.tid, unit.level).HousingSpace;
			if (checkRoom && !Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.POBLATION, housing))
			{
				pauseProduction(buildingID, true);
				return;
			}
			TID tid = unit.tid;
			int level = unit.level;
			unitProduction.removeUnitAndUpdateTimeForNextUnit();
			// The last unit ends the queue before it is announced: the listeners (the barrack
			// dialog) read an announced building's queue only while it is still on.
			if (production.isCompleted())
			{
				productions.Remove(production);
			}
			if (OnProduceAUnit != null) OnProduceAUnit(buildingID, tid, level, AdminID.getNextValidID());
			if (unitProduction.hasUnitPrototypeInProgressChanged())
			{
				fire(OnUnitPrototypeInProgressChanged, production);
			}
		}
		else
		{
			ResourceProduction resourceProduction = (ResourceProduction)production;
			ResourceManager resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
			if (checkRoom && resM.getCurrentValue(EResource.MANA) >= resM.getMaxValue(EResource.MANA))
			{
				pauseProduction(buildingID, true);
				return;
			}
			resourceProduction.produceResourceUnit(1);
			if (OnProduceAUnit != null) OnProduceAUnit(buildingID, resourceProduction.resourceTID, 1, AdminID.getNextValidID());
		}
		afterQueueShrank(production);
	}

	private void afterQueueShrank(Production production)
	{
		if (production.isCompleted())
		{
			productions.Remove(production);
			fire(OnProductionFinish, production);
		}
		else
		{
			fire(OnProductionChanged, production);
		}
	}

	private void fire(ProductionEvent e, Production production)
	{
		if (e != null) e(production.buildingID, production);
	}

	public Production getProduction(int buildingID)
	{
		for (int i = 0; i < productions.Count; i++)
		{
			if (productions[i].buildingID == buildingID)
			{
				return productions[i];
			}
		}
		return null;
	}

	public IList<Production> getAllProductions()
	{
		return productions;
	}

	public bool isProductionOn(int buildingID)
	{
		return getProduction(buildingID) != null;
	}

	public bool isAnyProductionOn()
	{
		return productions.Count > 0;
	}

	public bool isProductionPaused(int buildingID)
	{
		Production production = getProduction(buildingID);
		return production != null && production.isPaused();
	}

	/// <summary>
	/// Drops every queue; the village's queues come back with its saved state.
	/// </summary>
	public void reset()
	{
		productions.Clear();
	}
}
