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

	public void updateData(BattleInfo battleInfo)
	{
		_gold.text = battleInfo.getCurResourceReward(EResource.GOLD).ToString();
		_food.text = battleInfo.getCurResourceReward(EResource.FOOD).ToString();
		_stones.text = battleInfo.getCurResourceReward(EResource.STONES).ToString();
	}
}
