/*
 * Renders one chat entry as a reusable Unity UI row, choosing among four child layouts by message
 * type: a normal message under a player header, a donation request, a one-line simple or status
 * message, and a shared battle replay. init must run first, because it resolves and caches every
 * child object by its hierarchy path. updateData then stores the message, setMsg sends it to a
 * per-type builder, and updateTime fills in the relative timestamp. Each builder shows or hides
 * layouts through setStandardHeaderMsg or setCleanHeaderMsg, writes text with TextMeshPro color
 * tags and localized strings, and sets whether the row button reacts. Afterwards setTimePosition
 * measures the active layout to place the timestamp and size the row. Coordinates found in normal
 * text are collected as Points and underlined, and the click handlers forward to the owning chat
 * or the map.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;

/// <summary>
/// Only the most recently assigned message is kept, so one row object can be refilled by calling
/// updateData again. The builders toggle each panel explicitly because anything left active by the
/// previous message would otherwise stay visible.
/// </summary>
public class GUIChatFullMessage : MonoBehaviour {
	/// <summary>
	/// Owner chat, set in init. The click handlers use it to open the half view, start a donation
	/// or watch a replay.
	/// </summary>
	private GUIChat _chat;
	/// <summary>
	/// Its interactable flag is set by each builder: true for normal, donation request and replay
	/// messages, false for the other types.
	/// </summary>
	private UIButton _button;

	//Donation request/donation done msg
	private GameObject _donationMsg;

	//standard msg
	private GameObject _normalMsg;

	//simple msgs
	private GameObject _simpleMsg;

	//replay msg
	private GameObject _replayMsg;

	//Header
	private Image _leagueIconImage;
	private Image _levelBadgeImage;
	private TextMeshProUGUI _levelText;
	private GameObject _clanIcon;
	private Image _clanBgImage;
	private Image _clanSymbolImage;
	/// <summary>
	/// Exactly one of these two header variants is active at a time, chosen by whether the sender
	/// has a clan; the header text goes into the matching variant's text field.
	/// </summary>
	private GameObject _headerWithClan;
	private GameObject _headerWithoutClan;
	private TextMeshProUGUI _headerText;
	private TextMeshProUGUI _headerTextNoClan;
	private Image _crownIcon;
	/// <summary>
	/// The crown icon and crown difference are turned on only by the replay builder; both header
	/// setup methods hide them again.
	/// </summary>
	private TextMeshProUGUI _crownDiference;

	//Body Standard
	private TextMeshProUGUI _mainText;

	//Time
	private TextMeshProUGUI _mainTextSimple;
	/// <summary>
	/// Sits outside the four layouts; setTimePosition moves it below whichever layout is active.
	/// </summary>
	private TextMeshProUGUI _timeAgoText;

	//Donation
	private Button _donationButton;

	//Replay 
	private TextMeshProUGUI _percentage;
	/// <summary>
	/// Replay star objects, switched by the battle percentage against global thresholds in
	/// setClanReplayMsg.
	/// </summary>
	private GameObject _star01;
	private GameObject _star02;
	private GameObject _star03;
	/// <summary>
	/// These fields mirror the header fields above, but they belong to the opponent header inside
	/// the replay panel.
	/// </summary>
	private Image _extraLeagueIconImage;
	private Image _extraLevelBadgeImage;
	private TextMeshProUGUI _extraLevelText;
	private GameObject _extraClanIcon;
	private Image _extraClanBgImage;
	private Image _extraClanSymbolImage;
	private GameObject _extraHeaderWithClan;
	private GameObject _extraHeaderWithoutClan;
	private TextMeshProUGUI _extraHeaderText;
	private TextMeshProUGUI _extraHeaderTextNoClan;
	private Image _extraCrownIcon;
	private TextMeshProUGUI _extraCrownDiference;
	
	/// <summary>
	/// Matches two runs of one to four digits joined by one comma, period, x, X or whitespace, for
	/// example "120,45", "7x300" or "12 34". It has no anchors, so it can match inside longer digit
	/// runs: in "12345,6" the match is "2345,6".
	/// </summary>
	private Regex _positionRegularExp = new Regex("\\d{1,4}[,\\.xX\\s]\\d{1,4}");
	/// <summary>
	/// Replaced with a new list on every normal message. getAllPoints hands out this reference, so
	/// callers see only the points from the latest build.
	/// </summary>
	private List<Point> _positions;
	private ChatMessageInfo _message;

	public bool _setTime = false;

	/// <summary>
	/// Must run before updateData. If a path is missing from the prefab, transform.Find returns
	/// null and the chained gameObject or GetComponent call throws.
	/// </summary>
	public void init(GUIChat chat){
		_chat = chat;
		// The UIButton on this same object. Builders only change its interactable flag.
		_button = gameObject.GetComponent<UIButton>();

		_donationMsg = transform.Find("Donation").gameObject;
		_normalMsg = transform.Find("NormalMsg").gameObject;
		_simpleMsg = transform.Find("SimpleMsg").gameObject;
		_replayMsg = transform.Find("Replay").gameObject;

		_leagueIconImage = transform.Find("NormalMsg/LeftSize/LeagueIcon").GetComponent<Image>();
		_levelBadgeImage = transform.Find("NormalMsg/LeftSize/LevelBadge").GetComponent<Image>();
		_levelText = transform.Find("NormalMsg/LeftSize/LevelBadge/LevelText").GetComponent<TextMeshProUGUI>();
		
		_headerWithClan = transform.Find("NormalMsg/RightSize/ClanAndName/WithClan").gameObject;
		_headerWithoutClan = transform.Find("NormalMsg/RightSize/ClanAndName/WithoutClan").gameObject;
		_clanIcon = transform.Find("NormalMsg/RightSize/ClanAndName/WithClan/ClanImage").gameObject;
		_clanBgImage = transform.Find("NormalMsg/RightSize/ClanAndName/WithClan/ClanImage/ClanBanner").GetComponent<Image>();
		_clanSymbolImage = transform.Find("NormalMsg/RightSize/ClanAndName/WithClan/ClanImage/ClanSymbol").GetComponent<Image>();
		_headerText = transform.Find("NormalMsg/RightSize/ClanAndName/WithClan/HeaderText").GetComponent<TextMeshProUGUI>();
		_headerTextNoClan = transform.Find("NormalMsg/RightSize/ClanAndName/WithoutClan/HeaderText").GetComponent<TextMeshProUGUI>();
		_crownIcon = transform.Find("NormalMsg/RightSize/ClanAndName/CrownIcon").GetComponent<Image>();
		_crownDiference = transform.Find("NormalMsg/RightSize/ClanAndName/CrownDiference").GetComponent<TextMeshProUGUI>();
		
		_mainText = transform.Find("NormalMsg/RightSize/Text").GetComponent<TextMeshProUGUI>();
		_mainTextSimple = transform.Find("SimpleMsg/Text").GetComponent<TextMeshProUGUI>();
		_timeAgoText = transform.Find("TimeAgo").GetComponent<TextMeshProUGUI>();
		_donationButton = transform.Find("Donation/Button").GetComponent<UnityEngine.UI.Button>();

		_percentage = transform.Find("Replay/Percentage").GetComponent<TextMeshProUGUI>();
		_star01 = transform.Find("Replay/Starts/Star01").gameObject;
		_star02 = transform.Find("Replay/Starts/Star02").gameObject;
		_star03 = transform.Find("Replay/Starts/Star03").gameObject;

		_extraLeagueIconImage =transform.Find("Replay/NormalMsg/LeftSize/LeagueIcon").GetComponent<Image>();
		_extraLevelBadgeImage = transform.Find("Replay/NormalMsg/LeftSize/LevelBadge").GetComponent<Image>();
		_extraLevelText = transform.Find("Replay/NormalMsg/LeftSize/LevelBadge/LevelText").GetComponent<TextMeshProUGUI>();
		_extraClanIcon = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithClan/ClanImage").gameObject;
		_extraClanBgImage = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithClan/ClanImage/ClanBanner").GetComponent<Image>();
		_extraClanSymbolImage = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithClan/ClanImage/ClanSymbol").GetComponent<Image>();
		_extraHeaderWithClan = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithClan").gameObject;
		_extraHeaderWithoutClan = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithoutClan").gameObject;
		_extraHeaderText = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithClan/HeaderText").GetComponent<TextMeshProUGUI>();
		_extraHeaderTextNoClan = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithoutClan/HeaderText").GetComponent<TextMeshProUGUI>();
		_extraCrownIcon = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/CrownIcon").GetComponent<Image>();
		_extraCrownDiference = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/CrownDiference").GetComponent<TextMeshProUGUI>();

		// Gives getAllPoints an empty list before any message has been built.
		_positions = new List<Point>();
	}

	/// <summary>
	/// setMsg runs before updateTime so the layout is built before the timestamp text changes.
	/// updateTime is public and can also be called alone to refresh the elapsed time.
	/// </summary>
	public void updateData(ChatMessageInfo message, TextFilter filter){
		_message = message;
		setMsg(filter);      
		updateTime();		
	}

	private void setMsg(TextFilter filter){
		// A type outside these cases leaves whatever layout the previous message set up, and
		// setTimePosition still runs.
		switch(_message.type){
		case TID.TID_TYPE_CHAT_MSG_NORMAL:
			setNormalMsg(filter);
			break;

        case TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST:
			setDonationRequestMsg(filter);
			break;
		case TID.TID_TYPE_CHAT_MSG_DONATION_DONE:
			setDonationDoneMsg(filter);		
			break;
		case TID.TID_TYPE_CHAT_MSG_CLAN_JOIN:
			setClanJoinMsg(filter);		
			break;
		case TID.TID_TYPE_CHAT_MSG_CLAN_LEFT:
			setClanLeftMsg(filter);
			break;
		case TID.TID_TYPE_CHAT_MSG_CLAN_KICK_OUT:
			setClanKickOutMsg(filter);
			break;
		case TID.TID_TYPE_CHAT_MSG_CLAN_PROMOTE:
			setClanPromoteMsg(filter);
			break;
		case TID.TID_TYPE_CHAT_MSG_CLAN_DEMOTE:
			setClanDemoteMsg(filter);
			break;
		case TID.TID_TYPE_CHAT_MSG_SHARE_REPLAY:
			setClanReplayMsg(filter);			
			break;
		case TID.TID_TYPE_CHAT_MSG_CLAN_ONLINE:
			setClanOnlineMsg(filter);			
			break;
		case TID.TID_TYPE_CHAT_MSG_CLAN_OFFLINE:
			setClanOfflineMsg(filter);			
			break;
		}		

		// Runs after the builder so it measures the layout and text that were just set.
		setTimePosition();
	}

	/// <summary>
	/// Plain player text under the standard header. Coordinates in the text are underlined and
	/// stored as Points.
	/// </summary>
	private void setNormalMsg(TextFilter filter){
		setStandardHeaderMsg(filter);

		if(!_mainText.gameObject.activeSelf)
			_mainText.gameObject.SetActive(true);

		// The filter is optional; with null the raw text is shown unchanged.
		if(filter != null)
			_mainText.text = filter.replaceBadWordsIfNecesary(_message.plainText);
		else 
			_mainText.text = _message.plainText;

		///Find and replace positions
		bool hasNoPositions = true;
		// These fields carry state between calls to replaceWithPositionButton, so they must be
		// reset before the match loop. Otherwise text from the previous message would leak in.
		_tempText = string.Empty;
		_lastIndex = 0;
		_positions = new List<Point>();
		// Matching runs on the unfiltered plainText so that match indices line up with the
		// substrings copied from it; the filter is applied only to the rebuilt result.
		foreach(Match match in _positionRegularExp.Matches(_message.plainText)){
			// hasNoPositions stays true only when every match fails the cell check. One accepted
			// coordinate is enough to switch to the rebuilt text.
			hasNoPositions &= !replaceWithPositionButton(match);
		}

		if(!hasNoPositions){
			// Appends the tail after the last accepted match. For "go 10,20 now", _tempText is "go
			// " plus the tagged "10,20", _lastIndex is 8, and " now" is appended here.
			_tempText += _message.plainText.Substring(_lastIndex, _message.plainText.Length - _lastIndex);
			// This replaces the plain text assigned above with the underlined version, filtered
			// again when a filter exists.
			_mainText.SetText(filter != null ? filter.replaceBadWordsIfNecesary(_tempText) : _tempText);
		}

		try{
			_button.interactable = true;		
		} catch{}

		_button.interactable = true;	
	}

    /// <summary>
    /// Standard header plus the donation panel, whose body is the localized text named by the
    /// payload.
    /// </summary>
    private void setDonationRequestMsg(TextFilter filter){
		setStandardHeaderMsg(filter);
		if(!_donationMsg.activeSelf)
			_donationMsg.SetActive(true);

		// Grays the button when the request came from the local player. clickInDonate repeats the
		// same ID check, so the color only signals what that handler will ignore.
		if(_message.playerId == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID())
            _donationButton.image.color = Color.gray;
		else 
            _donationButton.image.color = Color.white;

		if(!_mainText.gameObject.activeSelf)
			_mainText.gameObject.SetActive(true);

		// Shows the localized request text named by the payload and makes no use of plainText.
		_mainText.text = TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID);
		_button.interactable = true;
	}

	/// <summary>
	/// Builds one colored sentence in the simple layout: donor, a localized phrase, the recipient,
	/// the donated units, and when they arrive.
	/// </summary>
	private void setDonationDoneMsg(TextFilter filter){
		setCleanHeaderMsg();
		string calculatedText = string.Empty;
		List<ChatMessageInfoDonationDataInfo> donationUnits = _message.donationData.donationUnits;
		// Joins one localized fragment per unit with ", " between them. Two units give "A, B"; an
		// empty list leaves calculatedText empty.
		for(int i = 0; i != donationUnits.Count; ++i){
			// Finds the unit by its ID and level, then localizes its name.
			string name = TextModel.findByNameAndReplaceLbs(BaseModel<UnitModel>.getByTID(donationUnits[i].unit, donationUnits[i].level).getNameTID());
			KeyValuePair<string, string> count = new KeyValuePair<string, string>("<count>", donationUnits[i].amount.ToString());
			KeyValuePair<string, string> current = new KeyValuePair<string, string>("<current>", name);
			KeyValuePair<string, string> level = new KeyValuePair<string, string>("<level>", donationUnits[i].level.ToString());

			// Fills the donated-units template's <count>, <current> and <level> placeholders with
			// the amount, name and level.
			calculatedText += TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_UNITS, count, current, level);
			if((i + 1) < donationUnits.Count)
				calculatedText += ", ";
		}		

		// The color tags are opened without closing tags; each new tag overrides the previous one
		// for the text that follows it.
		string totalText = "";
		totalText += "<color=" + GUIChat.CHAT_PLAYER_COLOR + ">" + _message.playerName;
		totalText += " <color=" + GUIChat.CHAT_CLAN_DONATION_COLOR + ">" + TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_DONATED_FOR);
		totalText += " <color=" + GUIChat.CHAT_PLAYER_COLOR + ">" + _message.payLoad.enemyName;		
		totalText += " <color=" + GUIChat.CHAT_CLAN_DONATION_COLOR + ">" + calculatedText;
		totalText += " " + TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_ARRIVE_IN);
		// A positive payload time is shown as a formatted duration; zero or a negative value shows
		// the localized word for now.
		if(_message.payLoad.time > 0d)
			totalText += " <color=#FFFFFF>" + TimeUtils.getTimeString(_message.payLoad.time);
		else
			totalText += " <color=#FFFFFF>" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_NOW);

		if(!_mainTextSimple.gameObject.activeSelf)
			_mainTextSimple.gameObject.SetActive(true);
		_mainTextSimple.text = totalText;		
		// Non-interactive, like the other simple-layout messages.
		_button.interactable = false;
	}

	/// <summary>
	/// Join and leave messages put playerName into the &lt;name&gt; placeholder of the template
	/// that the payload names.
	/// </summary>
	private void setClanJoinMsg(TextFilter filter){
		setCleanHeaderMsg();		
		KeyValuePair<string, string> name = new KeyValuePair<string,string>("<name>", _message.playerName);		
		_mainTextSimple.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, name);
		_button.interactable = false;
	}

	private void setClanLeftMsg(TextFilter filter){
		setCleanHeaderMsg();		
		KeyValuePair<string, string> name = new KeyValuePair<string,string>("<name>", _message.playerName);		
		_mainTextSimple.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, name);		
		_button.interactable = false;
	}

	/// <summary>
	/// In kick messages &lt;name&gt; takes the payload's enemyName and &lt;name1&gt; takes the
	/// message's playerName.
	/// </summary>
	private void setClanKickOutMsg(TextFilter filter){
		setCleanHeaderMsg();		

		KeyValuePair<string, string> name = new KeyValuePair<string,string>("<name>", _message.payLoad.enemyName);
		KeyValuePair<string, string> name1 = new KeyValuePair<string,string>("<name1>", _message.playerName);		
		_mainTextSimple.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, name, name1);
		_button.interactable = false;
	}

	/// <summary>
	/// The role ID is resolved to a role-name text ID, localized, and put into &lt;current&gt;. The
	/// two names are filled the same way as for a kick.
	/// </summary>
	private void setClanPromoteMsg(TextFilter filter){
		setCleanHeaderMsg();		
		
		KeyValuePair<string, string> name = new KeyValuePair<string,string>("<name>", _message.payLoad.enemyName);		
		string roleName = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(_message.payLoad.roleId).ClanRoleName);
		KeyValuePair<string, string> current = new KeyValuePair<string,string>("<current>", roleName);		
		KeyValuePair<string, string> name1 = new KeyValuePair<string,string>("<name1>", _message.playerName);		
		_mainTextSimple.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, current, name, name1);
		_button.interactable = false;
	}

	/// <summary>
	/// Same construction as promotion; only the template named by payload.textTID differs.
	/// </summary>
	private void setClanDemoteMsg(TextFilter filter){
		setCleanHeaderMsg();
		KeyValuePair<string, string> name = new KeyValuePair<string,string>("<name>", _message.payLoad.enemyName);		
		string roleName = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(_message.payLoad.roleId).ClanRoleName);
		KeyValuePair<string, string> current = new KeyValuePair<string,string>("<current>", roleName);		
		KeyValuePair<string, string> name1 = new KeyValuePair<string,string>("<name1>", _message.playerName);		
		_mainTextSimple.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, current, name, name1);
		_button.interactable = false;
	}

	/// <summary>
	/// The sender fills the top header and the opponent fills the header inside the replay panel,
	/// followed by the score, stars and crown changes.
	/// </summary>
	private void setClanReplayMsg(TextFilter filter){		
		setStandardHeaderMsg(filter);
		string calculatedText = string.Empty; //Need calculated because we need set with taggs (<> <>)
		// Hides the plain body text because the replay panel takes its place. setCleanHeaderMsg
		// turns it back on.
		_mainText.gameObject.SetActive(false);
		_crownDiference.gameObject.SetActive(true);
		_crownIcon.gameObject.SetActive(true);
		_extraCrownDiference.gameObject.SetActive(true);
		_extraCrownIcon.gameObject.SetActive(true);	
		_replayMsg.gameObject.SetActive(true);
		
		if(!_leagueIconImage.gameObject.activeSelf)
			_leagueIconImage.gameObject.SetActive(true);		
		// Picks the league icon from the sender's crown count in playerData.
		_leagueIconImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(LeaguesModel.getByCrowns(_message.playerData.crown).ExportName);
		
		HonorModel honor = HonorModel.getHonorModel(_message.playerData.honor);
		if(!_levelBadgeImage.gameObject.activeSelf)
			_levelBadgeImage.gameObject.SetActive(true);
		_levelBadgeImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(honor.LevelBadgeExportName);
		
		if(!_levelText.gameObject.activeSelf)
			_levelText.gameObject.SetActive(true);
		_levelText.text = _message.playerData.level.ToString();
		
		_headerText.text = string.Empty;
		_headerTextNoClan.text = string.Empty;
		bool hasClan = false;

		// Clan detection here reads playerData.clanId. setStandardHeaderMsg uses getClanId()
		// instead.
		if(!string.IsNullOrEmpty(_message.playerData.clanId)){		
			hasClan = true;
			if(!_clanIcon.gameObject.activeSelf)
				_clanIcon.gameObject.SetActive(true);
			_clanBgImage.color = ClanFlagModel.getColor(_message.playerData.clanBannerColor);
			_clanBgImage.SetNativeSize();
			// SetNativeSize resets the size before each doubling, so reusing the row does not
			// compound it: a 32x32 sprite ends up 64x64 every time.
			_clanBgImage.rectTransform.sizeDelta *= 2;
			_clanSymbolImage.sprite = ClanFlagModel.getIconUI(_message.playerData.clanIcon);
			_clanSymbolImage.color = ClanFlagModel.getColor(_message.playerData.clanColor);
			_clanSymbolImage.SetNativeSize();
			_clanSymbolImage.rectTransform.sizeDelta *= 2;

			// Wraps the localized clan tag in a fixed color; the title and the name are appended
			// after it.
			calculatedText = "<color=#B77AC9FF>";
			KeyValuePair<string, string> clanTagSantized = new KeyValuePair<string, string>("<current>", _message.playerData.clanTag);
			calculatedText += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, clanTagSantized);
			calculatedText += "</color>";
			_headerText.text += calculatedText;
			_headerText.text += " ";

			if(!_headerWithClan.activeSelf)
				_headerWithClan.SetActive(true);
			if(_headerWithoutClan.activeSelf)
				_headerWithoutClan.SetActive(false);
		} else {
			if(!_headerWithoutClan.activeSelf)
				_headerWithoutClan.SetActive(true);
			if(_headerWithClan.activeSelf)
				_headerWithClan.SetActive(false);
			
			hasClan = false;
			if(_clanIcon.gameObject.activeSelf)
				_clanIcon.gameObject.SetActive(false);
		}

		// The honor title color comes from 0–255 channel values scaled to 0–1. For example, 255,
		// 128, 0 becomes (1, 0.502, 0) before hex conversion.
		if(!string.IsNullOrEmpty(honor.TitleText)) {
			calculatedText = "<color=#" + ColorExtensions.ColorToHex.ColorToHexString(new Color(honor.RedColor / 255f, honor.GreenColor / 255f, honor.BlueColor / 255f)) + ">";
			calculatedText += TextModel.findByNameAndReplaceLbs(honor.TitleText);
			calculatedText += "</color> ";
			if(hasClan)
				_headerText.text += calculatedText;
			else
				_headerTextNoClan.text += calculatedText;
		}

		// The name always goes last, into whichever header variant is active.
		calculatedText ="<color=" + GUIChat.CHAT_PLAYER_COLOR + ">";
		calculatedText += _message.playerData.name;
		calculatedText += "</color>";
		if(hasClan)
			_headerText.text += calculatedText;
		else
			_headerTextNoClan.text += calculatedText;

		//Body
		if(!_extraLeagueIconImage.gameObject.activeSelf)
			_extraLeagueIconImage.gameObject.SetActive(true);		
		// Repeats the header steps for the opponent, using enemyData and the _extra fields.
		_extraLeagueIconImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(LeaguesModel.getByCrowns(_message.enemyData.crown).ExportName);
		
		honor = HonorModel.getHonorModel(_message.enemyData.honor);
		if(!_extraLevelBadgeImage.gameObject.activeSelf)
			_extraLevelBadgeImage.gameObject.SetActive(true);
		_extraLevelBadgeImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(honor.LevelBadgeExportName);
		
		if(!_extraLevelText.gameObject.activeSelf)
			_extraLevelText.gameObject.SetActive(true);
		_extraLevelText.text = _message.enemyData.level.ToString();
		
		// Both opponent text fields are cleared first, because the ones below are only appended
		// to.
		_extraHeaderText.text = string.Empty;
		_extraHeaderTextNoClan.text = string.Empty;
		// hasClan is reassigned here so the opponent's text goes to the opponent's own header
		// variant.
		if(!string.IsNullOrEmpty(_message.enemyData.clanId)){		
			hasClan = true;
			if(!_extraClanIcon.gameObject.activeSelf)
				_extraClanIcon.gameObject.SetActive(true);
			_extraClanBgImage.color = ClanFlagModel.getColor(_message.enemyData.clanBannerColor);
			_extraClanBgImage.SetNativeSize();
			_extraClanBgImage.rectTransform.sizeDelta *= 2;
			_extraClanSymbolImage.sprite = ClanFlagModel.getIconUI(_message.enemyData.clanIcon);  
			_extraClanSymbolImage.color = ClanFlagModel.getColor(_message.enemyData.clanColor);  
			_extraClanSymbolImage.SetNativeSize();
			_extraClanSymbolImage.rectTransform.sizeDelta *= 2;
			
			calculatedText ="<color=#B77AC9FF>";
			KeyValuePair<string, string> clanTagSantized = new KeyValuePair<string, string>("<current>", _message.enemyData.clanTag);
			calculatedText += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, clanTagSantized);
			calculatedText += "</color> ";
			_extraHeaderText.text += calculatedText;

			if(!_extraHeaderWithClan.activeSelf)
				_extraHeaderWithClan.SetActive(true);
			if(_extraHeaderWithoutClan.activeSelf)
				_extraHeaderWithoutClan.SetActive(false);
		} else {
			if(!_extraHeaderWithoutClan.activeSelf)
				_extraHeaderWithoutClan.SetActive(true);
			if(_extraHeaderWithClan.activeSelf)
				_extraHeaderWithClan.SetActive(false);
			
			hasClan = false;
			if(_extraClanIcon.gameObject.activeSelf)
				_extraClanIcon.gameObject.SetActive(false);
		}
		if(!string.IsNullOrEmpty(honor.TitleText)) {
			calculatedText = "<color=#" + ColorExtensions.ColorToHex.ColorToHexString(new Color(honor.RedColor / 255f, honor.GreenColor / 255f, honor.BlueColor / 255f)) + ">";
			calculatedText += TextModel.findByNameAndReplaceLbs(honor.TitleText);
			calculatedText += "</color> ";
			if(hasClan)
				_extraHeaderText.text += calculatedText;
			else
				_extraHeaderTextNoClan.text += calculatedText;
		}
		
		calculatedText = "<color=" + GUIChat.CHAT_PLAYER_COLOR + ">";
		calculatedText += _message.enemyData.name;
		calculatedText += "</color>";
		if(hasClan)
			_extraHeaderText.text += calculatedText;
		else
			_extraHeaderTextNoClan.text += calculatedText;
		
		// The percentage is shown as an integer-style string followed by "%".
		_percentage.text = _message.payLoad.battlePercentage.ToString() + "%";
		
		// Multiplying by 100 puts the global threshold on the same percent scale as
		// battlePercentage. If the stored value were 0.5, a score of 60 would show the first star.
		if(_message.payLoad.battlePercentage >= BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_ONE_STAR").FloatValue * 100)
			_star01.SetActive(true);
		else{
			_star01.SetActive(false);
			_star02.SetActive(false);
			_star03.SetActive(false);
		}
		
		// Each later check sets its own stars again, so the final state of star02 and star03 comes
		// from their own checks, not from the branch above.
		if(_message.payLoad.battlePercentage >= BaseModel<GlobalsModel>.FindByName("MIN_PERCENTAGE_FOR_GETTING_TWO_STAR").FloatValue * 100)
			_star02.SetActive(true);
		else{
			_star02.SetActive(false);
			_star03.SetActive(false);
		}
		
		// The third star needs 100 or more; the check does not use a global value.
		if(_message.payLoad.battlePercentage >= 100)
			_star03.SetActive(true);
		else
			_star03.SetActive(false);		
		
		// Adds "+" for zero or positive values, while negative values keep their own sign: 0
		// becomes "+0" and -12 becomes "-12".
		_crownDiference.text = (_message.payLoad.playerCrownDiference >= 0 ? "+" : string.Empty) + _message.payLoad.playerCrownDiference.ToString();
		_extraCrownDiference.text = (_message.payLoad.enemyCrownDiference >= 0 ? "+" : string.Empty) + _message.payLoad.enemyCrownDiference.ToString();
		_button.interactable = true;
	}

	/// <summary>
	/// Online and offline notices show plainText directly in the simple layout, with no filter
	/// applied.
	/// </summary>
	private void setClanOnlineMsg(TextFilter filter){
		setCleanHeaderMsg();
		
		if(!_mainTextSimple.gameObject.activeSelf)
			_mainTextSimple.gameObject.SetActive(true);
		
		_mainTextSimple.text = _message.plainText;
		_button.interactable = false;
	}
	
	private void setClanOfflineMsg(TextFilter filter){
		setCleanHeaderMsg();

		if(!_mainTextSimple.gameObject.activeSelf)
			_mainTextSimple.gameObject.SetActive(true);
		
		_mainTextSimple.text = _message.plainText;
		_button.interactable = false;
	}

	/// <summary>
	/// Switches the row to the simple layout and hides the header pieces. Used by every builder
	/// except the normal, donation request and replay builders.
	/// </summary>
	private void setCleanHeaderMsg(){
		if(_leagueIconImage.gameObject.activeSelf)
			_leagueIconImage.gameObject.SetActive(false);
		
		if(_levelBadgeImage.gameObject.activeSelf)
			_levelBadgeImage.gameObject.SetActive(false);
		
		if(_levelText.gameObject.activeSelf)
			_levelText.gameObject.SetActive(false);
		
		if(_clanIcon.gameObject.activeSelf)
			_clanIcon.gameObject.SetActive(false);
		
		if(_crownDiference.gameObject.activeSelf)
			_crownDiference.gameObject.SetActive(false);
		
		if(_crownIcon.gameObject.activeSelf)
			_crownIcon.gameObject.SetActive(false);

		// Turns _mainText back on after the replay builder hid it, so the next normal message
		// shows its body.
		if(!_mainText.gameObject.activeSelf)
			_mainText.gameObject.SetActive(true);

		if(_normalMsg.gameObject.activeSelf)
			_normalMsg.gameObject.SetActive(false);
		
		if(!_simpleMsg.gameObject.activeSelf)
			_simpleMsg.gameObject.SetActive(true);
		
		if(_replayMsg.gameObject.activeSelf)
			_replayMsg.gameObject.SetActive(false);
		
		if(_donationMsg.activeSelf)
			_donationMsg.SetActive(false);
	}

	/// <summary>
	/// Switches to the normal layout and fills the sender header. Builders call it first and then
	/// turn on any extra panels they need.
	/// </summary>
	private void setStandardHeaderMsg(TextFilter filter){
	 
		if(_donationMsg.activeSelf)
			_donationMsg.SetActive(false);
		if(_replayMsg.gameObject.activeSelf)
			_replayMsg.gameObject.SetActive(false);
		if(!_normalMsg.activeSelf)
			_normalMsg.gameObject.SetActive(true);
		if(_simpleMsg.activeSelf)
			_simpleMsg.gameObject.SetActive(false);
		
		if(!_leagueIconImage.gameObject.activeSelf)
			_leagueIconImage.gameObject.SetActive(true);
		_leagueIconImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(LeaguesModel.getByCrowns(_message.playerData.crown).ExportName);
		
		HonorModel honor = HonorModel.getHonorModel(_message.playerData.honor);
		if(!_levelBadgeImage.gameObject.activeSelf)
			_levelBadgeImage.gameObject.SetActive(true);
		_levelBadgeImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(honor.LevelBadgeExportName);
		
		if(!_levelText.gameObject.activeSelf)
			_levelText.gameObject.SetActive(true);
		_levelText.text = _message.playerData.level.ToString();
		
		_headerText.text = string.Empty;
		_headerTextNoClan.text = string.Empty;

		bool hasClan = false;
		// Clan presence here comes from the message's getClanId(), while the banner and tag read
		// from playerData.
		if(!string.IsNullOrEmpty(_message.getClanId())){		
			hasClan = true;
			if(!_clanIcon.gameObject.activeSelf)
				_clanIcon.gameObject.SetActive(true);
			_clanBgImage.color = ClanFlagModel.getColor(_message.playerData.clanBannerColor);
			_clanBgImage.SetNativeSize();
			_clanBgImage.rectTransform.sizeDelta *= 2;
			_clanSymbolImage.sprite = ClanFlagModel.getIconUI(_message.playerData.clanIcon);     
			_clanSymbolImage.color = ClanFlagModel.getColor(_message.playerData.clanColor);  
			_clanSymbolImage.SetNativeSize();
			_clanSymbolImage.rectTransform.sizeDelta *= 2;

			string calculatedText = "<color=#B77AC9FF>";
			KeyValuePair<string, string> clanTagSantized = new KeyValuePair<string, string>("<current>", _message.playerData.clanTag);
			calculatedText += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, clanTagSantized);
			calculatedText += "</color> ";
			_headerText.text += calculatedText;

			if(!_headerWithClan.activeSelf)
				_headerWithClan.SetActive(true);
			if(_headerWithoutClan.activeSelf)
				_headerWithoutClan.SetActive(false);
		} else {
			if(!_headerWithoutClan.activeSelf)
				_headerWithoutClan.SetActive(true);
			if(_headerWithClan.activeSelf)
				_headerWithClan.SetActive(false);
			if(_clanIcon.gameObject.activeSelf)
				_clanIcon.gameObject.SetActive(false);
			hasClan = false;
		}

		if(!string.IsNullOrEmpty(honor.TitleText)) {
			string calculatedText = "<color=#" + ColorExtensions.ColorToHex.ColorToHexString(new Color(honor.RedColor / 255f, honor.GreenColor / 255f, honor.BlueColor / 255f)) + ">";
			calculatedText += TextModel.findByNameAndReplaceLbs(honor.TitleText);
			calculatedText += "</color> ";
			if(hasClan)
				_headerText.text += calculatedText;
			else
				_headerTextNoClan.text += calculatedText;
		}

		string text ="<color=" + GUIChat.CHAT_PLAYER_COLOR + ">";
		text += _message.playerName;
		text += "</color>";
		if(hasClan)
			_headerText.text += text;
		else
			_headerTextNoClan.text += text;
		// Crown elements are hidden here; setClanReplayMsg turns them on again after this call.
		if(_crownIcon.gameObject.activeSelf)
			_crownIcon.gameObject.SetActive(false);
		if(_crownDiference.gameObject.activeSelf)
			_crownDiference.gameObject.SetActive(false);
		if(!_timeAgoText.gameObject.activeSelf)
			_timeAgoText.gameObject.SetActive(true);
	}

	/// <summary>
	/// With normal text 60 high, pos is 104: the timestamp sits at y -104 and the row's preferred
	/// height becomes 139.
	/// </summary>
	public void setTimePosition(){
		float pos = 0;
		if(_replayMsg.activeSelf){
			pos =  _replayMsg.transform.GetComponent<RectTransform>().sizeDelta.y;
		} else if (_normalMsg.activeSelf) {
			// Forces TextMeshPro and the size fitter to compute the height now instead of at the
			// next layout pass, so sizeDelta matches the new text.
			_mainText.CalculateLayoutInputVertical();
			_mainText.transform.GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutVertical();
			pos = _mainText.transform.GetComponent<RectTransform>().sizeDelta.y;
			pos += 44;//header height
		} else {
			///SimpleMsg
			_mainTextSimple.transform.GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutVertical();			
			pos = _mainTextSimple.transform.GetComponent<RectTransform>().sizeDelta.y;
		}

		// -Vector3.up * pos gives (0, -pos, 0), which is stored as a 2D anchored position.
		_timeAgoText.GetComponent<RectTransform>().anchoredPosition = -Vector3.up * pos;
		GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight = pos + 35;
	}

	/// <summary>
	/// Shared with setNormalMsg, which resets them before the loop and appends the tail after it.
	/// </summary>
	private int _lastIndex;
	private string _tempText;
	/// <summary>
	/// Returns false and leaves the text unchanged when the cell is invalid. On success it records
	/// the Point, copies the text since the last match, and wraps the coordinate in underline and
	/// color tags.
	/// </summary>
	private bool replaceWithPositionButton(Match match){	
		string matchString = _message.plainText.Substring(match.Index, match.Length);
		// A match holds exactly one separator character, so the split yields two parts: "7x300"
		// becomes ["7", "300"].
		string[] splitValues = Regex.Split(matchString, "[,\\.xX\\s]");
		// The parts are one to four digits each, so int.Parse receives only digit strings of that
		// length.
		Point point = new Point(int.Parse(splitValues[0]), int.Parse(splitValues[1]));

		// Rejected coordinates leave _lastIndex unchanged, so their text is copied with the next
		// segment or with the tail.
		if(!GridExtensions.validCell(point.x, point.y, Constants.BIG_MAP_LIMIT_SPACE))
			return false;

		_positions.Add(point);		
		// Copies the unmatched text between the previous accepted match and this one.
		_tempText += _message.plainText.Substring(_lastIndex, match.Index - _lastIndex);		
		_tempText += "<u><color=#00F4FFFF>";
		_tempText += _message.plainText.Substring(match.Index, match.Length);
		_tempText += "</color></u>";
		_lastIndex = match.Index + match.Length;
		return true;
	}	

	/// <summary>
	/// Puts the elapsed-time string into the &lt;current&gt; placeholder of the localized time-ago
	/// template.
	/// </summary>
	public void updateTime(){		
		double remainingTime = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_message.timeMsg);
		string timeString = TimeUtils.getTimeString(-remainingTime); //add - before remaing time to have ureal time inverse
		KeyValuePair<string, string> timePair = new KeyValuePair<string, string>("<current>", timeString);
		_timeAgoText.text = TextModel.findByNameAndReplaceLbs(TID.TID_BATTLE_LOG_TIME_AGO, timePair);
	}

	/// <summary>
	/// Expects the text as "x,y" with a comma. In the village or quest scenes it queues the cell
	/// and loads the big map scene; otherwise it calls moveToCell on the point directly.
	/// </summary>
	public void clickInPosButton(string text){
		// Switches the owning chat to its half view before the map selection runs.
		_chat.openHalf();
		string[] splitValues = text.Split(',');
		Point point = new Point(int.Parse(splitValues[0]), int.Parse(splitValues[1]));
		SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectNodeAt(point);
		
		if(SingletonMono<SceneManager>.Instance.isVillage() || SingletonMono<SceneManager>.Instance.isQuestGuy()){
			SingletonMono<BigMap>.Instance.gotoCellWhenBigMapOpens(point);
			SingletonMono<SceneManager>.Instance.loadBigMapScene();
		} else {
			point.moveToCell();
		}
	}

	/// <summary>
	/// Returns the live list built by the last normal message, not a copy.
	/// </summary>
	public List<Point> getAllPoints(){
		return _positions;
	}

	public ChatMessageInfo getMessage(){
		return _message;
	}

	/// <summary>
	/// Returns true for every message type, whatever the button's interactable flag is.
	/// </summary>
	public bool isClickable(){
		return true;
	}

	/// <summary>
	/// Does nothing when the request came from the local player; otherwise it passes the
	/// requester's name and ID to the chat.
	/// </summary>
	public void clickInDonate(){
		if(_message.playerId != Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID())
			_chat.clickInDonate(_message.playerName, _message.playerId);	
	}	

	/// <summary>
	/// Passes the replay ID and its expiry time from the payload to the chat.
	/// </summary>
	public void clickInWatchReplay(){
		_chat.clickInWatchReplay(_message.payLoad.replayID, _message.payLoad.replayExpireTime);
	}
}
