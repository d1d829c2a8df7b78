/*
 * Lists every honor payout row as a UI entry and highlights the entry matching the player's last
 * leaderboard position. init starts a coroutine that instantiates entries in batches, yielding a
 * frame after every _maxCo rows. Once the battle map scene has loaded, or immediately if the game
 * isn't starting, the batch size is raised to 9999. updateLeagueInfo depends on _honorPayouts
 * already holding the row that matches _lastLeaderBoardPos, which setLastLeague sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIHonorPayoutDialog : GUIDialogContent
{
	#region Attributes

	public GUIHonorPayoutInfo 					_prefabHonotPayoutInfo;

	private UIList 								_list;

	private HonorPayoutModel 					_lastRank = null;
	private Dictionary<HonorPayoutModel, GUIHonorPayoutInfo> _honorPayouts;

	private int									_lastLeaderBoardPos = 0;
	#endregion

	#region Methods: init

	/// <summary>
	/// Rows left before the next yield, and the number of rows per batch.
	/// </summary>
	int _currentCo = 0;
	int _maxCo = 5;
	protected override void init()
	{
		base.init();
		_list = transform.Find("Bot/Scroll/UIList").GetComponent<UIList>();
        // The coroutine runs on the BattleMap singleton, so its lifetime follows that object
        // rather than this dialog.
        SingletonMono<BattleMap>.Instance.StartCoroutine( generateRankPayoutInfoCo() );
        if ( SingletonMono<SceneManager>.Instance.isStartingTheGame() )
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += setMaxCo;
        }
        else
        {
            setMaxCo();
        }
	}

    public void setMaxCo()
    {
        // The handler removes itself so it acts once. Removing a handler that was never added does
        // nothing.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= setMaxCo;
		_maxCo = 9999;
    }

    public IEnumerator generateRankPayoutInfoCo()
    {
		// Trace with _maxCo 5: the counter drops 4,3,2,1,0, so the frame yield happens before rows
		// 5, 10, 15 and so on. A new _maxCo takes effect at the next reset.
		_currentCo = _maxCo;
		_honorPayouts = new Dictionary<HonorPayoutModel, GUIHonorPayoutInfo>();
		foreach(HonorPayoutModel model in BaseModel<HonorPayoutModel>.getAllExcelRows())
		{
			if ( --_currentCo <= 0 )
			{
				yield return null;
				_currentCo = _maxCo;
			}

			GUIHonorPayoutInfo temp = (GUIHonorPayoutInfo)(Instantiate(_prefabHonotPayoutInfo));
			temp.init(model);
			// Dictionary.Add throws if two rows are equal keys.
			_honorPayouts.Add(model,temp);
			temp.transform.SetParent(_list.transform);
			temp.transform.localScale = Vector3.one;
		}
		
		// The list is repositioned and resized once, after all entries exist.
		_list.Reposition(false);
		_list.resize(0,0);
    }


	/// <summary>
	/// Same build as the coroutine, but done in one frame.
	/// </summary>
	public void generateRankPayoutInfo()
	{
		_honorPayouts = new Dictionary<HonorPayoutModel, GUIHonorPayoutInfo>();
		foreach(HonorPayoutModel model in BaseModel<HonorPayoutModel>.getAllExcelRows())
		{
			GUIHonorPayoutInfo temp = (GUIHonorPayoutInfo)(Instantiate(_prefabHonotPayoutInfo));
			temp.init(model);
			_honorPayouts.Add(model,temp);
			temp.transform.SetParent(_list.transform);
			temp.transform.localScale = Vector3.one;
		}

		_list.Reposition(false);
		_list.resize(0,0);
	}
	#endregion

	#region Methods: data

	protected override void updateData()
	{
		updateLeagueInfo();
	}

	public void updateLeagueInfo()
	{
		HonorPayoutModel rankPayoutModel = HonorPayoutModel.getHonorPayout(_lastLeaderBoardPos);
		// Compares models and repaints only on change: the previous entry turns white and the new
		// one gray.
		if(rankPayoutModel != _lastRank)
		{
			if(_lastRank != null)
				_honorPayouts[_lastRank].updateData();
			_lastRank = rankPayoutModel;
			_honorPayouts[_lastRank].updateData(true);
		}
	}
	#endregion

	#region Methods: events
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
		// Scrolls back to the top so the next open starts at the first row.
		_list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
	}

	public void setLastLeague(int lastLeaderBoardPos)
	{
		_lastLeaderBoardPos = lastLeaderBoardPos;
	}
	#endregion
}
