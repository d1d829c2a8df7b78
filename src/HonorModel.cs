/*
 * Holds one honor tier per spreadsheet row and maps a player's honor points to tiers.
 * getHonorModel and getNextHonorModel both scan the rows from getAllExcelRows in order, so they
 * depend on those rows being sorted by ascending Points. HonorModelComp orders rows by Points. The
 * index helpers convert between the honor-tier index and the gem-tier index using GEMS_FREQ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HonorModel : BaseModel<HonorModel>
{
    public string Name;
    public int Points;
    public bool IsGemsType;
    public string LevelBadgeExportName;
    public string LevelBadgeExportNameBase;
    public string THDecMiddleExportName;
    public string THDecTopExportName;
    public string THDecBackExportName;
    public string THDecExportNameBase;
    public int GemsAmount;
    public string RewardName;
    public string TitleText;
    public int RedColor;
    public int GreenColor;
    public int BlueColor;

    public HonorModel()
    {
    }

    /// <summary>
    /// Color channels are stored as 0–255 integers and scaled to Unity's 0–1 range, with alpha left
    /// at 1; for example, 255, 128, 0 gives (1, about 0.502, 0).
    /// </summary>
    public Color getColor()
    {
        return new Color(RedColor / 255f, GreenColor / 255f, BlueColor / 255f);
    }

    /// <summary>
    /// Returns the last tier whose Points is at or below the given value. With Points 0, 100, 300
    /// and points = 150, the loop stops at i = 2 (150 &lt; 300) and returns row 1. Points of 500
    /// run past the end and return row 2. Points below the first threshold return row 0.
    /// </summary>
    public static HonorModel getHonorModel(int points)
    {
        HonorModel[] excelRows = getAllExcelRows();
        int i = 0;
        for(; i < excelRows.Length; ++i)
        {
            if(points < excelRows[i].Points)
            {
                if(i == 0)
                {
                    return excelRows[0];
                }
                else
                {
                    return excelRows[i - 1];
                }
            }
        }

        return excelRows[i - 1];
    }

    /// <summary>
    /// Returns the first tier whose Points is above the value. With Points 0, 100, 300, points =
    /// 150 gives row 2. Once past the top threshold it returns the last row, which is also the
    /// current tier.
    /// </summary>
    public static HonorModel getNextHonorModel(int points)
    {
        HonorModel[] excelRows = getAllExcelRows();
        int i = 0;
        for(; i < excelRows.Length; ++i)
        {
            if(points < excelRows[i].Points)
            {
                if(i == 0)
                {
                    return excelRows[0];
                }
                else
                {
                    return excelRows[i];
                }
            }
        }

        return excelRows[i - 1];
    }

    //NOTE: o 1o elemento da fileira de pontos de honra com gemas associadas deve ser o sempre o 1o elemento de pontos
    //para pegar o indice correspondente entre os 2
    public static int honorToGemsIndx(int honorIndx)
    {
        // Integer division maps every 4 honor indices onto one gem index; for example, honor index
        // 9 gives gem index 2.
        return honorIndx / GEMS_FREQ;
    }

    public static int gemsToHonorIndx(int gemsIndx)
    {
        // Goes the other way to the first honor index of a gem group; for example, gem index 2
        // gives honor index 8.
        return gemsIndx * GEMS_FREQ;
    }

    public const byte GEMS_FREQ = 4;

    internal class HonorModelComp : IComparer<HonorModel>
    {
        #region IComparer<HonorModel> Members

        /// <summary>
        /// The Points difference is reduced to -1, 0 or 1, so rows sort by ascending Points.
        /// </summary>
        int IComparer<HonorModel>.Compare(HonorModel x, HonorModel y)
        {
            int retValue = x.Points - y.Points;

            if (retValue > 0)
            {
                return 1;
            }
            else if (retValue < 0)
            {
                return -1;
            }

            return retValue;
        }

        #endregion
    }
}
