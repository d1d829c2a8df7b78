/*
 * Tracks the clan the player belongs to and reacts to clan changes. setClanInfo is the single
 * entry point for a new or cleared clan. It moves the socket subscription for kick-out messages to
 * the new clan's tag and records the first-join event once. It also notifies listeners, refreshes
 * big-map names and fires the join/leave trigger. A kick-out message for this player clears the
 * clan through the same method, and requestTroops checks for a full camp and a cooldown before
 * asking the chat for donations.
 */
using System;
using Warlanders.Networking;
using SocketIO;
using GarnoVik.Loading;

public class ClanSys
{
	public delegate void OnClanInfoChange(ClanInfo clanInfo);
	public event OnClanInfoChange OnClanInfoChangeEvent = null;

	public const string CLAN_LEAVE_SOCKET = "LeaveClan";
	
	private ClanInfo _clanInfo; //Caches the most recently requested clan

    private bool _leavingClan; // Flag to avoid kicking out if the player is leaving the clan
	
    private bool _isSuscribeToLeave = false;
	
	private bool _registered;
	
	private bool _firtsTimeJoin;
	
	private double _timeNextRequest;
	
	public ClanSys(bool isMainP)
	{
		// Only the main player's instance unsubscribes from CLAN_LEAVE_SOCKET in dispose.
		if(isMainP) _registered = true;
		else _registered = false;
		
		// True once the key has been saved, so the first-join event is not sent again.
		_firtsTimeJoin = Singleton<SaveSys>.Instance.existKey("JOIN_CLAN_FIRST_TIME", string.Empty);
	}
	
	public bool hasClan()
	{
		// A clan object with an empty or null id counts as no clan.
		return _clanInfo != null && !String.IsNullOrEmpty(_clanInfo.id);
	}

	public ClanInfo getClanInfo()
	{
		return _clanInfo;
	}
	
	public void setClanInfo(ClanInfo clanInfo)
	{
		if(clanInfo == null) // The player's leaving or the clan has been destroyed
		{
			if(_clanInfo != null)
			{
				Client.Socket.Off(Utils.CMDToString(CMD.LeaveClan) + ":" + _clanInfo.tag, onKickOutMe); // Unsuscribe to previous clan
			}
		}
		else
		{
			if(_clanInfo != null)
			{
				// When the tag is the same, the existing subscription is kept, so the handler is
				// not added twice.
				if(clanInfo.tag != _clanInfo.tag)
				{
					Client.Socket.Off(Utils.CMDToString(CMD.LeaveClan) + ":" + _clanInfo.tag, onKickOutMe); // Unsuscribe to previous clan
					Client.Socket.On(Utils.CMDToString(CMD.LeaveClan) + ":" + clanInfo.tag, onKickOutMe); // Suscribe to socket with clan's tag
				}
			}
			else
			{
				Client.Socket.On(Utils.CMDToString(CMD.LeaveClan) + ":" + clanInfo.tag, onKickOutMe); // Suscribe to socket with clan's tag
			}
		}
		
		// This checks the clan held before this call, so the first-join event goes out on a later
		// update made while the player is already in a clan.
		if(!_firtsTimeJoin && _clanInfo != null && !String.IsNullOrEmpty(_clanInfo.id))
		{
			CustomEventsSystem.sendEvent_join_clan_first_time();
			Singleton<SaveSys>.Instance.setString("JOIN_CLAN_FIRST_TIME", "1", SaveSys.Mode.LocalAndServer);
			_firtsTimeJoin = true;
		}

		_clanInfo = clanInfo;

        // Listeners receive the new value, which may be null.
        if(OnClanInfoChangeEvent != null)
        {
            OnClanInfoChangeEvent(_clanInfo);
        }

		updateClanGUI(_clanInfo != null, false);
		
		if(Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getTriggerSys().trigger(TriggerSystem.ETrigger.JOIN_LEAVE_CLAN);
		}
	}

	private void onKickOutMe(SocketIOEvent obj) // Displayed if the player's kicked out of the clan
	{
		if(!SingletonMono<SceneManager>.Instance.isVillage() && !SingletonMono<SceneManager>.Instance.isBigMapScene())
		{
			return;
		}
		if(!hasClan() || _leavingClan) return; // If for some reason the player receives this event when not in a clan we will ignore it
		
		// Acts only when both the clan id and the player id in the message match this clan and
		// this player.
		if(obj.dataNode["ci"].Value == _clanInfo.id && obj.dataNode["pid"].Value == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID())
		{
            UnityEngine.Debug.Log("Leaving " + hasClan() + " - " + _leavingClan);
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_KICKED_OUT_MESSAGE, UnityEngine.Color.white, "<current>", _clanInfo.name);
            // Clearing the clan also removes the subscription for its tag.
            setClanInfo(null);
            if (SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog).getDialog().isVisible()) 
            {
                SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ClanDialog);
            }
		}
	}
	
	private void updateClanGUI(bool hasClan, bool kickOut = false) // Hides or shows every UI element related to clans
	{
		if(SingletonMono<SceneManager>.Instance.isBigMapScene())
		{			
			SingletonMono<BigMap>.Instance.getGraph().updateAllNodesNames();
		}
	} 
	
	private void requestClanInfo()
	{
		// Needs a current clan; the answer replaces the stored info through setClanInfo.
		Client.sendCmd(CMD.RequestClanInfo, onClanAnswer, _clanInfo.id); // Request the clan's most recent info	
	}
	
	private void onClanAnswer(ClientAction cl) // Callback for when we're loading a clan
	{
		if(cl.success())
		{						
	    	setClanInfo(new ClanInfo(cl.getResponse()["c"]));
		}
	}	
	
	public void setLeavingClan(bool leavingClan)
	{
		_leavingClan = leavingClan;
	}
	
	public void dispose()
	{
        if (_registered)
        {
            Client.Socket.Off(CLAN_LEAVE_SOCKET, onKickOutMe);
        }
        if (_clanInfo != null)
        {
            Client.Socket.Off(Utils.CMDToString(CMD.LeaveClan) + ":" + _clanInfo.tag, onKickOutMe);
        }
	}	
	
	public bool belongsToMyClan(string clanId)
	{
		return hasClan() && _clanInfo.id.Equals(clanId);
	}
	
	public bool requestTroops()
	{
		// A camp at or above its maximum housing space blocks the request before the cooldown is
		// checked.
		if(Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getHousingSpaceAllUnits() >= Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getMaxHousingSpace())
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_REQUEST_SUPPORT_ERROR_FULL_CAMP, UnityEngine.Color.red);	
			return false;
		}
		
		double now = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
		
		if(_timeNextRequest > now)
		{ 	
			float timeLeft = ((float)(_timeNextRequest - now));
			// Seconds left are rounded up, so 12.3 seconds shows as 13.
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_REQUEST_SUPPORT_ERROR_WAIT_TIME, UnityEngine.Color.red, "<current>", UnityEngine.Mathf.CeilToInt(timeLeft).ToString());
			return false;
	    }
	
		// The cooldown is set only by a successful request; it starts at zero, so the first
		// request is never delayed.
		_timeNextRequest = now + BaseModel<GlobalsModel>.FindByName("TIME_BETWEEN_REQUEST_TROOPS_IN_SEC").NumberValue;
		
		SingletonMono<GUIManager>.Instance.getChat().specialMsgRequestDonation();
		
		return true;
	}
	
	public double getTimeNextRequest()
	{
		return _timeNextRequest;
	}
}
