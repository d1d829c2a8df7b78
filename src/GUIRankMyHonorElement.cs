using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One honor tier in the player's honor list: badge, title, points needed and, for gem tiers, the
/// gems it gives (marked once collected). Reached tiers are lit; the next tier to reach is marked.
/// </summary>
public class GUIRankMyHonorElement : MonoBehaviour
{
	private Image _badge;
	private Image _background;
	private TextMeshProUGUI _titleText;
	private TextMeshProUGUI _pointsText;
	private TextMeshProUGUI _rewardText;
	private GameObject _collected;
	private GameObject _current;

	public void init(GUIRankTabMyHonor tab)
	{
		_badge = transform.Find("Badge").GetComponent<Image>();
		_background = transform.Find("BG").GetComponent<Image>();
		_titleText = transform.Find("TitleText").GetComponent<TextMeshProUGUI>();
		_pointsText = transform.Find("PointsText").GetComponent<TextMeshProUGUI>();
		_rewardText = transform.Find("RewardText").GetComponent<TextMeshProUGUI>();
		_collected = transform.Find("Collected").gameObject;
		_current = transform.Find("Current").gameObject;
	}

	public void updateData(int currentHonor, HonorModel model, bool isCurrent)
	{
		bool reached = currentHonor >= model.Points;
		_badge.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(model.LevelBadgeExportName, model.LevelBadgeExportNameBase);
		_titleText.text = string.IsNullOrEmpty(model.TitleText) ? string.Empty : TextModel.findByNameAndReplaceLbs(model.TitleText);
		_pointsText.text = model.Points.ToString();
		_rewardText.text = model.IsGemsType ? model.GemsAmount.ToString() : string.Empty;
		_collected.SetActive(model.IsGemsType && reached
			&& Singleton<DataPersistent>.Instance.getMainPlayer().getHonor().isGemsPackCollectedHonorIndx(int.Parse(model.Name)));
		_current.SetActive(isCurrent);
		_background.color = reached ? Color.white : Color.gray;
	}
}
