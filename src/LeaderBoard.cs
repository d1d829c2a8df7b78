using System;
using SimpleJSON;
using Warlanders.Networking;

/// <summary>
/// The crown leaderboards as the game server ranks them: the top players or clans (capacity
/// places), the own place (0-based, -1 when unranked), last week's top three and the server time
/// of the next honor payout. A request's answer is kept until load*Sync turns it into entries.
/// Answer of GetLeaderBoard / GetClanLeaderBoard (argument: capacity):
/// {"lb":[{"pid","pn","ci","cn","cr"}...], "r":own place, "lw":[three entries], "hpct":time}.
/// </summary>
public class LeaderBoard
{
	public event Action OnReqArrived;
	public event Action OnClanReqArrived;

	private int _capacity;
	private bool _reqArrived;
	private bool _disposed;
	private JSONNode _answer;

	private LBEntry[] _entries;
	private LBEntry[] _lastTopThree;
	private int _rank = -1;
	private double _nextHonorPayoutCt;

	public LeaderBoard(int capacity)
	{
		_capacity = capacity;
		_entries = emptyEntries(capacity);
		_lastTopThree = emptyEntries(3);
	}

	public void reqLeaderBoard()
	{
		_reqArrived = false;
		Client.sendCmd(CMD.GetLeaderBoard, onLeaderBoardAnswer, _capacity.ToString());
	}

	public void reqClanLeaderBoard()
	{
		_reqArrived = false;
		Client.sendCmd(CMD.GetClanLeaderBoard, onClanLeaderBoardAnswer, _capacity.ToString());
	}

	private void onLeaderBoardAnswer(ClientAction action)
	{
		if (!keepAnswer(action))
			return;
		if (OnReqArrived != null)
			OnReqArrived();
	}

	private void onClanLeaderBoardAnswer(ClientAction action)
	{
		if (!keepAnswer(action))
			return;
		if (OnClanReqArrived != null)
			OnClanReqArrived();
	}

	private bool keepAnswer(ClientAction action)
	{
		if (_disposed || !action.success())
			return false;
		_answer = action.getResponse();
		_reqArrived = true;
		return true;
	}

	public bool doesReqArrived()
	{
		return _reqArrived;
	}

	public void loadLeaderBoardSync()
	{
		load();
	}

	public void loadClanLeaderBoardSync()
	{
		load();
	}

	private void load()
	{
		_entries = emptyEntries(_capacity);
		JSONArray lb = _answer["lb"].AsArray;
		for (int i = 0; i < lb.Count && i < _capacity; i++)
		{
			_entries[i] = parseEntry(lb[i]);
		}
		_lastTopThree = emptyEntries(3);
		JSONArray lw = _answer["lw"].AsArray;
		for (int i = 0; i < lw.Count && i < 3; i++)
		{
			_lastTopThree[i] = parseEntry(lw[i]);
		}
		_rank = _answer["r"].Value == string.Empty ? -1 : _answer["r"].AsInt;
		_nextHonorPayoutCt = _answer["hpct"].AsDouble;
	}

	private static LBEntry parseEntry(JSONNode node)
	{
		LBEntry entry = new LBEntry();
		entry.playerId = node["pid"].Value;
		entry.name = node["pn"].Value;
		entry.clanId = node["ci"].Value;
		entry.clanName = node["cn"].Value;
		entry.crows = node["cr"].AsInt;
		return entry;
	}

	private static LBEntry[] emptyEntries(int count)
	{
		LBEntry[] entries = new LBEntry[count];
		for (int i = 0; i < count; i++)
		{
			entries[i] = new LBEntry();
		}
		return entries;
	}

	public LBEntry[] getPlayers()
	{
		return _entries;
	}

	public LBEntry[] getClans()
	{
		return _entries;
	}

	public LBEntry[] getLastTopThreePlayers()
	{
		return _lastTopThree;
	}

	public LBEntry[] getLastTopThreeClans()
	{
		return _lastTopThree;
	}

	public int getPlayerRank()
	{
		return _rank;
	}

	public int getClanRank()
	{
		return _rank;
	}

	public double getNextHonorPayoutCt()
	{
		return _nextHonorPayoutCt;
	}

	/// <summary>
	/// Answers that arrive afterwards are dropped.
	/// </summary>
	public void dispose()
	{
		_disposed = true;
		OnReqArrived = null;
		OnClanReqArrived = null;
	}
}
