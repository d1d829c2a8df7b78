/*
 * Prepares the attacking side of a battle before it starts, in either a live attack or a replay.
 * The constructor runs its steps in a fixed order, and each step relies on the ones before it. The
 * army profiles are resolved first, then the unit and building models are gathered for the TPS
 * point generation. After that, the army units are pre-spawned away from the grid, and spell and
 * unit entries go into one AttackItems container, which callers read through getAttackItems. In a
 * live attack, data comes from the big-map move info and the equipped spells. In a replay, it
 * comes from the replay log, which also restores each item's spawned flag and the attacker's mana.
 */
using GarnoVik.Ai.TPS;
using GarnoVik.Replay;
using Productions;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrepareForBattle
{
    /// <summary>
    /// Attacker unit profiles, read from the big-map move info in an attack or rebuilt from the
    /// replay log's unit items in a replay.
    /// </summary>
    private UnitProfiles army;

    /// <summary>
    /// Reinforcement profiles. In a replay this stays null unless the log holds a squad item.
    /// </summary>
    private UnitProfiles supportArmy;

    /// <summary>
    /// Gets one entry for each unit that an equipped spell can summon.
    /// </summary>
    private UnitInfoController atkUnitsControllerFromSpell;

    private IList<UnitModel> unitModels = new List<UnitModel>();

    private IList<BuildingModel> buildingModels = new List<BuildingModel>();

    private IList<SpellModel> spellModels = new List<SpellModel>();

    /// <summary>
    /// Container for every unit, squad and spell entry built here, and for the mana values set in
    /// prepareMana.
    /// </summary>
    private AttackItems attackItems;

    public PrepareForBattle(BattleMap battleMap)
    {
        // Any failure in the steps below is caught, logged, and makes the application reload
        // instead of entering the battle.
        try
        {
            unitModels = new List<UnitModel>();
            buildingModels = new List<BuildingModel>();
            atkUnitsControllerFromSpell = new UnitInfoController();

            attackItems = new AttackItems();

            // The query library is initialised before generateTPSPoints hands the collected models
            // to the same TPS object.
            battleMap.getTPS().initQueryLibrary();
            generateTPSPoints(battleMap);
            // Must run after generateTPSPoints, which fills army and supportArmy.
            preInstantiateUnitsOutSide(battleMap);
            // Reads the spellModels that fillUnitModelsFromSpells collected during
            // generateTPSPoints.
            loadAttackItemsFromSpellModels();
            // Runs after all items exist, so replay spawn flags can be matched against the
            // complete list.
            checkSpawnItemsOnReplay();
            initHrchAttackRangePoints(battleMap);
            paintSpProcAreaRed(battleMap);
            prepareMana();
        }
        catch (Exception ex)
        {
            Debug.LogError("FIXME: " + ex);
            SingletonMono<GameApplication>.Instance.setReload(true);
        }
        
    }

    /// <summary>
    /// The three fill methods all append to the shared unitModels, so they must run before
    /// generateTacPoints reads it.
    /// </summary>
    private void generateTPSPoints(BattleMap battleMap)
    {
        initAtkUnitsController(battleMap);
        fillUnitModelsFromAtkUnitsAndTraps(battleMap);
        fillBothModelsFromBuildings(battleMap);
        fillUnitModelsFromSpells(battleMap);

        battleMap.getTPS().generateTacPoints(unitModels, buildingModels);
    }

    /// <summary>
    /// Resolves army and supportArmy for the current scene mode. Any mode other than attack or
    /// replay throws, which the constructor turns into a reload.
    /// </summary>
    private void initAtkUnitsController(BattleMap battleMap)
    {
        if (SingletonMono<SceneManager>.Instance.isAttack())
        {
            string otherPlayerID = SingletonMono<SceneManager>.Instance.getCurScenePlayerID();
            string mainPlayerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
            // The move info is looked up by the main player, the player whose scene is open, and
            // the army movable-unit kind, then cast to its concrete type.
            BigMapUnitMoveInfo armyInfo = (BigMapUnitMoveInfo) SingletonMono<BigMap>.Instance.getMoveController().getMoveInfo(mainPlayerID, otherPlayerID, TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY);

            army = armyInfo.army;
            supportArmy = armyInfo.supportArmy;
        }
        else if (SingletonMono<SceneManager>.Instance.isReplay())
        {
            ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
            army = new UnitProfiles();
            // Spell entries in this log are ignored here and read later by
            // fillUnitModelsFromSpells.
            IList<AttackItem> list = replaySys.getMediaReplay().getReplayLog().getAttackItems(attackItems);

            for (int i = 0; i < list.Count; i++)
            {
                AttackItem attackItem = list[i];
                switch (attackItem.getAttackItemTID())
                {
                    case TID.TID_ATTACK_ITEM_UNIT:
                        army.addUnits(attackItem.getTID(), attackItem.getLevel(), attackItem.getSpawnCount());
                        break;
                    case TID.TID_ATTACK_ITEM_SQUAD:
                        // A squad is flattened: each of its unit items is added to supportArmy,
                        // which is created on the first squad found.
                        SquadItem squadItem = (SquadItem) attackItem;
                        IList<UnitItem> unitItems = squadItem.getUnitItems();
                        if (supportArmy == null)
                        {
                            supportArmy = new UnitProfiles();
                        }
                        for (int j = 0; j < unitItems.Count; j++)
                        {
                            supportArmy.addUnits(unitItems[j].getTID(), unitItems[j].getLevel(), unitItems[j].getSpawnCount());
                        }
                        break;
                }
            }
        }
        else
        {
            throw new UnityException("atkUnitsController should be null. Set the reference before calling this method");
        }
    }

    /// <summary>
    /// Army and support models are added without a containment check, so a model already present
    /// can appear twice. Trap and building additions do check.
    /// </summary>
    private void fillUnitModelsFromAtkUnitsAndTraps(BattleMap battleMap)
    {
        // Throws if army is null, which ends construction through the catch block.
        IIterator it = army.getIterator();
        while (it.hasNext())
        {
            UnitProfiles.UnitP unitPorfile = (UnitProfiles.UnitP) it.next();
            TID tID = unitPorfile.tid;
            int level = unitPorfile.level;
            UnitModel unitModel = BaseModel<UnitModel>.getByTID(tID, level);
            unitModels.Add(unitModel);
        }
        if (supportArmy != null)
        {
            it = supportArmy.getIterator();
            while (it.hasNext())
            {
                UnitProfiles.UnitP unitPorfile = (UnitProfiles.UnitP) it.next();

                TID tID = unitPorfile.tid;
                int level = unitPorfile.level;
                
                UnitModel unitModel = BaseModel<UnitModel>.getByTID(tID, level);
                unitModels.Add(unitModel);
            }
        }

        IList<Trap> traps = battleMap.getAllTraps();
        for (int i = 0; i < traps.Count; i++)
        {
            if (!string.IsNullOrEmpty(traps[i].trapModel.Unit))
            {
                // A trap's unit is always looked up by name at level 1.
                UnitModel trapUnitModel = BaseModel<UnitModel>.FindByName(traps[i].trapModel.Unit, 1);
                if (!unitModels.Contains(trapUnitModel))
                {
                    unitModels.Add(trapUnitModel);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the building class counter from scratch, registers each distinct building model,
    /// and adds the unit models that defending army buildings hold.
    /// </summary>
    private void fillBothModelsFromBuildings(BattleMap battleMap)
    {
        BuildingClassesCounter buildingClassesCounter = battleMap.buildingClassesCounter;
        // Cleared first so that repeated preparation does not accumulate counts from an earlier
        // battle.
        buildingClassesCounter.clear();
        IList<Building> buildingList = battleMap.getDefenderTeam().getBuildings();
        for (int i = 0; i < buildingList.Count; i++)
        {
            BuildingModel buildingModel = buildingList[i].buildingModel;
            TID buildingTID = buildingModel.TID;
            battleMap.buildingClassesCounter.checkAndAdd(buildingTID);
            if (!buildingModels.Contains(buildingModel))
            {
                buildingModels.Add(buildingList[i].buildingModel);
            }

            switch (buildingTID)
            {
                // Both defense army kinds contribute one unit model. A support army building
                // contributes a list of them.
                case TID.TID_BUILDING_DEFENSE_ARMY:
                case TID.TID_BUILDING_PVE_DEFENSE_ARMY:
                    DefenseArmy defenseArmy = (DefenseArmy) buildingList[i];
                    UnitModel unitModel = defenseArmy.getUnitModel();
                    if (!unitModels.Contains(unitModel))
                    {
                        unitModels.Add(unitModel);
                    }
                    break;
                case TID.TID_BUILDING_SUPPORT_ARMY:
                    SupportArmy supportArmy = (SupportArmy) buildingList[i];
                    IList<UnitModel> unitModelsFromSupArmy = supportArmy.getUnitModels();
                    for (int j = 0; j < unitModelsFromSupArmy.Count; j++)
                    {
                        if (!unitModels.Contains(unitModelsFromSupArmy[j]))
                        {
                            unitModels.Add(unitModelsFromSupArmy[j]);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Collects spell models from the equipped spells in an attack, or from the log's spell items
    /// in a replay. It then registers the unit model and the summon slots of every spell that names
    /// a unit.
    /// </summary>
    private void fillUnitModelsFromSpells(BattleMap battleMap)
    {
        if (SingletonMono<SceneManager>.Instance.isAttack())
        {
            ManaSys manaSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
            if (manaSys.hasSpellHouse())
            {
                List<TID> spells = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().getSpells();
                for (int i = 0; i < spells.Count; i++)
                {
                    TID spellTID = spells[i];
                    // Empty equipment slots hold TID.NONE and are skipped.
                    if (spellTID == TID.NONE)
                    {
                        continue;
                    }
                    // A spell's level comes from the player's research info, not from the
                    // equipment list.
                    int spellLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(spellTID);

                    spellModels.Add(BaseModel<SpellModel>.getByTID(spellTID, spellLevel));
                }
            }
        }
        else if (SingletonMono<SceneManager>.Instance.isReplay())
        {
            ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
            IList<AttackItem> list = replaySys.getMediaReplay().getReplayLog().getAttackItems(attackItems);

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].getAttackItemTID() == TID.TID_ATTACK_ITEM_SPELL)
                {
                    SpellModel spellModel = BaseModel<SpellModel>.getByTID(list[i].getTID(), list[i].getLevel());                    
                    spellModels.Add(spellModel);
                }
            }
        }

        for (int i = 0; i < spellModels.Count; i++)
        {
            SpellModel spellModel = spellModels[i];
            // Only spells that name a unit summon anything. That unit is looked up at the spell's
            // own level.
            if (!string.IsNullOrEmpty(spellModel.Unit))
            {
                UnitModel spellUnitModel = BaseModel<UnitModel>.FindByName(spellModel.Unit, spellModel.Level);
                unitModels.Add(spellUnitModel);
                // Each summon slot gets a fresh ID and a count of 1. For example, MaxUnits 4
                // registers four entries with four distinct IDs.
                for (int j = 0; j < spellModel.MaxUnits; j++)
                {
                    atkUnitsControllerFromSpell.addUnitInfo(AdminID.getNextValidID(), spellUnitModel.TID,1 );
                }
            }
        }
    }

    /// <summary>
    /// Army units each become separate UnitItems. Support units are bundled into one SquadItem, and
    /// only when the support army has at least one unit.
    /// </summary>
    private void preInstantiateUnitsOutSide(BattleMap battleMap)
    {
        // Resets the unit ID counter, so that getNextValidUnitBattleID in preSpawnArmy numbers
        // this battle's units from its starting value.
        AdminID.resetNextUnitValidID();
        if (army != null)
        {
            IList<UnitItem> unitItemsArmy = preSpawnArmy(battleMap, army);
            for (int i = 0; i < unitItemsArmy.Count; i++)
            {
                attackItems.addItem(unitItemsArmy[i]);
            }

        }
        if (supportArmy != null)
        {
            if (supportArmy.getUnitCount() > 0)
            {
                IList<UnitItem> unitItemsSupport = preSpawnArmy(battleMap, supportArmy);
                attackItems.addItem(new SquadItem(unitItemsSupport));
            }
        }
    }

    private void loadAttackItemsFromSpellModels()
    {
        for (int i = 0; i < spellModels.Count; i++)
        {
            // Each SpellItem is given the container it joins.
            attackItems.addItem(new SpellItem(spellModels[i], attackItems));
        }
    }

    /// <summary>
    /// Copies the has-spawned flag from each replay log item onto every built item of the same item
    /// kind and TID. If two log items match one entry, the later one wins.
    /// </summary>
    private void checkSpawnItemsOnReplay()
    {
        if (SingletonMono<SceneManager>.Instance.isReplay())
        {
            ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
            IList<AttackItem> replayItems = replaySys.getMediaReplay().getReplayLog().getAttackItems(attackItems);
            IList<AttackItem> items = attackItems.getItems();

            for (int i = 0; i < replayItems.Count; i++)
            {
                AttackItem replayItem = replayItems[i];
                for (int j = 0; j < items.Count; j++)
                {
                    if (items[j].getAttackItemTID() == replayItem.getAttackItemTID() && items[j].getTID() == replayItem.getTID())
                    {
                        items[j].setSpawn(replayItem.getHasSpawn());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns every unit of every profile ahead of time and returns one UnitItem per profile
    /// holding those units' battle IDs.
    /// </summary>
    private IList<UnitItem> preSpawnArmy(BattleMap battleMap, UnitProfiles unitProfiles)
    {
        IIterator it = unitProfiles.getIterator();

        // The capacity is the number of prototypes, which matches one UnitItem added per profile.
        IList<UnitItem> unitItems = new List<UnitItem>(unitProfiles.getUnitPrototypesCount());
        while (it.hasNext())
        {
            UnitProfiles.UnitP unitPorfile = (UnitProfiles.UnitP) it.next();
            TID tID = unitPorfile.tid;
            int level = unitPorfile.level;
            int unitCount = unitPorfile.count;
            UnitModel unitModel = BaseModel<UnitModel>.getByTID(tID, level);

            int[] attackItemIDs = new int[unitCount];
            // The array is filled from its last index down. For a count of 3, the loop body runs
            // with unitCount 2, 1 and 0, so every slot gets an ID.
            while (unitCount-- > 0)
            {
                attackItemIDs[unitCount] = AdminID.getNextValidUnitBattleID();
                
                Unit unit = battleMap.preSpawnUnitForBattle(unitModel, attackItemIDs[unitCount]);
                // Parks the unit at a far negative cell with its animation frozen at time 0.
                // updatePosFromCell then converts that cell to a position using the grid spacing.
                unit.setCell(new Point(-10000, -10000));
                unit.getAnimSys().setStateTime(0);
                unit.getAnimSys().setAllowUpdate(false);
                unit.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
            }
            unitItems.Add(new UnitItem(attackItemIDs, unitModel));
        }

        return unitItems;
    }

    private void unitProfilesToUnitItem(BattleMap battleMap, UnitProfiles unitProfiles)
    {
        if (unitProfiles == null)
        {
            UnityEngine.Debug.Log("!!!!!!!!!TEST UNIT PROFILES == null");
            return;
        }
        IIterator it = unitProfiles.getIterator();
        AdminID.resetNextUnitValidID();
        while (it.hasNext())
        {
            UnitProfiles.UnitP unitPorfile = (UnitProfiles.UnitP) it.next();
            TID tID = unitPorfile.tid;
            int level = unitPorfile.level;
            int unitCount = unitPorfile.count;
            UnitModel unitModel = BaseModel<UnitModel>.getByTID(tID, level);

            int[] attackItemIDs = new int[unitCount];
            while (unitCount-- > 0)
            {
                attackItemIDs[unitCount] = AdminID.getNextValidUnitBattleID();

                Unit unit = battleMap.preSpawnUnitForBattle(unitModel, attackItemIDs[unitCount]);
                unit.setCell(new Point(-10000, -10000));
                unit.getAnimSys().setStateTime(0);
                unit.getAnimSys().setAllowUpdate(false);
                unit.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
            }
            attackItems.addItem(new UnitItem(attackItemIDs, unitModel));
        }
    }

    /// <summary>
    /// Calls paintRed with false on the spawn area.
    /// </summary>
    private void paintSpProcAreaRed(BattleMap battleMap)
    {
        battleMap.getSpawnProcArea().paintRed(false);
    }

    /// <summary>
    /// Fills the hierarchy attack ranges from all defender buildings, using the TPS object that
    /// generateTPSPoints has already populated.
    /// </summary>
    private void initHrchAttackRangePoints(BattleMap battleMap)
    {
        IList<Building> buildings = battleMap.getDefenderTeam().getBuildings();
        HrchyAttackRangeHelper hrchyAttackRangeHelper = battleMap.getTPS().getHrchAttackRangeHelper();   
        hrchyAttackRangeHelper.fillRange(buildings, battleMap.getTPS());
    }

    /// <summary>
    /// Mana is set up only when the player has a spell house. Otherwise AttackItems keeps whatever
    /// mana values it started with.
    /// </summary>
    private void prepareMana()
    {
        ManaSys manaSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
        bool manaReserved = manaSys.hasSpellHouse();
        if (manaReserved)
        {
            int currentMana;
            int totalMana = 0;
            // In a replay, both current and total mana are taken from the logged attacker mana, so
            // the replay starts full. For example, a logged 30 gives 30 of 30.
            if (SingletonMono<SceneManager>.Instance.isReplay())
            {
                ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
                int replayMana = replaySys.getMediaReplay().getReplayLog().getAttackerMana();
                currentMana = replayMana;
                totalMana = replayMana;
            }
            else
            {
                currentMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.MANA);
                totalMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.MANA);
                int houseID = (manaReserved) ? (manaSys.getSpellHouseID()) : 99999;
                // If the spell house still has production running, the resource units it has
                // queued are recorded on the mana system before the battle.
                bool productionInProgress = SingletonMono<UnitProductionManager>.Instance.isProductionOn(houseID);
                if (productionInProgress)
                {
                    ResourceProduction resourceProduction = (ResourceProduction) SingletonMono<UnitProductionManager>.Instance.getProduction(houseID);
                    manaSys.setManaUnitsInQueueBeforeBattle((int) resourceProduction.nResourceUnits);
                }
            }

            // The same current value goes to the mana system and to the attack items, so both
            // start from the same mana.
            manaSys.setManaBeforeBattle(currentMana);
            attackItems.setCurrentMana(currentMana);
            attackItems.setTotalMana(totalMana);
        }
    }

    /// <summary>
    /// Returns the shared container. If a constructor step threw, it holds only what was added
    /// before the failure.
    /// </summary>
    public AttackItems getAttackItems()
    {
        return attackItems;
    }
}
