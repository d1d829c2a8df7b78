using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Managaes the information relative to the support units.
/// </summary>
/// <code>
/// Responsibilities of this class:
///        - Mess with the support units
/// </code>
public class SupportSys : UnitsSys {

    //The Delegate
    public delegate void OnSupportChange(int current, int max);
    //The delegate event
    public event OnSupportChange OnUnitChange;


    public SupportSys(): base(TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT) {
    }

    /* This function will remove the unit from the support and send it where the cell
     * is located
     */
    public MovableItem sendUnitsToAndRemoveThemFromSystem(Point cellPos, string nodeDestinationID, UnitProfiles unitsToSend, UnitsSys fromSys, bool finishNow = false){
        // The move is created before the units leave fromSys, and a clone is passed because the
        // removal may consume or change the profile it is given.
        MovableItem movableItem = sendUnitsToDest(cellPos, nodeDestinationID, null, unitsToSend, BigMapMoveInfo.Action.Destroy, finishNow);
        fromSys.removeAnyUnits(unitsToSend.clone());
        // Listeners hear about the change only after both the move and the removal are done, so
        // the reported housing space is final.
        onSupportChange();
        return movableItem;
    }

    /* This function will remove the unit from the support and send it towards the
     * node represented by the nodeDestinationID
     * USED BY VILLAGE TO TROOP TRANSFER
     */
    public MovableItem sendUnitsToAndRemoveThemFromSystem(string nodeDestinationID, UnitProfiles unitsToSend, UnitsSys fromSys) {
        // Same order as the cell overload: the move is built first, then the cloned units are
        // removed from the source system.
        MovableItem movableItem = sendUnitsToDest(nodeDestinationID, null, unitsToSend, BigMapMoveInfo.Action.Destroy);
        fromSys.removeAnyUnits(unitsToSend.clone());
        onSupportChange();        return movableItem;
    }
    public override int getHousingSpaceAllUnits() {
        int count = base.getHousingSpaceAllUnits();
        return count;
	}

    /* This function will give the max ammount of units this system can maintain*/
    public int getMaxHousingSpace() {
        return HouseBuilding.getTotalHousingSpace(BattleMap.Instance.getAllBuidingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY));
    }

    public int getHousingSpaceBigMapUnits() {
        int count = 0;
        // Away from the base, only the units held in moveInfo count as outside; units in a fight
        // are left out because they are removed as soon as it begins.
        if (!isAtMyBase()) {
            // only the stuff that is in the movement info is outside the base, the rest is inside the base.
            // we can not use the units in the fight for this because they get removed as soon the fight begins.
            count += moveInfo.supportArmy.getHousingSpace();
        }
        return count;
    }

    /* This function will instantiate units on the own battle map*/
    /// <returns><code>0</code> Succeeded.</returns>
    /// <returns><code>-1</code> It has no village to be stored in.</returns>
    /// <returns><code>-2</code> The village is full.</returns>
    /// <returns><code>-3</code> It is not at the village.</returns>
    /// Returns -1, if the village has not been built yet.
    public int instantiateUnit(UnitProfiles uphOther, int nextToCaravanId = -1) { // nextToCaravanId tells us we must arrive next to that caravan
        bool isOnBigMap = SceneManager.Instance.isBigMapScene();
        bool isLoadingPlayersVillage = SceneManager.Instance.isMainPlayerBattleMapSceneCached();

        // Leaving the big map is allowed when the player's village scene is cached, so units can
        // still be housed while that village loads.
        if (!SceneManager.Instance.isVillage() && isOnBigMap && !isLoadingPlayersVillage) {
            return -3;
        }

        List<HouseBuilding> houseBuildings = BattleMap.Instance.getAllBuidingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY);

        Point spawnPoint = new Point(-1, -1);

        bool hasBuilding = houseBuildings.Count > 0;

        if (!hasBuilding) {
            return -1;
        }

        // Units arriving next to a caravan spawn in the rightmost grid column on the caravan's
        // row; with 40 columns that column is 39.
        if (nextToCaravanId != -1) {
            Caravan caravan = (Caravan) Singleton<EntityManager>.Instance.getEntityFromID(nextToCaravanId);
            Vector2 pos = caravan.transform.getPosition();
            var cp = pos.worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE).y;
            int right = Constants.BATTLE_MAP_GRID_SPACE.numCols - 1;

            spawnPoint.set(right,cp);

        } else if (!SceneManager.Instance.isLoadingScene() && !(isOnBigMap && isLoadingPlayersVillage)) {
            spawnPoint = EntityLocalArea.getOutsideCell();
        }

        int ret = tryToHouseUnitsAt(uphOther, spawnPoint, houseBuildings);
        onSupportChange();        return ret;
    }

    private int tryToHouseUnitsAt(UnitProfiles uphOther, Point spawnPoint, List<HouseBuilding> houseBuildings){
        // After sorting, the loop below walks from the end of the list, so the order set here
        // decides which prototypes get the limited space first.
        uphOther.sortByHousingSpace();

        IList<UnitProfiles.UnitP> otherUnitPrototypes = uphOther.getUnitPrototypes();
        IList<HouseBuilding> modifiedHouseBuilds = new List<HouseBuilding>(houseBuildings.Count);

        // Stays -2 unless at least one unit is housed, so a partial placement still returns 0.
        int ret = -2; // not enough housing space

        bool hasSpawnPoint = spawnPoint.x != -1 && spawnPoint.y != -1;
        int housingSpace = HouseBuilding.getTotalHousingSpace(houseBuildings) - HouseBuilding.getCurrentHousingSpace(houseBuildings);
        AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();

        // substract space for units at mission if player is attacking right now.
        if(!attackSys.isAtMyBase()) {
            BigMapUnitMoveInfo moveInfo = attackSys.getMoveInfo();
            if(moveInfo.supportArmy != null) {
                // we only want to substract the last unit prototype, because this should the unit is currently moved.
                IList<UnitProfiles.UnitP> attackUnits = moveInfo.supportArmy.getUnitPrototypes();
                // Only the last prototype of the attack's support army is subtracted, e.g. 3 units
                // of housing space 5 take 15 off the total.
                int length = attackUnits.Count - 1;

                if(length >= 0) {
                    TID tid = attackUnits[length].tid;
                    int level = attackUnits[length].level;
                    int count = (int)attackUnits[length].count;

                    UnitModel model = BaseModel<UnitModel>.getByTID(tid, level);

                    int usedHousingSpace = model.HousingSpace * count;

                    // we should ignore everything that is already outside!
                    housingSpace -= usedHousingSpace;
                }
            }
        }


        int i = otherUnitPrototypes.Count;
        // Both loops stop once space runs out; a unit larger than the space left ends this
        // prototype and the next one is tried.
        while (i-->0 && housingSpace>0) {
            TID tid = otherUnitPrototypes[i].tid;
            int level = otherUnitPrototypes[i].level;
            int remainingCount = (int)otherUnitPrototypes[i].count;

            UnitModel model = BaseModel<UnitModel>.getByTID(tid,level);

            while (remainingCount-->0 && housingSpace>0) {

                if(model.HousingSpace > housingSpace) {
                    break;
                }

                // Space is taken before a building is looked up, so when no building fits, that
                // amount is already gone and the loop breaks.
                housingSpace -= model.HousingSpace;

                HouseBuilding nBuild = HouseBuilding.getHouseBuilding(model.HousingSpace, houseBuildings);
                if (nBuild != null) {

                    if(hasSpawnPoint) {
                        nBuild.createUnitAt(AdminID.getNextValidID(), model, spawnPoint, -1);
                    } else {
                        nBuild.createUnitIn(AdminID.getNextValidID(), model, -1);
                    }


                    // The prototype is changed in place, so after the call uphOther holds only the
                    // units that could not be housed.
                    otherUnitPrototypes[i].count--;

                    if ((int)otherUnitPrototypes[i].count == 0) {
                        // Removing at i is safe because the outer loop counts i downward.
                        uphOther.removeAt(i);
                    }

                    unitsInVillage.addUnits(tid, level, 1);

                    if (!modifiedHouseBuilds.Contains(nBuild)) {
                        modifiedHouseBuilds.Add(nBuild);
                    }
                    ret = 0;
                }
                else {
                    break; //We couldn't do anything anymore
                }

            } //while

        }

        // Each building is notified once after all placements instead of once per unit.
        for (int j = 0; j < modifiedHouseBuilds.Count; j++) {
            modifiedHouseBuilds[j].notifyUnitsHouseBuildingMoved();
        }
        onSupportChange();        return ret;
    }

    /// Will add the provided unit profile in the specified position, and in the specified house
    /// building
    public void instantiateUnitAt(UnitProfiles uphOther, Point spawnPoint, int houseBuildingId) {

        HouseBuilding housingBuilding = (HouseBuilding) Singleton<EntityManager>.Instance.getEntityFromID(houseBuildingId);

        IList<UnitProfiles.UnitP> otherUnitPrototypes = uphOther.getUnitPrototypes();
        bool hasSpawnPoint = spawnPoint.x != -1 && spawnPoint.y != -1;
        int i = otherUnitPrototypes.Count;
        // Every unit created here gets the same order, the total unit count of the profile.
        int order = uphOther.getUnitCount();

        while (i-->0) {

            TID tid = otherUnitPrototypes[i].tid;
            int level = otherUnitPrototypes[i].level;
            int count = (int)otherUnitPrototypes[i].count;

            int countCopy = count;
            UnitModel model = BaseModel<UnitModel>.getByTID(tid, level);
            while (countCopy-->0) {
                // this should always be called because we only want to to spawn at specific location when housing is full.
                if(hasSpawnPoint) {
                    housingBuilding.createUnitAt(AdminID.getNextValidID(), model, spawnPoint, order);
                } else {
                    housingBuilding.createUnitIn(AdminID.getNextValidID(), model, order);
                }

            }


            // The village tally goes up by the full count at once, while units are created one at
            // a time.
            unitsInVillage.addUnits(tid, level, count);
        }
        onSupportChange();    }

    /// This would be helpfull if the units where disposed... and the death of a unit as a member
    /// of an army could not occour...
    public override void clearUnitsThatAreInVillage() {

        base.clearUnitsThatAreInVillage();

        IList<Building> houses = BattleMap.Instance.getAllBuidingsByType(TID.TID_BUILDING_SUPPORT_ARMY);

        for (int i = 0; i < houses.Count; i++) {
            HouseBuilding b = (HouseBuilding) houses[i];
            b.clear();
        }
        onSupportChange();    }


    /// Remove units
    public override void removeAnyUnits(TID tid, int level, int removeCount) {

        // A count of zero or less returns before the base tally or the buildings change, and no
        // change event is raised.
        if (removeCount <= 0) {
            return;
        }

        base.removeAnyUnits(tid, level, removeCount);

        IList<HouseBuilding> houses = BattleMap.Instance.getAllBuidingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY);

        for (int i = 0; i < houses.Count; i++) {

            // Units are removed from one building until it has no more of that type and level,
            // then the rest come from the next building.
            while (removeCount>0) {
                HouseBuilding build = houses[i];
                bool ok = build.removeUnit(tid, level);


                if (ok) {
                    removeCount--;
                }
                else {
                    break;
                }
            }

        }

        onSupportChange();
    }

    public void onSupportChange() {

        // Housing totals are worked out only when someone listens.
        if (OnUnitChange != null) {
            int currentHousingSpace = this.getHousingSpaceAllUnits();
            int maxHousingSpace = HouseBuilding.getTotalHousingSpace(BattleMap.Instance.getAllBuidingsByType<HouseBuilding>(TID.TID_BUILDING_SUPPORT_ARMY));
            OnUnitChange(currentHousingSpace, maxHousingSpace);
        }

    }

    public override void dispose() {
        base.dispose();
        // Listeners are cleared so a disposed system raises no more events.
        OnUnitChange = null;
    }
}
