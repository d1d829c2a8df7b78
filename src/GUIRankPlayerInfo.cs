using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the top players list: place, name, clan and crowns; the main player's row is marked.
/// Pressing it opens the player menu of the tab.
/// </summary>
public class GUIRankPlayerInfo : MonoBehaviour
{
	private TextMeshProUGUI _rankText;
	private TextMeshProUGUI _nameText;
	private TextMeshProUGUI _clanText;
	private TextMeshProUGUI _crownsText;
	private Image _background;

	private GUIRankTabTopPlayers _tab;
	private LBEntry _entry;

	public void init()
	{
		_rankText = transform.Find("RankText").GetComponent<TextMeshProUGUI>();
		_nameText = transform.Find("NameText").GetComponent<TextMeshProUGUI>();
		_clanText = transform.Find("ClanText").GetComponent<TextMeshProUGUI>();
		_crownsText = transform.Find("CrownsText").GetComponent<TextMeshProUGUI>();
		_background = transform.Find("BG").GetComponent<Image>();
	}

	public void updateData(GUIRankTabTopPlayers tab, LBEntry entry, int rank)
	{
		_tab = tab;
		_entry = entry;
		_rankText.text = rank.ToString();
		_nameText.text = entry.name;
		_clanText.text = entry.clanName;
		_crownsText.text = entry.crows.ToString();

		bool isMe = entry.playerId == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		_background.color = isMe ? Color.gray : Color.white;
	}

	public void clickInRow()
	{
		_tab.clickInRankObject(_entry, transform.position);
	}
}
