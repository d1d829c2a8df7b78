using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
/// <summary>  
/// <para>  
/// Unit information container. It contains the ID, TID and level of the units. 
/// </para> 
/// </summary> 
public class UnitInfoController
{
    /// <summary>
    /// Insertion order matters: the find and index methods search from the end, so they return the
    /// most recently added match.
    /// </summary>
    public List<UnitInfo> unitInfos;

    public UnitInfoController()
    {
        unitInfos = new List<UnitInfo>();
    }

    /// <summary>  
    /// Add new unitInfo by unit TID and the level. 
    /// </summary> 
    public void addUnitInfo(int ID, TID unitTID, int level)
    {
        unitInfos.Add(new UnitInfo(ID, unitTID, level));
    }

    /// <summary>  
    /// This function returns with true the queried unit TID was found in the unit health information controller.
    /// </summary> 
    public bool containsTID(TID unitTID)
    {
        for (int i = 0; i < unitInfos.Count; i++)
        {
			if (unitInfos[i].unitTID == unitTID)
			{
				return true;
			}

        }
        return false;
    }

    /// <summary>  
    /// Returns with the number of occurence of the unit TID and the level in the unit health information controller.
    /// </summary> 
    public int getCount(TID unitTID, int level)
    {
        int count = 0;
        for (int i = 0; i < unitInfos.Count; ++i)
        {
			// Counts entries whether they are dead or alive.
			if (unitInfos[i].unitTID == unitTID && unitInfos[i].level == level)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>  
    /// Returns the number of occurence of the unit TID in the unit health information controller.
    /// </summary> 
    public int getCount(TID unitTID)
    {
        int count = 0;
        for (int i = 0; i < unitInfos.Count; ++i)
        {
			if (unitInfos[i].unitTID == unitTID)
			{
				count++;
			}
        }
        return count;
    }

    /// <summary>  
    /// Returns the number of contained unit informations (ID, TID, Level) in the unit health information controller.
    /// </summary> 
    public int getCount()
    {
        return unitInfos.Count;
    }

    /// <summary>  
    /// Returns with the number of housing space in the unit health information controller.
    /// </summary> 
    public int getHousingSpace()
    {
        int count = 0;
        for(int i = 0; i < unitInfos.Count; i++)
        {
            TID unitTID = unitInfos[i].unitTID;
            int level = unitInfos[i].level;
            int space = BaseModel<UnitModel>.getByTID(unitTID, level).HousingSpace;
            count += space;
        }
        return count;
    }

    /// <summary>  
    /// Returns with the number of total units depending on thier map represent in the unit health information controller.<para/>
    /// E.g.: two <b>Spearman</b> with a map prepresentation '2' will be represent only 1 unit on the map and one <b>Huge3InfantrySoldier</b> with a map representation '2' also represents only 1 unit on the map.
    /// </summary> 
    public int getTotalUnitsDependingOnMapRepresentation()
    {
        float units = 0.0f;
        for (int i = 0; i < unitInfos.Count; i++)
        {
            TID unitTID = unitInfos[i].unitTID;
            int level = unitInfos[i].level;
            UnitModel unitModel = BaseModel<UnitModel>.getByTID(unitTID, level);
            // A MapRepresentation of 0 produces infinity here.
            units += 1.0f / unitModel.MapRepresentation;
        }
        return Mathf.CeilToInt(units);
    }

    /// <summary>  
    /// Returns with a list of dead UnitInformationContainer in the unit health information controller.
    /// </summary> 
    public IList<UnitInfo> getDeadUnits()
    {
        IList<UnitInfo> deadUnits = new List<UnitInfo>();
        for (int i = 0; i < unitInfos.Count; i++)
        {
            if (unitInfos[i].dead)
                deadUnits.Add(unitInfos[i]);
        }
        return deadUnits;
    }

    /// <summary>  
    /// Returns with a list of unit TIDs in the unit health information controller.
    /// </summary> 
    public List<TID> getTIDs()
    {
        List<TID> controllers = new List<TID>();
        for (var i = 0; i < unitInfos.Count; i++)
        {
            if (!controllers.Contains(unitInfos[i].unitTID))
                controllers.Add(unitInfos[i].unitTID);
        }
        return controllers;
    }

    /// <summary>  
    /// Returns with a dictionary which contains unit TID as key and list unit informations as value in the unit health information controller.
    /// </summary> 
    public IDictionary<TID, List<UnitInfo>> getUnitInfosByTID()
    {
        // The capacity values 6 and 20 are only sizing hints, not limits.
        IDictionary<TID, List<UnitInfo>> unitInfosIndexedByTID = new Dictionary<TID, List<UnitInfo>>(6);
        int i;
        for (i = 0; i < unitInfos.Count; i++)
        {
            // This local shadows the field, so the field is reached through this.unitInfos.
            List<UnitInfo> unitInfos = null;
            if (!unitInfosIndexedByTID.TryGetValue(this.unitInfos[i].unitTID, out unitInfos))
            {
                unitInfos = new List<UnitInfo>(20);
                unitInfosIndexedByTID.Add(this.unitInfos[i].unitTID, unitInfos);
            }
            unitInfos.Add(this.unitInfos[i]);
        }
        return unitInfosIndexedByTID;
    }

    /// <summary>  
    /// Returns with a list of unit levels from a specified TID in the unit health information controller.
    /// </summary> 
    public IList<int> getLevelsOfTID(TID TID)
    {
        IList<int> levels = new List<int>();
        for (int i = 0; i < unitInfos.Count; i++)
        {
			if (TID == unitInfos[i].unitTID && !levels.Contains(unitInfos[i].level) )
            {
                levels.Add(unitInfos[i].level);
            }
        }
        return levels;
    }

    /// <summary>  
    /// Remove the unit information by unit ID in unit health information controller.
    /// </summary> 
    public bool removeUnitInfo(int ID)
    {
        for (int i = 0; i < unitInfos.Count; i++)
        {
            if (unitInfos[i].ID == ID)
            {
                unitInfos.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>  
    /// Remove the unit information by the index in unit health information controller.
    /// </summary> 
    public void removeUnitInfoAt(int indx)
    {
        // Throws when the index is out of range.
        unitInfos.RemoveAt(indx);
    }

    /// <summary>  
    /// Delete many unit information one cycle by unit TID in the unit health information controller.
    /// </summary> 
    public void removeAllUnitInfosTID(TID unitTID)
    {
        // Iterates backwards so that RemoveAt does not skip the element that shifts into place.
        for (int i = unitInfos.Count-1; i >= 0 ; i--)
        {
            if (unitInfos[i].unitTID == unitTID)
            {
                unitInfos.RemoveAt(i);
            }
        }
    }

    /// <summary>  
    /// Delete the first occurence of a unit information by unit TID and a level in the unit health information controller.
    /// </summary> 
    public bool removeAnyUnitInfo(TID unitTID, int level)
    {
        for (int i = unitInfos.Count - 1; i >= 0; i--)
        {
			if (unitInfos[i].unitTID == unitTID && unitInfos[i].level == level)
            {
                unitInfos.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>  
    /// Find a unit information by unit ID in the unit health information controller.
    /// </summary> 
    public UnitInfo findUnitInfo(int unitID)
    {
        UnitInfo result = null;
        int i = unitInfos.Count-1;
        for ( ; i >= 0; i--)
        {
            if (unitInfos[i].ID == unitID)
            {
                result = unitInfos[i];
                break;
            }
        }
        return result;
    }

    /// <summary>  
    /// This function finds a unit information in the unit health information controller by unit TID and level, however unit level is optional.
    /// </summary> 
    public UnitInfo findAnyUnitInfo(TID unitTID, int level = -1)
    {
        UnitInfo result = null;
        int i = unitInfos.Count-1;
        // A level of 0 or less means the level is ignored.
        bool useLevel = level > 0;
        for (; i >= 0; i--)
        {
            if (unitInfos[i].unitTID == unitTID)
            {
                if (useLevel)
                {
                    if (unitInfos[i].level == level)
                    {
                        result = unitInfos[i];
                        break;
                    }
                }
                else
                {
                    result = unitInfos[i];
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>  
    /// This function finds the index of a unit information in the unit health information controller by unit TID and level, however unit level is optional.
    /// </summary> 
    public int indxOfAnyUnitInfo(TID unitTID, int level = -1)
    {
        int result = -1;
        int i = unitInfos.Count;
        while (i-- > 0)
        {
            if (unitInfos[i].unitTID == unitTID)
            {
                if (level > 0)
                {
                    if (unitInfos[i].level == level)
                    {
                        result = i;
                        break;
                    }
                }
                else
                {
                    result = i;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>  
    /// This function finds the index of a alive unit information in the unit health information controller by unit TID and level, however unit level is optional.
    /// </summary> 
    public int indxOfAnyUnitInfoAlive(TID unitTID, int level = -1)
    {
		int result = -1;
		int i = unitInfos.Count;
		while( i-- > 0)
		{
			if (unitInfos[i].unitTID == unitTID && !unitInfos[i].dead) 
			{
				if(level > 0)
				{
					if(unitInfos[i].level == level)
					{
						result = i;
						break;
					}
				}
				else
				{
					result = i;
					break;
				}
			}
		}
		return result;
    }

    /// <summary>  
    /// This function finds a unit information in the unit health information controller by index.
    /// </summary> 
    public UnitInfo getUnitInfo(int indx)
    {
        return unitInfos[indx];
    }

    /// <summary>
    /// The iterator wraps the live list, so changing the list while iterating affects the iterator.
    /// </summary>
    public IIterator getUnitInfoIterator()
    {
        return new UnitInfoIterator(unitInfos);
    }

    /// <summary>  
    /// Clear the unit health information controller.
    /// </summary> 
    public void clear()
    {
        unitInfos.Clear();
    }

    /// <summary>
    /// The clone copies ID, TID and level only; dead flags reset to false.
    /// </summary>
    public UnitInfoController clone()
    {
        UnitInfoController unitInfoControl = new UnitInfoController();
        for (int i = 0; i < unitInfos.Count; i++)
        {
            unitInfoControl.addUnitInfo(unitInfos[i].ID, unitInfos[i].unitTID, unitInfos[i].level);
        }

        return unitInfoControl;
    }

    public class UnitInfo
    {
        public int ID;
        public TID unitTID;
        public int level;
        public bool dead = false;

        public UnitInfo(int ID, TID unitTID, int level)
        {
            this.ID = ID;
            this.unitTID = unitTID;
            this.level = level;
        }
    }

    public class UnitInfoIterator : IIterator
    {
        IList<UnitInfoController.UnitInfo> group;
        int position;

        public UnitInfoIterator(IList<UnitInfoController.UnitInfo> group)
        {
            this.group = group;
            position = 0;
        }
        public bool hasNext()
        {
            return position < group.Count;
        }

        public object next()
        {
            // Throws when called after hasNext has returned false.
            object result = group[position];
            position++;
            return result;
        }
    }
}
