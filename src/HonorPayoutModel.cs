/*
 * Holds rank-based honor payouts; each row covers an inclusive rank range.
 */
using System;

[System.Serializable]
public class HonorPayoutModel : BaseModel<HonorPayoutModel>
{
    public string	Name;
    public int		RankFrom;
    public int		RankTo;
    public int		HonorPayout;
    public int		ClanHonorPayout;
    public int		ClanIndividualHonorPayout;

    public HonorPayoutModel()
    {
    }

    /// <summary>
    /// Returns the first row whose RankFrom..RankTo range holds the rank; with rows 1–3 and 4–10,
    /// rank 5 gets the second row. Any rank outside every range falls back to the last row.
    /// </summary>
    public static HonorPayoutModel getHonorPayout(int rank)
    {
        HonorPayoutModel[] excelRows = getAllExcelRows();
        for(int i = 0; i < excelRows.Length; ++i)
        {
            if(rank >= excelRows[i].RankFrom && rank <= excelRows[i].RankTo)
            {
                return excelRows[i];
            }
        }

        return excelRows[excelRows.Length - 1];
    }
}
