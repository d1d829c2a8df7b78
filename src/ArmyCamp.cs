/*
 * An army camp that holds units and tracks the housing space they use against a capacity taken
 * from the building model. holdUnit and removeUnit each change the used capacity by the unit's
 * HousingSpace. A per-unit flag records whether the unit has reached the camp; the
 * Msg_UnitArrivedAtBuilding message sets it, and moving the camp clears it for every held unit. In
 * the village scene, init hooks upgrade completion to raise the camp's maximum and the player's
 * population maximum by the difference. It also hooks a can-build listener that sends each held
 * unit a moved message.
 */
using UnityEngine;
using Colors;
using System.Collections.Generic;

//------------------------------------------------------------------------
public class ArmyCamp : Building, IUnitHolder
{
    //--------------------------------------------------------------------
    private CapacityResource capacity;

    /// <summary>
    /// Each held unit appears at most once, because holdUnit skips a unit that is already listed;
    /// every lookup compares units by reference.
    /// </summary>
    IList<UnitHolderInfo> holdedUnitsInfo; // id + bool isAtBuilding

    bool _registered = false;

    private BHUDUnitCounter _unitCounterText;

    //--------------------------------------------------------------------
    public ArmyCamp ()
	{}

    //--------------------------------------------------------------------
    public override bool init (BattleMap world, BuildingModel buildingInfo, Team team, Point cell, int level, int id)
	{
		// The capacity object built just below holds used space against maximum space; holdUnit,
		// removeUnit, clear and finishConstruction all work on it.
		bool res = base.init (world, buildingInfo, team, cell, level, id);

        // Capacity starts from the model's housing space (zero for a camp still being placed, so
        // finishing it adds its whole space) and is refreshed from it again when an upgrade finishes.
        this.capacity = new CapacityResource (this.battleMapEntityController.isPreCreating () ? 0 : buildingInfo.HousingSpace);
        this.holdedUnitsInfo = new List<UnitHolderInfo> ();

        // These hooks are added only in the village; in other scenes the camp keeps its initial
        // capacity and no counter text is created.
        if (SingletonMono<SceneManager>.Instance.isVillage ()) {
            this.getListenersInterface ().addFinishUpgradeListener (new BuildingControllerListeners.FinishUpgradeListener (this.finishConstruction));
            this.generateFullSignal ();
            this.generateUnitCounterText ();
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION, this.changeInPoblation);
            this.getListenersInterface().addCanBuildListener(this.canBuild, 1);
        }

        return res;
	}

    //--------------------------------------------------------------------
    public override void setCell (Point cell) {}

    //--------------------------------------------------------------------
    private void generateFullSignal ()
    {}

    //--------------------------------------------------------------------
    private void generateUnitCounterText ()
    {
        string path = "gui/Signals/StandardText";
        // Loads the prefab from Resources, instantiates it and adds the counter component; it is
        // parented under the child named GUI at that child's origin and starts hidden.
        this._unitCounterText = (Instantiate (Resources.Load(path)) as GameObject).AddComponent<BHUDUnitCounter> ();
        this._unitCounterText.name = "FullSignal";
        this._unitCounterText.transform.SetParent (this.transform.Find ("GUI"));
        this._unitCounterText.transform.localPosition = Vector3.zero;

        this._unitCounterText.init ();
        this._unitCounterText.hide ();
    }

    //--------------------------------------------------------------------
    public void clear ()
    {
		this.capacity.clear ();
		this.holdedUnitsInfo.Clear ();
    }

    //--------------------------------------------------------------------
    public bool canAddCapacity (int capToAdd)
    {
        return this.capacity.canAdd (capToAdd);
    }

    //--------------------------------------------------------------------
    public Point giveEmptyCellForUnit (Unit u)
    {
        return new Point ();
    }

    //--------------------------------------------------------------------
    public void holdUnit (Unit u)
    {
        // A repeated call for the same unit is ignored, so capacity is added once per unit; a new
        // unit starts marked as not yet at the building.
        bool exists = false;
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++) {
            if (u == this.holdedUnitsInfo[i].unit) { 
                exists = true;
                break;
            }
        }

        if (!exists) {
            this.holdedUnitsInfo.Add (new UnitHolderInfo(u, false));
            this.capacity.add(u.unitModel.HousingSpace);
        }
    }

    //--------------------------------------------------------------------
    public void removeUnit (Unit u)
    {
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++)
        {
            if (u == this.holdedUnitsInfo [i].unit) {
                // The entry is removed and the loop breaks at once, so iteration never continues
                // over the shifted list; an unknown unit changes nothing.
                this.holdedUnitsInfo.Remove (this.holdedUnitsInfo[i]);
                this.capacity.take (u.unitModel.HousingSpace);
                break;
            }
        }
    }

    //--------------------------------------------------------------------
    public void armyCampMoved ()
    {
        // Every held unit is marked as away from the camp and sent a Msg_EntityMoved addressed to
        // its own id.
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++)
        {
            this.holdedUnitsInfo[i].isAtBuilding = false;
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg (0.0, 0, this.holdedUnitsInfo [i].unit.getID (), MessageType.Msg_EntityMoved, null, true, true);
        }
    }

    //--------------------------------------------------------------------
    private bool canBuild (bool canBuild)
    {
        // The moved messages are sent only when the new position can be built on and no building
        // is being dragged; the method returns true in every case, so this listener never forbids
        // building.
        if (canBuild && SingletonMono<TouchController>.Instance.getState () != TouchController.TouchState.MOVING_BUILDING) {
            this.armyCampMoved ();
        }

        return true;
    }

    //--------------------------------------------------------------------
    private void finishConstruction (bool finishOk)
    {
        if (finishOk)
        {
            if (!this._registered) {
                this._registered = true;
            }

            // The population change is the new maximum minus the old: an upgrade from 20 to 25
            // adds 5, and a camp created with 0 capacity adds its whole space when construction
            // finishes.
            int prevCap = this.getMaxCapacity ();

            //Update army camp capacity
            this.capacity.setMaxCapacity (this.buildingModel.HousingSpace);

            //Update poblation max value
            Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ().modifyMaxValue (EResource.POBLATION, this.getMaxCapacity () - prevCap);
        }
    }

    //--------------------------------------------------------------------
    private void changeInPoblation (int current, int maxPoblation)
    {
    }

    //--------------------------------------------------------------------
    public int getCapacity ()
    {
        return this.capacity.getCapacity ();
    }

    //--------------------------------------------------------------------
    public int getMaxCapacity ()
    {
        return this.capacity.getMaxCapacity ();
    }

    //--------------------------------------------------------------------
    public bool isFull ()
    {
        return this.capacity.isFull ();
    }

    //--------------------------------------------------------------------
    public IList<Unit> getHoldedUnits ()
    {
        // A new list is returned, so callers can change it without touching the camp's records.
        IList<Unit> allHoldedUnits = new List<Unit> ();

        for (int i = 0; i < this.holdedUnitsInfo.Count; i++) {
            allHoldedUnits.Add (this.holdedUnitsInfo [i].unit);
        }

        return allHoldedUnits;
    }

	//--------------------------------------------------------------------
	public bool isAtBuilding (Unit unit)
    {
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++)
        {
            if (unit == this.holdedUnitsInfo [i].unit) {
                return this.holdedUnitsInfo [i].isAtBuilding;
            }
        }

		// A unit that this camp does not hold reports false.
		return false;
	}

    //--------------------------------------------------------------------
    public override bool handleMessage (Telegram msg)
    {
        // The base handler runs first and its result is ignored; this returns true only for the
        // arrival message.
        base.handleMessage (msg);

        MessageType msgType = msg.msg;

        if (msgType == MessageType.Msg_UnitArrivedAtBuilding) {
                this.setAtBuilding ((Unit)msg.extraInfo, true);
                return true;
        }
        return false;
    }

    //--------------------------------------------------------------------
    void setAtBuilding (Unit u, bool atBuilding)
    {
        // A unit that is not held is ignored.
        for (int i = 0; i < this.holdedUnitsInfo.Count; i++)
        {
            if (this.holdedUnitsInfo [i].unit == u) {
                this.holdedUnitsInfo [i].isAtBuilding = atBuilding;
                break;
            }
        }
    }

    //--------------------------------------------------------------------
    public EntityLocalArea getArmyCampLocalArea ()
    {
        return null;
    }
}
