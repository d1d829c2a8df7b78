/*
 * Drives the top-clans tab of the rank dialog: a header with the player's clan rank, its payout
 * and a countdown, the previous week's top three clans, and a scrolling list of ranked clans. A
 * LeaderBoard with capacity 100 is created once the battle map is available. updateData shows a
 * loading state and sends the clan request. After a short timer it either fills the tab at once or
 * waits for OnClanReqArrived. leaderboardUpdated then loads the results and fills the header and
 * the list, where slot i maps to leaderboard entry i. A small menu over a tapped row offers View
 * Clan, and scrolling or opening a clan fades it out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GarnoVik.LeaderBoard;
using Cocos2D;
using GarnoVik.Loading;

public class GUIRankTabTopClans : MonoBehaviour
{
    private TextMeshProUGUI _rankText;
    private TextMeshProUGUI _unRankText;
    private GameObject _rankImage;
    private TextMeshProUGUI _rankTime;

    private TextMeshProUGUI _topClan01Name;
    private TextMeshProUGUI _topClan02Name;
    private TextMeshProUGUI _topClan03Name;
    private TextMeshProUGUI _topClan01Rank;
    private TextMeshProUGUI _topClan02Rank;
    private TextMeshProUGUI _topClan03Rank;

    private List<GUIRankClanInfo> _allRankInfo;

    private CanvasGroup _leaderBoardMenu;
    private LBEntry _clanSelected;

    private Transform _list;
    private UIInfiniteScroll _scroll;

    private LeaderBoard _leaderBoard;
    private LBEntry[] _listClans;

    private const int LEADER_BOARD_CAPACITY = 100;

    private GameObject _data;
    private LoadingImg _noData;
    private GameObject _botData;
    /// <summary>
    /// Fade duration for the row menu; it is also passed as the last argument of the timer created
    /// in updateData.
    /// </summary>
    private float _leaderBoardMenuAnimationTime = 0.2f;
    private float _delay = 0.2f;

    public void init(GUIRankDialog parent)
    {
        _rankText = transform.Find("Top/Data/MyClanRank/RankText").GetComponent<TextMeshProUGUI>();
        _unRankText = transform.Find("Top/Data/MyClanRank/UnRankText").GetComponent<TextMeshProUGUI>();
        _rankImage = transform.Find("Top/Data/MyClanRank/RankText/RewardImage").gameObject;
        _rankTime = transform.Find("Top/Data/MyClanRank/NextHonorTimeText").GetComponent<TextMeshProUGUI>();
        _topClan01Name = transform.Find("Top/Data/LastWeek/Clan01NameText").GetComponent<TextMeshProUGUI>();
        _topClan02Name = transform.Find("Top/Data/LastWeek/Clan02NameText").GetComponent<TextMeshProUGUI>();
        _topClan03Name = transform.Find("Top/Data/LastWeek/Clan03NameText").GetComponent<TextMeshProUGUI>();
        _topClan01Rank = transform.Find("Top/Data/LastWeek/Clan01RankText").GetComponent<TextMeshProUGUI>();
        _topClan02Rank = transform.Find("Top/Data/LastWeek/Clan02RankText").GetComponent<TextMeshProUGUI>();
        _topClan03Rank = transform.Find("Top/Data/LastWeek/Clan03RankText").GetComponent<TextMeshProUGUI>();

        _list = transform.Find("Bot/Scroll/Content");
        _data = transform.Find("Top/Data").gameObject;
        _noData = transform.Find("Top/NoData").GetComponent<LoadingImg>();
        _botData = transform.Find("Bot").gameObject;
        _scroll = transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();

        // While the game is starting, the leaderboard is created only after the battle map scene
        // loads.
        if (StartGameFlow.Instance.isStartingTheGame())
        {
            SceneManager.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;
        } else
        {
            battleMapLoaded();
        }

        _leaderBoardMenu = transform.Find("Bot/LeaderBoardMenu").GetComponent<CanvasGroup>();
    }

    private void battleMapLoaded()
    {
        // Removes its own handler, so a deferred call happens once.
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;

        // The old leaderboard is disposed before it is replaced, so only one instance stays live.
        if (_leaderBoard != null)
        {
            _leaderBoard.dispose();
        }

        _leaderBoard = new LeaderBoard(LEADER_BOARD_CAPACITY);

        generateRankInfo();
    }

    public void generateRankInfo()
    {
        // The list is rebuilt on each call; every child under the scroll content becomes one slot,
        // in child order.
        _allRankInfo = new List<GUIRankClanInfo>();
        GUIRankClanInfo aux;

        foreach (Transform t in _list.transform)
        {
            aux = t.GetComponent<GUIRankClanInfo>();
            aux.init();
            _allRankInfo.Add(aux);
        }
    }

    public void updateData()
    {
        if(_leaderBoardMenu.gameObject.activeSelf)
        {
            _leaderBoardMenu.gameObject.SetActive(false);
        }

        // Shows the loading state until leaderboardUpdated swaps it back.
        _data.SetActive(false);
        _noData.gameObject.SetActive(true);
        _noData.show();
        _botData.SetActive(false);

        // If the deferred creation has not run yet, it runs here, which also builds the slot list.
        if(_leaderBoard == null)
        {
            battleMapLoaded();
        }

        _leaderBoard.reqClanLeaderBoard();
        // After _delay seconds finishFadeIn checks whether the response has come in.
        GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delay,
                                                                            new InvokeTimeFinish(finishFadeIn), _leaderBoardMenuAnimationTime);
    }

    private void finishFadeIn()
    {
        if (_leaderBoard.doesReqArrived())
        {
            leaderboardUpdated();
        }
        else
        {
            // Removing before adding keeps a single subscription when updateData is called again
            // before a response.
            _leaderBoard.OnClanReqArrived -= leaderboardUpdated;
            _leaderBoard.OnClanReqArrived += leaderboardUpdated;
        }
    }

    private void leaderboardUpdated()
    {
        // Results are loaded synchronously before any getter below reads them.
        _leaderBoard.loadClanLeaderBoardSync();
        _data.SetActive(true);
        _noData.hide();
        _noData.gameObject.SetActive(false);
        _botData.SetActive(true);

        updateTopInfo();
        updateRankInfo();
    }

    private void updateRankInfo()
    {
        _listClans = _leaderBoard.getClans();

        // Slot i shows entry i; slots whose entry has no clanId are hidden rather than cleared.
        for (int i = 0; i < _allRankInfo.Count; i++)
        {
            if (!string.IsNullOrEmpty(_listClans[i].clanId))
            {
                if (!_allRankInfo[i].gameObject.activeSelf)
                {
                    _allRankInfo[i].gameObject.SetActive(true);
                }

                updateRankInfo(_allRankInfo[i].gameObject, i);
            }
            else if (_allRankInfo[i].gameObject.activeSelf)
            {
                _allRankInfo[i].gameObject.SetActive(false);
            }
        }

        // Scans from the end for the last filled entry; the extra decrement after the match is
        // undone by +2. Example: 100 entries, last filled at index 4, loop ends at 3, 5 elements.
        // With no filled entry it ends at -1, giving 1.
        int clanSize = _listClans.Length - 1;
        bool stop = false;
        while (!stop && clanSize >= 0)
        {
            if (!string.IsNullOrEmpty(_listClans[clanSize].clanId))
            {
                stop = true;
            }
            clanSize--;
        }

        _scroll.SetNumElements(clanSize + 2);
        _scroll.moveTop();
    }

    /// <param name="rankInfo"></param>
    /// <param name="posData"></param>
    public void updateRankInfo(GameObject rankInfo, int posData)
    {
        // Ignores positions past the array and empty entries, leaving the element unchanged.
        if(_listClans.Length > posData && !string.IsNullOrEmpty(_listClans[posData].clanId))
        {
            // Displayed rank is 1-based: position 0 shows rank 1.
            rankInfo.GetComponent<GUIRankClanInfo>().updateData(this, _listClans[posData], posData + 1);
        }
    }

    private void updateTopInfo()
    {
        // The rank is shifted to 1-based, so rank 0 gives 1 and rank -1 gives 0, which takes the
        // unranked branch.
        int pos = _leaderBoard.getClanRank() + 1;

        // The payout dialog receives the position even when it is 0.
        GUIDialogContent content = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanHonorPayoutDialog);
        if (content != null)
        {
            content.GetComponent<GUIClanHonorPayoutDialog>().setLastLeague(pos);
        }

        if (pos > 0)
        {
            // The payout tier for the position fills the <current> and <level> placeholders of the
            // reward text.
            HonorPayoutModel payoutModel = HonorPayoutModel.getHonorPayout(pos);

            KeyValuePair<string, string> posKVP = new KeyValuePair<string, string>("<current>", pos.ToString());
            KeyValuePair<string, string> keyChests = new KeyValuePair<string, string>("<level>", payoutModel.ClanHonorPayout.ToString());
            _rankText.gameObject.SetActive(true);
            _rankText.text = TextModel.findByNameAndReplaceLbs(TID.TID_RANK_CLAN_RANK_REWARD, posKVP, keyChests);

            _unRankText.gameObject.SetActive(false);
            _rankImage.gameObject.SetActive(true);
        } else
        {
            _unRankText.gameObject.SetActive(true);
            _rankText.gameObject.SetActive(false);
            _rankImage.gameObject.SetActive(false);
        }

        // Refreshes the countdown now and then every second until hide cancels it.
        base.InvokeRepeating("updateTime", 0f, 1f);

        // A local array of the previous top three, read at indexes 0 to 2; the _listClans field is
        // not changed.
        LBEntry[] _listClans = _leaderBoard.getLastTopThreeClans();
        _topClan01Name.text = "1) " + _listClans[0].clanName;
        _topClan02Name.text = "2) " + _listClans[1].clanName;
        _topClan03Name.text = "3) " + _listClans[2].clanName;
        _topClan01Rank.text = _listClans[0].crows.ToString();
        _topClan02Rank.text = _listClans[1].crows.ToString();
        _topClan03Rank.text = _listClans[2].crows.ToString();
    }

    private void updateTime()
    {
        // Seconds left until the next honor payout, formatted for the header.
        _rankTime.text = TimeUtils.getTimeString(SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_leaderBoard.getNextHonorPayoutCt()), false, 3);
    }

    public void hide()
    {
        base.CancelInvoke("updateTime");
    }

    public void onDisable()
    {
        _data.SetActive(false);
        _noData.gameObject.SetActive(true);
        _botData.SetActive(false);
        // A normalized position of 1 puts the list back at the top.
        _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

        _leaderBoardMenu.gameObject.SetActive(false);
    }

    public void clickInHonorPayout()
    {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ClanHonorPayoutDialog, null, null);
    }

    /// <param name="playerData"></param>
    /// <param name="position"></param>
    public void clickInRankObject(LBEntry playerData, Vector3 position)
    {
        int unlockClansLevel = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL", 1).NumberValue;

        // Below the clan unlock level the menu is not opened; only its View Clan button is hidden.
        if(DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel() >= unlockClansLevel)
        {
            // Entries with no clanId never open the menu.
            if(string.IsNullOrEmpty(playerData.clanId))
            {
                _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(false);
            } else
            {
                _leaderBoardMenu.transform.position = position;
                _leaderBoardMenu.gameObject.SetActive(true);
                CCActionManager.Instance.AddAction(new CCActionFadeInCanvasGroup(_leaderBoardMenuAnimationTime, 0, 1), _leaderBoardMenu);
                _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(true);
            }
        } else
        {
            _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(false);
        }

        // Stored in every case, so clickInViewClan uses the last tapped entry.
        _clanSelected = playerData;
    }

    public void onScrollMove(Vector2 scroll)
    {
        // Velocities within ±0.1 count as still and leave the menu alone.
        if (_scroll.velocity.y < -0.1f || _scroll.velocity.y > 0.1f)
        {
            // Fades only a visible menu with no running action, so fades don't stack.
            if(_leaderBoardMenu.alpha > 0 && CCActionManager.Instance.NumberOfRunningActionsInTarget(_leaderBoardMenu) <= 0)
            {
                CCActionManager.Instance.AddAction(new CCActionFadeOutCanvasGroup(_leaderBoardMenuAnimationTime, 1, 0), _leaderBoardMenu);
            }
        }
    }

    public void clickInViewClan()
    {
        // The clan id is set on the dialog before it opens; if the dialog content is missing,
        // nothing happens.
        GUIDialogContent content = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog);
        if (content != null)
        {
            content.GetComponent<GUIClanDialog>().setClanIdToRequest(_clanSelected.clanId);
            SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ClanDialog, null, null);

            if (_leaderBoardMenu.alpha > 0 && CCActionManager.Instance.NumberOfRunningActionsInTarget(_leaderBoardMenu) <= 0)
            {
                CCActionManager.Instance.AddAction(new CCActionFadeOutCanvasGroup(_leaderBoardMenuAnimationTime, 1, 0), _leaderBoardMenu);
            }
        }
    }

    private void OnDestroy()
    {
        // Releases the leaderboard when the tab is destroyed.
        _leaderBoard.dispose();
    }
}
