using System;

/// <summary>
/// Honor tiers of a clan, each reached at Points; rows sorted ascending by Points.
/// </summary>
[Serializable]
public class ClanHonorModel : BaseModel<ClanHonorModel>
{
	public string Name;
	public string NameTID;
	public int Points;
	public string LevelBadgeExportName;

	/// <summary>
	/// The highest tier reached with the points; null below the first.
	/// </summary>
	public static ClanHonorModel getHonorModel(int points)
	{
		ClanHonorModel reached = null;
		foreach (ClanHonorModel row in getAllExcelRows())
		{
			if (row.Points <= points)
				reached = row;
		}
		return reached;
	}

	/// <summary>
	/// The first tier not reached yet; null at the top.
	/// </summary>
	public static ClanHonorModel getNextHonorModel(int points)
	{
		foreach (ClanHonorModel row in getAllExcelRows())
		{
			if (row.Points > points)
				return row;
		}
		return null;
	}
}
