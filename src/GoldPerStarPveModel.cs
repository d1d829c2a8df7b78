/*
 * Looks up the gold reward for a PVE node by its level, used as the record name; a missing record
 * gives 0.
 */
using UnityEngine;
using System;

[Serializable]
public class GoldPerStarPveModel : BaseModel<GoldPerStarPveModel>
{
	public string Name;
	public int Reward;

	public static int getGold(int nodeLevel, int star)
	{
		GoldPerStarPveModel model = FindByName(nodeLevel.ToString());

		if (model != null)
		{
			return model.Reward;
		}
		else
		{
			return 0;
		}
	}
}
