using System.Collections.Generic;
using UnityEngine;
using System;
using Helpshift;

//Helpshift interface for alerts
public class HelpshiftManager : SingletonMono<HelpshiftManager> {

    /// <summary>
    /// Player details are passed to Helpshift as metadata, and unread-message counts are reported
    /// through OnNumberUnreadMessages.
    /// </summary>
    public delegate void HelpshiftDelegate();
	public event HelpshiftDelegate OnInitHelpshift;
    public delegate void HelpshiftUnreadMessages(int numberUnreadMessages);
    public event HelpshiftUnreadMessages OnNumberUnreadMessages;

    private const string API_KEY = "YOUR_HELPSHIFT_API_KEY";
    private const string DOMAIN_NAME = "YOUR_HELPSHIFT_DOMAIN";
    private const string APP_ID_IOS = "YOUR_HELPSHIFT_APP_ID_IOS";
    private const string APP_ID_ANDROID = "YOUR_HELPSHIFT_APP_ID_ANDROID";

    private const string SERVER_TIME = "Server Time";
    private const string CREDENTIALS = "Credentials";
    private const string PLAYER_ID = "Player ID";
    private const string CREATION_DATE = "Creation Date";
    private const string SESSIONS = "Sessions";
    private const string NAME = "Name";
    private const string CROWNS = "Crowns";
    private const string LEVEL = "Level";
    private const string POSITION = "Position";
    private const string GEMS = "Gems";
    private const string BUILDER = "Builders";
    private const string PURCHASE_TOTAL_GEMS = "Purchase Total Gems";
    private const string PURCHASE_LAST_PRICE = "Purchase Last Price";
    private const string PURCHASE_LAST_TID = "Purchase Last TID";
    private const string CLAN_ID = "Clan id";
    private const string CLAN_TAG = "Clan tag";
    private const string CLAN_ROLE = "Clan role";
    private const string CLAN_MEMBERS = "Clan members";

    private Helpshift.HelpshiftSdk _manager;
    private bool _init = false;
    private bool _helpShiftOpen = false;


    /// <summary>
    /// Init the HelpShift plugin
    /// </summary>
    private void Awake()
    {
        base.Awake();
        init();
    }

    private void Start()
    {
        init();
    }

    /// <summary>
    /// Initializes the HelpShift plugin
    /// </summary>
    private void init()
    {
        //Api key, domain name and app id can be found in your helpshift settings
        //Domain name is everything after https://, eg: domain.helpshift.com
        var config = new Dictionary<string, object>(); 
        // The SDK sends its callbacks to the GameObject with this name. The object holding this
        // component must be named "HelpshiftManager" for the public and private callback methods
        // below to be reached.
        config.Add("unityGameObject", "HelpshiftManager");

        //Initialize singleton and pass settings
        _manager = Helpshift.HelpshiftSdk.getInstance();
        _manager.install(API_KEY, DOMAIN_NAME, APP_ID_ANDROID, config);
        _manager.registerDelegates();

        // _init is set before OnInitHelpshift fires, so listeners that call isInit() already see
        // true.
        _init = true;
		if (OnInitHelpshift != null) {
            OnInitHelpshift();
		}

        //check notifications every 5 seconds
        InvokeRepeating("checkAmountUnreadMessages", 5f, 5f);
    }

    public bool isInit()
    {
        return _init;
    }

    public void checkAmountUnreadMessages()
    {
        if (_init)
        {
            // The count is not returned here. It comes back later through
            // didReceiveNotificationCount.
            _manager.getNotificationCount(true);
        }
    }

    public bool hasConversationInCache()
    {
        // This reads the cached count right away, without waiting for a refresh.
        return _manager.getNotificationCount(false) > 0;
    }

    /// <summary>
    /// Displays the HelpShift modal
    /// </summary>
    public void showFAQs()
    {
        // _helpShiftOpen stops a second open while one is showing.
        if (_helpShiftOpen)
        {
            return;
        }
        _helpShiftOpen = true;


        // The time planner calls enableHelpShiftBoolean to clear the flag. showConversation has no
        // such timer, so there the flag is cleared only by helpshiftSessionEnded or a timer left
        // by showFAQs.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1, enableHelpShiftBoolean, 1F);

        if (_init)
        {
            _manager.showFAQs();

            updateMetaData(null); //Update info
    	}

    }

    private void enableHelpShiftBoolean()
    {
        _helpShiftOpen = false;
    }

    public void showConversation()
    {
        if (_helpShiftOpen)
        {
            return;
        }
        _helpShiftOpen = true;
        if (_init)
        {
            _manager.showConversation();
            updateMetaData(null); //Update info
        }
    }
    /// <summary>
    /// Update the metadata that help developer to detail what is the real scenario, for example
    /// name of the user, level, are included
    /// </summary>
    private void helpshiftSessionBegan()
    {
        // This is called by the SDK by name, so renaming it stops the callback.
        _helpShiftOpen = true;
        updateMetaData(null); //Update info
    }

    /// <summary>
    /// Close the Helpshift modal window
    /// </summary>
    private void helpshiftSessionEnded()
    {
        checkAmountUnreadMessages();
        _helpShiftOpen = false;
    }

    /// <summary>
    /// Wen the player start a new conversation we need to send the information again
    /// </summary>
    /// <param name="newConversationMessage">New conversation message.</param>
    public void newConversationStarted(string newConversationMessage)
    {
        // The argument is not read by updateMetaData. Any value works.
        updateMetaData(string.Empty);
    }

    /// <summary>
    /// Each time that a new reply is done from the player . Here add funtionallity if we need to show
    /// Information regard a new message is received by the player.
    /// </summary>
    /// <param name="newMessage">New message.</param>
    public void userRepliedToConversation(string newMessage)
    {
        updateMetaData(string.Empty);
    }

    /// <summary>
    /// User completes thefeedback.
    /// </summary>
    public void userCompletedCustomerSatisfactionSurvey(int rating, string feedback)
    {
        updateMetaData(string.Empty);
    }
    /// <summary>
    /// Send important data to Helpshift
    /// </summary>
    private void updateMetaData(string noData)
    {
        // If collecting fails, the keys already added stay and the error text is added, so
        // metadata is still sent. Each key is added at most once per path, because Dictionary.Add
        // throws on duplicates.
        Dictionary<string, object> data = new Dictionary<string, object>();
        try
        {
            //Fill the data with the necessary information
            data.Add(SERVER_TIME, string.Empty);
            data.Add(CREDENTIALS, "ID:" + Warlanders.Networking.Client.GameClient.getID());
            // With no main player, only server time and credentials are sent.
            if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
            {

                Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();

                data.Add(PLAYER_ID, mainPlayer.getPlayerInfo().getPlayerID());
                data.Add(CREATION_DATE, string.Empty);
                data.Add(SESSIONS, string.Empty);
                data.Add(NAME, mainPlayer.getPlayerInfo().getPlayerName());
                data.Add(CROWNS, mainPlayer.getPlayerInfo().getCrowns().ToString());
                data.Add(LEVEL, mainPlayer.getPlayerInfo().getPlayerLevel());
                // The position is sent as text, for example "(12,34)".
                data.Add(POSITION, "(" + mainPlayer.getPlayerInfo().getMapCell().x + "," + mainPlayer.getPlayerInfo().getMapCell().y + ")");
               
                data.Add(GEMS, mainPlayer.getResourceM().getCurrentValue(EResource.GEMS));
                data.Add(BUILDER, mainPlayer.getResourceM().getMaxValue(EResource.BUILDER));

                string clanId = string.Empty;
                string clanTag = string.Empty;
                string clanRol = string.Empty;
                string clanMembers = string.Empty;
                if (mainPlayer.getClanSys().hasClan())
                {
                    ClanInfo clanInfo = mainPlayer.getClanSys().getClanInfo();
                    clanId = clanInfo.id;
                    data.Add(CLAN_ID, clanId);

                    clanTag = clanInfo.tag;
                    data.Add(CLAN_TAG, clanTag);

                    string playerClanRol = string.Empty;
                    // Members are searched from last to first, stopping at the first match. The
                    // role stays empty if the player is not in the list.
                    for (int i = clanInfo.members.Count-1; string.IsNullOrEmpty(playerClanRol) && i >= 0; i--)
                    {
                        if (clanInfo.members[i].id == mainPlayer.getPlayerInfo().getPlayerID())
                        {
                            playerClanRol = ClanRoleModel.getRoleByID(clanInfo.members[i].role).Name;
                        }
                    }
                    clanRol = playerClanRol;
                    data.Add(CLAN_ROLE, clanRol);

                    clanMembers = clanInfo.members.Count.ToString();
                    data.Add(CLAN_MEMBERS, clanMembers);
                }
                else //Default none
                {
                    data.Add(CLAN_ID, clanId);
                    data.Add(CLAN_TAG, clanTag);
                    data.Add(CLAN_ROLE, clanRol);
                    data.Add(CLAN_MEMBERS, clanMembers);
                }
            }
        }
        catch (Exception e)
        {
            data.Add("Error Collecting Data", e.ToString());
        }

        _manager.updateMetaData(data);
    }

    /// <summary>
    /// Method call due SendMessage made from SDK
    /// Eg: this gets called from the native code with the notification count whenever it is refreshed
    /// Number of unread messages are send here.  Id zero there is no unread messages or the user did not read them yet
    /// </summary>
    /// <param name="count">Count.</param>
    public void didReceiveNotificationCount(string count)
    {
        int numberUnreadMessages = 0;
        try
        {
            // The SDK sends the count as text. Surrounding whitespace is trimmed, so " 3 " gives
            // 3. Null or non-numeric text counts as 0.
            numberUnreadMessages = Convert.ToInt32((count.Trim()));
        } catch
        {
            numberUnreadMessages = 0;
        }

        if (OnNumberUnreadMessages != null)
        {
            OnNumberUnreadMessages(numberUnreadMessages);
        }
    }

    /// <summary>
    /// Method call due SendMessage made from SDK
    /// Eg: this gets called from the native code with the notification count whenever it is refreshed
    /// The different methods are because in Android there are different call until android 4 
    /// </summary>
    /// <param name="count">Count.</param>
    public void didReceiveInAppNotificationCount(string count)
    {
        // This forwards to the same handler, so both SDK callbacks raise the same event.
        didReceiveNotificationCount(count);
    }
}
