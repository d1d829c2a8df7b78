using System;
using UnityEngine;

/// <summary>
/// Colors of the big map: named rows (Name = a TID name such as TID_MAIN_PLAYER_RING_COLOR) and
/// level badge rows, which color a node's level by LevelDiff = node level - player level.
/// </summary>
[Serializable]
public class BigMapNodeLevelColorModel : BaseModel<BigMapNodeLevelColorModel>
{
	public string Name;
	public bool IsLevelBadge;
	public int LevelDiff;
	public int RedColor;
	public int GreenColor;
	public int BlueColor;

	public Color getColor()
	{
		return new Color(RedColor / 255f, GreenColor / 255f, BlueColor / 255f);
	}

	/// <summary>
	/// The badge row with the largest LevelDiff not above levelDiff; below every row, the lowest.
	/// </summary>
	public static Color getLevelBadgeColor(int levelDiff)
	{
		BigMapNodeLevelColorModel best = null;
		BigMapNodeLevelColorModel lowest = null;
		foreach (BigMapNodeLevelColorModel row in getAllExcelRows())
		{
			if (!row.IsLevelBadge)
				continue;
			if (lowest == null || row.LevelDiff < lowest.LevelDiff)
				lowest = row;
			if (row.LevelDiff <= levelDiff && (best == null || row.LevelDiff > best.LevelDiff))
				best = row;
		}
		return (best ?? lowest).getColor();
	}
}
