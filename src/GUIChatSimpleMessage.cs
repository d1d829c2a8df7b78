/*
 * Builds the rich-text line for one chat message and writes it to the child Text label. updateData
 * clears _msg and picks a builder by message type. Each builder appends colored segments to _msg,
 * or assigns them, using GUIChat color constants and localized strings whose placeholders it fills
 * from the message. The result is written once at the end, and types without a case leave the
 * label empty. Awake must run before updateData because it caches the label.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class GUIChatSimpleMessage : MonoBehaviour
{
	private TextMeshProUGUI _text;
	private ChatMessageInfo _message;
	private string _msg;

	/// <summary>
	/// Filter used by normal messages to replace bad words in player text. It is stored again on
	/// every call.
	/// </summary>
	private TextFilter _filter;

	// Use this for initialization
	public void Awake ()
	{
		_text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
	}

	public void updateData(ChatMessageInfo message, TextFilter filter)
	{
		_filter = filter;
		_message = message;
		// Reset before every build because most builders append with +=. Without it, a reused row
		// would repeat its old text.
		_msg = string.Empty;

		switch (_message.type)
		{
			case TID.TID_TYPE_CHAT_MSG_NORMAL:
			{
				setNormalMsg();
				break;
			}

			case TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST:
			{
				setDonationRequestMsg();
				break;
			}

			case TID.TID_TYPE_CHAT_MSG_DONATION_DONE:
			{
				setDonationDoneMsg();
				break;
			}

			case TID.TID_TYPE_CHAT_MSG_CLAN_JOIN:
			{
				setClanJoinMsg();
				break;
			}

			case TID.TID_TYPE_CHAT_MSG_CLAN_LEFT:
			{
				setClanLeftMsg();
				break;
			}

			case TID.TID_TYPE_CHAT_MSG_CLAN_KICK_OUT:
			{
				setClanKickOutMsg();
				break;
			}

			case TID.TID_TYPE_CHAT_MSG_CLAN_PROMOTE:
			{
				setClanPromoteMsg();
				break;
			}

			case TID.TID_TYPE_CHAT_MSG_CLAN_DEMOTE:
			{
				setClanDemoteMsg();
				break;
			}

			case TID.TID_TYPE_CHAT_MSG_SHARE_REPLAY:
			{
				setClanReplayMsg();
				break;
			}

			case TID.TID_TYPE_CHAT_MSG_CLAN_ONLINE:
			{
				setClanOnlineMsg();
				break;
			}

			case TID.TID_TYPE_CHAT_MSG_CLAN_OFFLINE:
			{
				setClanOfflineMsg();
				break;
			}
		}

		_text.text = _msg;
	}

	private void setNormalMsg()
	{
		setMsgStarter();
		// Only normal messages pass player-typed text through the filter. The other types use
		// localized strings and names.
		_msg += " " + _filter.replaceBadWordsIfNecesary(_message.plainText);
	}

	private void setDonationRequestMsg()
	{
		setMsgStarter();
		_msg += " " + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID);
		// The opened color tag applies to the bracketed donation word.
		_msg += "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + "> [" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_DONATION) + "]";
	}

	private void setDonationDoneMsg()
	{
		string unitString = string.Empty;

		List<ChatMessageInfoDonationDataInfo> units = _message.donationData.donationUnits;
		// Each donated unit becomes one localized phrase with <count>, <current> (the unit's
		// localized name) and <level> filled in. Phrases are joined by ", ", so two units give "A,
		// B" with no trailing comma.
		for (int i = 0; i < units.Count; i++)
		{
			string str1 = TextModel.findByNameAndReplaceLbs(UnitModel.getByTID(units[i].unit, units[i].level).getNameTID());
			KeyValuePair<string, string> amountParam = new KeyValuePair<string, string>("<count>",
				units[i].amount.ToString());
			KeyValuePair<string, string> currentParam = new KeyValuePair<string, string>("<current>", str1);
			KeyValuePair<string, string> levelParam = new KeyValuePair<string, string>("<level>",
				units[i].level.ToString());

			unitString += TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_UNITS,
				amountParam, currentParam, levelParam);

			if (i + 1 < units.Count)
				unitString += ", ";
		}

		// Assigns rather than appends. It builds the donor name, the donated-for text, the
		// recipient name, the unit list and the arrival text, each segment in its own color.
		string msg = string.Empty;
		msg += "<color=" + GUIChat.CHAT_PLAYER_COLOR + ">" + _message.playerName;
		msg += " <color=" + GUIChat.CHAT_CLAN_DONATION_COLOR + ">" +
			TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_DONATED_FOR);
		msg += " <color=" + GUIChat.CHAT_PLAYER_COLOR + ">" + _message.payLoad.enemyName;
		msg += " <color=" + GUIChat.CHAT_CLAN_DONATION_COLOR + ">" + unitString;
		msg += " " + TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_ARRIVE_IN);
		// A positive time shows a formatted duration in white. Zero or a negative value shows the
		// localized word for now.
		if (_message.payLoad.time > 0)
		{
			msg += " <color=#FFFFFF>" + TimeUtils.getTimeString(_message.payLoad.time, false);
		}
		else
		{
			msg += " <color=#FFFFFF>" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_NOW);
		}

		_msg = msg;
	}

	private void setClanJoinMsg()
	{
		// Join, leave, online and offline messages all fill only <name>, with the player name,
		// into the message's own text id.
		KeyValuePair<string, string> nameParam = new KeyValuePair<string, string>("<name>", _message.playerName);

		_msg += "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" +
			TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, nameParam);
	}

	private void setClanLeftMsg()
	{
		KeyValuePair<string, string> nameParam = new KeyValuePair<string, string>("<name>", _message.playerName);

		_msg += "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" +
			TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, nameParam);
	}

	private void setClanKickOutMsg()
	{
		// Kick-out fills <name> with the affected player from payLoad.enemyName and <name1> with
		// the acting player.
		KeyValuePair<string, string> targetParam = new KeyValuePair<string, string>("<name>", _message.payLoad.enemyName);
		KeyValuePair<string, string> nameParam = new KeyValuePair<string, string>("<name1>", _message.playerName);

		_msg += "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" +
			TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, nameParam, targetParam);
	}

	private void setClanPromoteMsg()
	{
		KeyValuePair<string, string> targetParam = new KeyValuePair<string, string>("<name>", _message.payLoad.enemyName);

		// The role comes from payLoad.roleId, and its localized name fills <current>. The demote
		// builder works the same way.
		string junior = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(_message.payLoad.roleId).ClanRoleName);

		KeyValuePair<string, string> currentParam = new KeyValuePair<string, string>("<current>", junior);
		KeyValuePair<string, string> nameParam = new KeyValuePair<string, string>("<name1>", _message.playerName);

		_msg += "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" +
			TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, nameParam, currentParam, targetParam);
	}

	private void setClanDemoteMsg()
	{
		KeyValuePair<string, string> targetParam = new KeyValuePair<string, string>("<name>", _message.payLoad.enemyName);

		string junior = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(_message.payLoad.roleId).ClanRoleName);

		KeyValuePair<string, string> currentParam = new KeyValuePair<string, string>("<current>", junior);
		KeyValuePair<string, string> nameParam = new KeyValuePair<string, string>("<name1>", _message.playerName);

		_msg += "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" +
			TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, nameParam, currentParam, targetParam);
	}

	private void setClanReplayMsg()
	{
		// Replay lines show each side's clan tag only when that side has a clan id. Then come the
		// names, the versus word, the battle percentage and the replay word.
		if (!string.IsNullOrEmpty(_message.playerData.clanId))
		{
			_msg += "<color=" + GUIChat.CHAT_CLAN_COLOR + ">[" + _message.playerData.clanTag + "]</color>";
		}
		_msg += "<color=" + GUIChat.CHAT_PLAYER_COLOR + ">[" + _message.playerData.name + "]:</color>";
		_msg += " <color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" +
			TextModel.findByNameAndReplaceLbs(TID.TID_WORD_VERSUS);

		if (!string.IsNullOrEmpty(_message.enemyData.clanId))
		{
			_msg += "<color=" + GUIChat.CHAT_CLAN_COLOR + ">[" + _message.enemyData.clanTag + "]</color>";
		}
		_msg += " <color=" + GUIChat.CHAT_PLAYER_COLOR + ">[" + _message.enemyData.name + "]:</color>";
		_msg += " <color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + _message.payLoad.battlePercentage + "%";
		_msg += "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + "> [" +
			TextModel.findByNameAndReplaceLbs(TID.TID_WORD_REPLAY) + "]";
	}

	private void setClanOnlineMsg()
	{
		KeyValuePair<string, string> nameParam = new KeyValuePair<string, string>("<name>", _message.playerName);

		_msg += "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" +
			TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, nameParam);
	}

	private void setClanOfflineMsg()
	{
		KeyValuePair<string, string> nameParam = new KeyValuePair<string, string>("<name>", _message.playerName);

		_msg += "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" +
			TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, nameParam);
	}

	private void setMsgClanDonation()
	{

	}

	private void setMsgStarter()
	{
		// Prefix shared by normal and donation-request lines: an optional bracketed clan tag, then
		// the bracketed player name and a colon, as in [TAG][Name]:.
		if (!string.IsNullOrEmpty(_message.getClanId()))
		{
			_msg += "<color=" + GUIChat.CHAT_CLAN_COLOR + ">[" + _message.playerData.clanTag + "]</color>";
		}
		_msg += "<color=" + GUIChat.CHAT_PLAYER_COLOR + ">[" + _message.playerName + "]:</color>";
	}

	public void updateTime()
	{
	}
}
