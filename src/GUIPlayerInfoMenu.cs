/*
 * Shows a popup of actions for one clan member row, placed just below that row and faded in and
 * out with Cocos2D actions on a CanvasGroup. updateData picks which buttons appear by comparing
 * the viewer's role with the member's role, and each button forwards the member to the owning
 * GUIClanInfoTab. init must run first, since it caches the tab and buttons and starts hidden.
 * After one button press the rest are ignored until the next show.
 */
using UnityEngine;



using Cocos2D;



public class GUIPlayerInfoMenu : MonoBehaviour {

	GUIClanInfoTab _dialog;

	GameObject _donateButton;

	GameObject _promoteButton;

	GameObject _demoteButton;

	GameObject _kickOutButton;

	GUIClanUserInfo _userInfo;



	CanvasGroup _canvasGroup;

	float _animDuration = 0.2f;

	/// <summary>
	/// True from hide until deactivate runs at the end of the fade-out.
	/// </summary>
	bool _hidding;

	/// <summary>
	/// Id of the delayed show retry; hide unregisters it so a queued show cannot reopen the menu
	/// after hiding.
	/// </summary>
	int _invokeId;

	/// <summary>
	/// Set by any button press so a second press before the next show does nothing.
	/// </summary>
	bool _clickInSome;



	public void init(GUIClanInfoTab dialog)

	{

		_dialog = dialog;



		_canvasGroup = GetComponent<CanvasGroup>();



		_donateButton = transform.Find("Buttons/DonateButton").gameObject;

		_promoteButton = transform.Find("Buttons/PromoteButton").gameObject;

		_demoteButton = transform.Find("Buttons/DemoteButton").gameObject;

		_kickOutButton = transform.Find("Buttons/KickOutButton").gameObject;



		hide();

	}



	/// <summary>
	/// The offset is the row height times the world x scale, halved and pointed down; a row 80 high
	/// at scale 0.5 gives 40, so the menu sits 20 below the row's pivot. Donate appears only for
	/// other players while the viewer belongs to the shown clan. A null playerRole hides all three
	/// role buttons, and each SetActive runs only when the state changes.
	/// </summary>
	public void updateData( ClanRoleModel playerRole ,GUIClanUserInfo userInfo)

	{

		_userInfo = userInfo;



		Vector3 size = userInfo.GetComponent<RectTransform>().sizeDelta * transform.lossyScale.x;

		size = -Vector3.up * size.y * 0.5f;

		transform.position = userInfo.transform.position + size;



		bool activateDonate = false;

		if(userInfo.getUserInfo().id != 

		   Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID() &&

		   Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().belongsToMyClan(_dialog.getClanInfo().id)){

			activateDonate = true;

		}

		_donateButton.SetActive(activateDonate);



		ClanRoleModel roleUser = ClanRoleModel.getRoleByID( userInfo.getUserInfo().role );



		if(playerRole != null){

			bool activate = ClanRoleModel.canPromote(playerRole, roleUser);

			if(activate != _promoteButton.gameObject.activeSelf){

				_promoteButton.gameObject.SetActive( activate );

			}



			activate = ClanRoleModel.canDemote(playerRole, roleUser);

			if(activate != _demoteButton.gameObject.activeSelf){

				_demoteButton.gameObject.SetActive( activate );

			}



			activate = ClanRoleModel.canKickOut(playerRole, roleUser);

			if(activate != _kickOutButton.gameObject.activeSelf){

				_kickOutButton.gameObject.SetActive( activate );

			}

		}else{

			if(_promoteButton.gameObject.activeSelf){

				_promoteButton.gameObject.SetActive( false );

			}



			if(_demoteButton.gameObject.activeSelf){

				_demoteButton.gameObject.SetActive( false );

			}



			if(_kickOutButton.gameObject.activeSelf){

				_kickOutButton.gameObject.SetActive( false );

			}

		}

	}



	/// <summary>
	/// While a fade is still running the call reschedules itself after 0.1 seconds and repeats
	/// until the CanvasGroup is idle. Activating sets alpha to 0 so the fade-in starts transparent.
	/// </summary>
	public void show()

	{

		if(SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_canvasGroup) > 0){

			_invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow

				(AdminID.getNextValidID(), 0.1,

				 				new InvokeTimeFinish( show ), 0.1f).id;

		}else{

			_hidding = false;

			if(!gameObject.activeSelf){

				gameObject.SetActive(true);

				_canvasGroup.alpha = 0;

			}

			SingletonMono<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_animDuration, 0, 1), _canvasGroup, false);

			_clickInSome = false;

		}

	}



	/// <summary>
	/// Running fades are removed first so the fade-out does not compete with a fade-in; deactivate
	/// is scheduled for when the fade ends.
	/// </summary>
	public void hide()

	{

		_hidding = true;

		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);

		SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_canvasGroup);

		SingletonMono<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_animDuration, 1, 0), _canvasGroup, false);



		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow

			(AdminID.getNextValidID(), _animDuration,

			new InvokeTimeFinish( deactivate ), _animDuration);



	}



	void deactivate()

	{

		gameObject.SetActive(false);

		_hidding = false;

	}



	public bool isHidding()

	{

		return _hidding;

	}



	public bool isVisible()

	{

		return gameObject.activeSelf;

	}



	#region buttons

	/// <summary>
	/// The same guard and flag pattern is repeated in every button handler below.
	/// </summary>
	public void clickInViewInMap()

	{

		if(_clickInSome){return;}

		_dialog.clickInViewInMap(_userInfo);

		_clickInSome = true;

	}



	public void clickInDonate()

	{

		if(_clickInSome){return;}

		_dialog.clickInDonate(_userInfo);

		_clickInSome = true;

	}



	public void clickInPromote()

	{

		if(_clickInSome){return;}

		_dialog.clickInPromote(_userInfo);

		_clickInSome = true;

	}



	public void clickInDemote()

	{

		if(_clickInSome){return;}

		_dialog.clickInDemote(_userInfo);

		_clickInSome = true;

	}



	public void clickInKickOut()

	{

		if(_clickInSome){return;}

		_dialog.clickInKickOut(_userInfo);

		_clickInSome = true;

	}

	#endregion buttons



}
