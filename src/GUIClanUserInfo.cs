/*
 * The info tab creates each row, calls init with itself, then calls updateData with the member and
 * its 1-based place in the crowns order. Pressing the row passes the row back to the tab, which
 * reads the member through getUserInfo.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A member row of the clan info tab: place, name, level, clan role, crowns and housing space
/// donated. Pressing it opens the member menu.
/// </summary>
public class GUIClanUserInfo : MonoBehaviour
{
	private GUIClanInfoTab _tab;
	private ClanInfo.ClanMemberInfo _userInfo;

	public void init(GUIClanInfoTab tab)
	{
		_tab = tab;
	}

	public void updateData(ClanInfo.ClanMemberInfo userInfo, int rank)
	{
		_userInfo = userInfo;
		transform.Find("RankText").GetComponent<TextMeshProUGUI>().text = rank.ToString();
		transform.Find("NameText").GetComponent<TextMeshProUGUI>().text = userInfo.name;
		transform.Find("LevelText").GetComponent<TextMeshProUGUI>().text = userInfo.level.ToString();
		ClanRoleModel role = ClanRoleModel.getRoleByID(userInfo.role);
		// A role id that has no ClanRoleModel gives an empty label instead of reading a name from
		// null.
		transform.Find("RoleText").GetComponent<TextMeshProUGUI>().text = role == null ? string.Empty : TextModel.findByNameAndReplaceLbs(role.ClanRoleName);
		transform.Find("CrownsText").GetComponent<TextMeshProUGUI>().text = userInfo.crowns.ToString();
		transform.Find("DonatedText").GetComponent<TextMeshProUGUI>().text = userInfo.donatedHousingSpace.ToString();

		bool isMe = userInfo.id == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		// The viewer's own row is tinted gray and every other row is white, so a reused row is
		// always reset.
		transform.Find("BG").GetComponent<Image>().color = isMe ? Color.gray : Color.white;
	}

	public ClanInfo.ClanMemberInfo getUserInfo()
	{
		return _userInfo;
	}

	public void clickInUser()
	{
		_tab.clickInUser(this);
	}
}
