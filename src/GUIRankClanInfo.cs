using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the top clans list: place, clan name and crowns; the main player's clan is marked.
/// Pressing it opens the clan menu of the tab.
/// </summary>
public class GUIRankClanInfo : MonoBehaviour
{
	private TextMeshProUGUI _rankText;
	private TextMeshProUGUI _nameText;
	private TextMeshProUGUI _crownsText;
	private Image _background;

	private GUIRankTabTopClans _tab;
	private LBEntry _entry;

	public void init()
	{
		_rankText = transform.Find("RankText").GetComponent<TextMeshProUGUI>();
		_nameText = transform.Find("NameText").GetComponent<TextMeshProUGUI>();
		_crownsText = transform.Find("CrownsText").GetComponent<TextMeshProUGUI>();
		_background = transform.Find("BG").GetComponent<Image>();
	}

	public void updateData(GUIRankTabTopClans tab, LBEntry entry, int rank)
	{
		_tab = tab;
		_entry = entry;
		_rankText.text = rank.ToString();
		_nameText.text = entry.clanName;
		_crownsText.text = entry.crows.ToString();

		bool isMine = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().belongsToMyClan(entry.clanId);
		_background.color = isMine ? Color.gray : Color.white;
	}

	public void clickInRow()
	{
		_tab.clickInRankObject(_entry, transform.position);
	}
}
