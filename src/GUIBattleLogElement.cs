using GarnoVik.Replay;
using TMPro;
using UnityEngine;

/// <summary>
/// One battle of the battle log: the other side with level and clan, the part of the village
/// destroyed and the player's crown change. Pressing it plays the battle's replay.
/// </summary>
public class GUIBattleLogElement : MonoBehaviour
{
	private GUIDialogContent _dialog;
	private IShortReplayLog _log;

	private TextMeshProUGUI _nameText;
	private TextMeshProUGUI _levelText;
	private TextMeshProUGUI _percentageText;
	private TextMeshProUGUI _crownsText;
	private GUIClanBadge _clanBadge;

	/// <param name="dialog">Dialog that lists the element, hidden when a replay starts; may be null.</param>
	public void init(GUIDialogContent dialog)
	{
		_dialog = dialog;
		_nameText = transform.Find("Name").GetComponent<TextMeshProUGUI>();
		_levelText = transform.Find("Level").GetComponent<TextMeshProUGUI>();
		_percentageText = transform.Find("Percentage").GetComponent<TextMeshProUGUI>();
		_crownsText = transform.Find("Crowns").GetComponent<TextMeshProUGUI>();
		_clanBadge = transform.Find("ClanBadge").GetComponent<GUIClanBadge>();
	}

	public void updateData(IShortReplayLog log)
	{
		_log = log;
		// The row shows the other side: the attacker of a defence, the defender of an attack.
		bool attack = log.getAttackerID() == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		_nameText.text = attack ? log.getDefenderName() : log.getAttackerName();
		_levelText.text = (attack ? log.getDefenderLevel() : log.getAttackerLevel()).ToString();
		_percentageText.text = (int)(log.getBattlePercentage() * 100) + "%";

		int defenderDiff;
		int attackerDiff;
		log.getCrownsBattleDiff(out defenderDiff, out attackerDiff);
		int diff = attack ? attackerDiff : defenderDiff;
		_crownsText.text = diff > 0 ? "+" + diff : diff.ToString();
		_crownsText.color = diff < 0 ? ColorExtensions.lightRed : Color.white;

		_clanBadge.setUp(attack ? log.getDefClanInfo() : log.getAtkClanInfo());
	}

	public void clickInReplay()
	{
		if (_dialog != null)
		{
			_dialog.hide();
		}
		Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().downloadAndPlayReplay(_log.getReplayID(), _log.getExpireTime());
	}
}
