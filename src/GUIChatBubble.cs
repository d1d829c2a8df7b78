/*
 * Shows a popup of action buttons beside a clicked chat message and forwards the chosen action to
 * GUIChat. updateData picks the visible buttons from the player's level and clan, the message's
 * owner and its points, places the bubble, then calls show to fade it in. hide fades out and
 * schedules hideDelayed through GlobalTimePlanner to deactivate the object once the animation
 * ends. _fading marks that window, and a show arriving inside it also registers itself again after
 * _timeAnimation.
 */
using UnityEngine;
using Cocos2D;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class GUIChatBubble : MonoBehaviour
{
	/// <summary>
	/// Seconds used for both fades and as the delay for hideDelayed and for a deferred show.
	/// </summary>
	public float _timeAnimation = 0.2f;

	private GameObject _viewClanButton;
	private GameObject _donateButton;
	private GameObject _pos1Button;
	private GameObject _pos2Button;
	private GameObject _pos3Button;
	private GameObject _reportButton;
	private CanvasGroup _canvas;
	/// <summary>
	/// Id of the re-show that show registers while fading, kept so hide can unregister it.
	/// </summary>
	private int _invokeIdShow;
	/// <summary>
	/// True from hide until hideDelayed runs.
	/// </summary>
	private bool _fading = false;

	private GUIChat _chat;
	private GUIChatFullMessage _messageClicked;
	private bool _canClick = false;

	public void init(GUIChat chat)
	{
		_chat = chat;

		_canvas = GetComponent<CanvasGroup>();
		_viewClanButton = transform.Find("ViewClan").gameObject;
		_donateButton = transform.Find("Donate").gameObject;
		_pos1Button = transform.Find("Position1").gameObject;
		_pos2Button = transform.Find("Position2").gameObject;
		_pos3Button = transform.Find("Position3").gameObject;
		_reportButton = transform.Find("Report").gameObject;

		// Starts a fade-out and schedules hideDelayed, so the bubble ends up inactive after init.
		hide();
	}

	public void updateData(GUIChatFullMessage messageClicked)
	{
		_messageClicked = messageClicked;

		updatePos();

		// If the global value is 5, a level 4 player never gets View Clan, whatever the message.
		int unlockClanLevel = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL", 1).NumberValue;
		if(DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel() >= unlockClanLevel)
		{
			if(!messageClicked.getMessage().hasClan())
			{
				_viewClanButton.SetActive(false);
			}
			else
			{
				_viewClanButton.SetActive(true);
			}
		}
		else
		{
			_viewClanButton.SetActive(false);
		}
		
		// Donate is offered only for another player's message whose clan belongs to the player's
		// clan.
		bool activeDonate = false;
		string myPlayerId = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
		if(messageClicked.getMessage().playerId != myPlayerId)
		{
			activeDonate = DataPersistent.Instance.getMainPlayer().getClanSys().belongsToMyClan(messageClicked.getMessage().getClanId());
		}
		_donateButton.SetActive(activeDonate);

		// Only the first three points get buttons. Each label replaces <current> with "x,y", so
		// point (12,34) gives "12,34".
		List<Point> allPoints = messageClicked.getAllPoints();
		if(allPoints.Count > 0)
		{
			_pos1Button.SetActive(true);
			KeyValuePair<string, string> pair = new KeyValuePair<string, string>("<current>", allPoints[0].x + "," + allPoints[0].y);
			string text1 = TextModel.findByNameAndReplaceLbs (TID.TID_CHAT_BUBBLE_GO_BUTTON, pair);
			_pos1Button.GetComponentInChildren<TextMeshProUGUI>().text = text1;

			if(allPoints.Count > 1)
			{
				_pos2Button.SetActive(true);
				KeyValuePair<string, string> pair2 = new KeyValuePair<string, string>("<current>", allPoints[1].x + "," + allPoints[1].y);
				string text2 = TextModel.findByNameAndReplaceLbs (TID.TID_CHAT_BUBBLE_GO_BUTTON, pair2);
				_pos2Button.GetComponentInChildren<TextMeshProUGUI>().text = text2;

				if(allPoints.Count > 2)
				{
					_pos3Button.SetActive(true);
					KeyValuePair<string, string> pair3 = new KeyValuePair<string, string>("<current>", allPoints[2].x + "," + allPoints[2].y);
					string text3 = TextModel.findByNameAndReplaceLbs (TID.TID_CHAT_BUBBLE_GO_BUTTON, pair3);
					_pos3Button.GetComponentInChildren<TextMeshProUGUI>().text = text3;
				}
				else
				{
					_pos3Button.SetActive(false);
				}
			}
			else
			{
				_pos2Button.SetActive(false);
				_pos3Button.SetActive(false);
			}
		}
		else
		{
			_pos1Button.SetActive(false);
			_pos2Button.SetActive(false);
			_pos3Button.SetActive(false);
		}


		// Report is hidden for the player's own messages and for messages whose sender's clan
		// belongs to the player's clan.
		if((messageClicked.getMessage().hasClan() && DataPersistent.Instance.getMainPlayer().getClanSys().belongsToMyClan(messageClicked.getMessage().playerData.clanId))
			|| DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID() == _messageClicked.getMessage().playerId)
		{
			_reportButton.SetActive(false);
		}
		else
		{
			_reportButton.SetActive(true);
		}


		// show also re-arms _canClick for the new message.
		show();
	}

	public void updatePosNextFrame ()
	{
		// Calls updatePos after 0.02 seconds instead of now.
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),0.02f, new InvokeTimeFinish( updatePos), 0.02f);
	}

	public void updatePos ()
	{
		Vector3 position = _messageClicked.transform.position;

		transform.position = position;
		// The offset is half the message's sizeDelta, scaled by lossyScale.x on both axes: a
		// 400x100 message at scale 1 moves the bubble 200 right and 50 up.
		transform.position += (Vector3)_messageClicked.GetComponent<RectTransform>().sizeDelta * 0.5f * transform.lossyScale.x;

		// The bubble closes once its anchored y passes 1080.
		if(transform.GetComponent<RectTransform>().anchoredPosition.y > 1080f)
		{
			hide();
		}
	}

	public void clickInViewInMap()
	{
		// Each button acts at most once per show: the flag is cleared even when the click is
		// ignored, and only show sets it again.
		if(_canClick)
		{
			_chat.clickInViewInMap(_messageClicked.getMessage().playerId);
		}
		_canClick = false;
	}

	public void clickInViewClan()
	{
		if(_canClick)
		{
			_chat.clickInViewClan(_messageClicked.getMessage().getClanId()); 
		}
		_canClick = false;
	}

	public void clickInDonate()
	{
		if(_canClick)
		{
			_chat.clickInDonate(_messageClicked.getMessage().playerName, _messageClicked.getMessage().playerId);
		}
		_canClick = false;
	}

	public void clickInPos(int pos)
	{
		if(_canClick)
		{
			// pos is 1-based to match Position1 to Position3, so clickInPos(2) uses point index 1.
			_chat.clickInPos(_messageClicked.getAllPoints()[pos - 1]);
		}
		_canClick = false;
	}

	public void clickInReport()
	{
		if(_canClick)
		{
			_chat.clickInReport(_messageClicked.getMessage());
		}
		_canClick = false;
	}

	public void show()
	{
		if(_fading)
		{
			// Execution still continues below, so the bubble fades in now and show runs once more
			// later, unless hide unregisters it first.
			_invokeIdShow = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish( show), _timeAnimation).id;
		}

		_canClick = true;
		SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_canvas);
		gameObject.SetActive(true);
		// Alpha restarts at 0, so the fade-in begins fully transparent even when it cuts a
		// fade-out short.
		_canvas.alpha = 0;
		SingletonMono<CCActionManager>.Instance.AddAction((new CCActionFadeInCanvasGroup(_timeAnimation, 0, 1)), _canvas);
	}

	public void hide()
	{
		// Clicks are disarmed here, so a click during the fade-out does not reach GUIChat.
		_canClick = false;
		_fading = true;
		SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_canvas);
		SingletonMono<CCActionManager>.Instance.AddAction((new CCActionFadeOutCanvasGroup(_timeAnimation, 1, 0)), _canvas);

		// Unregisters any re-show that show left pending, so it cannot reopen the bubble after
		// this hide.
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdShow);
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, new InvokeTimeFinish( hideDelayed), _timeAnimation);
	}

	public void hideDelayed()
	{
		_fading = false;
		// The position buttons stay off until updateData turns them on again.
		gameObject.SetActive(false);
		_pos1Button.SetActive(false);
		_pos2Button.SetActive(false);
		_pos3Button.SetActive(false);
	}

	public bool isHidden()
	{
		return !gameObject.activeSelf;
	}

	public bool isFading()
	{
		return _fading;
	}
	
	public bool isOpen()
	{
		// isHidden is the negation of activeSelf, so this is true only when the object is active
		// and not fading.
		return gameObject.activeSelf && !isFading() && !isHidden();
	}

	public GUIChatFullMessage getChatMessage()
	{
		return _messageClicked;
	}
}
