/*
 * Rows for every honor payout model are built once in init and kept in a dictionary keyed by
 * model, so later refreshes reach a model's row directly. setLastLeague only stores a leaderboard
 * position. The highlight moves on the next updateData, which restyles the previously marked row
 * and marks the row of the model that getHonorPayout returns for that position.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Table of clan leaderboard rank ranges with the honor each pays to the clan and to each of its
/// members; the row of the clan's last place is highlighted.
/// </summary>
public class GUIClanHonorPayoutDialog : GUIDialogContent
{
	public GUIHonorPayoutInfo _prefabHonorPayoutInfo;

	private UIList _list;
	private Dictionary<HonorPayoutModel, GUIHonorPayoutInfo> _honorPayouts;
	private HonorPayoutModel _lastRank;
	private int _lastLeaderBoardPos;

	protected override void init()
	{
		base.init();
		_list = transform.Find("Bot/Scroll/UIList").GetComponent<UIList>();

		_honorPayouts = new Dictionary<HonorPayoutModel, GUIHonorPayoutInfo>();
		foreach (HonorPayoutModel model in BaseModel<HonorPayoutModel>.getAllExcelRows())
		{
			GUIHonorPayoutInfo row = Instantiate(_prefabHonorPayoutInfo);
			row.init(model);
			row.transform.Find("HonorAmount").GetComponent<TextMeshProUGUI>().text = model.ClanHonorPayout.ToString();
			row.transform.Find("IndividualAmount").GetComponent<TextMeshProUGUI>().text = model.ClanIndividualHonorPayout.ToString();
			_honorPayouts.Add(model, row);
			row.transform.SetParent(_list.transform);
			row.transform.localScale = Vector3.one;
		}
		_list.Reposition(false);
		_list.resize(0, 0);
	}

	protected override void updateData()
	{
		HonorPayoutModel rankPayoutModel = HonorPayoutModel.getHonorPayout(_lastLeaderBoardPos);
		// Models are compared by reference, so rows are restyled only when the position falls into
		// a different model's range. On the first call _lastRank is null, so nothing is unmarked
		// and only the new row is highlighted.
		if (rankPayoutModel != _lastRank)
		{
			if (_lastRank != null)
				_honorPayouts[_lastRank].updateData();
			_lastRank = rankPayoutModel;
			_honorPayouts[_lastRank].updateData(true);
		}
	}

	public override void clickInExit()
	{
		SingletonMono<GUIManager>.Instance.hideAllDialogs();
	}

	public override void clickInBackgrond()
	{
		SingletonMono<GUIManager>.Instance.hideAllDialogs();
	}

	public override void hide()
	{
		base.hide();
		// A normalized position of 1 puts the scroll view back at the top, so the next opening
		// starts at the first rank.
		_list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
	}

	public void setLastLeague(int lastLeaderBoardPos)
	{
		_lastLeaderBoardPos = lastLeaderBoardPos;
	}
}
