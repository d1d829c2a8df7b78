/*
 * Every updateData call stores the clan, closes any open member menu, fills the labels and
 * rebuilds the member rows from scratch. It is the one refresh path, used both for clan data
 * handed in by the caller and for the server's answer to a role change or kick. Rows call
 * clickInUser, which works out the viewer's own role in this clan, and the menu calls the clickIn
 * actions, each of which closes the menu first. A successful answer replaces the clan stored in
 * the player's clan system before the tab redraws.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Warlanders.Networking;

/// <summary>
/// The info tab of the clan dialog: the clan's badge, name, description, country, crowns, honor
/// and required crowns, and its members by crowns. Pressing a member opens the member menu, whose
/// actions (view in map, donate, promote, demote, kick out) run here; the role changes go to the
/// server (ChangeClanMemberRole / KickOutClanMember, answered with the clan as RequestClanInfo
/// answers it) and are told in the clan chat.
/// </summary>
public class GUIClanInfoTab : MonoBehaviour
{
	public GUIClanUserInfo _prefabUserInfo;

	private ClanInfo _clanInfo;
	private UIList _list;
	private GUIPlayerInfoMenu _playerInfoMenu;
	private Countries _countries;

	public void init()
	{
		_list = transform.Find("Members/Scroll/List").GetComponent<UIList>();
		_playerInfoMenu = transform.Find("Members/PlayerInfoMenu").GetComponent<GUIPlayerInfoMenu>();
		_playerInfoMenu.init(this);
		_countries = new Countries();
	}

	public void updateData(ClanInfo clanInfo)
	{
		_clanInfo = clanInfo;
		if (_playerInfoMenu.isVisible())
		{
			_playerInfoMenu.hide();
		}

		transform.Find("Info/ClanBadge").GetComponent<GUIClanBadge>().setUp(clanInfo);
		transform.Find("Info/NameText").GetComponent<TextMeshProUGUI>().text = clanInfo.name;
		transform.Find("Info/DescriptionText").GetComponent<TextMeshProUGUI>().text = clanInfo.description;
		transform.Find("Info/CountryText").GetComponent<TextMeshProUGUI>().text = _countries.getCountries()[clanInfo.country];
		transform.Find("Info/CrownsText").GetComponent<TextMeshProUGUI>().text = clanInfo.crowns.ToString();
		transform.Find("Info/HonorText").GetComponent<TextMeshProUGUI>().text = clanInfo.honor.ToString();
		transform.Find("Info/ReqCrownsText").GetComponent<TextMeshProUGUI>().text = clanInfo.reqCrowns.ToString();
		transform.Find("Info/MembersText").GetComponent<TextMeshProUGUI>().text = clanInfo.members.Count.ToString();

		generateMemberList();
	}

	private void generateMemberList()
	{
		// Unity defers Destroy to the end of the frame, so the old rows are still children of the
		// list while the new ones are added in this call.
		foreach (Transform child in _list.transform)
		{
			Destroy(child.gameObject);
		}

		// The list is sorted as a copy, so _clanInfo.members keeps the order it arrived in.
		// Comparing b to a sorts crowns in descending order: 300, 120 and 45 get places 1, 2 and
		// 3. List.Sort is not stable, so members with equal crowns may come out in any order.
		List<ClanInfo.ClanMemberInfo> members = new List<ClanInfo.ClanMemberInfo>(_clanInfo.members);
		members.Sort((a, b) => b.crowns.CompareTo(a.crowns));
		for (int i = 0; i < members.Count; i++)
		{
			GUIClanUserInfo row = Instantiate(_prefabUserInfo);
			row.init(this);
			row.updateData(members[i], i + 1);
			row.transform.SetParent(_list.transform);
			row.transform.localScale = Vector3.one;
		}
		_list.Reposition(true);
	}

	public ClanInfo getClanInfo()
	{
		return _clanInfo;
	}

	/// <summary>
	/// The menu offers role actions only in the player's own clan.
	/// </summary>
	public void clickInUser(GUIClanUserInfo userInfo)
	{
		// The role stays null when the shown clan is not the player's own or when the player's id
		// is not among its members.
		ClanRoleModel playerRole = null;
		string playerId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		if (Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().belongsToMyClan(_clanInfo.id))
		{
			ClanInfo.ClanMemberInfo me = _clanInfo.members.Find(m => m.id == playerId);
			playerRole = me == null ? null : ClanRoleModel.getRoleByID(me.role);
		}
		_playerInfoMenu.updateData(playerRole, userInfo);
		_playerInfoMenu.show();
	}

	public void clickInViewInMap(GUIClanUserInfo userInfo)
	{
		_playerInfoMenu.hide();
		BigMapExtensions.idToCellThenMove(userInfo.getUserInfo().id, onSuccessfulMoveTo);
	}

	/// <summary>
	/// The reached cell is not used; arriving there only closes every dialog so the map can be
	/// seen.
	/// </summary>
	private void onSuccessfulMoveTo(Point cell)
	{
		SingletonMono<GUIManager>.Instance.hideAllDialogs();
	}

	public void clickInDonate(GUIClanUserInfo userInfo)
	{
		_playerInfoMenu.hide();
		GUIDialogContent dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.DonateTroopDialog);
		// The recipient's name and id are set on the dialog instance before openDialog shows it.
		dialog.GetComponent<GUIDonateTroopDialog>().setPlayerNameAndIdToRequest(userInfo.getUserInfo().name, userInfo.getUserInfo().id);
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.DonateTroopDialog);
	}

	public void clickInPromote(GUIClanUserInfo userInfo)
	{
		_playerInfoMenu.hide();
		ClanInfo.ClanMemberInfo member = userInfo.getUserInfo();
		// Promotion subtracts one from the role id, for example 3 becomes 2. canPromote checks the
		// target role before anything is sent.
		int newRole = member.role - 1;
		if (!_clanInfo.canPromote(newRole))
		{
			return;
		}
		Client.sendCmd(CMD.ChangeClanMemberRole, onClanAnswer, _clanInfo.id, member.id, newRole.ToString());
		// The chat message is posted as soon as the command is sent, without waiting for
		// onClanAnswer.
		getChat().specialMsgPromotedClan(member.name, newRole);
	}

	public void clickInDemote(GUIClanUserInfo userInfo)
	{
		_playerInfoMenu.hide();
		ClanInfo.ClanMemberInfo member = userInfo.getUserInfo();
		// Demotion adds one to the role id, for example 2 becomes 3.
		int newRole = member.role + 1;
		Client.sendCmd(CMD.ChangeClanMemberRole, onClanAnswer, _clanInfo.id, member.id, newRole.ToString());
		getChat().specialMsgDemotedClan(member.name, newRole);
	}

	public void clickInKickOut(GUIClanUserInfo userInfo)
	{
		_playerInfoMenu.hide();
		ClanInfo.ClanMemberInfo member = userInfo.getUserInfo();
		Client.sendCmd(CMD.KickOutClanMember, onClanAnswer, _clanInfo.id, member.id);
		getChat().specialMsgKickOutClan(member.name);
	}

	private void onClanAnswer(ClientAction action)
	{
		// A failed answer leaves both the tab and the stored clan as they were.
		if (!action.success())
		{
			return;
		}
		// The updated clan is read from key "c" of the response and goes through the same
		// updateData path as any other refresh.
		ClanInfo clanInfo = new ClanInfo(action.getResponse()["c"]);
		Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setClanInfo(clanInfo);
		updateData(clanInfo);
	}

	private static GUIChat getChat()
	{
		// The chat is looked up by object name on every call; GameObject.Find only finds active
		// objects.
		return GameObject.Find("Chat").GetComponent<GUIChat>();
	}
}
