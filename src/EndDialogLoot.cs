using TMPro;
using UnityEngine;

/// <summary>
/// The loot part of the end-of-battle dialog: gold, food and stones won ("Gold", "Food", "Stones").
/// </summary>
public class EndDialogLoot : MonoBehaviour
{
	private TextMeshProUGUI _gold;
	private TextMeshProUGUI _food;
	private TextMeshProUGUI _stones;

	public void init()
	{
		_gold = transform.Find("Gold").GetComponent<TextMeshProUGUI>();
		_food = transform.Find("Food").GetComponent<TextMeshProUGUI>();
		_stones = transform.Find("Stones").GetComponent<TextMeshProUGUI>();
	}

	/// <summary>
	/// What was taken plus the bonus the stars won (against a PVE node), as the attacker gets it home.
	/// </summary>
	public void updateData(BattleInfo battleInfo)
	{
		_gold.text = won(battleInfo, EResource.GOLD);
		_food.text = won(battleInfo, EResource.FOOD);
		_stones.text = won(battleInfo, EResource.STONES);
	}

	private static string won(BattleInfo battleInfo, EResource res)
	{
		return (battleInfo.getCurResourceReward(res) + battleInfo.getCurExtraLootPerStarReward(res)).ToString();
	}
}
