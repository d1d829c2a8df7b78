/*
 * Represents one side of a battle map. It holds that side's units; a defender side also holds
 * buildings, and in attack mode a separate list of defense buildings. onGameOpen chooses an update
 * mode from the current scene, and update dispatches each frame on that mode. In attack mode the
 * mode widens to include defense buildings once the battle controller raises OnStartBattle.
 * Removal goes through EntityManager, the unit pool and OnUnitRemoved, and the notify methods
 * broadcast messages to teammates through MessageDispatcher. onGameClose unsubscribes and releases
 * everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Team
{
    public delegate void UnitRemoved(Unit unit);
    
    /// <summary>
    /// Raised by removeUnit after the unit has already been returned to the pool.
    /// </summary>
    public event UnitRemoved OnUnitRemoved;
    
    private const int UPDATE_NOTHING = 0;
    private const int UPDATE_ONLY_UNITS = 1;
    /// <summary>
    /// Reached only through onStartBattle.
    /// </summary>
    private const int UPDATE_UNITS_AND_DEF_BUILDINGS = 2;//Attack - defense
    private const int UPDATE_UNITS_AND_ALL_BUILDINGS = 3;//Village custom setup
    
    private IList<Unit> units;
    /// <summary>
    /// Created only for a defender, so on an attacker it stays null and getBuildings returns null.
    /// </summary>
    private IList<Building> buildings;
    /// <summary>
    /// Created lazily by addBuilding in attack mode only. It can stay null, which is why callers
    /// check it.
    /// </summary>
    private IList<DefenseBuilding> defenseBuildings;
    
    Team opponent;
    BattleMap world;
    
    private bool hasBuildings;
    
    public TeamAction action;
    
    /// <summary>
    /// Set in onGameOpen, so buildings added before that call are never placed in the defense list.
    /// </summary>
    private bool isAttackMode;
    
    /// <summary>
    /// Starts at 0, which is UPDATE_NOTHING, until onGameOpen runs.
    /// </summary>
    private int updateState;
    
    public Team(BattleMap world, bool isDefender)
    {
        this.world = world;
        units = new List<Unit>();
        hasBuildings = isDefender;
        if(isDefender)
        {
            buildings = new List<Building>();
        }
        if(isDefender)
        {
            action = TeamAction.defender;
        }
        else
        {
            action = TeamAction.attack;
        }
    }
    
    public void onGameOpen()
    {
        isAttackMode = SingletonMono<SceneManager>.Instance.isAttackOrReplay();
        if(isAttackMode)
        {
            // This subscription is removed in onGameClose.
            world.getAttackManager().getBattleController().OnStartBattle += this.onStartBattle;
            // In attack mode only units update until the battle starts.
            updateState = UPDATE_ONLY_UNITS;
        }
        else if(SingletonMono<SceneManager>.Instance.isVillage() && action == TeamAction.defender)
        {
            updateState = UPDATE_UNITS_AND_ALL_BUILDINGS;
        }
        else
        {
            updateState = UPDATE_ONLY_UNITS;
        }
    }
    
    public void update(float dt)
    {
        switch (updateState)
        {
            case UPDATE_NOTHING:
            break;
            case UPDATE_ONLY_UNITS:
            updateUnits(dt);
            break;
            case UPDATE_UNITS_AND_DEF_BUILDINGS:
            updateUnitsAndDefBuildingsAttack(dt);
            break;
            case UPDATE_UNITS_AND_ALL_BUILDINGS:
            updateVillage(dt);
            break;
        }
        
    }
    
    /// <summary>
    /// Only a defender with at least one defense building switches mode; an attacker keeps updating
    /// units only.
    /// </summary>
    private void onStartBattle()
    {
        if(action == TeamAction.defender && defenseBuildings != null && defenseBuildings.Count > 0)
        {
            updateState = UPDATE_UNITS_AND_DEF_BUILDINGS;
        }
    }
    
    public void updateUnitsAndDefBuildingsAttack(float dt)
    {
        updateUnits(dt);
        updateDefenseBuildings(dt);
    }
    
    public void updateVillage(float dt)
    {
        updateUnits(dt);
        updateAllBuildings(dt);
    }
    
    private void emptyUpdate(float dt)
    {
        //NOOP
    }
    
    private void updateDefenseBuildings(float dt)
    {
        // The loop runs backwards so that RemoveAt does not skip the next building. Disabled army
        // buildings are kept in the list; other disabled buildings are finalized and dropped.
        for(int i = defenseBuildings.Count-1; i >= 0; i--)
        {
            defenseBuildings[i].update(dt);
            if(defenseBuildings[i].state == BattleMapGameEntity.Status.disabled
                && defenseBuildings[i].buildingModel.TID != TID.TID_BUILDING_DEFENSE_ARMY
                && defenseBuildings[i].buildingModel.TID != TID.TID_BUILDING_PVE_DEFENSE_ARMY)
            {
                defenseBuildings[i].finalize();
                defenseBuildings.RemoveAt(i);
            }
        }
    }
    
    private void updateAllBuildings(float dt)
    {
        for(int i = 0; i < buildings.Count; i++)
        {
            buildings[i].update(dt);
        }
    }
    
    private void updateUnits(float dt)
    {
        // The loop runs backwards because removeUnit removes at index i. A disabled unit is
        // removed and does not update that frame.
        for(int i = units.Count-1; i >= 0; i--)
        {
            Unit u = units[i];
            if(u.state == BattleMapGameEntity.Status.disabled)
            {
                removeUnit(u, i);
            }
            else
                u.update(dt);
        }
    }

    public void removeUnitAtIndx(int indx)
    {
        removeUnit(units[indx], indx);
    }

    public void removeUnit(Unit unit, int indx = -1)
    {
        // Does nothing when the list is empty. An index of -1 means the unit is searched for by
        // reference.
        if (units.Count > 0)
        {
            if(indx != -1)
            {
                units.RemoveAt(indx);
            }
            else
            {
                units.Remove(unit);
            }
            Singleton<EntityManager>.Instance.removeEntity(unit);
            unit.finalize();
            // Moves the unit's cell far away and sets its ID to int.MinValue before pooling it.
            unit.setCell(-10000, -10000);
            unit.setID(int.MinValue);
            PoolSystem.unitPrefabPool.free(unit.gameObject);
            if(this.OnUnitRemoved != null)
            {
                this.OnUnitRemoved(unit);
            }
        }
    }

    public void addUnit(Unit u)
    {
        units.Add(u);
    }
    
    public Unit spawnUnitInBattle(int unitID, Point cell)
    {
        // Looks the entity up by ID and casts it to Unit. It does not add the unit to this team's
        // list.
        Unit u = (Unit)Singleton<EntityManager>.Instance.getEntityFromID(unitID);
        u.spawn(cell);
        return u;
    }
    
    public void addBuilding(Building b)
    {
        buildings.Add(b);
        if(isAttackMode && TIDExtensions.isBuildingDefense(b.buildingModel.TID))
        {
            if(defenseBuildings == null)
            {
                defenseBuildings = new List<DefenseBuilding>();
            }
            // The cast assumes that every TID accepted by isBuildingDefense belongs to a
            // DefenseBuilding.
            defenseBuildings.Add((DefenseBuilding)b);
        }
    }
    
    public void removeDefenseBuilding(DefenseBuilding b)
    {
        // Only takes effect in attack mode. The building stays in the buildings list.
        if(isAttackMode)
        {
            b.destroy();
            defenseBuildings.Remove(b);
        }
    }
    
    public bool removeBuilding(Building building, bool destroyGameObj, int indx = -1)
    {
        // destroy runs before the entity is removed. The result is always true when an index is
        // given, and false only when the reference is not found.
        building.destroy();
        bool ret = true;
        Singleton<EntityManager>.Instance.removeEntity(building);
        if(indx != -1)
        {
            buildings.RemoveAt(indx);
        }
        else
        {
            ret = buildings.Remove(building);
        }
        if(destroyGameObj)
        {
            GameObject.Destroy(building.gameObject);
        }
        return ret;
    }

    public int getNumUnits()
    {
        return units.Count;
    }

    public int getNumBuildings()
    {
        // Returns 0 for an attacker, whose buildings list is null.
        if(hasBuildings)
        {
            return buildings.Count;
        }
        else
        {
            return 0;
        }
    }
    
    public IList<Unit> getUnits()
    {
        return units;
    }
    
    public IList<Building> getBuildings()
    {
        return buildings;
    }
    
    public Team getOpponent()
    {
        return opponent;
    }

    public void setOpponent(Team op)
    {
        this.opponent = op;
    }

    public void onGameClose()
    {
        if(isAttackMode && world.getAttackManager() != null)
        {
            world.getAttackManager().getBattleController().OnStartBattle -= this.onStartBattle;
        }
        // Units are finalized and pooled here without raising OnUnitRemoved.
        for (int i = 0; i < units.Count; i++)
        {
            units[i].finalize();
            Singleton<EntityManager>.Instance.removeEntity(units[i]);
            PoolSystem.unitPrefabPool.free(units[i].gameObject);
        }
        units.Clear();

        if(hasBuildings)
        {
            for (int i = 0; i < buildings.Count; i++)
            {
                buildings[i].destroy();
                buildings[i].finalize();
                Singleton<EntityManager>.Instance.removeEntity(buildings[i]);
                // Buildings are destroyed rather than pooled.
                GameObject.Destroy(buildings[i].gameObject);
            }
            buildings.Clear();
        }
        Building.clearStaticVars();
        if(defenseBuildings != null)
        {
            defenseBuildings.Clear();
        }
    }

    public void notifyTeamOfUnitRemoval(Unit unitRemoved)
    {
        for(int i = units.Count-1; i>=0; i--)
        {
            // The removed unit itself is skipped. A defender's defense buildings are also
            // notified, with no exclusion.
            if(unitRemoved != units[i]) // compare reference
            {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, units[i].getID(), MessageType.Msg_UnitRemoved, unitRemoved, true, true);
            }
        }
        if(action == TeamAction.defender && defenseBuildings != null)
        {
            for(int i = 0; i < defenseBuildings.Count; i++)
            {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, defenseBuildings[i].getID(), MessageType.Msg_UnitRemoved, unitRemoved, true, true);
            }
        }
    }
    
    /// <summary>
    /// Only units are notified here, not defense buildings.
    /// </summary>
    public void notifyTeamILeftAttackingEntity(BattleMapGameEntity entityLeftAttacking, Unit sender)
    {
        for(int i = 0; i < units.Count; i++)
        {
            if(units[i] != sender) // compare reference
            {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, units[i].getID(), MessageType.Msg_EntityLeftAttacking, entityLeftAttacking, true, true);
            }
        }
    }

    public void notifyTeam(double delay, int sender, MessageType msgType, object additionalInfo)
    {
        for (int i = units.Count - 1; i >= 0; i--)
        {
            // Units are excluded by ID rather than by reference. Defense buildings receive the
            // message even if their ID equals the sender's.
            if (units[i].getID() != sender)
            {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(delay, sender, units[i].getID(), msgType, additionalInfo, true, true);
            }
        }
        if(action == TeamAction.defender && defenseBuildings != null)
        {
            for(int i = 0; i < defenseBuildings.Count; i++)
            {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(delay, sender, defenseBuildings[i].getID(), msgType, additionalInfo, true, true);
            }
        }
    }
    
    public void notifyTeamOfBuildingRemoval(Building buildingEntity, Unit sender)
    {
        for (int i = 0; i < units.Count; i++)
        {
            if (sender != units[i]) // compare reference
            {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, units[i].getID(), MessageType.Msg_BuildingRemoved, buildingEntity, true, true);
            }

        }
    }
    
    public IList<DefenseBuilding> getDefBuildings()
    {
        return defenseBuildings;
    }

    public void render()
    {
        // Drawing is gated by DebugConstants flags, and buildings are drawn only on a defender.
        if (SingletonMono<DebugConstants>.Instance.drawBuildings && hasBuildings)
        {
            for (int i = 0; i < buildings.Count; i++)
            {
                buildings[i].render();
            }
        }
        if (SingletonMono<DebugConstants>.Instance.drawUnits)
        {
            for (int i = 0; i < units.Count; i++)
            {
                units[i].render();
            }
        }
    }
    public void onGUI()
    {
        if (SingletonMono<DebugConstants>.Instance.drawBuildings && hasBuildings)
        {
            for (int i = 0; i < buildings.Count; i++)
            {
                buildings[i].onGUI();
            }
        }
        if (SingletonMono<DebugConstants>.Instance.drawUnits)
        {
            for (int i = 0; i < units.Count; i++)
            {
                units[i].onGUI();
            }
        }
    }


    public void dispose()
    {
        // Drops every subscriber to OnUnitRemoved.
        OnUnitRemoved = null;
    }
}
