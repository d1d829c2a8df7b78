using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Warlanders.Networking;

/// <summary>
/// The clan panel: the clan asked for with setClanIdToRequest, or else the player's own, fetched from
/// the server each time the panel opens. A player without a clan gets the "NoClan" part with the
/// button to create one.
/// </summary>
public class GUIClanDialog : GUIDialogContent
{
	private string _clanIdToRequest;

	private GameObject _clanContent;
	private TextMeshProUGUI _name;
	private TextMeshProUGUI _description;
	private TextMeshProUGUI _info;
	private TextMeshProUGUI _members;
	private GameObject _noClan;
	private Button _createClanButton;
	private LoadingImg _loading;

	protected override void init()
	{
		_clanContent = transform.Find("Clan").gameObject;
		_name = transform.Find("Clan/Name").GetComponent<TextMeshProUGUI>();
		_description = transform.Find("Clan/Description").GetComponent<TextMeshProUGUI>();
		_info = transform.Find("Clan/Info").GetComponent<TextMeshProUGUI>();
		_members = transform.Find("Clan/Members").GetComponent<TextMeshProUGUI>();
		_noClan = transform.Find("NoClan").gameObject;
		_createClanButton = transform.Find("NoClan/CreateClanButton").GetComponent<Button>();
		_loading = transform.Find("Loading").GetComponent<LoadingImg>();
	}

	public void setClanIdToRequest(string clanId)
	{
		_clanIdToRequest = clanId;
	}

	protected override void updateData()
	{
		string clanId = _clanIdToRequest;
		_clanIdToRequest = null;
		ClanSys clanSys = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys();
		if (string.IsNullOrEmpty(clanId) && clanSys.hasClan())
		{
			clanId = clanSys.getClanInfo().id;
		}
		_clanContent.SetActive(false);
		_noClan.SetActive(string.IsNullOrEmpty(clanId));
		if (!string.IsNullOrEmpty(clanId))
		{
			setRequesting(true);
			Client.sendCmd(CMD.RequestClanInfo, onClanAnswer, clanId);
		}
	}

	private void onClanAnswer(ClientAction clientAction)
	{
		setRequesting(false);
		if (clientAction.success())
		{
			showClan(new ClanInfo(clientAction.getResponse()["c"]));
		}
		else
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_FAILED, Color.red);
		}
	}

	private void showClan(ClanInfo clanInfo)
	{
		_clanContent.SetActive(true);
		_name.text = clanInfo.name + " [" + clanInfo.tag + "]";
		_description.text = clanInfo.description;
		_info.text = clanInfo.honor + " / " + clanInfo.crowns + " / " + clanInfo.numMembers;
		StringBuilder members = new StringBuilder();
		foreach (ClanInfo.ClanMemberInfo member in clanInfo.members)
		{
			members.Append(member.name).Append("  ").Append(member.level).Append("  ").Append(member.crowns).Append('\n');
		}
		_members.text = members.ToString();
	}

	/// <summary>
	/// While a clan is being fetched or created, the loading image shows and creating is blocked.
	/// </summary>
	public void setRequesting(bool requesting)
	{
		_createClanButton.interactable = !requesting;
		if (requesting)
		{
			_loading.show(_loading._delayToShow);
		}
		else
		{
			_loading.hide();
		}
	}

	public void clickInCreateClan()
	{
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.CreateClanDialog);
	}
}
