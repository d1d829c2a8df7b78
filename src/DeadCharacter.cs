/*
 * Represents a dead character as a one-cell battle-map entity that can be brought back as live
 * units. init registers the entity, places it on a cell, sets its sprite and triggers, and marks
 * it alive. handleMessage turns revive telegrams into a call to revive. revive disables the
 * entity, removes it from the map and spawns units on its cell, then sends damage and revive-timer
 * messages to those units.
 */
using UnityEngine;

public class DeadCharacter : BattleMapGameEntity
{
    UnitModel unitModel;
    DeadCharacterModel deadCharacterModel;
    private Utils.Orientation or;
    public DeadCharacter()
    {
    }

    /// <summary>
    /// Sets the cell before updatePosFromCell and setSprite, because both of them read it. It also
    /// fixes a 1x1 footprint before generating point states.
    /// </summary>
    public bool init(DeadCharacterModel deadCharacterModel, UnitModel unitModel, BattleMap bm, Team team, Point cell, Utils.Orientation or, int id)
    {
        init (id, bm);

        Singleton<EntityManager>.Instance.registerEntity (this);

        this.deadCharacterModel = deadCharacterModel;
        this.unitModel = unitModel;
        this.team = team;
        this.or = or;
        setCell (cell);

        updatePosFromCell (Constants.BATTLE_MAP_GRID_SPACE);

        setSprite ();
        initTriggers (team.action == TeamAction.defender, false);
        width = height = cellsCollW = cellsCollH = 1;
        battleMap.getTPS().generateUnitPointStates(this);
        setAlive();
        return true;
    }

    public void setSprite()
    {
        Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName (deadCharacterModel.ExportName, deadCharacterModel.ExportNameBase);
        SpriteRenderer renderer = GetComponent<SpriteRenderer> ();
        renderer.sprite = sprite;
        Utils.setOrientation (ref or, renderer.transform);
        // Uses ten below the layer order computed for this cell, so the corpse sorts behind
        // entities that use that same value.
        renderer.sortingOrder = TileUtils.calculateLayerSortingOrder (cell, Constants.BATTLE_MAP_GRID_SPACE.numCols) - 10;
    }

    public override bool handleMessage(Telegram msg)
    {
        switch (msg.msg)
        {
            case MessageType.Msg_ReviveTo:
            {
                Unit u = (Unit)msg.extraInfo;
                UnitModel unitModel = u.unitModel;
                int count = unitModel.ReviveCount;
                UnitModel reviveUnitModel = BaseModel<UnitModel>.FindByName(unitModel.ReviveUnit, unitModel.ReviveUnitLevel);
                Team team = u.getTeam();
                // Defenders spawn through the reviving unit's associated building, while attackers
                // get null.
                HouseBuilding pb = team.action == TeamAction.defender ? (HouseBuilding)(u.getBuildingAssociated()) : null;
                // Spawns ReviveCount units of the revive model at full health (100) with no revive
                // delay.
                revive(reviveUnitModel, count, 100, 0, team, pb);
                EffectManager.Instance.addEffectAndPlay(reviveUnitModel.DeployEffect, 0, 0, 0, 0, 0, null);
                return true;
            }
            case MessageType.Msg_Revive:
            {
                SpellModel spellModel = (SpellModel)msg.extraInfo;
                // Revives the stored model once, on the attacker team, using the spell's health
                // percent and delay.
                revive(unitModel, 1, spellModel.ReviveHPPC, spellModel.ReviveSec, battleMap.getAttackerTeam(), null);
                return true;
            }
        }
        return false;
    }

    void revive(UnitModel unitModel, int count, int reviveHPPC, float reviveSec, Team team, HouseBuilding building)
    {
        // The entity is disabled and taken off the map before any unit is spawned on its cell.
        setDisabled ();
        battleMap.removeDeadCharacter (this);
        Unit[] spUnits = new Unit[count];
        // Post-decrement fills the array from the last index down to 0.
        while (count-- > 0)
        {
            // The defender path needs a non-null building, which only Msg_ReviveTo supplies.
            if (team.action == TeamAction.defender)
                spUnits[count] = building.createUnitAt (AdminID.getNextValidID (), unitModel, cell, -2);
            else
            {
                spUnits[count] = battleMap.preSpawnUnitForBattle (unitModel, AdminID.getNextValidID (), team);
                spUnits[count].spawn (cell);
            }
        }
        if (reviveHPPC != 100)
        {
            count = spUnits.Length;
            while (count-- > 0)
            {
                int hp = spUnits[count].unitModel.Hitpoints;
                // With 200 hitpoints and reviveHPPC 30, dmg is 200 - 60 = 140, which leaves 60.
                int dmg = hp - (int)(hp * reviveHPPC / 100f);
                if (dmg > 0)
                    SingletonMono<MessageDispatcher>.Instance.DispatchMsg (0, 0, spUnits[count].getID (), MessageType.Msg_TakeHitPoints, dmg, true, true);
            }
        }
        if (reviveSec > 0)
        {
            count = spUnits.Length;
            while (count-- > 0)
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg (0, 0, spUnits[count].getID (), MessageType.Msg_StartRevive, reviveSec, true, true);
        }
    }

    public override Point getBlockingCenterCell()
    {
        return cell;
    }

    public override Vector2 getCenter()
    {
        return position + TileUtils.convertCellInUnitDist (cellsCollH, cellsCollW) / 2 - new Vector2 (0.55f / 2, 0.3275f / 2) / 2;
    }

    public override ICommonModel getCommonModel()
    {
        return deadCharacterModel;
    }
}
