/*
 * Runs the achievement step of the village tutorial, polling each frame whether the achievement
 * dialog is open or hiding. Update maps that to an event. checkEvents runs the finish handler of
 * the event being left and then the start handler of the new one. init and setGUIObjects must run
 * before startAchievement enables the component, because the handlers use _tutDir and
 * _objectsToEnable. Trace: EVENT55 while the dialog is closed, NONE once it opens, EVENT56 while
 * it hides, then NONE again, which calls finishEvent56 and onFinishAchievement.
 */
using System.Collections.Generic;
using Cocos2D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialVillageAchievementTutorial : MonoBehaviour
{
	private TutorialDirector _tutDir;

	/// <summary>
	/// true means the step is still pending; each one is cleared once and never set again in this
	/// component.
	/// </summary>
	private bool _event55,
				 _event56;

	public enum Events
	{
		NONE = 0,
		EVENT55,
		EVENT56
	}

	public Events _lastEvent;
	public Events _currentEvent;

	public float _timeToFinishTutorial;

	private List<GameObject> _objectsToEnable;
	private GUIElement _achievementDialog;

	bool _clickable = true;

    #region INIT
    public void init()
	{
		_tutDir = GetComponent<TutorialDirector> ();
	}

	public void startAchievement()
	{
		enabled = true;

		_event55 = true;
		_event56 = true;
    }

    /// <summary>
    /// Cached lazily; returns null until the GUI manager has the dialog content, and retries on
    /// each call until then.
    /// </summary>
    public GUIElement getAchievementDialog()
    {
		if(_achievementDialog == null)
		{
			GUIDialogContent d = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.AchievementDialog);
			if(d)
			{
				_achievementDialog = d.getDialog ();
			}
		}
		return _achievementDialog;
    }

    #endregion
    #region UPDATE
    // Update is called once per frame
    void Update () 
	{
		if(enabled == false)
		{
			return;
		}

		// The first frame the dialog is active clears event 55 for good, ending the pointer at the
		// button.
		if(_event55 == true && 
			getAchievementDialog() && getAchievementDialog().isActiveAndEnabled)
		{
			_event55 = false;
		}

		if(_event55)
		{
			_currentEvent = Events.EVENT55;
		}
		else if(_event56 == true && getAchievementDialog() && getAchievementDialog().isHiding())
		{
			_currentEvent = Events.EVENT56;
		}
		else
		{
			_currentEvent = Events.NONE;
		}

		checkEvents();
		// Updating _lastEvent after checkEvents makes each transition fire its handlers once.
		_lastEvent = _currentEvent;
	}
    #endregion
    #region EVENTS
    public void checkEvents()
	{
		if(_lastEvent != _currentEvent)
		{
			// The finish handler runs before the start handler, so the old arrow settings are
			// reset before new ones are applied.
			switch(_lastEvent)
			{
			case Events.EVENT55: finishEvent55 (); break;
			case Events.EVENT56: finishEvent56 (); break;
			}

			switch(_currentEvent)
			{
			case Events.EVENT55: startEvent55 (); break;
			case Events.EVENT56: startEvent56 (); break;
			case Events.NONE: noEvent (); break;
			}
		}
	}

	public void startEvent55()
	{
		// Shows the right-side text only if it isn't visible yet, so re-entering doesn't restart
		// it.
		if(_tutDir.getTextBoxRight().isVisible() == false)
		{
			_tutDir.showTextRight(true);
			_tutDir.showOldGuyRightImage (true);
			_tutDir.showTextBoxRight(true);
			nextText ();
		}
		
		// Hides the shop button and puts it in the list, so showObjectHiddenWithName can restore
		// it later.
		GameObject shopButton = GameObject.Find("ShopButton");
		if(shopButton != null)
		{
			shopButton.SetActive(false);
			_objectsToEnable.Add(shopButton);
        }

        showObjectHiddenWithName("AchievementsButton");

		Transform achievementButton = GameObject.Find("AchievementsButton").transform;
		// Places the arrow 70% of the button's scaled width to its right; sizeY is multiplied by
		// zero, so it adds no vertical offset.
		Vector3 sizeX = Vector3.right * achievementButton.lossyScale.x * achievementButton.GetComponent<RectTransform>().sizeDelta.x * 0.7f;
		Vector3 sizeY = -Vector3.up * achievementButton.lossyScale.y * achievementButton.GetComponent<RectTransform>().sizeDelta.y * 0.0f;
		Vector2 posScreen = new Vector2(15f, -15f);

		_tutDir.setArrowScreenMovement(posScreen);
		_tutDir.setArrowFollow(true, "AchievementsButton", sizeX + sizeY);
		// The arrow is tilted -135 degrees here; finishEvent55 turns it back to zero and resets
		// its screen movement.
		_tutDir.getArrow().transform.localRotation = Quaternion.Euler(Vector3.forward * -135f);
        _tutDir.showArrow(true, 0.0f, false);
	}

	public void finishEvent55()
	{
		_tutDir.showOldGuyRightImage (false, 0.0f);
		_tutDir.showTextBoxRight (false, 0.0f, false);
		_tutDir.showArrow (false, 0.0f, true);
		_tutDir.getArrow().transform.localRotation = Quaternion.Euler(Vector3.zero);

		Vector2 posScreen = new Vector2(0f, 30f);
		_tutDir.setArrowScreenMovement(posScreen);
	}

	public void startEvent56()
    {

    }

	public void finishEvent56()
	{
		// Clearing the flag keeps EVENT56 from being chosen again after the dialog finishes
		// hiding.
		_event56 = false;
		_tutDir.onFinishAchievement ();
    }

    public void noEvent()
    {

    }

    #endregion
    #region GRAL METHODS
    public void nextText()
	{
        // Check clickable
        if (_clickable == false)
        {
            return;
        }

        // First time
        if (_event55 == true)
		{
            _tutDir.setText("Village old guy 6 Achievements", 0.15f, true);
        }
	}


	public Events getCurrentEvent()
	{
		return _currentEvent;
	}

	public void setGUIObjects(List<GameObject> guiObjects)
	{
		_objectsToEnable = guiObjects;
	}

	public List<GameObject> getGUIObjects()
	{
		return _objectsToEnable;
	}
    #endregion
    #region ENABLE/DISABLE ELEMENTS

    /// <summary>
    /// Only the first object with that name is activated and removed from the list; the loop stops
    /// there, and a missing name does nothing.
    /// </summary>
    public void showObjectHiddenWithName(string name)
    {
        bool found = false;

        // Find object to delete
        for (int i = 0; found == false && i < _objectsToEnable.Count; i++)
        {
            if (_objectsToEnable[i].name == name)
            {
                _objectsToEnable[i].SetActive(true);
                _objectsToEnable.RemoveAt(i);
                found = true;
            }
        }
    }

    void disableClickable()
    {
        _clickable = false;
    }

    void enableClickable()
    {
        _clickable = true;
    }
    #endregion
}
