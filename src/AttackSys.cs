/*
 * Keeps the attacking army's units on the battle map in step with the village unit counts held by
 * the base class. Produced units arrive through the production event, and that handler is attached
 * again each time the battle map scene loads. instantiateUnit places each new unit in an army
 * camp, charges its housing space to that camp and counts it in the village. The removal paths (by
 * profile, after a send, and when identifying attack or support units) take units off the attacker
 * team and hand their housing space back through the camp's collector. Each add or removal ends in
 * updatePoblation, which writes the total housing space into the main player's population
 * resource.
 */
using System;
using UnityEngine;

public class AttackSys : UnitsSys
{
    private SupportSys supportSys;

    /// <summary>
    /// Only the battle map load is registered here; the production handler is attached once that
    /// scene has loaded.
    /// </summary>
    public AttackSys(SupportSys supportSys) : base(TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY)
    {
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
        this.supportSys = supportSys;
    }

    /// <summary>
    /// Feeds updatePoblation; the away-from-base branch keeps units in transit counted against
    /// population.
    /// </summary>
    public override int getHousingSpaceAllUnits()
    {

        int tot = base.getHousingSpaceAllUnits();

        if(!isAtMyBase())
        {
            //if we are attacking and on my way we need to
            //check the units that are being moved to see
            //what they holding size is.
            tot += moveInfo.army.getHousingSpace();
            if(moveInfo.supportArmy != null) tot += moveInfo.supportArmy.getHousingSpace();
        }

        return tot;
    }

    private void onBattleMapSceneWasLoaded()
    {
        // Removing before adding leaves exactly one subscription when the battle map loads again,
        // since removing a handler that was never added does nothing in C#.
        SingletonMono<UnitProductionManager>.Instance.OnProduceAUnit -= onUnitCreatedHandler;
        SingletonMono<UnitProductionManager>.Instance.OnProduceAUnit += onUnitCreatedHandler;
    }

    private void onUnitCreatedHandler(int buildingID, TID tid, int level, int unitID)
    {
		// Mana production comes through the same event but creates no unit.
		if (tid != TID.TID_MANA)
			instantiateUnit(unitID, tid, level, buildingID);
    }
	
    /// <summary>
    /// For each prototype in the profile, removes that prototype's count of units with the same TID
    /// and level.
    /// </summary>
    public void removeAnyUnitsProf(UnitProfiles unitProfiles)
    {
        var list = unitProfiles.getUnitPrototypes();
        for (int i = list.Count; i-- > 0 ; )
        {
            var p = list[i];
            removeAnyUnits(p.tid, p.level, (int)p.count);
        }
    }

    /// <summary>
    /// Lowers the base-class tally, then removes up to removeCount attacker units with the same TID
    /// and level and frees each one's camp space; if fewer units match, only those are removed.
    /// </summary>
    public override void removeAnyUnits(TID tid, int level, int removeCount)
    {
        if (removeCount <= 0) return; //none to remove

        base.removeAnyUnits(tid, level, removeCount);

        var team = SingletonMono<BattleMap>.Instance.getAttackerTeam();
        var units = team.getUnits();

        // Walking backwards lets removeUnitAtIndx drop index i without shifting the entries still
        // to be visited.
        for (int i = units.Count; i-- > 0; )
        {
            if (units[i].unitModel.TID == tid && units[i].unitModel.Level == level)
            {
                var barrack = (units[i].getBuildingAssociated() as BuildingResource);
                if(barrack != null)
                    barrack.getCollector().take(units[i].unitModel.HousingSpace);

				team.removeUnitAtIndx(i);

                // Stops once the requested number is gone, e.g. removeCount 2 with five matches
                // removes the last two matches in the list.
                if (--removeCount == 0)
                    break;
            }
        }

        updatePoblation();
    }

    /// <summary>
    /// Outside the village, on the big map with no cached battle map, no unit is created.
    /// </summary>
    public void instantiateUnit(int unitID, TID TID, int level, int inBuildingID = -1)
    {
        bool isBigScene = SingletonMono<SceneManager>.Instance.isBigMapScene();
        bool isCachedBMScene = SingletonMono<SceneManager>.Instance.isMainPlayerBattleMapSceneCached();
        if (!SingletonMono<SceneManager>.Instance.isVillage() && isBigScene && !isCachedBMScene)
            return;

        BattleMap bm = SingletonMono<BattleMap>.Instance;
        Unit u;

        Point cell;

        cell = new Point();

        // The unit starts at a default Point; its real cell is chosen below once its camp is
        // known.
        u = bm.createAndAddUnitToTeam(BaseModel<UnitModel>.getByTID(TID, level), cell, bm.getAttackerTeam(), unitID);

		// Takes a camp with room for the unit's housing space, otherwise the first camp in the
		// group, so the space is charged even when every camp is full; this needs at least one
		// camp.
		Building b = bm.getBuildingGroup(global::TID.TID_BUILDING_ARMY_CAMP).getBuildingCanHoldHS(u.unitModel.HousingSpace);

		if (b == null)
			b = bm.getBuildingGroup(global::TID.TID_BUILDING_ARMY_CAMP).getBuildings()[0];

        ((BuildingResource)b).addHousingSpace(u.unitModel.HousingSpace);
        u.setBuildingAssociated(b);

        // A unit produced in a building starts one row below that building's blocking pivot,
        // centred on its width, e.g. width 4 gives an offset of (2, -1), and has not yet arrived.
        if (inBuildingID != -1)
        {
            Building buildingToEnter = (Building)Singleton<EntityManager>.Instance.getEntityFromID(inBuildingID);
            cell = buildingToEnter.getBlockingPivotCell() + new Point(buildingToEnter.cellsCollW / 2, -1);

            u.setArrivedAtBuilding(false);
        }
        else if (SingletonMono<SceneManager>.Instance.isLoadingScene() || (isBigScene && isCachedBMScene))
        {
			EntityLocalArea area = EntityLocalArea.create(b);

            Point aa = area.lowerLeft;
            Point bb = area.topRight;

			cell = TileUtils.getRandEmptyCell(bm.map.navGrid, aa, bb);

            u.setArrivedAtBuilding(true);
        }
        else
        {
            //instantiate at gate
            cell = EntityLocalArea.getOutsideCell();
            u.setArrivedAtBuilding(false);
        }

		// The village count rises by one before the population refresh reads it.
		unitsInVillage.addUnits (TID, level, 1);

        u.setCell(cell);
        u.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        updatePoblation();
    }

	/// <summary>
	/// Pushes getHousingSpaceAllUnits into the main player's POBLATION resource; call it after any
	/// change to the units.
	/// </summary>
	public void updatePoblation ()
	{
        int count = getHousingSpaceAllUnits();

        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        player.getResourceM().setCurrentValue(EResource.POBLATION, count);
    }

    /// <summary>
    /// Only attacker units linked to a camp are removed, and each returns its housing space to that
    /// camp.
    /// </summary>
    public override void clearUnitsThatAreInVillage()
    {
        base.clearUnitsThatAreInVillage();

        var bm = SingletonMono<BattleMap>.Instance;
        var team = bm.getAttackerTeam();
        var units = team.getUnits();
        for(int i = units.Count; i --> 0; )
        {
			Unit u = units[i];
			BuildingResource b = u.getBuildingAssociated() as BuildingResource;
            if (b != null)
            {
                b.getCollector().take(u.unitModel.HousingSpace); //give away holding space back
				team.removeUnitAtIndx(i);
            }
        }

        updatePoblation();
    }

    /// <summary>
    /// Sends the village units together with the support profiles as a wait-then-return move; only
    /// when a move is created are the support and the attack village units cleared, in that order.
    /// </summary>
    public MovableItem sendUnitsTo(string nodeDestinationID)
    {
		MovableItem mI = sendUnitsToDest(nodeDestinationID, unitsInVillage, supportSys.getUnitProfiles(), BigMapMoveInfo.Action.WaitThenReturn);

		if (mI != null) {
			supportSys.clearUnitsThatAreInVillage();
			clearUnitsThatAreInVillage();
		}

        return mI;
    }

    /// <summary>
    /// When the village holds as many units as the support army, every village unit is cleared
    /// first; the loop then removes, for each village prototype, the count the support army holds
    /// for that TID.
    /// </summary>
    public void identifyWhichUnitsAreSentToSupport()
    {
        UnitProfiles supportUnits = supportSys.getMoveInfo().supportArmy;

        if (unitsInVillage.getUnitCount() == supportUnits.getUnitCount())
        {
            clearUnitsThatAreInVillage();
        }

        var it = unitsInVillage.getIterator();
        var zeroCount = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)0;
        while (it.hasNext())
        {
            var cU = ((UnitProfiles.UnitP)it.next());

            var tid = cU.tid;
            var level = cU.level;
            var count = (int)cU.count;

            var supU = supportUnits.getUnitPrototype(tid);

            // A prototype missing from the support army gives zero, so nothing is removed for it;
            // the obscured zero gives both branches the same type.
            var supportECount = supU != null ? supU.count : zeroCount;

            // The expression reduces to supportECount, e.g. count 5 and support 2 gives 5 - (5 -
            // 2) = 2.
            var shouldRemove = ((int)count) - ((int)count - ((int)supportECount));
            removeAnyUnits(tid, level, (int)shouldRemove);
        }
    }

    /// <summary>
    /// Removes from the village the units that left in moveInfo.army, then removes from supportSys
    /// the support units that left in moveInfo.supportArmy.
    /// </summary>
    public void identifyWhichUnitsAreSentToAttack()
    {
        UnitProfiles uP = moveInfo.army;

        var villageCount = unitsInVillage.getUnitCount();
        var uPCount = uP.getUnitCount();
        if (villageCount == uPCount)
        {
            //the player sent everyone to the attack
            //no need for further calcualtions
            clearUnitsThatAreInVillage();
        }
        else
        {
            var villageUnitsPrototypes = unitsInVillage.getUnitPrototypes();
            for (int i = villageUnitsPrototypes.Count; i-- > 0; )
            {
				//Note: the server has just decremented and increased the levels of the units.
				//We need to sync our information.
				//E.g: units just left the village and were stationed at the first node but have
				//just returned meanwhile the server has just decremented the units after receiving the
				//response. We need to sync this changes by increasing the units in the villlage.
				if (villageUnitsPrototypes.Count > 0)
                {
                    var vU = villageUnitsPrototypes[i];
                    var tid = vU.tid;
                    var level = vU.level;
                    var count = (int)vU.count;

                    // The lookup is by TID only, so the attack count for that type is removed at
                    // this prototype's level.
                    var attackU = uP.getUnitPrototype(tid);
                    var attackECount = 0;
                    if (attackU != null)
                        attackECount = (int)uP.getUnitPrototype(tid).count;

                    var shouldRemove = ((int)count) - ((int)count - ((int)attackECount));
                    removeAnyUnits(tid, level, (int)shouldRemove);
                }
            }
        }

        // When no support army was sent, the support side has nothing to sync.
        UnitProfiles supportUnitsProfs = moveInfo.supportArmy;
        if (supportUnitsProfs == null)
            return;

        var supportUnits = supportSys.getUnitProfiles();

        var supportUnitsCount = supportUnits.getUnitCount();
        var supportUnitsPCount = supportUnitsProfs.getUnitCount();

        if (supportUnitsCount == supportUnitsPCount)
        {
            //the player sent everyone to support units
            supportSys.clearUnitsThatAreInVillage();
        }
        else
        {
            UnitProfiles sup = supportSys.getUnitProfiles();
            var sp = sup.getUnitPrototypes();
            var max = sp.Count;
            UnitProfiles.UnitP s;
            var zeroCount = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)0;

            // Counting max down walks the support prototypes from last to first.
            while (max-- > 0)
            {
                s = sp[max];

                var tid = s.tid;
                var level = s.level;
                var count = (int)s.count;

                var supU = supportUnitsProfs.getUnitPrototype(tid);

                var supportECount = supU != null ? supU.count : zeroCount;

                var shouldRemove = ((int)count) - ((int)count - ((int)supportECount));
                this.supportSys.removeAnyUnits(tid, level, (int)shouldRemove);
            }
        }
    }

	/// <summary>
	/// Unsubscribes both handlers so the scene manager and the production manager stop calling this
	/// instance.
	/// </summary>
	public override void dispose() {

		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		SingletonMono<UnitProductionManager>.Instance.OnProduceAUnit -= onUnitCreatedHandler;

	}

}
