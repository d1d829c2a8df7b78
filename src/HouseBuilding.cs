/*
 * Defense building that houses a squad of defender units. It creates and removes units on the
 * battle map's defender team and gives each one a cell on the building's footprint, taken from a
 * fixed layout table. It reports housing space as the sum of its units' HousingSpace against the
 * model's limit. The squad list and the hbCells map from unit ID to assigned cell are the shared
 * state: placement methods write both, and units later query getMyCell and isAtBuilding. In
 * village scenes init hooks controller listeners and scene-manager events, and destroy and
 * finalize undo them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HouseBuilding : DefenseBuilding, IUnitHolder
{

	public delegate void ShowSignal(bool show);

	public delegate void HousingSpaceChange(int current, int max);

	public delegate void ListenersDependencies();

	public event ShowSignal OnShowSignal;
	public event HousingSpaceChange OnHousingSpaceChange;
	public event ListenersDependencies OnRegisterListenersHandler;
	public event ListenersDependencies OnUnRegisterListenersHandler;

	/// <summary>
	/// Sorts the caller's list in place, ascending by current housing space with ties broken by
	/// lower ID, and returns the first entry. An empty list makes the indexing throw.
	/// </summary>
	public static HouseBuilding getHouseBuilding(int housingSpace, List<HouseBuilding> houseBuildings)
	{
		Comparison<HouseBuilding> qu = (HouseBuilding b1, HouseBuilding b2) =>
		{
			if (b1.getCurHS() == b2.getCurHS())
			{
				return b1.getID().CompareTo(b2.getID());
			}
			return b1.getCurHS().CompareTo(b2.getCurHS());
		};
		houseBuildings.Sort(qu);
		return houseBuildings[0];
	}

	public static int getTotalHousingSpace(List<HouseBuilding> houseBuildings)
	{
		int ret = 0;
		for (int i = 0; i < houseBuildings.Count; i++)
		{
			HouseBuilding h = houseBuildings[i];
			// Buildings whose controller is still creating add nothing, so the total counts only
			// finished houses; getCurrentHousingSpace below applies the same rule.
			if (h.getController().isCreating())
			{
				continue;
			}
			ret += h.getMaxHS();
		}
		return ret;
	}

	public static int getCurrentHousingSpace(List<HouseBuilding> houseBuildings)
	{
		int ret = 0;
		for (int i = 0; i < houseBuildings.Count; i++)
		{
			HouseBuilding h = houseBuildings[i];
			if (h.getController().isCreating())
			{
				continue;
			}
			ret += h.getCurHS();
		}
		return ret;
	}



	private static Comparison<HouseBuilding> qu;
	/// <summary>
	/// Units housed here, in placement order; a unit's index in this list selects its layout cell
	/// in indxToHBCell.
	/// </summary>
	protected IList<Unit> squad;

	/// <summary>
	/// Unit ID to the cell the unit should stand on; written by placement, read by getMyCell and
	/// isAtBuilding.
	/// </summary>
	private IDictionary<int, Point> hbCells;

	public override bool init(BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
	{
		// The base init runs before the squad and cell map exist, so nothing it triggers can use
		// them yet.
		bool ret = base.init(world, buildingInfo, team, cell, level, id);
		hbCells = new Dictionary<int, Point>();
		squad = new List<Unit>(10); // A lot of housing space

		if (SceneManager.Instance.isVillage())
		{
			//Register the listeners here
			getListenersInterface().addFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
			getListenersInterface().addCanBuildListener(new BuildingControllerListeners.CanBuildListener(canBuild), 1);
			getListenersInterface().addSelectedListener(new BuildingControllerListeners.SelectedListener(setSelected), 0);

			//Register on scene manager listeners
			SceneManager.Instance.OnMapSceneStartLoading += onMapSceneStartLoading;
			SceneManager.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		}
		// Outside a loading scene the loaded handler runs at once; while a scene is loading, only
		// the village subscription above will call it later.
		if (SceneManager.Instance.isLoadingScene())
		{

		}
		else
		{
			onBattleMapSceneWasLoaded();
		}

		return ret;
	}

	private void onBattleMapSceneWasLoaded()
	{
		if (SceneManager.Instance.isVillage() && OnRegisterListenersHandler != null)
		{
			OnRegisterListenersHandler.Invoke();
		}
	}

	private void onMapSceneStartLoading(IScene oldScene, IScene curScene)
	{
		if (OnUnRegisterListenersHandler != null)
		{
			OnUnRegisterListenersHandler.Invoke();
		}
	}

	/// <summary>
	/// Replaces the base setup entirely. It builds range, sensing and targeting, then starts
	/// detecting in attack, replay or scout scenes and stays inactive elsewhere.
	/// </summary>
	public override void initDefense()
	{
		int maxRange = buildingModel.AttackRange;
		int minRange = buildingModel.MinAttackRange;

		convatRangeBehavior = new ArcherCombatRange(battleMap, string.Empty, maxRange, maxRange, minRange);
		sensoryMem = new BuildingSensorMemory(this, convatRangeBehavior);
		targSys = new BuildingTargetingSystem(this);

		// We want to maintain a relatively high update period, to minimize performance hits
		targetSelectionRegulator = new Regulator(4f, true);
		visionUpdateRegulator = new Regulator(4f, true);

		stateMachine = new DefenseBuildingStateMachine(this);
		if (SceneManager.Instance.isAttackOrReplay() ||
			SceneManager.Instance.isScout())
		{
			stateMachine.setCurrentState(DetectUnitsDefenesArmyState.Instance);
		}
		else
		{
			stateMachine.setCurrentState(InactiveState.Instance);
		}
	}

	protected void onUnitsWhereLoaded()
	{
		// Calls the base deactivation directly, skipping this class's override and its signal
		// update.
		if (defenseActive && squad.Count == 0)
		{
			base.desactivateDefense();
		}
	}

	/// <summary>
	/// Selecting hides the signal; deselecting shows it again unless the building is upgrading. The
	/// listener always reports true.
	/// </summary>
	public bool setSelected(bool selected)
	{
		if (selected)
		{
			if (OnShowSignal != null)
			{
				OnShowSignal(false);
			}
		}
		else
		{
			if (!battleMapEntityController.isUpgrading())
			{
				if (OnShowSignal != null)
				{
					OnShowSignal(true);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Removes every unit from the defender team and forgets all assigned cells, then reports the
	/// now-zero current space.
	/// </summary>
	public void clear()
	{
		hbCells.Clear();
		clearSquads();
		if (OnHousingSpaceChange != null)
		{
			OnHousingSpaceChange(getCurHS(), getMaxHS());
		}

	}

	private void clearSquads()
	{
		for (int i = 0; i < squad.Count; i++)
		{
			battleMap.getDefenderTeam().removeUnit(squad[i]);
		}
		squad.Clear();
	}

	protected void orientUnits()
	{
		for (int i = 0; i < squad.Count; i++)
		{
			setIdleAndOrientUnit(squad[i]);
		}
	}

	/// <summary>
	/// In attack or replay, an arriving unit wakes the building into unit detection if it is not
	/// already there.
	/// </summary>
	public void unitArrived(Unit u)
	{
		if (SceneManager.Instance.isAttackOrReplay())
		{
			if (!stateMachine.isInState(DetectUnitsDefenesArmyState.Instance))
			{
				stateMachine.changeState(DetectUnitsDefenesArmyState.Instance);
			}
		}
		setIdleAndOrientUnit(u);
	}

	private void setIdleAndOrientUnit(Unit u)
	{
		// North and south facings are remapped to west and east; other facings pass through
		// unchanged.
		Utils.Orientation orientation = Unit.getOrientation(getCenter(), u.getCenter());
		if (orientation == Utils.Orientation.Or_S)
		{
			orientation = Utils.Orientation.Or_E;
		}
		else if (orientation == Utils.Orientation.Or_N)
		{
			orientation = Utils.Orientation.Or_W;
		}
		u.setAnimAndOr("idle", orientation);
	}

	protected void rndStartStateTimeUnits()
	{
		for (int i = 0; i < squad.Count; i++)
		{
			squad[i].getAnimSys().rndStartStateTime(2f);
		}
	}

	/// <summary>
	/// Adds the unit to the defender team and the squad facing south, but gives it no cell; callers
	/// place it.
	/// </summary>
	public virtual Unit createUnit(int unitID, UnitModel unitModel)
	{
		Team defenseTeam = battleMap.getDefenderTeam();
		Unit newUnit = battleMap.fillSquad(unitID, unitModel, defenseTeam);
		newUnit.setAnimAndOr("idle", Utils.Orientation.Or_S);
		squad.Add(newUnit);
		if (OnHousingSpaceChange != null)
		{
			OnHousingSpaceChange(getCurHS(), getMaxHS());
		}
		return newUnit;
	}

	/// <summary>
	/// The new unit is the last in the squad, so its index is count minus one. Passing
	/// knownMaxUnits picks the layout row for the final squad size: loading 4 units with
	/// knownMaxUnits 4 puts unit 2 at row 4's second slot, whereas without it row 2 would be used.
	/// </summary>
	public Unit createUnitIn(int unitID, UnitModel unitModel, int knownMaxUnits = -1)
	{
		Unit newUnit = createUnit(unitID, unitModel);
		int squadCount = getUnitCount();
		Point hbCell = indxToHBCell(squadCount - 1, knownMaxUnits == -1 ? squadCount : knownMaxUnits);
		updateUnitInDefenseArmy(newUnit, hbCell, hbCell);
		newUnit.setAnimAndOr("idle", Utils.Orientation.Or_S);
		if (OnHousingSpaceChange != null)
		{
			OnHousingSpaceChange(getCurHS(), getMaxHS());
		}
		return newUnit;
	}

	public Unit createUnitAt(int unitID, UnitModel unitModel, Point cell, int knownMaxUnits = -1)
	{
		Unit newUnit = createUnit(unitID, unitModel);
		int squadCount = getUnitCount();
		Point hbCell = indxToHBCell(squadCount - 1, knownMaxUnits == -1 ? squadCount : knownMaxUnits);
		updateUnitInDefenseArmy(newUnit, hbCell, cell);
		// Idle only when the spawn cell equals the layout cell; otherwise the unit walks from the
		// spawn point.
		if (hbCell == cell)
		{
			newUnit.setAnimAndOr("idle", Utils.Orientation.Or_S);
		}
		else
		{
			newUnit.setAnimAndOr("walk", Utils.Orientation.Or_S);
		}
		if (OnHousingSpaceChange != null)
		{
			OnHousingSpaceChange(getCurHS(), getMaxHS());
		}

		return newUnit;
	}

	/// <summary>
	/// Variant where the caller supplies the housing cell directly, bypassing the layout table.
	/// </summary>
	public Unit createUnitAt(int unitID, UnitModel unitModel, Point spawnCell, Point hbCell)
	{
		Unit newUnit = createUnit(unitID, unitModel);
		updateUnitInDefenseArmy(newUnit, hbCell, spawnCell);
		if (hbCell == spawnCell)
		{
			newUnit.setAnimAndOr("idle", Utils.Orientation.Or_S);
		}
		else
		{
			newUnit.setAnimAndOr("walk", Utils.Orientation.Or_S);
		}
		if (OnHousingSpaceChange != null)
		{
			OnHousingSpaceChange(getCurHS(), getMaxHS());
		}

		return newUnit;
	}

	public bool removeUnit(int unitID)
	{
		// Removes at most one unit, the last one with the matching ID. It also takes that unit off
		// the defender team.
		for (int i = squad.Count; i-- > 0;)
		{  //We can remove elements so its better to iterate backwards.
			if (squad[i].getID() == unitID)
			{
				battleMap.getDefenderTeam().removeUnit(squad[i]);
				squad.RemoveAt(i);
				if (OnHousingSpaceChange != null)
				{
					OnHousingSpaceChange(getCurHS(), getMaxHS());
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Scans from the end, so among units with the same TID and level the one added most recently
	/// is removed; only one is removed per call.
	/// </summary>
	public bool removeUnit(TID tid, int level)
	{
		int j = squad.Count;
		int i = 0;

		while (j-- > 0)
		{
			if (squad[j].unitModel.TID == tid && squad[j].unitModel.Level == level)
			{
				battleMap.getDefenderTeam().removeUnit(squad[j]);
				squad.RemoveAt(j);
				if (OnHousingSpaceChange != null)
				{
					OnHousingSpaceChange(getCurHS(), getMaxHS());
				}
				return true;
			}
			i++;
		}
		return false;
	}

	public override void destroy()
	{
		base.destroy();

		//Clear all the events
		OnShowSignal = null;
		OnHousingSpaceChange = null;
		OnRegisterListenersHandler = null;
		OnUnRegisterListenersHandler = null;

		//Remove the listeners here
		getListenersInterface().removeFinishUpgradeListener(new BuildingControllerListeners.FinishUpgradeListener(finishUpgrade));
		// The listener registrations from init are undone here, even outside the village scene.
		getListenersInterface().removeCanBuildListener(new BuildingControllerListeners.CanBuildListener(canBuild));
		getListenersInterface().removeSelectedListener(new BuildingControllerListeners.SelectedListener(setSelected));

		// The events were nulled above, so the OnHousingSpaceChange raised inside clear reaches no
		// listener.
		clear();
	}

	/// <summary>
	/// Recomputes every unit's cell for the current squad size and respawns each unit on it,
	/// dropping stale entries first.
	/// </summary>
	protected void resetSquadPosition(int offsetx = 0, int offsety = 0)
	{
		//For each squad, set the cell pos depending in the size of the squad
		if (squad == null || squad.Count == 0)
		{
			return;
		}
		hbCells.Clear();
		for (int i = 0, squadCount = squad.Count; i < squadCount; i++)
		{
			Point hbCell = indxToHBCell(i, squadCount);
			updateUnitInDefenseArmy(squad[i], hbCell, hbCell);
		}
	}

	/// <summary>
	/// Picks the layout row for squadCount, takes the entry at indx, and converts it from a linear
	/// index over the building width to a cell offset from the building's own cell.
	/// </summary>
	protected Point indxToHBCell(int indx, int squadCount)
	{
		byte[][] k = new byte[][]{
		new byte[]{ 29 },
		new byte[]{ 26, 37 },
		new byte[]{ 20, 26, 37 },
		new byte[]{ 20, 26, 43, 37 },
		new byte[]{ 11, 14, 33, 38, 51 },
		new byte[]{ 30, 12, 18, 45, 33, 51 },
		new byte[]{ 30, 12, 18, 45, 33, 51, 14 },
		new byte[]{ 13, 22, 11, 38, 45, 18, 34, 43 },
		new byte[]{ 14, 30, 38, 45, 12, 11, 18, 34, 43 },
		new byte[]{ 13, 22, 11, 38, 9, 54, 25, 52, 41, 50 },
		new byte[]{ 0, 7, 56, 63, 2, 5, 23, 47, 61, 58, 16, 40, 3, 24, 31, 59, 4, 39, 32, 60,
		1, 8, 15, 55,62, 57, 48 }
	};
		int realIndex = squadCount - 1;
		// A squad size of zero or one beyond the table falls back to the last row, and indx wraps
		// modulo that row's length so no lookup goes out of bounds.
		bool isValidCount = 0 <= realIndex && realIndex < k.Length;
		byte[] posParams = isValidCount ? k[realIndex] : k[k.Length - 1]; //Safety 
																		  //If we dont have the required amount of indexes, add a safety margin
		byte posOff = isValidCount ? posParams[indx] : posParams[indx % posParams.Length];
		Point newCell = GridExtensions.indxToCell(posOff, buildingModel.Width) + cell;
		return newCell;
	}

	protected void updateUnitInDefenseArmy(Unit unit, Point hbCell, Point spawnCell)
	{
		// The unit's old cell is cleared only when it lies inside the battle-map grid, which
		// covers units that were never placed.
		if (GridExtensions.validCell(unit.cell.x, unit.cell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows))
		{
			unit.clearCell();
		}
		// The target cell is nudged to fit the unit's collision size on the nav grid. Only this
		// adjusted copy is stored in hbCells.
		GridExtensions.fixCellGivenSizeAndPos(battleMap.map.navGrid, ref hbCell, unit.cellsCollH, unit.cellsCollW);
		int unitId = unit.getID();
		hbCells[unitId] = hbCell;
		unit.spawn(spawnCell);
		unit.becomeStatic(true);
		unit.associateWithHouseBuilding(this);

	}

	public int getRemainingHS()
	{
		return getMaxHS() - getCurHS();
	}

	/// <summary>
	/// Exact equality, so a squad that exceeds capacity does not count as full.
	/// </summary>
	public bool isFull()
	{
		return getCurHS() == getMaxHS();
	}

	/// <summary>
	/// Only drops the unit from the list; the defender team, hbCells and listeners are not touched.
	/// </summary>
	public void removeUnit(Unit u)
	{
		squad.Remove(u);
	}

	/// <summary>
	/// When placement is allowed and no building is being dragged, the units walk to their
	/// recomputed cells. The listener always reports true.
	/// </summary>
	bool canBuild(bool canBuild)
	{
		//If we can build, then notify the units to relocate
		//Notify our units of to move the new location
		if (canBuild)
		{
			if (SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING)
			{
				notifyUnitsHouseBuildingMoved();
			}
		}
		return true;
	}

	protected override void desactivateDefense()
	{
		// In combat scenes the base deactivation waits for an empty squad; in other scenes the
		// base is never called from here.
		if (SceneManager.Instance.isAttackOrReplay() || SceneManager.Instance.isScout())
		{

			if (squad.Count == 0)
			{ // Wait until all units have gone
				base.desactivateDefense();
			}
		}
		if (OnShowSignal != null)
		{
			OnShowSignal(false);
		}
	}

	/// <summary>
	/// After a successful upgrade the signal reappears only if there is free space and the building
	/// is not selected.
	/// </summary>
	protected virtual void finishUpgrade(bool finishOk)
	{
		if (finishOk)
		{
			if (!isFull() && !battleMapEntityController.isSelected())
			{
				if (OnShowSignal != null)
				{
					OnShowSignal(true);
				}
			}
		}
	}


	public override void finalize()
	{
		//Unregister for on scene manager listeners
		SceneManager.Instance.OnMapSceneStartLoading -= onMapSceneStartLoading;
		SceneManager.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;

		OnRegisterListenersHandler = null;
		OnUnRegisterListenersHandler = null;
	}

	public override bool handleMessage(Telegram msg)
	{
		// The base class gets the first chance to handle the message; these cases apply only while
		// the defense is active.
		if (base.handleMessage(msg))
		{
			return true;
		}
		if (!defenseActive)
		{
			return false;
		}
		switch (msg.msg)
		{
			// Consumed without action so the message goes no further.
			case MessageType.Msg_SendDefenseArmyToTarget:
				return true;
			case MessageType.Msg_BuildingUpgradeTimeFinished:
				battleMapEntityController.setUpgrading(false);
				return true;
		}
		return false;
	}

	public void notifyUnitsToAttackTarget(BattleMapGameEntity target)
	{
		// True when the building targets dead units and the target is a generic corpse; then only
		// units whose own model has DeadTargets may engage.
		bool onlyInfantryDetectsCorpses = buildingModel.DeadTargets && target.getCommonModel().getTID()
			== TID.TID_GENERIC_CORPSE;
		bool noAirDetectionRemaining = false;
		//Send telegram to the units to choose that entity as target, if the entity is 
		//empty and the building was meant to detect it.
		for (int i = 0; i < squad.Count; i++)
		{
			if (squad[i].imControlledByDefArmy())
			{
				// Example: for a corpse target, a unit without DeadTargets is skipped and sets the
				// flag, so the building keeps detecting. A target being possessed is skipped by
				// every unit.
				bool unitCanDealWithTarget = (!onlyInfantryDetectsCorpses
					|| (onlyInfantryDetectsCorpses && squad[i].unitModel.DeadTargets))
					&& !target.isGettingPossessed();

				if (unitCanDealWithTarget)
				{
					SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, squad[i].getID(),
					   MessageType.Msg_DefenseArmyGiveMeTargetToAttack, target, true);
				}
				else
				{
					noAirDetectionRemaining = true;
				}
			}
		}
		// The building goes inactive when no controlled unit had to skip the target, including
		// when the squad is empty.
		if (!noAirDetectionRemaining)
		{
			//Infantry units are capable of dealing any detection. If no airunit
			//was available, then go to inactive, because there is no need to detect anything
			//else.
			stateMachine.changeState(InactiveState.Instance);
		}
	}

	/// <summary>
	/// Each unit's new cell comes from its index and the current squad size; units already there
	/// are left alone.
	/// </summary>
	public void notifyUnitsHouseBuildingMoved()
	{
		for (int i = squad.Count, j = 0; j < i; j++)
		{
			int unitId = squad[j].getID();
			Point newHouseCell = indxToHBCell(j, i);
			if (squad[j].cell == newHouseCell)
			{
				continue;
			}
			// Stores the raw layout cell, without the collision-size adjustment that
			// updateUnitInDefenseArmy applies.
			hbCells[unitId] = newHouseCell;//Directly the last
			squad[j].setAnimAndOr("walk", Utils.Orientation.Or_S);
			//Send message for the new target construct pos
			SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, unitId,
				MessageType.Msg_HouseBuildingMoved,null,true,true);
		}
	}

	/// <summary>
	/// Throws if the unit was never placed by this building.
	/// </summary>
	public Point getMyCell(int unitId)
	{
		return hbCells[unitId];
	}

	public bool isAtBuilding(Unit u)
	{
		Point houseCell;
		if (hbCells.TryGetValue(u.getID(), out houseCell))
		{
			return u.cell == hbCells[u.getID()];
		}
		return false;
	}

	public int getUnitCount()
	{
		return squad.Count;
	}

	/// <summary>
	/// Recomputed on every call by summing each unit's HousingSpace.
	/// </summary>
	public int getCurHS()
	{
		int curHS = 0;
		for (int i = 0; i < squad.Count; i++)
		{
			curHS += squad[i].unitModel.HousingSpace;
		}
		return curHS;
	}

	public int getMaxHS()
	{
		return buildingModel.HousingSpace;
	}

	public IList<Unit> getSquad()
	{
		return squad;
	}

	/// <summary>
	/// Replaces the matching unit in place and moves its cell assignment to the new unit's ID. Team
	/// membership and housing-space events are untouched.
	/// </summary>
	public void swapUnit(Unit current, Unit newUnit)
	{
		int idCurrent = current.getID();
		for (int i = 0; i < squad.Count; i++)
		{
			if (idCurrent == squad[i].getID())
			{
				int idNew = newUnit.getID();
				squad[i] = newUnit;
				hbCells[idNew] = hbCells[idCurrent];
				hbCells.Remove(idCurrent);
			}
		}
	}
}
