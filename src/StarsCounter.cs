using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stars won and percentage destroyed, in the battle HUD (which registers it with the attack GUI)
/// and in the end dialog.
/// </summary>
public class StarsCounter : MonoBehaviour
{
	public Image _star1;
	public Image _star2;
	public Image _star3;
	public TextMeshProUGUI _percentageText;

	void Awake()
	{
		if (GetComponentInParent<EndDialog>() == null)
		{
			SingletonMono<AttackGUIManager>.Instance.setStarCounter(this);
			init();
		}
	}

	public void init()
	{
		updateData(0, 0f);
	}

	public void updateData(int stars, float percentageDestroyed)
	{
		updateStars(stars);
		updatePercentageDestroyed(percentageDestroyed);
	}

	public void updateStars(int stars)
	{
		_star1.enabled = stars >= 1;
		_star2.enabled = stars >= 2;
		_star3.enabled = stars >= 3;
	}

	public void updatePercentageDestroyed(float percentageDestroyed)
	{
		_percentageText.text = Mathf.FloorToInt(percentageDestroyed * 100f) + "%";
	}
}
