/*
 * A defence-army building that keeps a squad of units of one unit model and rebuilds the squad
 * when that model changes. The model starts from the building's DefaultUnit. changeUnitModel sends
 * the change to the server, then clears the squad and creates as many units as the level's
 * DefenseArmyLevelModel allows for that unit. When the last unit is created, the squad is
 * repositioned, oriented and given random start times. After an upgrade the standard army switches
 * to the default unit at the player's researched level, and moving the building repositions the
 * squad.
 */
using UnityEngine;

public class DefenseArmy : HouseBuilding, IUnitHolder
{
    const TID DEFAULT_TID_DEF_ARMY = TID.TID_UNIT_IMPERIAL_INFANTRY;
    const TID DEFAULT_TID_PVE_DEF_ARMY = TID.TID_UNIT_SAVAGE_WARRIOR;

    /// <summary>
    /// The model used for every unit the squad creates; changeUnitModel, setupUnitsAfterUpgrade and
    /// setUnitModel replace it.
    /// </summary>
    private UnitModel unitModel;

    //--------------------------------------------------------------------
    public DefenseArmy ()
    {}

    //--------------------------------------------------------------------
    public override bool init (BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
    {
        bool res = base.init (world, buildingInfo, team, cell, level, id);

        UnitModel model = BaseModel<UnitModel>.FindByName (this.buildingModel.DefaultUnit);
        this.unitModel = model;

        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay ()) {
            // In attack or replay scenes the building listens for loaded defence units, and
            // destroy unsubscribes under the same scene test.
            SingletonMono<JSONManager>.Instance.OnDefUnitsWereLoaded += this.onUnitsWhereLoaded;
        }
        return res;
    }

    //--------------------------------------------------------------------
    public void changeUnitModel (UnitModel newUnitModel)
    {
        Warlanders.Networking.Client.sendCmd (Warlanders.Networking.CMD.ChangeDefenseArmyTid, this, new string[] { this.getID ().ToString (), (newUnitModel.TID).ToStringAsInt () });

        this.removeAndCreateNewUnits (newUnitModel);
    }

    //--------------------------------------------------------------------
    void removeAndCreateNewUnits (UnitModel newUnitModel)
    {
        // The squad is cleared first, so the new units replace the old squad rather than adding to
        // it.
        this.clear ();

        this.unitModel = newUnitModel;

        // The level table is found by the building level as a string, the unit count depends on
        // the unit's name, and each new unit takes a fresh id.
        DefenseArmyLevelModel defArmyLevelInfo = BaseModel<DefenseArmyLevelModel>.FindByName (this.buildingModel.Level.ToString ());

        int maxUnits = defArmyLevelInfo.getMaxUnits (this.unitModel.Name);

        for (int i = 0; i < maxUnits; i++) {
            this.createUnit (AdminID.getNextValidID ());
        }
    }

    //--------------------------------------------------------------------
    public override void setCell (Point newCell)
    {
        base.setCell (newCell);

        // The standard army resets with a zero offset, while the PvE army passes the offset
        // newCell - cell.
        if (this.buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY) {
            this.resetSquadPosition (0, 0);
        } else if (this.buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY) {
            Point d = newCell - cell;
            this.resetSquadPosition (d.x, d.y);
        }
    }

    //--------------------------------------------------------------------
    public void createUnit (int unitID)
    {
        base.createUnit (unitID, unitModel);

        // The full-squad steps run only when the count equals the maximum exactly, which happens
        // on the last unit of a rebuild.
        DefenseArmyLevelModel defArmyLevelInfo = BaseModel<DefenseArmyLevelModel>.FindByName (this.buildingModel.Level.ToString ());

        //Is the last one?
        if (this.squad.Count == defArmyLevelInfo.getMaxUnits (this.unitModel.Name)) {
            //Reorder them
            this.resetSquadPosition (0, 0);
            //Move them
            this.orientUnits ();
            //Start each unit 
            this.rndStartStateTimeUnits ();
        }
    }

    //--------------------------------------------------------------------
    protected override void desactivateDefense ()
    {
        base.desactivateDefense ();

        // Deactivation empties the squad.
        this.clear ();
    }

    //--------------------------------------------------------------------
    protected override void finishUpgrade (bool ok)
    {
        base.finishUpgrade (ok);

        // Units are rebuilt after a successful upgrade, and also after a failed one unless the
        // building is still being created.
        if (ok || !this.battleMapEntityController.isCreating ()) {
            this.setupUnitsAfterUpgrade ();
        }
    }

    //--------------------------------------------------------------------
    public void setupUnitsAfterUpgrade ()
    {
        if (this.buildingModel.TID == TID.TID_BUILDING_DEFENSE_ARMY) {
            UnitModel model = BaseModel<UnitModel>.FindByName (this.buildingModel.DefaultUnit);
            // The unit level comes from the player's research on the default unit, so the rebuilt
            // squad reflects current research.
            int level = (int)Singleton<DataPersistent>.Instance.getMainPlayer ().getReserachInfo ().getLevel (model.TID);
            this.removeAndCreateNewUnits (BaseModel<UnitModel>.getByTID (model.TID, level));
        }
    }

    //--------------------------------------------------------------------
    public UnitModel getUnitModel ()
    {
        return this.unitModel;
    }

    //--------------------------------------------------------------------
    public void setUnitModel (UnitModel unitModel)
    {
        this.unitModel = unitModel;
    }

    //--------------------------------------------------------------------
    public override void destroy ()
    {
        base.destroy ();

        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay ()) {
            // This matches the subscription made in init under the same scene test.
            SingletonMono<JSONManager>.Instance.OnDefUnitsWereLoaded -= this.onUnitsWhereLoaded;
        }
    }
}
