/*
 * Pops up a level-up banner whenever the main player levels up, then shrinks, fades and hides it
 * on timers. init hooks the player's level-up event, either at once or when the main player loads.
 * show plays a grow animation and calls updateData, which waits until no action runs on the canvas
 * group and then schedules newHide after _delayTime. newHide shrinks and fades over _animTime, and
 * hideFinal hides the element once that time has passed.
 */
using UnityEngine;
using Cocos2D;
using TMPro;

public class GUILevelUpDialog : GUIElement
{
	private CanvasGroup _canvas;
	private Vector3 _initialPos;
	private TextMeshProUGUI _levelText;

	public float _animTime = 0.2f;
	public float _delayTime = 1.5f;
	public float _initialScale = 1.2f;
	public float _finalScale = 0.8f;

	public override void init()
	{
		base.init();
		SingletonMono<GUIManager>.Instance.removeGUIElement(this);
		_canvas = GetComponent<CanvasGroup>();
		_levelText = transform.Find("Dialog/Content/Image/LevelText").GetComponent<TextMeshProUGUI>();

		// If the main player is not loaded yet, subscription waits for the load event.
		if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			onPlayerLoaded(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
		}
		else
		{
			Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoaded;
		}
	}
	
	private void onPlayerLoaded(Player p, bool mainP)
	{
		if (mainP)
		{
			// Removing the handler before adding it keeps repeated loads from subscribing twice.
			Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp -= onPlayerLevelUp;
			Singleton<DataPersistent>.Instance.getMainPlayer().OnPlayerLevelUp += onPlayerLevelUp;
		}
	}
	
	private void onPlayerLevelUp(int level)
	{
		show(true);
	}

	public void updateData()
	{
		float delayTime = 0.1f;
		_levelText.text = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString();
		// While an action such as an earlier fade still runs on the canvas group, the check is
		// retried every 0.1 seconds.
		if (SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_canvas) > 0)
		{
			SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delayTime, new InvokeTimeFinish(updateData), delayTime);
			return;
		}

		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayTime, new InvokeTimeFinish(newHide), _delayTime);
	}

	public override void show(bool addToPopUpOpen = true)
	{
		// The first show records the resting position; a zero x and y counts as not yet recorded.
		if (_initialPos.x == 0 && _initialPos.y == 0)
		{
			_initialPos = transform.position;
		}
		transform.position = _initialPos;
		transform.localScale = Vector3.one;

		SingletonMono<CCActionManager>.Instance.AddAction(new CCScaleTo(_animTime, _initialScale), transform, false);

		base.show(false);
		SingletonMono<GUIManager>.Instance.setSomePopUpOpen(false);

		updateData();
	}

	public void newHide()
	{
		SingletonMono<CCActionManager>.Instance.AddAction(new CCScaleTo(_animTime, _finalScale), transform, false);
		SingletonMono<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_animTime, 1, 0), _canvas, false);

		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animTime, new InvokeTimeFinish(hideFinal), _animTime);
	}

	private void hideFinal()
	{
		_hiden = true;
		hide();
	}

	public void OnDisable()
	{
	}
}
