using UnityEngine;
using UnityEngine.UI;
using Warlanders.Networking;

/// <summary>
/// The clan panel: the clan asked for with setClanIdToRequest, or else the player's own, fetched from
/// the server each time the panel opens. A player without a clan gets the "NoClan" part with the
/// button to create one. The clan itself (info and members) is shown by the GUIClanInfoTab of "Clan".
/// </summary>
public class GUIClanDialog : GUIDialogContent
{
	private string _clanIdToRequest;

	private GUIClanInfoTab _clanContent;
	private GameObject _noClan;
	private Button _createClanButton;
	private LoadingImg _loading;
	private bool _requesting;

	protected override void init()
	{
		_clanContent = transform.Find("Clan").GetComponent<GUIClanInfoTab>();
		_clanContent.init();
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
		_clanContent.gameObject.SetActive(false);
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
		_clanContent.gameObject.SetActive(true);
		_clanContent.updateData(clanInfo);
	}

	/// <summary>
	/// While a clan is being fetched or created, the loading image shows (once the panel is on screen) and creating is
	/// blocked.
	/// </summary>
	public void setRequesting(bool requesting)
	{
		_requesting = requesting;
		_createClanButton.interactable = !requesting;
		if (!requesting)
		{
			_loading.hide();
		}
		else if (gameObject.activeInHierarchy)
		{
			_loading.show(_loading._delayToShow);
		}
	}

	public override void onEnable()
	{
		base.onEnable();
		if (_requesting)
		{
			_loading.show(_loading._delayToShow);
		}
	}

	public void clickInCreateClan()
	{
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.CreateClanDialog);
	}
}
