using System.Collections.Generic;

/// <summary>
/// Draws what a chest holds.
/// </summary>
public class ChestProb
{
	public enum ProbType
	{
		/// <summary>The quality is drawn with the chest's weights.</summary>
		Choosen
	}

	private static readonly string[] QUALITIES = { ItemModel.NORMAL, ItemModel.RARE, ItemModel.EPIC, ItemModel.LEGENDARY };

	/// <summary>
	/// Draws a quality, then one valid item of the chest's category and that quality; when none has
	/// that quality, the next lower quality is tried. Chests themselves are never drawn.
	/// </summary>
	public ItemModel getBestItemModel(ChestModel chest, ProbType type)
	{
		int[] weights = { chest.ProbNormal, chest.ProbRare, chest.ProbEpic, chest.ProbLegendary };
		int total = weights[0] + weights[1] + weights[2] + weights[3];
		int roll = UnityEngine.Random.Range(0, total);
		int quality = 0;
		while (quality < weights.Length - 1 && roll >= weights[quality])
		{
			roll -= weights[quality];
			quality++;
		}
		for (; quality >= 0; quality--)
		{
			List<ItemModel> candidates = new List<ItemModel>();
			foreach (ItemModel item in ItemModel.getAllExcelRows())
			{
				if (item.Valid && !item.ContainsItem && item.ItemCategory == chest.ItemCategory && item.Type == QUALITIES[quality])
					candidates.Add(item);
			}
			if (candidates.Count > 0)
				return candidates[UnityEngine.Random.Range(0, candidates.Count)];
		}
		return null;
	}
}
