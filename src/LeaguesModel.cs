/*
 * Holds one league per row with its crown threshold and rewards. Both lookups scan the rows in
 * order, so rows must ascend by MinCrownReq.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class LeaguesModel : BaseModel<LeaguesModel>
{
    public string	Name;
    public string	LeagueName;
    public string	ExportName;
    public string	ExportNameBase;
    public int		MinCrownReq;

    public int		GemsReward;
    public int		GoldReward;
    public int		FoodReward;
    public int		GoldFoodReward;
    public int 		StoneReward;

    public LeaguesModel()
    {
    }

    /// <summary>
    /// Returns the row just before the first row whose MinCrownReq exceeds crowns. With thresholds
    /// 0, 400, 800 and 500 crowns, the loop stops at i = 2 and returns row 1. Crowns at or above
    /// every threshold return the last row.
    /// </summary>
    public static LeaguesModel getByCrowns(int crowns)
    {
        // Negative crown counts are treated as zero before the scan.
        if (crowns < 0) crowns = 0;

        IList<LeaguesModel> leagues = getAllExcelRows();

        for (int i = 0; i < leagues.Count; ++i)
        {
            if (crowns < leagues[i].MinCrownReq)
            {
                return leagues[i - 1];
            }
        }

        return leagues[leagues.Count - 1];
    }

    /// <summary>
    /// Returns the first row whose MinCrownReq exceeds crowns; 500 crowns against 0, 400, 800 gives
    /// row 2. Past the top threshold it returns the last row.
    /// </summary>
    public static LeaguesModel getNextByCrowns(int crowns)
    {
        if (crowns < 0) crowns = 0;

        IList<LeaguesModel> leagues = getAllExcelRows();

        for (int i = 0; i < leagues.Count; ++i)
        {
            if (crowns < leagues[i].MinCrownReq)
            {
                if (i < leagues.Count)
                {
                    return leagues[i];
                }
                else
                {
                    return leagues[i - 1];
                }
            }
        }

        return leagues[leagues.Count - 1];
    }
}
