/*
 * Keeps a research level per TID in anti-cheat ObscuredInt values, and reads never report a level
 * below 1.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class ResearchInfo
{
    Dictionary<TID, ObscuredInt> tidLevel;

    public ResearchInfo()
    {
        this.tidLevel = new Dictionary<TID, ObscuredInt>();
    }

    public void DebugTest()
    {
        Debug.Log("Researched By debug");

        // Sets Footman to 3 and Archer to 2, replacing any stored levels.
        setLevel(TID.TID_FOOTMAN, 3);
        setLevel(TID.TID_ARCHER, 2);
    }

    public Dictionary<TID,ObscuredInt> getAllResearch()
    {
        return tidLevel;
    }

    // Gets the current Level
    public ObscuredInt getLevel(TID tid)
    {
        ObscuredInt minObj = (ObscuredInt)1;
        ObscuredInt ret = (ObscuredInt)0;
        tidLevel.TryGetValue(tid, out ret);

        // A stored level of zero or below is reported as 1; for example, a stored 0 returns 1.
        return ret > 0 ? ret : minObj;
    }

    //Set the in use level ( could be different for the total sum)
    public void setLevel(TID tid, ObscuredInt level)
    {
        // Overwrites any earlier level for the tid, with no range check.
        tidLevel[tid] = level;
    }
}
