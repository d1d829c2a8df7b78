/*
 * Drives a three-state chat panel over two channels, global and clan: hidden, half open with a
 * short list of recent lines, or fully open with a scrolling history. It also builds the JSON
 * messages it sends. Setup runs once through init, which is reached from the scene-load event or
 * from onPlayerLoad, and init wires ChatSystem events back into this component. Incoming messages
 * are routed by the _globalChat flag: only the active channel touches the rows, and a tab switch
 * refetches the whole list from ChatSystem. Each state change sets _chatStatus at once, starts
 * timed fade, move and resize actions, and schedules a delayed step that switches off whatever
 * faded out one animation length later.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using GarnoVik;

public class GUIChat : MonoBehaviour {

	#region CONSTANTS
	public static string CHAT_PLAYER_COLOR = "#00AAFFFF";
	public static string CHAT_CLAN_COLOR = "#B87BCBFF";
	public static string CHAT_CLAN_STATUS_COLOR = "#D7C82FFF";
	public static string CHAT_CLAN_DONATION_COLOR = "#B87BCBFF";
	#endregion

    #region ATRIBUTES

	private int _test;

    /// <summary>
    /// Current panel state. Every open and hide method sets it, and messageReceive,
    /// clickInHalfArea, clickInDownArrowButton and clickInClanChat branch on it.
    /// </summary>
    public EChatStatus _chatStatus;

	[Header("Movement Vars")]
	public int _maxInputCharacter = 150;
	[Header("Movement Vars")]
	/// <summary>
	/// Time in seconds of the animation when open or close
	/// </summary>
	public float _timeAnimation = 0.2f;
	/// <summary>
	/// Distance of cahtBG Going down when hide all
	/// </summary>
	public float _distanceGoingDown = 0.2f;
	/// <summary>
	/// Distance of cahtBG and all the content go up when textBox went down
	/// </summary>
	public float _charBoxMoveUp = 0.2f;
	/// <summary>
	/// Number of recent lines the half-open list fills. initChat creates one more row than this,
	/// and updateAllSingleMsgs fills only this many from the bottom.
	/// </summary>
	private int _numMsgsSmallChat = 7;
	/// <summary>
	/// Target heights in UI units. openFull grows the full list to _fullSize and the background to
	/// _fullSize + 120. openHalf shrinks the background to _halfSize and the full list to _halfSize
	/// - 100.
	/// </summary>
	public int _fullSize;
	public int _halfSize;

	/// <summary>
	/// Enum to know the chat status
	/// </summary>
	public enum EChatStatus { OPEN_FULL = 0, OPEN_HALF=1, HIDE=2 } 
	#endregion

	private GameObject _content;
	private GameObject _contentBG;
	/// <summary>
	/// Close button of the chat
	/// </summary>
	private Image _closeButton;
	/// <summary>
	/// The small chat
	/// </summary>
	private RectTransform _chatSmall;
	/// <summary>
	/// The script parent of the small chat Scroll
	/// </summary>
	private UIInfiniteScroll _chatSmallScroll;
	/// <summary>
	/// The big chat
	/// </summary>
	private RectTransform _chatFull;
	/// <summary>
	/// Transform parent of the messages
	/// </summary>
	private UIInfiniteScroll _chatFullScroll;
	private UIInfiniteScroll _currentChat;
	/// <summary>
	/// The RectT of image that is the background of the chats
	/// </summary>
	/// 
	private RectTransform _chatBG;
	/// <summary>
	/// The InputField that write the msg of the player 
	/// </summary>
	private InputField _textInput;
	/// <summary>
	/// Send of the msg
	/// </summary>
	private Image _sendButton; 

	/// <summary>
	/// Tap area that is active only while half open. openFull and hideAll switch it off, so taps
	/// there can only lead to clickInHalfArea in the half state.
	/// </summary>
	private GameObject _enableArea;

	/// <summary>
	/// Passed to every row's updateData, so all rows render text through the same filter instance.
	/// </summary>
	private TextFilter _textFilter;
	private ChatSystem _chatSystem;

	public GUIChatBubble _chatBubble;

	private Image _tabGlobal;
	private Image _tabClan;
	/// <summary>
	/// Guard that makes init run once, even though both Start and the scene-load event can reach
	/// it.
	/// </summary>
	public bool _init = false;
	/// <summary>
	/// True while the global tab is active. It selects which message list is shown, which incoming
	/// events are handled, and which channel clickInSend posts to.
	/// </summary>
	bool _globalChat = true;
	/// <summary>
	/// Set by setTabFirstTimeOpen. While true, tab clicks save the chosen tab as LAST_CHAT_OPENEND.
	/// While false, openHalf restores the saved tab first.
	/// </summary>
	private bool _openFirtsTime = false;
    #region LOGIC
    public void Start()
	{
		// init unsubscribes itself on first run. onBattleMapLoaded stays subscribed for every
		// later scene load.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += init;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;

		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoad;
		// If the main player already exists, the player-load event has already fired and would be
		// missed, so the handler is called directly.
		if (Singleton<DataPersistent>.Instance.getMainPlayer() != null) {
			onPlayerLoad (Singleton<DataPersistent>.Instance.getMainPlayer(), true);
		}
		SingletonMono<GUIManager>.Instance.setGUIChat(this);
	}
    /// <summary>
    /// Initialize the variables
    /// </summary>
    public void init()
    {
		// The unsubscribe comes before the guard, so even a repeated call detaches init from the
		// scene event.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= init;
		if (_init) 
			return;
		_init = true;
		// All lookups use fixed child paths under this transform. Renaming or moving a child in
		// the prefab makes Find return null and breaks init here.
		_content = transform.Find ("Content").gameObject;
		_contentBG = transform.Find ("BG").gameObject;
		_chatBG = transform.Find ("Content/ChatBg").GetComponent<RectTransform>();
		_closeButton = transform.Find ("Content/ChatBg/ReduceChat/ReduceChatGraphic/Arrow").GetComponent<Image>();
		_textInput = transform.Find ("Content/InputField").GetComponent<InputField>();
		_textInput.characterLimit = _maxInputCharacter;
		_textInput.shouldHideMobileInput = false;
		_sendButton = transform.Find ("Content/SendButton").GetComponent<Image>();
		_chatSmall = transform.Find ("Content/ChatContentSmall").GetComponent<RectTransform>();
		_chatSmallScroll = _chatSmall.GetComponent<UIInfiniteScroll>();
		_chatFull = transform.Find ("Content/ChatContentFull").GetComponent<RectTransform>();
		_chatFullScroll = _chatFull.GetComponent<UIInfiniteScroll>();

		_enableArea = transform.Find ("Content/EnableArea").gameObject;
		
		// ChatSystem is created here and disposed in OnDestroy, so this component owns its
		// lifetime.
		_textFilter = new TextFilter ();
		_chatSystem = new ChatSystem ();
		_chatSystem.OnChatMessageReceived += onMessageReceive;
		_chatSystem.OnChatConnected += onChatConnected;
		if (_chatBubble == null) {
			_chatBubble = transform.Find ("Content/GUIChatBubble").GetComponent<GUIChatBubble>();
		}
		_chatBubble.init (this);
		_chatSystem.OnClanChatMessageReceived += onClanMessageReceive;
		_chatSystem.OnClanChatConnected += onClanChatConnected;

		_tabGlobal = transform.Find ("Content/ChatBg/GlobalChat/Graphic").GetComponent<Image>();
		_tabClan = transform.Find ("Content/ChatBg/ClanChat/Graphic").GetComponent<Image>();
		// Global is the initial tab (_globalChat starts true), so only the clan tab starts greyed.
		_tabClan.color = Color.grey;

		// Hands every pooled full-history row a reference back to this component before any
		// message arrives.
		initAllChatMsgs ();
		_chatStatus = EChatStatus.HIDE;
    }

	private void onBattleMapLoaded()
	{
		// Only in the big map or the village is onPlayerLoad rerun. _openFirtsTime is cleared for
		// that call so that the tab switches caused by onClanInfoChange do not overwrite the saved
		// tab choice, and it is restored afterwards.
		if (SingletonMono<SceneManager>.Instance.isBigMapScene() || SingletonMono<SceneManager>.Instance.isVillage()) {
			bool forceT = _openFirtsTime;
			_openFirtsTime = false;
			if (Singleton<DataPersistent>.Instance.getMainPlayer () != null) {
				onPlayerLoad (Singleton<DataPersistent>.Instance.getMainPlayer (), true);
			}
			_openFirtsTime = forceT;
			// If the panel stayed half open across the scene load, the saved tab is reapplied,
			// since onClanInfoChange may have switched it.
			if (_chatStatus == EChatStatus.OPEN_HALF) {
				setTabFirstTimeOpen();
			}
		}
	}

	private void onPlayerLoad(Player p, bool mainP)
	{
		// Events for players other than the main one are ignored.
		if (mainP) {
			init();
			// Removing the handler before adding it keeps a single subscription, even though this
			// method runs again on every battle-map load.
			Singleton<DataPersistent>.Instance.getMainPlayer ().getClanSys ().OnClanInfoChangeEvent -= onClanInfoChange;
			Singleton<DataPersistent>.Instance.getMainPlayer ().getClanSys ().OnClanInfoChangeEvent += onClanInfoChange;
			onClanInfoChange(Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo());
			// During the tutorial the handler stays subscribed, so a later main-player load runs
			// this setup again.
			if (!SingletonMono<GameInfo>.Instance.playingTutorial) {
				Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerLoad;
			}
			if (p.getClanSys().hasClan()) {
				onClanInfoChange(p.getClanSys().getClanInfo());
			}
		}
	}

	private void onClanInfoChange(ClanInfo clanInfo)
	{
		// With no clan, both tabs are hidden and the view falls back to global. Because the call
		// is not forced, it does nothing if global is already active.
		if (clanInfo == null) {
			_tabClan.transform.parent.gameObject.SetActive(false);
			_tabGlobal.transform.parent.gameObject.SetActive(false);

			clickInGlobalChat(false);
		} else {
			// Tabs are shown and the view is switched to clan only when the panel is visible and
			// the clan tab is not yet shown. Repeated clan updates therefore do not keep pulling
			// the user back to the clan tab.
			if (_chatStatus != EChatStatus.HIDE && !_tabClan.transform.parent.gameObject.activeSelf) {
				_tabClan.transform.parent.gameObject.SetActive(true);
				SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeInCanvasGroup (_timeAnimation, 0, 1), _tabClan.GetComponent<CanvasGroup> (), false);
				_tabGlobal.transform.parent.gameObject.SetActive(true);
				SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeInCanvasGroup (_timeAnimation, 0, 1), _tabGlobal.GetComponent<CanvasGroup> (), false);
				clickInClanChat(false);
			}
		}
	}

	private void initAllChatMsgs()
	{
		// Each row gets a back reference, so clicks on a row can reach methods such as
		// clickInChatElement.
		foreach (Transform m in _chatFullScroll.content) {
			m.GetComponent<GUIChatFullMessage>().init(this);
		}
	}

	public void clickInSend()
	{
		// Whitespace-only input trims to empty and is dropped without sending.
		string text = _textInput.text.Trim ();
		if (string.IsNullOrEmpty (text)) {
			return;
		}
		// The clan channel is used exactly when the global tab is not active.
		sendMsg (text, !_globalChat);
		_textInput.text = string.Empty;
		_textInput.DeactivateInputField ();
		activateInput ();
	}

	public void sendMsg(string msg, bool clanMsg = false, TID typeMsg = TID.TID_TYPE_CHAT_MSG_NORMAL)
	{
		// Scrolls the full history to the bottom before sending.
		_chatFullScroll.moveBot ();
		string msgFixed = msg;
		// Backslashes must be escaped before quotes. In that order, a"b becomes a\"b. Reversed,
		// the backslash added for the quote would be doubled as well, giving a\\"b.
		msgFixed = msgFixed.Replace ("\\", "\\\\");
		msgFixed = msgFixed.Replace ("\"", "\\\"");

		// The sender card is added under payload.player, beside the envelope fields from
		// getMsgAlwaysInfo.
		SimpleJSON.JSONNode json = getMsgAlwaysInfo (typeMsg);
		json ["payload"] ["text"] = msgFixed;
		json ["payload"] ["player"] = getPlayerNodeInfo ();
		_chatSystem.sendMessage (json, clanMsg); 
		_chatBubble.hide ();
	}

	/// <summary>
	/// Defaults to the clan channel. specialMsgShareReplay is the only caller here that can choose
	/// otherwise.
	/// </summary>
	public void sendSpecialMsg(SimpleJSON.JSONNode jsonToSend, bool clanMsg = true)
	{
		_chatFullScroll.moveBot ();
		_chatSystem.sendMessage (jsonToSend, clanMsg); 
		_chatBubble.hide ();
	}

	private void initChat(List<ChatMessageInfo> listMessages)
	{
		// The full list gets one element per message. The small list always gets _numMsgsSmallChat
		// + 1 rows (8 with the default 7), whatever the message count.
		_chatFullScroll.SetNumElements (listMessages.Count);
		_chatSmallScroll.SetNumElements (_numMsgsSmallChat + 1);
	}

	private void initClanChat(List<ChatMessageInfo> listMessages)
	{
		initChat (listMessages);
		// Forced, so the clan tab is applied and the lists are refreshed even if _globalChat is
		// already false.
		clickInClanChat (true);
	}

	public void messageReceive(ChatMessageInfo message)
	{
		// Half open: the first child is reused for the new message and moved to the end, so the
		// oldest visible line is recycled and the newest appears at the bottom.
		if (_chatStatus == EChatStatus.OPEN_HALF) {
			Transform tr = _chatSmallScroll.content.GetChild (0);
			tr.SetAsLastSibling ();
			if (!tr.gameObject.activeSelf) {
				tr.gameObject.SetActive (true);
			}
			tr.GetComponent<GUIChatSimpleMessage> ().updateData (message, _textFilter);
		} else if (_chatStatus == EChatStatus.OPEN_FULL) {
			// Full view: it follows new messages only if the user is already at the bottom. A user
			// scrolled up into the history is left in place.
			if (_chatFullScroll.isInBotBorder ()) {
				// Messages are matched by their timeMsg value. The bubble's message time is
				// captured before the scroll moves, so its row can be found afterwards.
				double msgTime = 0;
				if (_chatBubble.isOpen ()) {
					msgTime = _chatBubble.getChatMessage ().getMessage ().timeMsg;
				}
				_chatFullScroll.moveBot ();
				if (_chatBubble.isOpen ()) {
					// Searches from the last child upward for the bubbled message. If the row is
					// below y -800, the bubble is repositioned onto it. Otherwise the bubble is
					// hidden. Only the first match counts.
					for (int i = _chatFullScroll.content.childCount - 1; i >= 0; i--) {
						GUIChatFullMessage m = _chatFullScroll.content.GetChild (i).GetComponent<GUIChatFullMessage> ();
						if (m.getMessage ().timeMsg == msgTime) {
							Debug.Log(m.GetComponent<RectTransform> ().anchoredPosition.y);
							if (m.GetComponent<RectTransform> ().anchoredPosition.y < -800) {
								_chatBubble.updateData (m);
							} else {
								_chatBubble.hide ();
							}
							break;
						}
					}
				}
			} 
		}
	}

	private void updateAllSingleMsgs()
	{
		List<ChatMessageInfo> messages = _globalChat ? _chatSystem.getAllMessages() : _chatSystem.getAllClanMessages();
		// Index of the newest message. The null return follows right after, so messages is never
		// indexed when null.
		int messLength = messages == null ? 0 : messages.Count - 1;
		if (messages == null)
			return;
		int i = 0;
		// Rows are filled from the last child backwards with the newest messages. Example with 3
		// messages and 8 children: child 7 gets message 2, child 6 gets 1, child 5 gets 0, and
		// children 4 to 1 are hidden. Child 0 is not touched by this loop.
		for (; i < _numMsgsSmallChat; i++) {
			if (i < messages.Count) {
				_chatSmallScroll.content.GetChild (_chatSmallScroll.content.childCount - i - 1).gameObject.SetActive (true);
				GUIChatSimpleMessage m = _chatSmallScroll.content.GetChild (_chatSmallScroll.content.childCount - i - 1).GetComponent<GUIChatSimpleMessage> ();
				m.updateData (messages [messLength - i], _textFilter);
			} else {
				_chatSmallScroll.content.GetChild (_chatSmallScroll.content.childCount-i-1).gameObject.SetActive(false);
			}
		}
		if (i < _numMsgsSmallChat) {
			Debug.Log ("less "+(_numMsgsSmallChat-i));
		}
	}

	private void updateAllFullMsgs()
	{
		List<ChatMessageInfo> messages = _globalChat ? _chatSystem.getAllMessages() :_chatSystem.getAllClanMessages();
		if (messages != null) {
			// Hides surplus rows counted from the end. Example with 10 children and 4 messages: i
			// from 4 to 9 hides children 5 down to 0, so the four remaining rows are the last four
			// children.
			for (int i = 0; i < _chatFullScroll.content.childCount; i++) {
				if (i >= messages.Count) {
					_chatFullScroll.content.GetChild (_chatFullScroll.content.childCount-i-1).gameObject.SetActive(false);
				}
			}
			_chatFullScroll.SetNumElements (messages.Count);
			_chatFullScroll.moveBot ();
		}
	}

	/// <summary>
	/// Fills one pooled row for list index pos from the active channel's messages, or hides the row
	/// when pos is past the end of the list.
	/// </summary>
	public void moveScroll(GameObject message, int pos)
	{
		List<ChatMessageInfo> messages = _globalChat ? _chatSystem.getAllMessages() :_chatSystem.getAllClanMessages();
		if (messages.Count > pos) {
			if (!message.activeSelf) {
				message.SetActive (true);
			}
			message.GetComponent<GUIChatFullMessage> ().updateData (messages [pos], _textFilter);
		} else {
			if (message.activeSelf) {
				message.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Activates the input. No neccesari
	/// </summary>
	public void activateInput()
	{
	}

    /// <summary>
    /// Open the chat completly
    /// </summary>
    public void openFull()
    {
		// Re-enables the background image that hideAllDelayed turns off.
		_chatBG.GetComponent<Image>().enabled = true;
		// Each resize starts only if the element is smaller than its target, so repeated calls do
		// not restart a finished animation.
		if (_chatFull.sizeDelta.y < _fullSize) {
			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCResizeTo (_timeAnimation, _chatFull.sizeDelta.x, (float)_fullSize), _chatFull, false); 
		}
		if (!_contentBG.activeSelf) {
			_contentBG.SetActive (true);
		}
		if (_enableArea.activeSelf) {
			_enableArea.SetActive (false);
		}
		// The check uses _fullSize + 100 but the target is _fullSize + 120. With _fullSize 600,
		// the background grows to 720 only if it is currently under 700.
		if (_chatBG.sizeDelta.y < _fullSize + 100) {
			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCResizeTo (_timeAnimation, _chatBG.sizeDelta.x, (float)(_fullSize + 120)), _chatBG, false); 
		}
		if (!_chatFull.gameObject.activeSelf) {
			_chatFull.gameObject.SetActive (true);
		}
		// Alpha is set to 0 before the fade-in, so the list does not show at full opacity for a
		// frame.
		_chatFull.GetComponent<CanvasGroup> ().alpha = 0;
		SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeInCanvasGroup (_timeAnimation, 0, 1), _chatFull.GetComponent<CanvasGroup> (), false);
		foreach (Transform m in _chatFullScroll.content) {
			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeInCanvasGroup (_timeAnimation, 0, 1), m.GetComponent<CanvasGroup>(), false);
		}
		// The small list only fades out here. openFullDelayed deactivates it once the fade has had
		// _timeAnimation seconds.
		SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeOutCanvasGroup (_timeAnimation, 1, 0), _chatSmall.GetComponent<CanvasGroup> (), false);
		if (!_textInput.gameObject.activeSelf) {
			_textInput.gameObject.SetActive (true);
		}
		SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeInCanvasGroup (_timeAnimation, 0, 1), _textInput.GetComponent<CanvasGroup>(), false);
		if (!_sendButton.gameObject.activeSelf) {
			_sendButton.gameObject.SetActive (true);
		}
		SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeInCanvasGroup (_timeAnimation, 0, 1), _sendButton.GetComponent<CanvasGroup>(), false);
		activateInput();
		// Tells GUIManager a popup is open while the full view is up. openHalf clears the flag.
		SingletonMono<GUIManager>.Instance.setSomePopUpOpen (true);
        _chatStatus = EChatStatus.OPEN_FULL;
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish (openFullDelayed), _timeAnimation);
		// Runs after _chatStatus becomes OPEN_FULL, so the history is rebuilt and scrolled to the
		// bottom for the channel currently active.
		updateAllFullMsgs ();
    }

	private void openFullDelayed()
	{
		if (_chatSmall.gameObject.activeSelf) {
			_chatSmall.gameObject.SetActive (false);
		}
	}

    /// <summary>
    /// Open the chat half
    /// </summary>
    public void openHalf()
    {
		// Before any tab has been restored, the saved tab choice is reapplied first.
		if (!_openFirtsTime) {
			setTabFirstTimeOpen();
		}
		_chatBG.GetComponent<Image>().enabled = true;
		// Only the HIDE state slides the content up. Any other state, half included, takes the
		// else branch and fades the full view out instead.
		if (_chatStatus == EChatStatus.HIDE)
		{
			// The distance is scaled by the content's lossyScale.y, so it is applied in world
			// units whatever the canvas scale.
			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction(new Cocos2D.CCMoveBy(_timeAnimation, Vector2.up * _distanceGoingDown * _content.transform.lossyScale.y), _content.transform, false);
			_closeButton.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite ("gui_chat_arrow");
		} else {
			if (_contentBG.activeSelf) {
				_contentBG.SetActive (false);
			}

			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeOutCanvasGroup (_timeAnimation, 1, 0), _chatFull.GetComponent<CanvasGroup> (), false);
			foreach (Transform m in _chatFullScroll.content) {
				SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeOutCanvasGroup (_timeAnimation, 1, 0), m.GetComponent<CanvasGroup>(), false);
			}
			// Input and send are activated so their fade-out actions have visible objects to run
			// on.
			_textInput.gameObject.SetActive (true);
			CanvasGroup cv = _textInput.GetComponent<CanvasGroup> ();
			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeOutCanvasGroup (_timeAnimation, 1, 0), cv, false);
			_sendButton.gameObject.SetActive (true);
			cv = _sendButton.GetComponent<CanvasGroup> ();
			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeOutCanvasGroup (_timeAnimation, 1, 0), cv, false);

		}
		// Mirrors openFull with a 100-unit margin: the background shrinks to _halfSize, and the
		// full list to _halfSize - 100, only if they are more than 100 over _halfSize.
		if (_chatBG.sizeDelta.y > _halfSize + 100) {
			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCResizeTo (_timeAnimation, _chatBG.sizeDelta.x, (float)_halfSize), _chatBG, false); 
		}
		if (_chatFull.sizeDelta.y > _halfSize + 100) {
			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCResizeTo (_timeAnimation, _chatFull.sizeDelta.x, (float)_halfSize-100), _chatFull, false); 
		}
		if (!_chatSmall.gameObject.activeSelf) {
			_chatSmall.gameObject.SetActive (true);
		}
		_chatSmall.GetComponent<CanvasGroup> ().alpha = 0;
		SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeInCanvasGroup (_timeAnimation, 0, 1), _chatSmall.GetComponent<CanvasGroup>(), false); 
		if (!_enableArea.activeSelf) {
			_enableArea.SetActive (true);
		}
		SingletonMono<GUIManager>.Instance.setSomePopUpOpen (false);
        _chatStatus = EChatStatus.OPEN_HALF;
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish (openHalfDelayed), _timeAnimation);
		// A vertical normalized position of 0 is the bottom of the scroll, so the history opens at
		// the newest messages next time.
		_chatFullScroll.verticalNormalizedPosition = 0;
		updateAllSingleMsgs ();
		if (!_chatBubble.isFading () && !_chatBubble.isHidden ()) {
			_chatBubble.hide ();
		}
		// Assumes the main player is loaded. Tabs are faded in only for players in a clan.
		if (Singleton<DataPersistent>.Instance.getMainPlayer ().getClanSys ().hasClan ()) {
			_tabClan.transform.parent.gameObject.SetActive(true);
			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeInCanvasGroup (_timeAnimation, 0, 1), _tabClan.GetComponent<CanvasGroup> (), false);
			_tabGlobal.transform.parent.gameObject.SetActive(true);
			SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeInCanvasGroup (_timeAnimation, 0, 1), _tabGlobal.GetComponent<CanvasGroup> (), false);
		}
	}

	private void openHalfDelayed()
	{
		// Deactivates the full list after its fade-out has had time to finish.
		if (_chatFull.gameObject.activeSelf) {
			_chatFull.gameObject.SetActive (false);
		}
	}

    /// <summary>
    /// Hide the chat completly
    /// </summary>
    public void hideAll()
    {
		// The arrow button calls hideAll only from OPEN_HALF, so this downward move undoes the
		// upward move openHalf made when leaving HIDE.
		SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction(new Cocos2D.CCMoveBy(_timeAnimation, -Vector2.up * _distanceGoingDown * _content.transform.lossyScale.y), _content.transform, false);
		if (_contentBG.activeSelf) {
			_contentBG.SetActive (false);
		}
		if (_enableArea.activeSelf) {
			_enableArea.SetActive (false);
		}
		// Elements are deactivated one animation length later by hideAllDelayed, so their fades
		// stay visible.
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish (hideAllDelayed), _timeAnimation);
		_chatStatus = EChatStatus.HIDE;
		if (!_chatBubble.isFading () && !_chatBubble.isHidden ()) {
			_chatBubble.hide ();
		}
		SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeOutCanvasGroup (_timeAnimation, 1, 0), _tabGlobal.GetComponent<CanvasGroup> (), false);
		SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCActionFadeOutCanvasGroup (_timeAnimation, 1, 0), _tabClan.GetComponent<CanvasGroup> (), false);
    }

	private void hideAllDelayed()
	{
		_chatBG.GetComponent<Image>().enabled = false;
		// In the hidden state the arrow graphic becomes the bubble icon. openHalf swaps it back.
		_closeButton.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite ("gui_chat_bubble_icon");
		_chatFull.gameObject.SetActive (false);
		_chatSmall.gameObject.SetActive (false);
		_tabClan.transform.parent.gameObject.SetActive(false);
		_tabGlobal.transform.parent.gameObject.SetActive(false);
		_sendButton.gameObject.SetActive (false);
		_textInput.gameObject.SetActive (false);
	}

	private void setTabFirstTimeOpen()
	{
		// The flag is set before the tab click, so the click saves its choice again, to local and
		// server storage.
		_openFirtsTime = true;
		// Reads the last tab from local storage, defaulting to global. Clan is restored only if
		// the player is still in a clan.
		string msgOpen = Singleton<SaveSys>.Instance.getString ("LAST_CHAT_OPENEND", CHAT_GLOBAL, SaveSys.Mode.Local);
		if (msgOpen == CHAT_CLAN 
			&& Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan()) {
			clickInClanChat(false);
		} else {
			clickInGlobalChat(false);
		}
	}
    #endregion

    #region INPUTS
    public void clickInHalfArea()
	{
		// Only the half state opens the full view. Taps in the other states do nothing.
		if (_chatStatus == EChatStatus.OPEN_HALF) {
			openFull ();
		}
	}
    public void clickInDownArrowButton()
    {
        // The arrow cycles states: hidden opens half, full drops to half, half hides.
        switch (_chatStatus)
        {
            case EChatStatus.HIDE:
                openHalf();
                break;
            case EChatStatus.OPEN_FULL:
				openHalf();
                break;
            case EChatStatus.OPEN_HALF:
                hideAll();
                break;
        }
    }

	public void clickInChatElement(GUIChatFullMessage messageClicked)
	{
		if (canOpenBubble (messageClicked.getMessage ())) {
			_chatBubble.updateData (messageClicked);
		}
	}

	public bool canOpenBubble(ChatMessageInfo message)
	{
		// Only normal, donation-request and share-replay messages can open the bubble. Other
		// types, such as clan join or role changes, cannot.
		return message.type == TID.TID_TYPE_CHAT_MSG_NORMAL ||
			message.type == TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST ||
			message.type == TID.TID_TYPE_CHAT_MSG_SHARE_REPLAY;
	}

	public void onScrollMove(Vector2 move)
	{
		// Vertical scroll deltas within 0.001 either way are ignored. A larger delta hides an open
		// bubble.
		if ((move.y > 0.001f || move.y < -0.001f) && !_chatBubble.isFading () && !_chatBubble.isHidden ()) {
			_chatBubble.hide ();
		}
	}
    #endregion

	#region Callbacks
	private void OnDestroy()
	{
		// _chatSystem is null if init never ran.
		if (_chatSystem != null) {
			_chatSystem.dispose ();
		}
	}
	#endregion

	public TextFilter getTextFilter()
	{
		return _textFilter;
	}

	public void clickInViewInMap(string id)
	{
		// The panel drops to half only after the move to the cell succeeds.
		BigMapExtensions.idToCellThenMove (id, onSuccessfulMoveTo);
	}

	private void onSuccessfulMoveTo(Point obj)
	{
		openHalf ();
	}

	public void clickInPos(Point cell)
	{
		// The node is selected before any scene change. From the village or quest scene, the
		// target cell is queued for when the big map opens, and that scene is loaded.
		SingletonMono<TouchController>.Instance.getTouchOnBigMap ().selectNodeAt (cell);
		if (SingletonMono<SceneManager>.Instance.isVillage () ||
			SingletonMono<SceneManager>.Instance.isQuestGuy()) {
			SingletonMono<BigMap>.Instance.gotoCellWhenBigMapOpens (cell);
			SingletonMono<SceneManager>.Instance.loadBigMapScene ();
		} else {
			cell.moveToCell ();
		}
		openHalf ();
	}

	public void clickInViewClan(string clanId)
	{
		// Does nothing while a scene transition is running.
		if (SingletonMono<SceneManager>.Instance.getTransition ().isTransitionOn ()) {
			return;
		}
		// The clan id is set on the dialog before it opens, so the dialog can load that clan. The
		// panel drops to half even if no dialog is found.
		GUIDialogContent dgD = SingletonMono<GUIManager>.Instance.getGUIDialogContent (GUIManager.EDialogs.ClanDialog);
		if (dgD != null) {
			GUIClanDialog dgC = dgD.GetComponent<GUIClanDialog> ();
			dgC.setClanIdToRequest (clanId);
			SingletonMono<GUIManager>.Instance.openDialog (GUIManager.EDialogs.ClanDialog, (ICommonModel)null, (BattleMapGameEntity)null);
		}
		openHalf ();
	}

	public void clickInDonate(string playerName, string playerId)
	{
		// The recipient's name and id are passed in before the dialog opens. Unlike
		// clickInViewClan, there is no transition check here.
		GUIDialogContent dgD = SingletonMono<GUIManager>.Instance.getGUIDialogContent (GUIManager.EDialogs.DonateTroopDialog);
		if (dgD != null) {
			GUIDonateTroopDialog dgC = dgD.GetComponent<GUIDonateTroopDialog> ();
			dgC.setPlayerNameAndIdToRequest (playerName, playerId);
			SingletonMono<GUIManager>.Instance.openDialog (GUIManager.EDialogs.DonateTroopDialog, (ICommonModel)null, (BattleMapGameEntity)null);
		}
		openHalf ();
		_chatBubble.hide ();
	}

	public void clickInWatchReplay(string replayID, double replayExpireTime)
	{
		if (SingletonMono<SceneManager>.Instance.getTransition ().isTransitionOn ()) {
			return;
		}
		// The panel is collapsed and the bubble hidden before the replay download starts.
		openHalf ();
		_chatBubble.hide ();
		Singleton<DataPersistent>.Instance.getMainPlayer ().getReplaySys ().downloadAndPlayReplay (replayID, replayExpireTime);
	}

	public void clickInReport(ChatMessageInfo message)
	{
		// Report body: reporter id, reported player's id, the plain text and the message time,
		// sent as one JSON string.
		SimpleJSON.JSONNode infoToSend = SimpleJSON.JSONNode.Parse ("{}");
		infoToSend ["reporterId"] = Singleton<DataPersistent>.Instance.getMainPlayer ().getPlayerInfo ().getPlayerID ();
		infoToSend ["reporteeId"] = message.playerId;
		infoToSend ["msg"] = message.plainText;
		infoToSend ["msgDate"].AsDouble = message.timeMsg;
		Warlanders.Networking.Client.sendCmd (Warlanders.Networking.CMD.ReportBadBehaviour, infoToSend.ToString ());
		_chatBubble.hide ();
		openHalf ();
		SingletonMono<BothGUIManager>.Instance.showMessage (TID.TID_MSG_REPORT, Color.white);
	}

	/// <summary>
	/// Values saved under LAST_CHAT_OPENEND and compared in setTabFirstTimeOpen.
	/// </summary>
	private const string CHAT_GLOBAL = "GLOBAL";
	private const string CHAT_CLAN = "CLAN";
	public void clickInGlobalChat(bool force = false)
	{
		// Already on global and not forced: no refresh. Unlike clickInClanChat, the lists are
		// rebuilt here even when the panel is hidden.
		if (!force && _globalChat) {
			return;
		}
		_tabGlobal.color = Color.white;
		_tabClan.color = Color.grey;
		_globalChat = true;
		updateAllSingleMsgs ();
		updateAllFullMsgs ();
		if (!_chatBubble.isFading () && !_chatBubble.isHidden ()) {
			_chatBubble.hide ();
		}
		if (_openFirtsTime) {
			Singleton<SaveSys>.Instance.setString ("LAST_CHAT_OPENEND", CHAT_GLOBAL, SaveSys.Mode.LocalAndServer);
		}
	}

	public void clickInClanChat(bool force = false)
	{
		if (!force && !_globalChat) {
			return;
		}
		_tabGlobal.color = Color.grey;
		_tabClan.color = Color.white;
		_globalChat = false;
		// The lists are rebuilt only while the panel is visible. openHalf and openFull refill them
		// when it opens.
		if (_chatStatus != EChatStatus.HIDE) {
			updateAllSingleMsgs ();
			updateAllFullMsgs ();
		}
		if (!_chatBubble.isFading () && !_chatBubble.isHidden ()) {
			_chatBubble.hide ();
		}
		if (_openFirtsTime) {
			Singleton<SaveSys>.Instance.setString ("LAST_CHAT_OPENEND", CHAT_CLAN, SaveSys.Mode.LocalAndServer);
		}
	}

	private void onChatConnected(List<ChatMessageInfo> listMessages)
	{
		// Connection data for the global channel is applied only while that tab is active.
		// Otherwise the list is fetched again on the next tab switch.
		if (!_globalChat) {
			return;
		}
		initChat (listMessages);
	}

	public void onMessageReceive(ChatMessageInfo message)
	{
		if (!_globalChat) {
			return;
		}
		// The full list's element count is updated before the row update, so the new message has a
		// slot.
		_chatFullScroll.SetNumElements (_chatSystem.getAllMessages ().Count);
		messageReceive (message);
	}

	private void onClanChatConnected(List<ChatMessageInfo> listMessages)
	{
		if (_globalChat) {
			return;
		}
		initClanChat (listMessages);
	}

	public void onClanMessageReceive(ChatMessageInfo message)
	{
		if (_globalChat) {
			return;
		}
		// Same as onMessageReceive, but sized from the clan message list.
		_chatFullScroll.SetNumElements (_chatSystem.getAllClanMessages ().Count);
		messageReceive (message);
	}

	public ChatSystem getChatSys()
	{
		return _chatSystem;
	}

	public void specialMsgRequestDonation()
	{
		SimpleJSON.JSONNode json = getMsgAlwaysInfo (TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST);
		// Donation requests carry a text id rather than free text, plus the current support value
		// and the maximum capacity.
		json ["payload"] ["textTID"].AsInt = (int)TID.TID_MSG_CHAT_MSG_REQ;
		json ["payload"] ["player"] = getPlayerNodeInfo ();
		SupportSys sys = Singleton<DataPersistent>.Instance.getMainPlayer ().getSupportSys ();
		int capacityLeft = sys.getHousingSpaceAllUnits();
		int maxCapacity = sys.getMaxHousingSpace();
		json ["payload"] ["currSupp"].AsInt = capacityLeft;
		json ["payload"] ["maxSupp"].AsInt = maxCapacity;
		sendSpecialMsg (json);
	}

	public void specialMsgDonationDone(string playerName, UnitProfiles units, float arriveIn)
	{
		SimpleJSON.JSONNode json = getMsgAlwaysInfo (TID.TID_TYPE_CHAT_MSG_DONATION_DONE);
		json ["payload"] ["textTID"].AsInt = (int)TID.TID_MSG_CHAT_MSG_DNT;
		json ["payload"] ["enemyName"] = playerName;
		json ["payload"] ["time"].AsFloat = arriveIn;
		SimpleJSON.JSONArray arr = new SimpleJSON.JSONArray ();
		// Each unit becomes a compact entry: t is the unit id, n the count and l the level. For
		// example, 5 units at level 2 give t, n 5 and l 2.
		foreach (UnitProfiles.UnitP up in units.getUnitPrototypes()) {
			SimpleJSON.JSONNode tr = SimpleJSON.JSONNode.Parse ("{}");
			tr ["t"].AsInt = (int)up.tid;
			tr ["n"].AsInt = (int)up.count;
			tr ["l"].AsInt = (int)up.level;
			arr.Add (tr);
		}
		json ["payload"] ["donation"] = arr;
		sendSpecialMsg (json);
	}

	public void specialMsgJoinToClan()
	{
		SimpleJSON.JSONNode json = getMsgAlwaysInfo (TID.TID_TYPE_CHAT_MSG_CLAN_JOIN);
		json ["payload"] ["textTID"].AsInt = (int)TID.TID_MSG_CHAT_MSG_CLAN_JOIN;
		sendSpecialMsg (json);
	}

	public void specialMsgLeftToClan()
	{
		SimpleJSON.JSONNode json = getMsgAlwaysInfo (TID.TID_TYPE_CHAT_MSG_CLAN_LEFT);
		json ["payload"] ["textTID"].AsInt = (int)TID.TID_MSG_CHAT_MSG_CLAN_LEFT;
		sendSpecialMsg (json);
	}

	public void specialMsgKickOutClan(string playerName)
	{
		// enemyName holds the name of the affected player, and clanRole the new role id for
		// promotions and demotions.
		SimpleJSON.JSONNode json = getMsgAlwaysInfo (TID.TID_TYPE_CHAT_MSG_CLAN_KICK_OUT);
		json ["payload"] ["textTID"].AsInt = (int)TID.TID_MSG_CHAT_MSG_CLAN_KICKOUT;
		json ["payload"] ["enemyName"] = playerName;
		sendSpecialMsg (json);
	}

	public void specialMsgPromotedClan(string playerName, int newRoleTID)
	{
		SimpleJSON.JSONNode json = getMsgAlwaysInfo (TID.TID_TYPE_CHAT_MSG_CLAN_PROMOTE);
		json ["payload"] ["textTID"].AsInt = (int)TID.TID_MSG_CHAT_MSG_CLAN_PROMOTE;
		json ["payload"] ["enemyName"] = playerName;
		json ["payload"] ["clanRole"].AsInt = newRoleTID;
		sendSpecialMsg (json);
	}

	public void specialMsgDemotedClan(string playerName, int newRoleTID)
	{
		SimpleJSON.JSONNode json = getMsgAlwaysInfo (TID.TID_TYPE_CHAT_MSG_CLAN_DEMOTE);
		json ["payload"] ["textTID"].AsInt = (int)TID.TID_MSG_CHAT_MSG_CLAN_DEMOTE;
		json ["payload"] ["enemyName"] = playerName;
		json ["payload"] ["clanRole"].AsInt = newRoleTID;
		sendSpecialMsg (json);
	}

	public void specialMsgShareReplay(GarnoVik.Replay.IShortReplayLog replay, bool postInClanMsg)
	{
		SimpleJSON.JSONNode json = getMsgAlwaysInfo (TID.TID_TYPE_CHAT_MSG_SHARE_REPLAY);
		// Top-level sender fields: playerID repeats the value from getMsgAlwaysInfo, and level,
		// honor and crowns are added beside it.
		json ["playerID"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		json ["playerLevel"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
		json ["playerHonor"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getHonor();
		json ["playerCrown"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
		SimpleJSON.JSONNode payload = json ["payload"];
		payload ["replayID"] = replay.getReplayID();
		payload ["replayExpireTime"].AsDouble = replay.getExpireTime();
		// The battle percentage is stored as a truncated integer. For example, 0.756 gives 75.
		payload ["d"].AsInt = (int)(replay.getBattlePercentage() * 100);
		int attCrDif;
		int defCrDif;
		// The out parameters come back in defender, attacker order. PCrownsDif goes with the player
		// card (the attacker) and ECrownsDif with the enemy card (the defender).
		replay.getCrownsBattleDiff(out defCrDif, out attCrDif);
		payload ["PCrownsDif"].AsInt = attCrDif;
		payload ["ECrownsDif"].AsInt = defCrDif;
		// The payload player card describes the attacker and the enemy card the defender. Clan
		// fields are written only when that side has clan info.
		payload ["player"]["playerName"] = replay.getAttackerName();
		payload ["player"]["playerLevel"].AsInt = replay.getAttackerLevel();
		payload ["player"]["playerHonor"].AsInt = replay.getAttackerHonor();
		payload ["player"]["playerCrown"].AsInt = replay.getAttackerCrowns();
		if (replay.getAtkClanInfo () != null) {
			payload ["player"]["clanID"] = replay.getAtkClanInfo().id;
			payload ["player"]["clanTag"] = replay.getAtkClanInfo().tag;
			payload ["player"]["clanHonor"].AsInt = replay.getAtkClanInfo().honor;
			payload ["player"]["clanBannerColor"].AsInt = replay.getAtkClanInfo().iconBannerColor;
			payload ["player"]["clanIcon"].AsInt = replay.getAtkClanInfo().iconSymbol;
			payload ["player"]["clanIconColor"].AsInt = replay.getAtkClanInfo().iconSymbolColor;
		}
		payload ["enemy"]["playerName"] = replay.getDefenderName();
		payload ["enemy"]["playerLevel"].AsInt = replay.getDefenderLevel();
		payload ["enemy"]["playerHonor"].AsInt = replay.getDefenderHonor();
		payload ["enemy"]["playerCrown"].AsInt = replay.getDefenderCrowns();
		if (replay.getDefClanInfo () != null) {
			payload ["enemy"]["clanID"] = replay.getDefClanInfo().id;
			payload ["enemy"]["clanTag"] = replay.getDefClanInfo().tag;
			payload ["enemy"]["clanHonor"].AsInt = replay.getDefClanInfo().honor;
			payload ["enemy"]["clanBannerColor"].AsInt = replay.getDefClanInfo().iconBannerColor;
			payload ["enemy"]["clanIcon"].AsInt = replay.getDefClanInfo().iconSymbol;
			payload ["enemy"]["clanIconColor"].AsInt = replay.getDefClanInfo().iconSymbolColor;
		}
		// The caller chooses the channel, unlike the other special messages, which use the clan
		// default.
		sendSpecialMsg (json, postInClanMsg);
	}

	public void specialMsgOnlineClan()
	{

	}

	public void specialMsgOfflineClan()
	{

	}
	
	public SimpleJSON.JSONNode getMsgAlwaysInfo(TID type = TID.TID_TYPE_CHAT_MSG_NORMAL)
	{
		// Common envelope for every outgoing message: type, current time in seconds, sender id and
		// name, and an empty payload object for callers to fill.
		SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse ("{}");
		json ["type"].AsInt = (int)type;
		json ["time"].AsDouble = SingletonMono<GlobalTimePlanner>.Instance.nowSec ();
		json ["playerID"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		json ["playerName"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
		json ["payload"] = SimpleJSON.JSONNode.Parse ("{}");
		return json;
	}

	public SimpleJSON.JSONNode getPlayerNodeInfo()
	{
		// Sender card for payload.player. The clan fields are present only while the main player
		// is in a clan.
		SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse ("{}");
		Player p = Singleton<DataPersistent>.Instance.getMainPlayer();
		json["playerID"] = p.getPlayerInfo().getPlayerID();
		json["playerName"] = p.getPlayerInfo().getPlayerName();
		json["playerLevel"].AsInt = p.getPlayerInfo().getPlayerLevel();
		json["playerHonor"].AsInt = p.getPlayerInfo().getHonor();
		json["playerCrown"].AsInt = p.getPlayerInfo().getCrowns();
		if (p.getClanSys().hasClan()) {
			json["clanID"] = p.getClanSys().getClanInfo().id;
			json["clanTag"] = p.getClanSys().getClanInfo().tag;
			json["clanHonor"].AsInt = p.getClanSys().getClanInfo().honor;
			json["clanBannerColor"].AsInt = p.getClanSys().getClanInfo().iconBannerColor;
			json["clanIcon"].AsInt = p.getClanSys().getClanInfo().iconSymbol;
			json ["clanIconColor"].AsInt = p.getClanSys().getClanInfo().iconSymbolColor;
		}
		return json;
	}
}
