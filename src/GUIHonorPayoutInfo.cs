/*
 * One row of the payout list: shows the rank range and honor amount, and switches its background
 * between gray when selected and white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIHonorPayoutInfo : MonoBehaviour 
{
	#region Methods
	public void init(HonorPayoutModel model)
	{
		TextMeshProUGUI text = transform.Find("Pos").GetComponent<TextMeshProUGUI>();
		int rank = model.RankFrom;
		int rankTo = model.RankTo;
		// Equal bounds show a single rank such as "7"; otherwise a range such as "1-10".
		if(rank == rankTo)
			text.text = rank.ToString();
		else
			text.text = rank + "-" + rankTo;

		text = transform.Find("HonorAmount").GetComponent<TextMeshProUGUI>();
		text.text = model.HonorPayout.ToString();
	}

	public void updateData(bool selected = false)
	{
		if(selected)
		{
			transform.Find("BG").GetComponent<Image>().color = Color.gray;
		}
		else
		{
			transform.Find("BG").GetComponent<Image>().color = Color.white;
		}
	}
	#endregion
}
