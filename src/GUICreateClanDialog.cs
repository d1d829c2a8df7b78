/*
 * Drives a dialog with two modes, founding a new clan or editing the player's current clan, and
 * setChangeSetting picks the mode before updateData fills the widgets. Input fields, popup lists
 * and icon selectors all write into the shared _clanInfo record, which is what gets sent to the
 * server. Creation validates name and tag locally, checks gold and offers a gem purchase when
 * short, asks the server again whether the tag is free, then sends CreateClan; the reply stores
 * the clan and deducts the cost. setRequesting locks the create button and mirrors the busy state
 * onto the clan dialog, and the reply handlers and failure branches release it. Settings mode
 * sends only description, country and required crowns.
 */
using UnityEngine;

using UnityEngine.UI;

using Warlanders.Networking;

using SimpleJSON;

using System.Collections.Generic;



public class GUICreateClanDialog : GUIDialogContent {

	TMPro.TMP_InputField _clanNameInput;

	TMPro.TMP_InputField _clanTagInput;

	TMPro.TextMeshProUGUI _clanTagCheck;

	LoadingImg _clanTagLoading;

	TMPro.TMP_InputField _clanDetailsInput;

	TMPro.TextMeshProUGUI _crownButtonText;

	TMPro.TextMeshProUGUI _countryText;

	GameObject _createClanObj;

	UIButton _createClanButton;

	GameObject _settingClanButton;

	Image _iconBgImage;

	Image _iconSymbolImage;

	/// <summary>
	/// Working record for the form: a fresh instance from init in creation mode, replaced by the
	/// clan system's record in settings mode.
	/// </summary>
	ClanInfo _clanInfo;

	Transform _selectionCrownRequired;

	Transform _selectionCountry;

	TMPro.TextMeshProUGUI _amountText;

	/// <summary>
	/// Set only when a server tag answer reports the tag as free; local tag errors and a taken-tag
	/// answer clear it, and creation is refused while it is false.
	/// </summary>
	bool _clanTagCorrect;

	/// <summary>
	/// True while the availability check started from the tag field is pending; clickInCreateClan
	/// returns early during that time.
	/// </summary>
	bool _requestingTag;

	Countries _countries;

	/// <summary>
	/// League rows whose MinCrownReq values label the crown choices, indexed by list position.
	/// </summary>
	LeaguesModel[] _leagues;

	/// <summary>
	/// Captured when a request is sent so the reply handler re-enables the same EventSystem it
	/// disabled.
	/// </summary>
	UnityEngine.EventSystems.EventSystem _eventSystem;

	/// <summary>
	/// Chooses which mode updateData fills; hide resets it, so the dialog falls back to creation
	/// unless setChangeSetting(true) is called before the next updateData.
	/// </summary>
	bool _changingSettings;

	GUIClanDialog _clanDialog;

	LoadingImg _loadingImg;

	TextFilter _filter;



	#region INITIALIZATIONS

	/// <summary>
	/// Every widget is found by child path, so renaming a child in the prefab makes the matching
	/// lookup return null. The tag check, both spinners and both popups start hidden. _countries
	/// must exist before initCountriesSelections runs, and _leagues is loaded inside
	/// initCrownsSelections.
	/// </summary>
	protected override void init()

	{

		base.init();



		_clanNameInput = transform.Find("LeftContent/ClanNameInput").GetComponent<TMPro.TMP_InputField>();

		_clanTagInput = transform.Find("LeftContent/ClanTagInput").GetComponent<TMPro.TMP_InputField>();



		_clanTagCheck = transform.Find("LeftContent/ClanTagCheck").GetComponent<TMPro.TextMeshProUGUI>();

		_clanTagCheck.gameObject.SetActive(false);



		_clanTagLoading = transform.Find("LeftContent/ClanTagLoading").GetComponent<LoadingImg>();

		_clanTagLoading.gameObject.SetActive(false);



		_clanDetailsInput = transform.Find("LeftContent/ClanDetailsInput").GetComponent<TMPro.TMP_InputField>();

		_crownButtonText = transform.Find("LeftContent/CownRequiredButton/Text").GetComponent<TMPro.TextMeshProUGUI>();

		_countryText = transform.Find("LeftContent/CountryButton/Text").GetComponent<TMPro.TextMeshProUGUI>();

		_iconBgImage = transform.Find("RightContent/FinalIcon/IconBg").GetComponent<UnityEngine.UI.Image>();

		_iconSymbolImage = transform.Find("RightContent/FinalIcon/IconSymbol").GetComponent<UnityEngine.UI.Image>();



		_selectionCrownRequired = transform.Find("CownRequiredSelection");

		_selectionCrownRequired.gameObject.SetActive(false);



		_selectionCountry = transform.Find("CountrySelection");

		_selectionCountry.gameObject.SetActive(false);



		_selectionCountry = transform.Find("CountrySelection");



		_amountText = transform.Find("CreateClanButton/AmountText").GetComponent<TMPro.TextMeshProUGUI>();



		_createClanObj = transform.Find("CreateClanButton").gameObject;

		_createClanButton = _createClanObj.GetComponent<UIButton>();



		_settingClanButton = transform.Find("SettingClanButton").gameObject;



		_loadingImg = transform.Find("LoadingCreatingClan").GetComponent<LoadingImg>();

		_loadingImg.hide();



		_clanInfo = new ClanInfo();

		_countries = new Countries();

		initCrownsSelections();

		initCountriesSelections();

		initIconListeners();



		_filter = new TextFilter();

	}



	/// <summary>
	/// Labels the pooled buttons with the crown minimums of the first leagues, then gives the
	/// infinite scroll the real league count; onNewCrownElemntInScroll relabels a button for any
	/// later index.
	/// </summary>
	public void initCrownsSelections()

	{

		Transform allButtons = _selectionCrownRequired.Find("Dialog/Mask/AllButtons");

		_leagues = BaseModel<LeaguesModel>.getAllExcelRows();

		int realAmount = _leagues.Length;



		for(int i = 0; i < allButtons.childCount; ++i){

			GameObject button = allButtons.GetChild(i).gameObject;

			button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = _leagues[i].MinCrownReq.ToString();

		}



		_selectionCrownRequired.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().SetNumElements(realAmount);

	}



	/// <summary>
	/// Same pattern as the crown list: label the pooled buttons, then hand the full country count
	/// to the scroll, with onNewCountryElemntInScroll handling later indexes.
	/// </summary>
	public void initCountriesSelections()

	{

		Transform allButtons = _selectionCountry.Find("Dialog/Mask/AllButtons");

		List<string> countries = _countries.getCountries();

		int realAmount = countries.Count;



		for(int i = 0; i < allButtons.childCount; ++i){

			GameObject button = allButtons.GetChild(i).gameObject;

			button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = countries[i];

		}

			



		_selectionCountry.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().SetNumElements(realAmount);

	}



	/// <summary>
	/// Subscribing once here, instead of on every show, keeps a single handler per selector; each
	/// handler updates the preview image and stores the chosen id in _clanInfo.
	/// </summary>
	public void initIconListeners()

	{

		transform.Find("RightContent/IconSelector/FlagColorSelector").GetComponent<GUICreateClanSelector>().OnNewIndex += selectBgColor;

		transform.Find("RightContent/IconSelector/IconSelector").GetComponent<GUICreateClanSelector>().OnNewIndex += selectIcon;

		transform.Find("RightContent/IconSelector/IconColorSelector").GetComponent<GUICreateClanSelector>().OnNewIndex += selectIconColor;

	}

	#endregion INITIALIZATIONS



	#region GET DATA

	protected override void updateData()

	{

		if(!_changingSettings){

			updateDataCreating();

		}else{

			updateDataSettings();

		}

	}



	/// <summary>
	/// Resets the form to defaults: banner 1, icon 1, icon colour 5, empty texts, crowns label "0"
	/// and the first country. The select calls push the same defaults into the preview images and
	/// _clanInfo.
	/// </summary>
	void updateDataCreating()

	{

		transform.Find("RightContent/IconSelector/FlagColorSelector").GetComponent<GUICreateClanSelector>().initElements(1, false);

		transform.Find("RightContent/IconSelector/IconSelector").GetComponent<GUICreateClanSelector>().initElements(1, false);

		transform.Find("RightContent/IconSelector/IconColorSelector").GetComponent<GUICreateClanSelector>().initElements(5, false);

		transform.Find("RightContent/IconSelector/IconColorSelector").GetComponent<GUICreateClanSelectorIconColor>().onChangeIcon(1, 0);



		selectBgColor(1, 0);

		selectIcon(1, 0);

		selectIconColor(5, 0);



		_clanTagCheck.gameObject.SetActive(false);



		_clanNameInput.text = string.Empty;

		_clanNameInput.interactable = true;



		_clanTagInput.text = string.Empty;

		_clanTagInput.interactable = true;



		_clanDetailsInput.text = string.Empty;

		_crownButtonText.text = "0";

		_countryText.text = _countries.getCountries()[0];



		setRequesting(false);



		_createClanObj.SetActive(true);

		_settingClanButton.SetActive(false);



		// The price is read from the global CREATE_CLAN_COST row. Red only warns that gold is
		// short; creation is still allowed because clickInCreateClan then offers to buy the gold
		// with gems.
		int cost = BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST", 1).NumberValue;

		_amountText.text = cost.ToString();

		if(Singleton<Requirements>.Instance.haveEnoughResource(EResource.GOLD, cost)){

			_amountText.color = Color.white;

		}else{

			_amountText.color = Color.red;

		}



		_selectionCountry.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().moveTop();

	}



	/// <summary>
	/// Loads the existing clan into the form. Name and tag are shown but locked, since
	/// clickInSettingClan sends only description, country and required crowns. info.country indexes
	/// the country list, so it must lie within that list's range.
	/// </summary>
	void updateDataSettings()

	{

		ClanInfo info = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo();

		_clanInfo = info;



		transform.Find("RightContent/IconSelector/FlagColorSelector").GetComponent<GUICreateClanSelector>().initElements(info.iconBannerColor, true);

		transform.Find("RightContent/IconSelector/IconSelector").GetComponent<GUICreateClanSelector>().initElements(info.iconSymbol, true);

		transform.Find("RightContent/IconSelector/IconColorSelector").GetComponent<GUICreateClanSelector>().initElements(info.iconSymbolColor, true);

		transform.Find("RightContent/IconSelector/IconColorSelector").GetComponent<GUICreateClanSelectorIconColor>().onChangeIcon(info.iconSymbol, 0);



		selectBgColor(info.iconBannerColor, 0);

		selectIcon(info.iconSymbol, 0);

		selectIconColor(info.iconSymbolColor, 0);



		_clanTagCheck.gameObject.SetActive(false);



		_clanNameInput.text = info.name;

		_clanNameInput.interactable = false;



		_clanTagInput.text = info.tag;

		_clanTagInput.interactable = false;



		_clanDetailsInput.text = info.description;

		_crownButtonText.text = info.reqCrowns.ToString();

		_countryText.text = _countries.getCountries()[info.country];



		_createClanObj.SetActive(false);

		_settingClanButton.SetActive(true);



		_selectionCountry.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().moveTop();

	}



	public override void hide()

	{

		base.hide();

		// Cleared on hide so the next opening defaults to creation mode.
		_changingSettings = false;

	}



	/// <summary>
	/// The parameter is ignored and the field text is read instead. A 3 to 20 character name is
	/// kept, anything else becomes empty; for example "Ab" stores an empty name. collectInfo later
	/// overwrites this with the raw text, so the length check in clickInCreateClan is the one that
	/// blocks creation.
	/// </summary>
	public void onFinishWriteClanName(string name)

	{

		if(_clanNameInput.text.Length >= 3 && _clanNameInput.text.Length <= 20){

			_clanInfo.name = _clanNameInput.text;

		}else{

			_clanInfo.name = string.Empty;

		}

	}



	/// <summary>
	/// Accepts 2 to 4 characters because of the "&gt; 1" test: "AB" passes while "A" or "ABCDE"
	/// shows the 2-to-4 message. A valid tag without bad words starts an asynchronous availability
	/// check answered by onTagAnswer, and _requestingTag blocks creation until that answer arrives.
	/// </summary>
	public void onFinishWriteClanTag(string tag)

	{



		if(_clanTagInput.text.Length > 1 && _clanTagInput.text.Length <= 4)

		{



			if(_filter.textHasBadWords(_clanTagInput.text)){

				

				SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_BAD_WORDS_MESSAGE, Color.red);

				_clanInfo.tag = string.Empty;

				_clanTagCorrect = false;

				_clanTagCheck.text = string.Empty;

			}else{

				_requestingTag = true;

				_clanTagLoading.gameObject.SetActive(true);

				_clanTagLoading.show();

				_clanTagCheck.text = string.Empty;

				Client.sendCmd(CMD.CheckTagAvailable, onTagAnswer, _clanTagInput.text);

			}



		}else{

			string message = TextModel.findByNameAndReplaceLbs(TID.TID_CLAN_TAG_MUST_BE_2_TO_4);

			SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);

			_clanInfo.tag = string.Empty;

			_clanTagCorrect = false;

			_clanTagCheck.text = string.Empty;

		}

	}



	/// <summary>
	/// A negative status means the tag was rejected. Otherwise the tag stored is the field text at
	/// reply time. A failed request changes no flags, but the spinner is hidden and _requestingTag
	/// cleared in every case.
	/// </summary>
	void onTagAnswer( ClientAction clientAction )

	{

		if(clientAction.success()){

			JSONNode data = clientAction.getResponse();

			

			_clanTagCheck.gameObject.SetActive(true);

			if(data["status"].AsInt < 0){

				_clanTagCorrect = false;

				_clanTagCheck.text = TextModel.findByNameAndReplaceLbs(TID.TID_CLAN_TAG_NOT_VALID);

				_clanTagCheck.color = Color.red;

				_clanInfo.tag = string.Empty;

			}else{

				_clanInfo.tag = _clanTagInput.text;

				_clanTagCheck.text = TextModel.findByNameAndReplaceLbs(TID.TID_CLAN_TAG_VALID);

				_clanTagCheck.color = Color.green;

				_clanTagCorrect = true;

			}

			

		}



		_clanTagLoading.hide();

		_clanTagLoading.gameObject.SetActive(false);

		_requestingTag = false;

	}



	public void onFinishWriteDetails(string details)

	{

		// Bad words are replaced rather than rejected, so the description never blocks creation.
		_clanInfo.description = _filter.replaceBadWordsIfNecesary(_clanDetailsInput.text);

	}

	#endregion GET DATA



	#region SELECTIONS

	/// <summary>
	/// The scroll is moved to the top before opening so the list always starts at its first entry.
	/// </summary>
	public void clickInRequiredCrown(bool open)

	{

		if(open){

			_selectionCrownRequired.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().moveTop();

		}



		_selectionCrownRequired.gameObject.SetActive(open);

	}



	public void clickInCountry(bool open)

	{

		if(open){

			_selectionCountry.Find("Dialog/Mask").GetComponent<UIInfiniteScroll>().moveTop();

		}



		_selectionCountry.gameObject.SetActive(open);

	}
	#endregion SELECTIONS



	#region CREATE CLAN

	/// <summary>
	/// After this, _clanInfo.tag is the raw field text, so the empty-tag test in clickInCreateClan
	/// reflects the field itself; server approval still depends on _clanTagCorrect and on the
	/// second check in checkTagAvailable.
	/// </summary>
	void collectInfo()

	{

		_clanInfo.name = _clanNameInput.text;

		_clanInfo.tag = _clanTagInput.text;

		_clanInfo.description = _filter.replaceBadWordsIfNecesary(_clanDetailsInput.text);

	}



	/// <summary>
	/// The checks run in order and only the first failure is shown: name of 3 to 20 characters, no
	/// bad words in the name, a non-empty tag, at least 2 characters in the tag, no bad words in
	/// the tag, and server approval. Passing all of them locks the UI, then goes straight to the
	/// tag re-check if gold suffices or to the gem purchase dialog if it does not.
	/// </summary>
	public void clickInCreateClan()

	{

		collectInfo();

		if(_requestingTag){ return; }



		if(_clanNameInput.text.Length < 3 || _clanNameInput.text.Length > 20){

			string message = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_CLAN_MISSING_NAME);

			SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);

		}else if(_filter.textHasBadWords(_clanNameInput.text)){

			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_BAD_WORDS_MESSAGE, Color.red);

		}else if(string.IsNullOrEmpty(_clanInfo.tag)){

			string message = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_CLAN_MISSING_TAG);

			SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);

		}else if(_clanTagInput.text.Length < 2){

			string message = TextModel.findByNameAndReplaceLbs(TID.TID_CLAN_TAG_MUST_BE_2_TO_4);

			SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);

		}else if(_filter.textHasBadWords(_clanTagInput.text)){

			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_BAD_WORDS_MESSAGE, Color.red);

		}else if(!_clanTagCorrect){

			string message = TextModel.findByNameAndReplaceLbs(TID.TID_MESSAGE_CLAN_TAG_ERROR);

			SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);

		}else{

			//create clan

			int cost = BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST", 1).NumberValue;

			setRequesting(true);

			if(Singleton<Requirements>.Instance.haveEnoughResource(EResource.GOLD, cost)){

				checkTagAvailable();

			}else{

				notEnoughResource(EResource.GOLD, cost, getResourceAndCreateClan);

			}

		}

	}



	/// <summary>
	/// Builds a one-button confirmation where the resource name replaces "&lt;resource&gt;" in
	/// header and body; accept runs onAccept, cancel releases the request lock, and the button's
	/// price comes from getGemsByCost.
	/// </summary>
	public void notEnoughResource(EResource res, int cost, GUIConfirmationDialog.AcceptButton onAccept)

	{

		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();

		info.oneButton = true;

		info.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;

		info.headerParameters.Add(new KeyValuePair<string, string>("<resource>", res.ToString()));

		info.mainText = TID.TID_BUY_MISSING_RESOURCE;

		info.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", res.ToString()));

		info.acceptMethod = onAccept;

		info.cancelMethod = cancelGetResources;

		info.buttonAmountMethod = getGemsByCost;

		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);

	}



	void cancelGetResources()

	{

		setRequesting(false);

	}



	/// <summary>
	/// Recomputed on every call from the current cost, as the resource manager's gem price for that
	/// amount of gold.
	/// </summary>
	int getGemsByCost()

	{

		int cost = BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST", 1).NumberValue;

		return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForResource(EResource.GOLD, cost);

	}



	/// <summary>
	/// First ensures storage can hold the full cost, otherwise shows the upgrade-storage message;
	/// then spends the gems. On success only the shortfall is bought: cost 5000 with 3200 gold
	/// gives amountToBuy 1800, which is sent to the server and added locally, so the deduction
	/// after creation brings gold to 0.
	/// </summary>
	public void getResourceAndCreateClan()

	{

		int cost = BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST", 1).NumberValue;

		if(!Singleton<Requirements>.Instance.haveEnoughResourceMaximum(EResource.GOLD, cost)){

			if(SingletonMono<GUIManager>.Instance != null){

				string message = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_UPGRADE_MAX_STORAGE);

				SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);

			}

			setRequesting(false);

		}else if(!SingletonMono<GUIManager>.Instance.spendGems(getGemsByCost())){

			setRequesting(false);

		}else{

			int amountToBuy = cost - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.GOLD);

			Client.sendCmd(CMD.BuyResources, this, ((int)ResourceManager.EResourceToTID(EResource.GOLD)).ToString(), amountToBuy.ToString());

			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GOLD, amountToBuy);

			checkTagAvailable();

		}

	}



	/// <summary>
	/// Asks the server again right before creation, so a tag claimed after the first check is
	/// caught before CreateClan is sent.
	/// </summary>
	void checkTagAvailable()

	{

		Client.sendCmd(CMD.CheckTagAvailable, onTagAnswerCreateClan, _clanInfo.tag);

	}



	/// <summary>
	/// A rejected tag updates the check label and clears the stored tag; a failed request only
	/// releases the lock, and the user can retry.
	/// </summary>
	void onTagAnswerCreateClan( ClientAction clientAction )

	{

		if(clientAction.success()){

			JSONNode data = clientAction.getResponse();

			

			if(data["status"].AsInt < 0){

				_clanTagCorrect = false;

				_clanTagCheck.text = TextModel.findByNameAndReplaceLbs(TID.TID_CLAN_TAG_NOT_VALID);

				_clanTagCheck.color = Color.red;

				_clanInfo.tag = string.Empty;

				setRequesting(false);

			}else{

				createClanConfirm();

			}



		}else{

			setRequesting(false);

		}

	}

	

	/// <summary>
	/// Player fields come first, then the clan fields, all as strings; this argument order must
	/// match what the CreateClan command expects. Disabling the EventSystem blocks all UI input
	/// until onServerResponseCreateClan re-enables it.
	/// </summary>
	void createClanConfirm()

	{

		Client.sendCmd(CMD.CreateClan, onServerResponseCreateClan,

		               Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(),

		               Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(),

		               Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns().ToString(),

		               Singleton<DataPersistent>.Instance.getMainPlayer().getHonor().getPoints().ToString(),

		               Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString(),

		               _clanInfo.name,

		               _clanInfo.description,

		               _clanInfo.country.ToString(),

		               _clanInfo.reqCrowns.ToString(),

		               _clanInfo.tag,

		               _clanInfo.iconBannerColor.ToString(),

		               _clanInfo.iconSymbol.ToString(),

		               _clanInfo.iconSymbolColor.ToString()

		               );



		_eventSystem = UnityEngine.EventSystems.EventSystem.current;

		_eventSystem.enabled = false;

		_loadingImg.show();



	}



	/// <summary>
	/// An empty "result" counts as failure. On success the returned id is stored, the record is
	/// handed to the clan system, the ExpCounter object found by name is refreshed, and the cost is
	/// deducted locally. Every path then hides the loader, releases the lock, restores input and
	/// goes back.
	/// </summary>
	void onServerResponseCreateClan( Warlanders.Networking.ClientAction cl )

	{

		if(cl.success()){

			JSONNode data = cl.getResponse()["result"];

			if(!string.IsNullOrEmpty( data.ToString() )){

				_clanInfo.id = (string)data["ci"];

				Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setClanInfo(_clanInfo);

				GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().updateData();



				int cost = BaseModel<GlobalsModel>.FindByName("CREATE_CLAN_COST", 1).NumberValue;

				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GOLD, -cost);



				SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_CREATE, Color.white, "<current>", _clanInfo.name);

			}else{

				//notify error

				SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_FAILED, Color.red);

			}

		}else{

			//notify error

			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_FAILED, Color.red);

		}



		_loadingImg.hide();

		setRequesting(false);

		_eventSystem.enabled = true;

		_dialog.clickInBack();

	}

	#endregion CREATE CLAN



	#region SETTING CLAN

	/// <summary>
	/// Uses _clanInfo as edited; the description comes from onFinishWriteDetails, because
	/// collectInfo is not called in this mode. Input stays disabled until onSettingAnswer runs.
	/// </summary>
	public void clickInSettingClan()

	{

		Client.sendCmd(CMD.ChangeClanInfo, onSettingAnswer, 

		               _clanInfo.id,

		               _clanInfo.description,

		               _clanInfo.country.ToString(),

		               _clanInfo.reqCrowns.ToString());



		_eventSystem = UnityEngine.EventSystems.EventSystem.current;

		_eventSystem.enabled = false;

	}



	/// <summary>
	/// Input is restored and the dialog closed whether or not the request succeeded; only success
	/// shows a confirmation.
	/// </summary>
	void onSettingAnswer( Warlanders.Networking.ClientAction cl )

	{

		if(cl.success()){

			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_SET_SETTINGS, Color.white, "<current>", _clanInfo.name);

		}

		_eventSystem.enabled = true;

		_dialog.clickInBack();

	}
	#endregion SETTING CLAN



	/// <summary>
	/// Closes every dialog, not only this one.
	/// </summary>
	public override void clickInBackgrond()

	{

		SingletonMono<GUIManager>.Instance.hideAllDialogs();

	}



	public override void clickInExit()

	{

		SingletonMono<GUIManager>.Instance.hideAllDialogs();

	}



	#region BG AND ICONS

	/// <summary>
	/// The second argument is unused; the signature matches the selector's OnNewIndex handlers. The
	/// same colour table serves banner and symbol colours.
	/// </summary>
	public void selectBgColor(int colorId, int maxElemnts)

	{

		_iconBgImage.color = ClanFlagModel.getColor(colorId);

		_clanInfo.iconBannerColor = colorId;

	}



	public void selectIcon(int iconId, int maxElemnts)

	{

		_iconSymbolImage.sprite = ClanFlagModel.getIconUI(iconId);

		_clanInfo.iconSymbol = iconId;

	}



	public void selectIconColor(int colorId, int maxElemnts)

	{

		_iconSymbolImage.color = ClanFlagModel.getColor(colorId);

		_clanInfo.iconSymbolColor = colorId;

	}

	#endregion BG AND ICONS



	#region SCROLL

	/// <summary>
	/// The country is stored as its index in the list, found by matching the button text; text
	/// missing from the list yields -1 from IndexOf.
	/// </summary>
	public void selectCountry(TMPro.TextMeshProUGUI country)

	{

		_clanInfo.country = _countries.getCountries().IndexOf(country.text);

		_countryText.text = country.text;

		clickInCountry(false);

	}



	/// <summary>
	/// Parses the label back into a number, so labels must stay plain integers as written from
	/// MinCrownReq; int.Parse throws on anything else.
	/// </summary>
	public void selectMinCrowns(TMPro.TextMeshProUGUI crowns)

	{

		int crown = int.Parse(crowns.text);

		_clanInfo.reqCrowns = crown;

		_crownButtonText.text = crowns.text;

		clickInRequiredCrown(false);

	}



	/// <summary>
	/// Called for scroll indexes beyond the pooled buttons; index must be below the count given to
	/// SetNumElements.
	/// </summary>
	public void onNewCountryElemntInScroll(GameObject button, int index)

	{

		button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = _countries.getCountries()[index];

	}



	public void onNewCrownElemntInScroll(GameObject button, int index)

	{

		button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = _leagues[index].MinCrownReq.ToString();

	}

	#endregion SCROLL



	public void setChangeSetting(bool settings)

	{

		_changingSettings = settings;

	}



	/// <summary>
	/// Disables the UIButton component while the object stays visible. The clan dialog is looked up
	/// once and cached, so later calls reuse it.
	/// </summary>
	public void setRequesting(bool requesting)

	{

		_createClanButton.enabled = !requesting;



		if(_clanDialog == null){

			_clanDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog).

				GetComponent<GUIClanDialog>();

		}

		_clanDialog.setRequesting(requesting);

	}



}
