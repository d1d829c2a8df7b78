/*
 * Holds a duplicate-free list of buildings and finds where their summed free housing space first
 * covers a requested amount.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingGroup
{
    private IList<Building> buildings;

    public BuildingGroup()
    {
        this.buildings = new List<Building>();
    }

    public void addBuilding(Building b)
    {
        if (!this.buildings.Contains(b))
        {
            this.buildings.Add(b);
        }
    }
    public void removeBuilding(Building b)
    {
		this.buildings.Remove(b);
    }

    public IList<Building> getBuildings()
    {
        return this.buildings;
    }

    public int getNextAvaliable()
    {
        return this.buildings.Count;
    }

    public bool canHoldHousingSpace(int hs)
    {
        return this.indxOfFirstBuildingWithHS(hs) != -1;
    }
    public Building getBuildingCanHoldHS(int hs)
    {
        int indx = this.indxOfFirstBuildingWithHS(hs);
        if (indx == -1)
        {
            return null;
        }
        return this.buildings[indx];
    }

    /// <summary>
    /// Sums each building's free housing space in list order and returns the first index where the
    /// running total reaches hs, e.g. spaces 3, 2, 5 with hs 4 give index 1. Returns -1 if the
    /// total falls short or the list is empty. Each entry must be a HousingSpaceHolder or the cast
    /// throws.
    /// </summary>
    private int indxOfFirstBuildingWithHS(int hs) {
		int currHousingSpace = 0;
		for (int i = 0; i < this.buildings.Count; i++) {
			HousingSpaceHolder housingHolder = (HousingSpaceHolder)buildings[i];
			currHousingSpace += housingHolder.getHousingSpaceAvaliable();
			if (currHousingSpace >= hs) {
				return i;
			}
		}
		return -1;
	}

    public void clear() {
        this.buildings.Clear();
    }
}
