using System.Collections.Generic;
using SimpleJSON;
using SocketIO;
using Warlanders.Networking;

/// <summary>
/// The global and clan chat over the game socket. Once the socket is up it joins with "ChatJoin"
/// (player id, name and clan id); the server answers "ChatHistory" with both channels' recent
/// messages and relays every "ChatMsg" (global) and "ClanChatMsg" (clan) message, the sender's own
/// included.
/// </summary>
public class ChatSystem
{
	public const string CHAT_JOIN = "ChatJoin";
	public const string CHAT_HISTORY = "ChatHistory";
	public const string CHAT_MSG = "ChatMsg";
	public const string CLAN_CHAT_MSG = "ClanChatMsg";
	public const int MAX_MESSAGES = 100;

	public delegate void ChatConnected(List<ChatMessageInfo> listMessages);
	public delegate void ChatMessageReceived(ChatMessageInfo message);

	public event ChatConnected OnChatConnected;
	public event ChatMessageReceived OnChatMessageReceived;
	public event ChatConnected OnClanChatConnected;
	public event ChatMessageReceived OnClanChatMessageReceived;

	private List<ChatMessageInfo> _messages = new List<ChatMessageInfo>();
	private List<ChatMessageInfo> _clanMessages = new List<ChatMessageInfo>();
	private ClanSys _clanSys;

	public ChatSystem()
	{
		Client.Socket.On(CHAT_HISTORY, onHistory);
		Client.Socket.On(CHAT_MSG, onMessage);
		Client.Socket.On(CLAN_CHAT_MSG, onClanMessage);
		Client.registerOnSocketStateChanded(onSocketStateChanged);
		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		if (mainPlayer != null)
		{
			// A new clan brings its own channel.
			_clanSys = mainPlayer.getClanSys();
			_clanSys.OnClanInfoChangeEvent += onClanInfoChange;
		}
		if (Client.Socket.IsConnected)
		{
			fillMyData();
		}
	}

	private void onSocketStateChanged(bool connected)
	{
		if (connected)
		{
			fillMyData();
		}
	}

	private void onClanInfoChange(ClanInfo clanInfo)
	{
		if (Client.Socket.IsConnected)
		{
			fillMyData();
		}
	}

	/// <summary>
	/// Joins again with the main player's current name and clan, for example once the tutorial has
	/// given the player a name.
	/// </summary>
	public void fillMyData()
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		if (player == null)
		{
			return;
		}
		JSONNode join = JSONNode.Parse("{}");
		join["playerID"] = player.getPlayerInfo().getPlayerID();
		join["playerName"] = player.getPlayerInfo().getPlayerName();
		join["clanID"] = player.getClanSys().hasClan() ? player.getClanSys().getClanInfo().id : string.Empty;
		Client.emitCmd(CHAT_JOIN, join.ToString());
	}

	private void onHistory(SocketIOEvent e)
	{
		fillList(_messages, e.dataNode["global"]);
		fillList(_clanMessages, e.dataNode["clan"]);
		if (OnChatConnected != null)
		{
			OnChatConnected(_messages);
		}
		if (OnClanChatConnected != null)
		{
			OnClanChatConnected(_clanMessages);
		}
	}

	private void fillList(List<ChatMessageInfo> list, JSONNode messages)
	{
		list.Clear();
		JSONArray array = messages.AsArray;
		if (array == null)
		{
			return;
		}
		foreach (JSONNode message in array)
		{
			addMessage(list, new ChatMessageInfo(message));
		}
	}

	private void addMessage(List<ChatMessageInfo> list, ChatMessageInfo message)
	{
		list.Add(message);
		// Only the newest messages are kept.
		if (list.Count > MAX_MESSAGES)
		{
			list.RemoveAt(0);
		}
	}

	private void onMessage(SocketIOEvent e)
	{
		ChatMessageInfo message = new ChatMessageInfo(e.dataNode);
		addMessage(_messages, message);
		if (OnChatMessageReceived != null)
		{
			OnChatMessageReceived(message);
		}
	}

	private void onClanMessage(SocketIOEvent e)
	{
		ChatMessageInfo message = new ChatMessageInfo(e.dataNode);
		addMessage(_clanMessages, message);
		if (OnClanChatMessageReceived != null)
		{
			OnClanChatMessageReceived(message);
		}
	}

	public void sendMessage(JSONNode json, bool clanMsg)
	{
		Client.emitCmd(clanMsg ? CLAN_CHAT_MSG : CHAT_MSG, json.ToString());
	}

	public List<ChatMessageInfo> getAllMessages()
	{
		return _messages;
	}

	public List<ChatMessageInfo> getAllClanMessages()
	{
		return _clanMessages;
	}

	public void dispose()
	{
		if (Client.Socket != null)
		{
			Client.Socket.Off(CHAT_HISTORY, onHistory);
			Client.Socket.Off(CHAT_MSG, onMessage);
			Client.Socket.Off(CLAN_CHAT_MSG, onClanMessage);
			Client.unRegisterOnSocketStateChanded(onSocketStateChanged);
		}
		if (_clanSys != null)
		{
			_clanSys.OnClanInfoChangeEvent -= onClanInfoChange;
		}
		OnChatConnected = null;
		OnChatMessageReceived = null;
		OnClanChatConnected = null;
		OnClanChatMessageReceived = null;
	}
}
