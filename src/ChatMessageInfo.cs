/*
 * The constructor reads the type, time and sender from the top level, then builds everything else
 * from the "payload" node. That includes the PayLoad details, two PlayerData cards from "player"
 * and "enemy", and the donated units listed under "donation". Nested classes read their own keys,
 * so the JSON key names live next to each field that uses them.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One chat message read from the JSON GUIChat sends: the type, time and sender on top, and the rest
/// under "payload" (text, text TID, the sender's and the other player's cards, donation, replay).
/// </summary>
public class ChatMessageInfo
{
	/// <summary>
	/// A player card: "playerName", "playerLevel", "playerHonor", "playerCrown" and, for clan members,
	/// the clan fields.
	/// </summary>
	public class PlayerData
	{
		public string name;
		public int level;
		public int honor;
		public int crown;
		public string clanId;
		public string clanTag;
		public int clanHonor;
		public int clanBannerColor;
		public int clanIcon;
		/// <summary>
		/// Filled from the "clanIconColor" key even though the field is named clanColor.
		/// </summary>
		public int clanColor;

		public PlayerData(JSONNode node)
		{
			name = node["playerName"].Value;
			level = node["playerLevel"].AsInt;
			honor = node["playerHonor"].AsInt;
			crown = node["playerCrown"].AsInt;
			// The key is spelled "clanID" with a capital ID, unlike the field.
			clanId = node["clanID"].Value;
			clanTag = node["clanTag"].Value;
			clanHonor = node["clanHonor"].AsInt;
			clanBannerColor = node["clanBannerColor"].AsInt;
			clanIcon = node["clanIcon"].AsInt;
			clanColor = node["clanIconColor"].AsInt;
		}
	}

	public class PayLoad
	{
		public TID textTID;
		public string enemyName;
		public float time;
		public int roleId;
		public int battlePercentage;
		public int playerCrownDiference;
		public int enemyCrownDiference;
		public string replayID;
		public double replayExpireTime;

		public PayLoad(JSONNode node)
		{
			// Any integer is cast to TID, so an unknown number becomes a TID value with no name
			// rather than an error.
			textTID = (TID)node["textTID"].AsInt;
			enemyName = node["enemyName"].Value;
			time = node["time"].AsFloat;
			roleId = node["clanRole"].AsInt;
			// battlePercentage comes from the one-letter key "d", and the crown differences come
			// from "PCrownsDif" and "ECrownsDif".
			battlePercentage = node["d"].AsInt;
			playerCrownDiference = node["PCrownsDif"].AsInt;
			enemyCrownDiference = node["ECrownsDif"].AsInt;
			replayID = node["replayID"].Value;
			replayExpireTime = node["replayExpireTime"].AsDouble;
		}
	}

	public class DonationData
	{
		public List<ChatMessageInfoDonationDataInfo> donationUnits = new List<ChatMessageInfoDonationDataInfo>();
	}

	public TID type;
	public double timeMsg;
	public string playerId;
	public string playerName;
	public string plainText;
	public PayLoad payLoad;
	public PlayerData playerData;
	public PlayerData enemyData;
	public DonationData donationData;

	public ChatMessageInfo(JSONNode json)
	{
		type = (TID)json["type"].AsInt;
		timeMsg = json["time"].AsDouble;
		playerId = json["playerID"].Value;
		playerName = json["playerName"].Value;
		JSONNode payload = json["payload"];
		// The message text is read from the payload, not from the top level.
		plainText = payload["text"].Value;
		payLoad = new PayLoad(payload);
		playerData = new PlayerData(payload["player"]);
		// Both cards are always built, so a message without an enemy still has an enemyData
		// object.
		enemyData = new PlayerData(payload["enemy"]);
		donationData = new DonationData();
		JSONArray units = payload["donation"].AsArray;
		// A payload with no "donation" array leaves the donation list empty.
		if (units != null)
		{
			foreach (JSONNode unit in units)
			{
				ChatMessageInfoDonationDataInfo info = new ChatMessageInfoDonationDataInfo();
				// Short keys for each entry: "t" is the unit TID, "n" the amount and "l" the
				// level.
				info.unit = (TID)unit["t"].AsInt;
				info.amount = unit["n"].AsInt;
				info.level = unit["l"].AsInt;
				donationData.donationUnits.Add(info);
			}
		}
	}

	public string getClanId()
	{
		return playerData.clanId;
	}

	public bool hasClan()
	{
		// True when the sender's card carries a non-empty clan id.
		return !string.IsNullOrEmpty(getClanId());
	}
}
