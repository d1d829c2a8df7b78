using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One clan honor tier in the clan's honor list: badge, name and points needed. Tiers the clan
/// reached are lit; the next tier to reach is marked.
/// </summary>
public class GUIRankClanHonorElement : MonoBehaviour
{
	private Image _badge;
	private Image _background;
	private TextMeshProUGUI _nameText;
	private TextMeshProUGUI _pointsText;
	private GameObject _current;

	public void init(GUIRankTabMyHonor tab)
	{
		_badge = transform.Find("Badge").GetComponent<Image>();
		_background = transform.Find("BG").GetComponent<Image>();
		_nameText = transform.Find("NameText").GetComponent<TextMeshProUGUI>();
		_pointsText = transform.Find("PointsText").GetComponent<TextMeshProUGUI>();
		_current = transform.Find("Current").gameObject;
	}

	public void updateData(ClanInfo clanInfo, int currentClanHonor, ClanHonorModel model, bool isCurrent)
	{
		_badge.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(model.LevelBadgeExportName);
		_nameText.text = TextModel.findByNameAndReplaceLbs(model.NameTID);
		_pointsText.text = model.Points.ToString();
		_current.SetActive(isCurrent);
		_background.color = currentClanHonor >= model.Points ? Color.white : Color.gray;
	}
}
