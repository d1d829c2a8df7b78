/*
 * Lets the main player pick troops from their own army and send them as support to another
 * player's map cell. Call setPlayerNameAndIdToRequest first. updateData then builds one icon per
 * owned unit prototype and sends two server requests, one for the target's cell and one for its
 * support capacity. The shared counter _requestWaiting makes the icons clickable only after both
 * answers succeed. Clicks go through addUnit and removeUnit, which keep _unitData, the selected
 * icons and the capacity counter in step and recompute travel time and gem price. Sending repeats
 * both requests to recheck cell and free space, hands the units to the support system, and hide
 * destroys every icon.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using Warlanders.Networking;

public class GUIDonateTroopDialog : GUIDialogContent
{
  /// <summary>
  /// Prefab cloned once per owned unit prototype into the top list.
  /// </summary>
  public GUIDonateDialogElemnt _prefabUnitAvailable;
  public GUIDonateDialogElemntSelected _prefabUnitDonated;
  private UIList _unitAvailableContainer;
  private UIList _unitDonatedContainer;
  /// <summary>
  /// Selection state per unit type; the same UnitCounter instance is passed to both the available
  /// icon and the selected icon of that type.
  /// </summary>
  private Dictionary<TID, GUIDonateTroopDialog.UnitCounter> _unitData;
  private Dictionary<TID, GUIDonateDialogElemnt> _unitAvailableObjects;
  private Dictionary<TID, GUIDonateDialogElemntSelected> _unitSelectedObjects;
  /// <summary>
  /// Built by calculateUnitsToSend when a send starts, checked against the target's free space and
  /// then handed to the support system.
  /// </summary>
  private UnitProfiles _unitsToSend;
  private TextMeshProUGUI _noArmyText;
  private LoadingImg _noData;
  private GameObject _blackBg;
  private TextMeshProUGUI _noHousingText;
  private TextMeshProUGUI _donationAdviceText;
  private GameObject _donationDataObj;
  private GameObject _donationCounterObj;
  private TextMeshProUGUI _currentSelected;
  private TextMeshProUGUI _supportFull;
  private TextMeshProUGUI _timeText;
  private TextMeshProUGUI _gemsPrice;
  private TextMeshProUGUI _positionText;
  /// <summary>
  /// Housing space already occupied at the target, from the "occupied" field of the support details
  /// answer.
  /// </summary>
  private ObscuredInt _initialValueToDonate;
  /// <summary>
  /// Housing space of the units picked in this dialog, growing by each unit's HousingSpace per
  /// click.
  /// </summary>
  private ObscuredInt _currentToDonate;
  /// <summary>
  /// Target's total support capacity, from the "total" field.
  /// </summary>
  private ObscuredInt _maxToDonate;
  private Image _sendButton;
  /// <summary>
  /// Keeps the send button from being recolored white on every update while the selection stays
  /// non-empty.
  /// </summary>
  private bool _alreadySet;
  private string _playerName;
  private string _playerIdRequesting;
  /// <summary>
  /// Count of outstanding server answers; each successful handler decrements it and the one that
  /// reaches zero continues the flow.
  /// </summary>
  private int _requestWaiting;
  /// <summary>
  /// Target cell from the IdToCell answer, used for travel time and compared again before sending.
  /// </summary>
  private Point _playerCell;
  private ObscuredInt _playerCurrentSupport;
  private ObscuredInt _playerMaxSupport;
  /// <summary>
  /// Set by cancelRequest so the other pending answer of the same send attempt stops without a
  /// second message.
  /// </summary>
  private bool _cancelSend;
  /// <summary>
  /// True when the send is paid with gems; passed to the support system and zeroes the travel time
  /// reported in chat.
  /// </summary>
  private bool _sendNow;
  /// <summary>
  /// Last travel time and gem cost computed by updateTime, reused by the confirmation dialog and
  /// the chat message.
  /// </summary>
  private ObscuredFloat _sentTime;
  private ObscuredInt _sentGems;

  protected override void init()
  {
    base.init();
    // These paths must match the dialog's child hierarchy, since every lookup is dereferenced at
    // once.
    _noArmyText = transform.Find("Top/NoArmyText").GetComponent<TextMeshProUGUI>();
    _unitAvailableContainer = transform.Find("Top/Scroll/UIList").GetComponent<UIList>();
    _unitDonatedContainer = transform.Find("Bot/Scroll/UIList").GetComponent<UIList>();
    _noHousingText = transform.Find("Bot/NoHousing").GetComponent<TextMeshProUGUI>();
    _donationAdviceText = transform.Find("Bot/DonationAdviceText").GetComponent<TextMeshProUGUI>();
    _noData = transform.Find("Bot/NoData").GetComponent<LoadingImg>();
    _blackBg = transform.Find("Bot/BlackBg").gameObject;
    _blackBg.SetActive(false);
    _donationDataObj = transform.Find("Bot/DonationData").gameObject;
    _donationCounterObj = transform.Find("Bot/DonationCounter").gameObject;
    _currentSelected = transform.Find("Bot/DonationCounter/DonationCounter").GetComponent<TextMeshProUGUI>();
    _supportFull = transform.Find("Bot/DonationCounter/DonationCounterFull").GetComponent<TextMeshProUGUI>();
    _timeText = transform.Find("Bot/DonationData/SendButton/TimeText").GetComponent<TextMeshProUGUI>();
    _gemsPrice = transform.Find("Bot/DonationData/SendNowButton/PriceText").GetComponent<TextMeshProUGUI>();
    _sendButton = transform.Find("Bot/DonationData/SendButton").GetComponent<Image>();
    _unitAvailableObjects = new Dictionary<TID, GUIDonateDialogElemnt>();
    _unitData = new Dictionary<TID, GUIDonateTroopDialog.UnitCounter>();
    _unitSelectedObjects = new Dictionary<TID, GUIDonateDialogElemntSelected>();
  }

  protected override void updateData()
  {
    // Without a target id nothing is built or requested, so the dialog stays empty.
    if (string.IsNullOrEmpty(_playerIdRequesting))
    {
      Debug.LogError((object) "need set player ID before open");
    }
    else
    {
      // Uses Dictionary.Add, so the icons from a previous opening must already be cleared by hide,
      // or a repeated unit type throws.
      generateAvailableUnitList();
      _noHousingText.gameObject.SetActive(false);
      _donationCounterObj.SetActive(false);
      _donationDataObj.SetActive(false);
      _donationAdviceText.gameObject.SetActive(false);
      _noData.show(0f);
      // Both answers must arrive before finishAnswer runs, whichever comes first.
      _requestWaiting = 2;
      Client.sendCmd(CMD.IdToCell, onAnswerPlayerPos, _playerIdRequesting);
      Client.sendCmd(CMD.RequestSupportDetails, onAnswerSupportDetails, _playerIdRequesting);
      // An empty army shows the no-army text; otherwise the advice text is shown.
      _noArmyText.gameObject.SetActive(_unitAvailableContainer.transform.childCount <= 0);
      _donationAdviceText.gameObject.SetActive(_unitAvailableContainer.transform.childCount > 0);
    }
  }

  private void onAnswerSupportDetails(ClientAction cl)
  {
    // A failed answer leaves the counter unchanged, so finishAnswer never runs and the loading
    // image stays visible.
    if (!cl.success())
    {
      return;
    }
    _initialValueToDonate = cl.getResponse()["occupied"].AsInt;
    // Opening the dialog always starts with nothing selected.
    _currentToDonate = 0;
    _maxToDonate = cl.getResponse()["total"].AsInt;
    updateCurrentDonation();
    _requestWaiting--;
    if (_requestWaiting > 0)
    {
      return;
    }
    finishAnswer();
  }

  private void onAnswerPlayerPos(ClientAction cl)
  {
    if (!cl.success())
    {
      return;
    }
    BigMapExtensions.getCellFromRequest(ref _playerCell, cl);
    // A coordinate of -1 means no valid cell was returned; the counter is not decremented, so the
    // dialog never becomes usable.
    if (_playerCell.x == -1 || _playerCell.y == -1)
    {
      Debug.LogError((object) "invalid pos");
    }
    else
    {
      _requestWaiting--;
      if (_requestWaiting > 0)
      {
        return;
      }
      finishAnswer();
    }
  }

  private void finishAnswer()
  {
    _donationDataObj.SetActive(false);
    _noData.hide();
    _blackBg.SetActive(false);
    // A total capacity of zero means the target has no room for support, so the counter and advice
    // give way to the no-housing text.
    if ((int) _maxToDonate > 0)
    {
      _noHousingText.gameObject.SetActive(false);
      _donationCounterObj.SetActive(true);
      _donationAdviceText.gameObject.SetActive(true);
    }
    else
    {
      _noHousingText.gameObject.SetActive(true);
      _donationCounterObj.SetActive(false);
      _donationAdviceText.gameObject.SetActive(false);
    }
    // Icons were disabled during generation and become interactive only now.
    foreach (KeyValuePair<TID, GUIDonateDialogElemnt> availableObject in _unitAvailableObjects)
    {
      availableObject.Value.GetComponent<GUIHoldElement>().enabled = true;
    }
  }

  public void generateAvailableUnitList()
  {
    List<UnitProfiles.UnitP> unitPrototypes = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().getUnitProfiles().getUnitPrototypes();
    _unitData = new Dictionary<TID, GUIDonateTroopDialog.UnitCounter>();
    for (int index = 0; index < unitPrototypes.Count; ++index)
    {
      // Each counter starts with zero selected; maxNumber is the number of copies the player owns.
      GUIDonateTroopDialog.UnitCounter unitCounter = new GUIDonateTroopDialog.UnitCounter(unitPrototypes[index].tid, 0, unitPrototypes[index].level, (int) unitPrototypes[index].count);
      GUIDonateDialogElemnt unitIcon = generateAvailableUnitIcon(unitCounter);
      unitIcon.init(this, unitCounter);
      _unitAvailableObjects.Add(unitPrototypes[index].tid, unitIcon);
      _unitData.Add(unitPrototypes[index].tid, unitCounter);
      // Disabled until both server answers are in, so nothing can be picked before capacity is
      // known.
      unitIcon.GetComponent<GUIHoldElement>().enabled = false;
    }
    _unitAvailableContainer.Reposition(false);
    _unitAvailableContainer.resize(0.0f, 0.0f);
    // Scrolling is turned off when the content is narrower than its viewport and on otherwise.
    if (_unitAvailableContainer.GetComponent<RectTransform>().sizeDelta.x < _unitAvailableContainer.transform.parent.GetComponent<RectTransform>().sizeDelta.x)
    {
      _unitAvailableContainer.transform.parent.GetComponent<ScrollRect>().enabled = false;
    }
    else
    {
      _unitAvailableContainer.transform.parent.GetComponent<ScrollRect>().enabled = true;
    }
    changePivotDelayed();
  }

  /// <summary>
  /// Moves each icon's pivot to its centre and shifts it by half its width right and half its
  /// height down, so its visual place is kept if it had a top-left pivot. For example, a 100x80
  /// icon at (10,-20) ends at (60,-60).
  /// </summary>
  private void changePivotDelayed()
  {
    foreach (Transform transform in _unitAvailableContainer.transform)
    {
            RectTransform component = transform.GetComponent<RectTransform>();
            component.pivot = Vector2.one * 0.5f;
            component.anchoredPosition = new Vector2(component.anchoredPosition.x + component.sizeDelta.x * 0.5f, component.anchoredPosition.y - component.sizeDelta.y * 0.5f);
    }
  }

  public GUIDonateDialogElemnt generateAvailableUnitIcon(GUIDonateTroopDialog.UnitCounter unitCounter)
  {
    GUIDonateDialogElemnt donateDialogElemnt = Object.Instantiate<GUIDonateDialogElemnt>(_prefabUnitAvailable);
    donateDialogElemnt.transform.SetParent(_unitAvailableContainer.transform);
    donateDialogElemnt.transform.localScale = Vector3.one;
    return donateDialogElemnt;
  }

  public GUIDonateDialogElemntSelected generateSelectedUnitIcon(GUIDonateTroopDialog.UnitCounter unitCounter)
  {
    GUIDonateDialogElemntSelected donateDialogElemntSelected = Object.Instantiate<GUIDonateDialogElemntSelected>(_prefabUnitDonated);
    donateDialogElemntSelected.transform.SetParent(_unitDonatedContainer.transform);
    donateDialogElemntSelected.transform.localScale = Vector3.one;
    // Relayout and the scroll check run after every insertion so the bottom list width stays
    // current.
    _unitDonatedContainer.Reposition(true);
    _unitDonatedContainer.resize(0.0f, 0.0f);
    if (_unitDonatedContainer.GetComponent<RectTransform>().sizeDelta.x < _unitDonatedContainer.transform.parent.GetComponent<RectTransform>().sizeDelta.x)
    {
      _unitDonatedContainer.transform.parent.GetComponent<ScrollRect>().enabled = false;
    }
    else
    {
      _unitDonatedContainer.transform.parent.GetComponent<ScrollRect>().enabled = true;
    }
    return donateDialogElemntSelected;
  }

  private void checkIfShowButtons()
  {
    // Nothing selected shows the advice text; any selection shows the send panel instead. The
    // activeSelf checks avoid redundant SetActive calls.
    if ((int) _currentToDonate <= 0)
    {
      if (_donationDataObj.activeSelf)
      {
        _donationDataObj.SetActive(false);
      }
      if (_donationAdviceText.gameObject.activeSelf)
      {
        return;
      }
      _donationAdviceText.gameObject.SetActive(true);
    }
    else
    {
      if (!_donationDataObj.activeSelf)
      {
        _donationDataObj.SetActive(true);
      }
      if (!_donationAdviceText.gameObject.activeSelf)
      {
        return;
      }
      _donationAdviceText.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// The donation total grows by the housing space passed in, while the unit count grows by one.
  /// Adding a unit with housing 5 twice gives a total of 10 and a count of 2. Limits are checked by
  /// clickInUnit, not here.
  /// </summary>
  public void addUnit(TID tid, int number, int level)
  {
    _currentToDonate += number;
    _unitData[tid].number = _unitData[tid].number + 1;
    if (_unitSelectedObjects.ContainsKey(tid))
    {
      _unitSelectedObjects[tid].updateNumberUnit(_unitData[tid].number);
    }
    else
    {
      // The first copy of a type creates its selected icon, bound to the shared counter.
      GUIDonateTroopDialog.UnitCounter unitCounter = _unitData[tid];
      GUIDonateDialogElemntSelected elemntSelected = generateSelectedUnitIcon(unitCounter);
      elemntSelected.init(this, unitCounter);
      _unitSelectedObjects.Add(tid, elemntSelected);
    }
    // The available icon shows the copies still unselected, maxNumber minus number.
    _unitAvailableObjects[tid].updateNumberUnits(_unitData[tid].maxNumber - (int) _unitData[tid].number);
    updateCurrentDonation();
  }

  public void removeUnit(TID tid, int number, int level)
  {
    // Mirrors addUnit: the total drops by the housing space and the count by one, with no lower
    // bound checked here.
    _currentToDonate -= number;
    _unitData[tid].number = _unitData[tid].number - 1;
    if (_unitSelectedObjects.ContainsKey(tid))
    {
      if ((int) _unitData[tid].number <= 0)
      {
        // Detached before Destroy because Unity destroys objects only at the end of the frame, and
        // the following Reposition would still see the icon.
        _unitSelectedObjects[tid].transform.SetParent((Transform) null);
        Object.Destroy(_unitSelectedObjects[tid].gameObject);
        _unitSelectedObjects.Remove(tid);
        _unitDonatedContainer.Reposition(true);
        _unitDonatedContainer.resize(0.0f, 0.0f);
        if (_unitDonatedContainer.GetComponent<RectTransform>().sizeDelta.x < _unitDonatedContainer.transform.parent.GetComponent<RectTransform>().sizeDelta.x)
        {
          _unitDonatedContainer.transform.parent.GetComponent<ScrollRect>().enabled = false;
        }
        else
        {
          _unitDonatedContainer.transform.parent.GetComponent<ScrollRect>().enabled = true;
        }
      }
      else
      {
        _unitSelectedObjects[tid].updateNumberUnit(_unitData[tid].number);
      }
    }
    _unitAvailableObjects[tid].updateNumberUnits(_unitData[tid].maxNumber - (int) _unitData[tid].number);
    updateCurrentDonation();
  }

  public void updateCurrentDonation()
  {
    // Shows occupied plus selected over total; with 12 occupied, 5 selected and a total of 20 it
    // reads "17/20", and the full marker appears once the sum reaches the total.
    _currentSelected.text = ((int) _initialValueToDonate + (int) _currentToDonate) + "/" + _maxToDonate;
    if ((int) _initialValueToDonate + (int) _currentToDonate >= (int) _maxToDonate)
    {
      _supportFull.gameObject.SetActive(true);
      _supportFull.color = Color.red;
    }
    else
    {
      _supportFull.gameObject.SetActive(false);
    }
    if ((int) _currentToDonate <= 0)
    {
      // The send button is greyed while nothing is selected.
      _sendButton.GetComponent<Image>().color = Color.gray;
      _alreadySet = false;
    }
    else if (!_alreadySet)
    {
      _sendButton.GetComponent<Image>().color = Color.white;
      _alreadySet = true;
    }
    updateTime();
    checkIfShowButtons();
  }

  public void updateTime()
  {
    float num = 0.0f;
    // With nothing selected the time and gem price are computed from a duration of 0.
    if ((int) _currentToDonate > 0)
    {
      Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
      Point mapCell = mainPlayer.getPlayerInfo().getMapCell();
      int level = (int) mainPlayer.getReserachInfo().getLevel(TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT);
      // Duration from the main player's own cell to the target cell, depending on their research
      // level for support marches and on the selected housing space.
      num = BigMapExtensions.getDuration(TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT, level, mapCell, _playerCell, (int) _currentToDonate);
    }
    _sentTime = (ObscuredFloat) num;
    _timeText.text = TimeUtils.getTimeString((double) num, false, 2);
    _sentGems = GlobalsModel.getGemsPerMarchFinisNow(TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT, num, (int) _currentToDonate);
    _gemsPrice.text = _sentGems.ToString();
  }

  public void clickInUnit(UnitModel info)
  {
    // The donate flag is read from the level-1 model entry of the unit type.
    if (!BaseModel<UnitModel>.getByTID((object) info.TID, 1).CanDonate)
    {
      string str = TextModel.findByNameAndReplaceLbs(TID.TID_CANNOT_DONATE_THIS_UNITS);
      SingletonMono<BothGUIManager>.Instance.showMessage(str, Color.red);
    }
    else if ((int) _unitData[info.TID].number < (int) _unitData[info.TID].maxNumber)
    {
      // Rejects units that would overflow capacity; with 12 occupied, 5 selected, a total of 20
      // and housing 4, the sum is 21 and the unit is refused.
      if ((int) _currentToDonate + (int) _initialValueToDonate + info.HousingSpace <= (int) _maxToDonate)
      {
        addUnit(info.TID, info.HousingSpace, info.Level);
      }
      else
      {
        string str = TextModel.findByNameAndReplaceLbs(TID.TID_CANNOT_DONATE_MORE_UNITS);
        SingletonMono<BothGUIManager>.Instance.showMessage(str, Color.red);
      }
    }
  }

  public void clickInRemoveUnit(UnitModel info)
  {
    removeUnit(info.TID, info.HousingSpace, info.Level);
  }

  public void clickInSendNow()
  {
    // The shown amount comes from getGems, so the price is _sentGems at the moment of
    // confirmation.
    GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
    info.oneButton = true;
    info.headerText = TID.TID_CONFIRMATION_SEND_DONATION_NOW_HEADER;
    info.mainText = TID.TID_CONFIRMATION_SEND_DONATION_NOW;
    info.acceptMethod = new GUIConfirmationDialog.AcceptButton(onSpendGemSendNow);
    info.buttonAmountMethod = new GUIConfirmationDialog.UpdateButtonAmount(getGems);
    SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
  }

  private int getGems()
  {
    return (int) _sentGems;
  }

  private void onSpendGemSendNow()
  {
    _sendNow = true;
    beginSendUnit();
  }

  public void clickInSend()
  {
    _sendNow = false;
    beginSendUnit();
  }

  private void beginSendUnit()
  {
    if ((int) _currentToDonate <= 0)
    {
      return;
    }
    // Only one support march of the main player may be moving at a time.
    if (!checkIfCanDoMovement())
    {
      SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_ALREADY_HAS_ANOTHER_SUPPORT_MOVEMENT, Color.red);
    }
    else
    {
      // A failed gem payment closes the dialog instead of sending.
      if (_sendNow && !SingletonMono<GUIManager>.Instance.spendGems((int) _sentGems, null))
      {
        if (_dialog.getBackButton().isActiveAndEnabled)
        {
          _dialog.clickInBack();
        }
        else
        {
          hide();
        }
      }
      else
      {
        // The selection is frozen into _unitsToSend, then cell and capacity are requested again,
        // with the black overlay blocking input until the answers arrive.
        calculateUnitsToSend();
        _requestWaiting = 2;
        _noData.show(0.0f);
        _blackBg.SetActive(true);
        _cancelSend = false;
        Client.sendCmd(CMD.IdToCell, onAnswerPlayerPosToSend, _playerIdRequesting);
        Client.sendCmd(CMD.RequestSupportDetails, onAnswerSupportDetailsToSend, _playerIdRequesting);
      }
    }
  }

  private bool checkIfCanDoMovement()
  {
    // Scans the map's movable items for a moving support march owned by the main player.
    IList<MovableItem> movableItems = SingletonMono<BigMap>.Instance.getMovableItems();
    for (int index = movableItems.Count - 1; index >= 0; --index)
    {
      if (movableItems[index].getMoveInfo().isMainPlayer() && movableItems[index].getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT && movableItems[index].getMoveInfo().isMoving())
      {
        return false;
      }
    }
    return true;
  }

  private void onAnswerPlayerPosToSend(ClientAction cl)
  {
    // The other answer already cancelled this attempt, so only the overlay is cleared, with no
    // message.
    if (_cancelSend)
    {
      cancelRequest(true, false);
    }
    else
    {
      if (!cl.success())
      {
        // A failed position answer is reported with the different-cells message.
        cancelRequest(true);
      }
      else
      {
        Point point = new Point();
        BigMapExtensions.getCellFromRequest(ref point, cl);
        // The target must still be on the cell used for the displayed travel time.
        if (point.x == -1 || point.y == -1 || point.x != _playerCell.x || (point.y != _playerCell.y))
        {
          cancelRequest(true);
        }
        else
        {
          _requestWaiting--;
          if (_requestWaiting > 0)
          {
            return;
          }
          sendUnits();
        }
      }
    }
  }

  private void onAnswerSupportDetailsToSend(ClientAction cl)
  {
    if (_cancelSend)
    {
      cancelRequest(false, false);
    }
    else if (!cl.success())
    {
      cancelRequest(false);
    }
    else
    {
      int asInt1 = cl.getResponse()["occupied"].AsInt;
      int asInt2 = cl.getResponse()["total"].AsInt;
      // Only the total is stored; the fresh occupied figure is used only for the free-space check.
      _maxToDonate = asInt2;
      updateCurrentDonation();
      // Free space is total minus occupied; with a total of 20 and 15 occupied, 5 remain, so a
      // snapshot needing 6 cancels with the storage error.
      if (_unitsToSend.getHousingSpace() > asInt2 - asInt1)
      {
        cancelRequest(false);
      }
      else
      {
        _requestWaiting--;
        if (_requestWaiting > 0)
        {
          return;
        }
        sendUnits();
      }
    }
  }

  /// <summary>
  /// The flag makes the other pending answer stop; true selects the different-cells message and
  /// false the cannot-store one. The selection is kept so the player can retry.
  /// </summary>
  private void cancelRequest(bool cancelBecauseDifferentCells, bool showMsg = true)
  {
    TID tid = cancelBecauseDifferentCells ? TID.TID_DONATION_ERROR_DIFFERENT_CELLS : TID.TID_DONATION_ERROR_CANNOT_STORAGE;
    _cancelSend = true;
    if (showMsg)
    {
      SingletonMono<BothGUIManager>.Instance.showMessage(tid, Color.red);
    }
    _noData.hide();
    _blackBg.SetActive(false);
  }

  private void calculateUnitsToSend()
  {
    _unitsToSend = new UnitProfiles();
    foreach (KeyValuePair<TID, GUIDonateTroopDialog.UnitCounter> unitCounter in _unitData)
    {
      // Only types with at least one selected copy go into the snapshot.
      if ((int) unitCounter.Value.number > 0)
      {
        _unitsToSend.addUnits(unitCounter.Value.tid, unitCounter.Value.level, unitCounter.Value.number);
      }
    }
  }

  /// <summary>
  /// Reached only through the handler that brings the counter to zero after both checks passed.
  /// </summary>
  private void sendUnits()
  {
    _blackBg.SetActive(false);
    _noData.hide();
    _cancelSend = false;
    TID tid = TID.TID_DONATION_SUCCESSFUL;
    SingletonMono<BothGUIManager>.Instance.showMessage(tid, Color.white);
    Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().sendUnitsToAndRemoveThemFromSystem(_playerCell, _playerIdRequesting, _unitsToSend, Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys(), _sendNow);
    if (_sendNow)
    {
      // A paid instant send is reported in chat with zero travel time.
      _sentTime = 0.0f;
    }
    SingletonMono<GUIManager>.Instance.getChat().openHalf();
    SingletonMono<GUIManager>.Instance.getChat().specialMsgDonationDone(_playerName, _unitsToSend, _sentTime);
    // Closes through the back button when it is active, otherwise hides directly.
    if (_dialog.getBackButton().isActiveAndEnabled)
    {
      _dialog.clickInBack();
    }
    else
    {
      hide();
    }
  }

  /// <summary>
  /// Must be called before the dialog opens, since updateData needs the id.
  /// </summary>
  public void setPlayerNameAndIdToRequest(string playerName, string playerId)
  {
    _playerName = playerName;
    _playerIdRequesting = playerId;
  }

  public override void hide()
  {
    // Clearing the id makes a reopen without a new id log an error instead of reusing the old
    // target.
    _playerIdRequesting = string.Empty;
    base.hide();
    // Icons are destroyed and both icon maps cleared so the next opening can add the same unit
    // types again.
    _unitData.Clear();
    foreach (KeyValuePair<TID, GUIDonateDialogElemnt> availableObject in _unitAvailableObjects)
    {
      Object.Destroy(availableObject.Value.gameObject);
    }
    _unitAvailableObjects.Clear();
    foreach (KeyValuePair<TID, GUIDonateDialogElemntSelected> unitSelectedObject in _unitSelectedObjects)
    {
      Object.Destroy(unitSelectedObject.Value.gameObject);
    }
    _unitSelectedObjects.Clear();
  }

  public string getPlayerName()
  {
    return _playerName;
  }

  /// <summary>
  /// Per-type selection state: number is copies selected, maxNumber copies owned, level the
  /// prototype's level.
  /// </summary>
  public class UnitCounter
  {
    public TID tid;
    public ObscuredInt number;
    public ObscuredInt maxNumber;
    public ObscuredInt level;

    public UnitCounter(TID newTid, int newNumber, int newLevel, int newMaxNumber)
    {
      tid = newTid;
      number = newNumber;
      level = newLevel;
      maxNumber = newMaxNumber;
    }
  }
}
