/*
 * Fills a leaderboard tab. init looks up its child widgets by path and creates the LeaderBoard
 * once the battle map scene has loaded. updateData shows a loading state, requests the board and,
 * after a short timed delay, fills the header and the scrolling list when the request has arrived.
 * The header shows the local player's rank and reward text plus last week's top three, with a
 * countdown refreshed every second until hide. Tapping a row opens a small menu whose buttons move
 * the map to that player or open their clan dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using Cocos2D;
using GarnoVik.LeaderBoard;
using GarnoVik.Loading;

public class GUIRankTabTopPlayers:MonoBehaviour
{
	private const int LEADER_BOARD_CAPACITY = 100;

	//=============Top=============
	private TextMeshProUGUI _rankText;
	private TextMeshProUGUI _unRankText;
	private GameObject _rankImage;
	private TextMeshProUGUI _rankTime;

	private TextMeshProUGUI _topPlayer01Name;
	private TextMeshProUGUI _topPlayer02Name;
	private TextMeshProUGUI _topPlayer03Name;

	private TextMeshProUGUI _topPlayer01Rank;
	private TextMeshProUGUI _topPlayer02Rank;
	private TextMeshProUGUI _topPlayer03Rank;

	//======Rank Info Variables======
	private List<GUIRankPlayerInfo> _allRankInfo;
	//======Options Variables======
	private CanvasGroup _leaderBoardMenu;
	private LBEntry _playerSelected;

	private Transform _list;
	private UIInfiniteScroll _scroll;
	private LeaderBoard _leaderBoard; 
	private LBEntry[] _listPlayers;
	private bool _clickInBubble;
	private GUIRankDialog _rankDialog;

	private GameObject _data;
	private LoadingImg _noData;
	private GameObject _botData;

	private float _leaderBoardMenuAnimationTime = 0.2f;
	private float _delay = 0.2f;

	/// <summary>
	/// Must run before updateData or any click handler, since every other method reads the widgets
	/// found here; the paths are relative to this tab's transform.
	/// </summary>
	public void init(GUIRankDialog parent)
	{
        _rankDialog = parent;
       
		//=============Top=============
        //==Client data==
        _rankText = transform.Find("Top/Data/MyRank/RankText").GetComponent<TextMeshProUGUI>();
        _unRankText = transform.Find("Top/Data/MyRank/UnRankText").GetComponent<TextMeshProUGUI>();
        _rankImage = transform.Find("Top/Data/MyRank/RankText/RewardImage").gameObject;
        _rankTime = transform.Find("Top/Data/MyRank/NextHonorTimeText").GetComponent<TextMeshProUGUI>();

        //==Top Players==
        _topPlayer01Name = transform.Find("Top/Data/LastWeek/Player01NameText").GetComponent<TextMeshProUGUI>();
        _topPlayer02Name = transform.Find("Top/Data/LastWeek/Player02NameText").GetComponent<TextMeshProUGUI>();
        _topPlayer03Name = transform.Find("Top/Data/LastWeek/Player03NameText").GetComponent<TextMeshProUGUI>();
        _topPlayer01Rank = transform.Find("Top/Data/LastWeek/Player01RankText").GetComponent<TextMeshProUGUI>();
        _topPlayer02Rank = transform.Find("Top/Data/LastWeek/Player02RankText").GetComponent<TextMeshProUGUI>();
        _topPlayer03Rank = transform.Find("Top/Data/LastWeek/Player03RankText").GetComponent<TextMeshProUGUI>();

        //==Rank Info List==
        //List
        _list = transform.Find("Bot/Scroll/Content");
        //==Data info==
        _data = transform.Find("Top/Data").gameObject;
        _noData = transform.Find("Top/NoData").GetComponent<LoadingImg>();
        _botData = transform.Find("Bot").gameObject;
        _scroll = transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();

        // While the game is still starting, LeaderBoard creation waits for the battle map scene;
        // otherwise it happens right away.
        if(SingletonMono<StartGameFlow>.Instance.isStartingTheGame())
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;
        } else
        {           
            battleMapLoaded();
        }

        //======Options Variables======
        _leaderBoardMenu = transform.Find("Bot/LeaderBoardMenu").GetComponent<CanvasGroup>();
	}

    private void battleMapLoaded()
    {
        // Unsubscribes itself so it runs once per subscription; on the direct path there is no
        // subscription, and removing it does nothing.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;

        _leaderBoard = new LeaderBoard(LEADER_BOARD_CAPACITY);
        //==== LOAD RANK INFO ====
        generateRankInfo();
    }

	//============================================================
	//---------------------Load RankInfo--------------------------
	public void generateRankInfo()
    {
		// Rebuilt on each call from the row components under the scroll content, in child order;
		// rows are later matched to leaderboard entries by that index.
		_allRankInfo = new List<GUIRankPlayerInfo>();
       
		GUIRankPlayerInfo rankInfo;
		foreach(Transform child in _list.transform)
        {
            rankInfo = child.GetComponent<GUIRankPlayerInfo>();
            rankInfo.init();
			_allRankInfo.Add(rankInfo);
		}
	}

	//============================================================
	//---------------------Update Data--------------------------
	public void updateData()
    {
		if(_leaderBoardMenu.gameObject.activeSelf)
        {
			_leaderBoardMenu.gameObject.SetActive(false);
		}
		_data.SetActive(false);
        _noData.gameObject.SetActive(true);
        _noData.show();
		_botData.SetActive(false);

        // Covers updateData being called before battleMapLoaded has run.
        if (_leaderBoard == null)
        {
            battleMapLoaded();
        }
        // Request lb
        _leaderBoard.reqLeaderBoard();
		// Waits _delay seconds before checking for the response in finishFadeIn.
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),_delay, new InvokeTimeFinish(finishFadeIn), 0.2f);
    }

	private void finishFadeIn()
    {
		// If the response is not in yet, leaderboardUpdated is attached to OnReqArrived. Removing
		// it first keeps it from being attached twice when updateData is called again.
		if(_leaderBoard.doesReqArrived())
        {
			leaderboardUpdated();
        }
        else
        {
			_leaderBoard.OnReqArrived -= leaderboardUpdated;
			_leaderBoard.OnReqArrived += leaderboardUpdated;
		}
	}

    private void leaderboardUpdated()
    {
		_leaderBoard.loadLeaderBoardSync();
		_data.SetActive(true);
        _noData.hide();
        _noData.gameObject.SetActive(false);
        _botData.SetActive(true);
		updateTopInfo();
		updateRankInfo();
	}

	//============================================================
	//---------------------Update RankInfo--------------------------
	private void updateRankInfo()
    {
		_listPlayers  = _leaderBoard.getPlayers();
        // Row i shows entry i with display rank i + 1; rows whose entry has an empty playerId are
        // hidden.
        for(int i = 0; i < _allRankInfo.Count; i++)
        {
            if (!string.IsNullOrEmpty(_listPlayers[i].playerId))
            {
                if (!_allRankInfo[i].gameObject.activeSelf)
                {
                    _allRankInfo[i].gameObject.SetActive(true);
                }
                updateRankInfo(_allRankInfo[i].gameObject,i);
            }
            else
            {
                if(_allRankInfo[i].gameObject.activeSelf)
                {
                    _allRankInfo[i].gameObject.SetActive(false);
                }
            }
        }

        // Scans from the end for the last entry with a playerId. The loop decrements once more
        // after finding it, so the + 2 below yields that entry's index + 1. Example: with the last
        // filled entry at index 4, realNumItens ends at 3 and the scroll gets 5 elements.
        int realNumItens = _listPlayers.Length - 1;

        bool isSomeElement = false;
        while(!isSomeElement && realNumItens >= 0)
        {
            if(!string.IsNullOrEmpty(_listPlayers[realNumItens].playerId))
            {
                isSomeElement = true;
            }
            realNumItens--;
        }

        _scroll.SetNumElements(realNumItens + 2);
        _scroll.moveTop();
    }

	public void updateRankInfo(GameObject rankInfo, int posData)
    {
        if (_listPlayers.Length > posData)
        {
            rankInfo.GetComponent<GUIRankPlayerInfo>().updateData(this, _listPlayers[posData], posData + 1);
        }
	}

    //============================================================
    //--------------Update RankInfo - Top Data--------------------
    private void updateTopInfo()
    {
		// Adding 1 turns the board's index into the displayed rank, so an index of 0 shows rank 1;
		// a rank of 0 or less takes the unranked branch below.
		int rank = _leaderBoard.getPlayerRank() + 1;
        // The honor payout dialog, when it exists, is given the rank even when it is 0 or less.
        GUIDialogContent honorDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.HonorPayoutDialog);
        if(honorDialog != null)
        {
            honorDialog.GetComponent<GUIHonorPayoutDialog>().setLastLeague(rank);
        }

        if (rank > 0)
        {
            HonorPayoutModel hp = HonorPayoutModel.getHonorPayout(rank);

            // Placeholder pairs substituted into the localized reward text: <current> gets the
            // rank, and <level> gets the payout for that rank.
            KeyValuePair<string, string> replaceCurrent = new KeyValuePair<string, string>("<current>", rank.ToString());
            KeyValuePair<string, string> replaceLevel = new KeyValuePair<string, string>("<level>", hp.HonorPayout.ToString());

            _rankText.gameObject.SetActive(true);
            _rankText.text = TextModel.findByNameAndReplaceLbs(TID.TID_RANK_RANK_REWARD, replaceCurrent, replaceLevel);

            _unRankText.gameObject.SetActive(false);
           
            _rankImage.gameObject.SetActive(true);
        }
        else
        {
            _unRankText.gameObject.SetActive(true);

            _rankText.gameObject.SetActive(false);

            _rankImage.gameObject.SetActive(false);
        }

		// Refreshes the countdown now and every second after; hide stops it.
		InvokeRepeating("updateTime", 0,1);

		// Indexes 0 to 2 are read directly, so the board must return at least three entries.
		LBEntry[] topPlayers = _leaderBoard.getLastTopThreePlayers();

		_topPlayer01Name.text = "1) "+topPlayers[0].name;
		_topPlayer02Name.text = "2) "+topPlayers[1].name;
		_topPlayer03Name.text = "3) "+topPlayers[2].name;

		_topPlayer01Rank.text = topPlayers[0].crows.ToString();
		_topPlayer02Rank.text = topPlayers[1].crows.ToString();
		_topPlayer03Rank.text = topPlayers[2].crows.ToString();
	}

	private void updateTime()
    {
		// Formats the seconds left until the next honor payout.
		_rankTime.text = TimeUtils.getTimeString(SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_leaderBoard.getNextHonorPayoutCt()));
	}

	//======================================================================
	//--------------------------CLEAR DATA----------------------------------
	public void hide()
    {
		CancelInvoke("updateTime");
	}

    /// <summary>
    /// Resets to the loading view, hides the row menu and scrolls the list back to the top for the
    /// next opening.
    /// </summary>
    public void onDisable()
    {
        _data.SetActive(false);
        _noData.gameObject.SetActive(true);
        _botData.SetActive(false);
        _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        _leaderBoardMenu.gameObject.SetActive(false);
    }

    //====================================================================
    //--------------------------CLICK INFO--------------------------------
    public void clickInHonorPayout()
    {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.HonorPayoutDialog);
    }

    public void clickInRankObject(LBEntry playerData, Vector3 position)
    {
        // Places the menu at the tapped row's position and fades it in from transparent.
        _leaderBoardMenu.transform.position = position;
        _leaderBoardMenu.gameObject.SetActive(true);
        // Re-arms the menu buttons, each of which sets this flag to ignore further clicks.
        _clickInBubble = false;

        SingletonMono<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_leaderBoardMenuAnimationTime, 0, 1), _leaderBoardMenu);

        // View clan is shown only when the local player's level reaches this value and the
        // selected entry has a clan id.
        int unlockClansLevel = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL", 1).NumberValue;

        if (Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel() >= unlockClansLevel)
        {
            if (string.IsNullOrEmpty(playerData.clanId))
            {
                _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(false);
            }
            else
            {
                _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(true);
            }
        }
        else
        {
            _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(false);
        }

        _playerSelected = playerData;
    }

	public void onScrollMove(Vector2 scroll)
	{
		// Only a vertical scroll speed above 0.1 in either direction counts. The fade starts only
		// when the menu is visible and has no action running on it, so it isn't restarted every
		// frame while fading.
		if(_scroll.velocity.y < -0.1f || _scroll.velocity.y > 0.1f)
		{
			if(_leaderBoardMenu.alpha > 0 && SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_leaderBoardMenu) <= 0)
            {
				SingletonMono<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_leaderBoardMenuAnimationTime, 1, 0), _leaderBoardMenu);
			}
		}
	}

    public void clickInGoToMapButton()
    {
        if (_clickInBubble)
            return;

        // Ignored while a scene transition is running; the flag is left unset, so the button can
        // be pressed again.
        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
        {
            return;
        }

        _clickInBubble = true;
        _leaderBoardMenu.gameObject.SetActive(false);
        // Resolves the player's id to a map cell and moves there; on success, the whole rank
        // dialog is hidden.
        _playerSelected.playerId.idToCellThenMove(onSuccessfulMoveTo);
    }

    private void onSuccessfulMoveTo(Point obj)
    {
        _rankDialog.hide();
    }

    public void clickInViewClan()
    {
        if (_clickInBubble)
        {
            return;
        }

        _clickInBubble = true;
        GUIDialogContent ClanDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog);
        // Without the clan dialog nothing opens, but the flag stays set until another row is
        // tapped.
        if (ClanDialog != null)
        {
            ClanDialog.GetComponent<GUIClanDialog>().setClanIdToRequest(_playerSelected.clanId);
            SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ClanDialog);
        }
    }
}
