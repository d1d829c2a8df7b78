/*
 * Alert dialog for the village that lists defence replays still in the Alert state, the crowns
 * lost, and one of three status panels. init runs the show decision right away, or waits for the
 * battle map scene if the game is still starting. When new alerts exist, it computes lives removed
 * and whether the player was teleported. If a league promotion is pending, the promotion dialog
 * goes first and its OK handler reopens this dialog through GUIManager. updateData sets the status
 * panel, rebuilds the list and writes the crown count, and onDisable releases the panel sprite.
 * clickInOk turns every Alert replay into NotSeen, so the next check finds no new attacks.
 */
using GarnoVik.Replay;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIAlertBattleLog : GUIDialogContent
{
	/// <summary>
	/// Instantiated once for each listed replay.
	/// </summary>
	public GUIBattleLogElement _battleLogElemntPrefab;

	private UIList _list;
    private List<IShortReplayLog> _elementShowing;

	private TextMeshProUGUI _crownText;

	private TextMeshProUGUI _topText;
	private TextMeshProUGUI _botText;

	private TextMeshProUGUI _lifesText;
	/// <summary>
	/// Number of Alert replays whose battle percentage reaches the global threshold; computed in
	/// checkIfBeenTeleport.
	/// </summary>
	[SerializeField]private int _lifesRemoved;

	private Image _lifesImage;

    /// <summary>
    /// True when the current town hall lives plus the lives removed exceed the maximum number of
    /// lives.
    /// </summary>
    [SerializeField] private bool _beenTeleported = false;

    /// <summary>
    /// Three panels; setStatus activates exactly one of them.
    /// </summary>
    private GameObject _nothing;
    private GameObject _kickOut;
    private GameObject _lifesLost;

	protected override void init()
	{
		base.init();

        _list = base.transform.Find("ListContainer/Scroll/List").GetComponent<UIList>();

        _crownText = base.transform.Find("Crowns/Text").GetComponent<TextMeshProUGUI>();

		_topText = base.transform.Find("TopText").GetComponent<TextMeshProUGUI>();
		_botText = base.transform.Find("BotText").GetComponent<TextMeshProUGUI>();

		_lifesText = base.transform.Find("LifesLost/LifesText").GetComponent<TextMeshProUGUI>();

        _nothing = base.transform.Find("Nothing").gameObject;
        _kickOut = base.transform.Find("KickOut").gameObject;
        _lifesLost = base.transform.Find("LifesLost").gameObject;

        _lifesImage = base.transform.Find("LifesLost/SmallImage").GetComponent<Image>();

        // The decision reads BattleMap and the town hall, so during startup it waits for the
        // scene-loaded event instead of running now.
        if (SingletonMono<SceneManager>.Instance.isStartingTheGame())
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
        }
        else
        {
            onBattleMapSceneWasLoaded();
        }
    }

	public override void onDisable()
    {
        base.onDisable();

        // Follows setStatus's branch order (teleported first, then no lives lost) and clears the
        // Image's sprite before unloading.
        if (_beenTeleported)
        {
            Image img = _kickOut.transform.GetChild(0).GetComponent<Image>();
            img.sprite = null;
            SpriteCache<GarnoVikSpriteCache>.Instance.unloadSprite("kickedout");
        }
        else if (_lifesRemoved <= 0)
        {
            Image img = _nothing.transform.GetChild(0).GetComponent<Image>();
            img.sprite = null;
            SpriteCache<GarnoVikSpriteCache>.Instance.unloadSprite("items/complements/VillageEntityGUI");
        }
    }

    private void onBattleMapSceneWasLoaded()
    {
        // The handler stays subscribed outside the village and runs again on the next battle map
        // load.
        if (SingletonMono<SceneManager>.Instance.isVillage())
        {
            if(checkIfNewAttacks())
            {
                // The return value is ignored; the call sets _lifesRemoved and _beenTeleported,
                // which setStatus reads later.
                checkIfBeenTeleport();

                if (Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().hasAnyPromoteLeague())
                {
                    GUIPromotionDialog promoteDialog = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialog").GetComponent<GUIPromotionDialog>();
                    // Subscribes before showing the promotion dialog, so pressing OK there reopens
                    // this dialog.
                    promoteDialog.onPressOk += showAfterPromote;
                    SingletonMono<BothGUIManager>.Instance.showOtherGUIByName("PromotionDialog", true);
                    if (_dialog.isVisible())
                        hide();
                }
                else
                {
                    show();
                }
            }
            else
            {
                if (_dialog.isVisible())
                    hide();
            }

            // Unsubscribes after one run in the village; if init called the handler directly
            // without subscribing, removing it does nothing.
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
        }
    }

    public void showAfterPromote()
    {
        GUIPromotionDialog dialog = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialog").GetComponent<GUIPromotionDialog>();

        // One-shot handler: it removes itself so that later OK presses on the promotion dialog
        // don't reopen this one.
        dialog.onPressOk -= showAfterPromote;

        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.AlertBattleLogDialog, null, null);
    }

    /// <summary>
    /// Returns true at the first replay in the Alert state; an empty log returns false.
    /// </summary>
    private bool checkIfNewAttacks()
    {
        IList<IShortReplayLog> logList = null;
        logList = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();

        for (int i = 0; i < logList.Count; i++)
        {
            if (logList[i].getState() == ReplayLog.State.Alert)
            {
                return true;
            }
        }
        return false;
    }

    private bool checkIfBeenTeleport()
    {
        ReplaySys replaySys = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys();
        // Reads the current lives of the first town hall, so at least one town hall must exist.
        int sucessfulAlerts = SingletonMono<BattleMap>.Instance.getAllBuidingsByType<TownHall>(TID.TID_BUILDING_TOWN_HALL)[0].getCurrentLifes();

        float minPercentageForLifesRemoved = BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR", 1).FloatValue;

        _lifesRemoved = 0;

        foreach (IShortReplayLog replay in replaySys.getDefenderReplaysLog())
        {
            if (replay.getState() == ReplayLog.State.Alert &&
                replay.getBattlePercentage() >= minPercentageForLifesRemoved)
            {
                _lifesRemoved++;
            }
        }

        _beenTeleported = false;
        if (_lifesRemoved > 0)
        {
            float maxLifes = BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES", 1).NumberValue;
            // With 3 current lives, 2 removed and a maximum of 4, 5 > 4 and the player counts as
            // teleported; with a maximum of 5 the result is false.
            _beenTeleported = (sucessfulAlerts + _lifesRemoved) > maxLifes;
        }

        return _beenTeleported;
    }

	protected override void updateData()
	{
        // setStatus runs first and uses the flags computed by checkIfBeenTeleport.
        setStatus();

        generateList();

        setCrownValue();
    }

	private void setStatus()
	{
		// Priority: teleported, then lives lost, then the "nothing" panel.
		if (_beenTeleported)
		{
            _nothing.gameObject.SetActive(false);
            _lifesLost.gameObject.SetActive(false);
            _kickOut.gameObject.SetActive(true);

            _topText.color = ColorExtensions.lightRed;
			_topText.text = TextModel.findByNameAndReplaceLbs(TID.TID_ALERT_DIALOG_KICKOUT_TOP_TEXT, new System.Collections.Generic.KeyValuePair<string, string>[] { });

			_botText.gameObject.SetActive(true);
			_botText.text = TextModel.findByNameAndReplaceLbs(TID.TID_ALERT_DIALOG_KICKOUT_BOT_TEXT, new System.Collections.Generic.KeyValuePair<string, string>[] { });
            _botText.color = ColorExtensions.lightRed;

            Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteByName("kickedout", "textures/alert_dialog");
            _kickOut.transform.GetChild(0).GetComponent<Image>().sprite = sprite;
		}
		else if (_lifesRemoved > 0)
		{
            _nothing.gameObject.SetActive(false);
            _lifesLost.gameObject.SetActive(true);
            _kickOut.gameObject.SetActive(false);

            _topText.color = ColorExtensions.lightRed;
			_topText.text = TextModel.findByNameAndReplaceLbs(TID.TID_ALERT_DIALOG_LIFES_LOST_TOP_TEXT, new System.Collections.Generic.KeyValuePair<string, string>[] { });

			_botText.gameObject.SetActive(true);
			_botText.text = TextModel.findByNameAndReplaceLbs(TID.TID_ALERT_DIALOG_LIFES_LOST_BOT_TEXT, new System.Collections.Generic.KeyValuePair<string, string>[] { });
            _botText.color = ColorExtensions.lightRed;

			// Shows current lives over maximum lives, for example "2/4".
			_lifesText.text = SingletonMono<BattleMap>.Instance.getAllBuidingsByType<TownHall>(TID.TID_BUILDING_TOWN_HALL)[0].getCurrentLifes() + "/"
                + BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES", 1).NumberValue;

			// Shows the half-destroyed town hall image for the main base's current level.
			_lifesImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getBuildingSprite(BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_TOWN_HALL, Singleton<BuildingManager>.Instance.getMainBaseLevel()).HalfDestroyedImg);
        }
		else
		{
            _nothing.gameObject.SetActive(true);
            _lifesLost.gameObject.SetActive(false);
            _kickOut.gameObject.SetActive(false);

            Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteByName("village_attacked_unit", "textures/alert_dialog");
            _nothing.transform.GetChild(0).GetComponent<Image>().sprite = sprite;

            _topText.color = ColorExtensions.darkYellow;
            _topText.text = TextModel.findByNameAndReplaceLbs(TID.TID_ALERT_BATTLE_LOG_MORE_DETAILS, new System.Collections.Generic.KeyValuePair<string, string>[] { });

			_botText.gameObject.SetActive(false);
		}

	}

	private void generateList()
	{
        // Recreated on every update; elements already under _list are cleared first.
        _list.transform.DestroyAllChildren(true);
        _elementShowing = new List<IShortReplayLog>();
        IList<IShortReplayLog> logList = null;
        logList = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();

        for (int i = 0; i < logList.Count; i++)
        {
            // Applies the same Alert filter as checkIfNewAttacks.
            if (logList[i].getState() == ReplayLog.State.Alert)
            {
                generateElement(this._list.transform, logList[i]);
                _elementShowing.Add(logList[i]);
            }
        }

        // Layout and resize run once, after all rows exist.
        _list.Reposition(false);
        _list.resize(0, 0);
	}

	private void generateElement(Transform parent, IShortReplayLog log)
	{
		// A new instance is created for each row; every rebuild clears the previous rows first.
		GUIBattleLogElement element = Instantiate(_battleLogElemntPrefab);
        element.init(null);
        element.updateData(log);

		element.transform.SetParent(parent);
		element.transform.localScale = Vector3.one;
		// Rows are display-only, so their buttons are disabled.
		element.GetComponent<UIButton>().interactable = false;
	}

    public void setCrownValue()
    {
        int crownsCounter = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getCrownsLostInDefenderBattles();

        _crownText.text = "" + crownsCounter;
        // The colour is set through Unity's implicit Vector4-to-Color conversion, with RGBA
        // components from 0 to 1.
        _crownText.color = new Vector4(1f, 0.6117647f, 0.6117647f, 1f);
    }

	public void clickInOk()
	{
		// Moving every Alert replay to NotSeen makes checkIfNewAttacks return false until a new
		// alert arrives.
		Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().setAllReplaysState(ReplayLog.State.Alert, ReplayLog.State.NotSeen);
		hide();
	}
}
