using Cocos2D;
using TMPro;
using UnityEngine;

/// <summary>
/// Popup under the experience circle: the main player's level and the experience gathered in it
/// against what the level needs.
/// </summary>
public class PlayerExperienceAditionalInfo : MonoBehaviour
{
	private float _animDuration = 0.2f;

	public void updateData()
	{
		int totalXP = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.EXPERIENCE);
		int level;
		int remain;
		PowerLevelExperienceModel.getLevelAndRemainingXP(totalXP, out level, out remain);

		transform.Find("LevelText").GetComponent<TextMeshProUGUI>().text = level.ToString();
		transform.Find("ExpText").GetComponent<TextMeshProUGUI>().text = remain + "/" + PowerLevelExperienceModel.getMaxXP(level);
	}

	public void show(bool anim = true)
	{
		gameObject.SetActive(true);
		CanvasGroup canvas = GetComponent<CanvasGroup>();
		if (anim && canvas != null)
		{
			SingletonMono<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_animDuration, 0, 1), canvas);
		}
		else if (canvas != null)
		{
			canvas.alpha = 1;
		}
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}
}
