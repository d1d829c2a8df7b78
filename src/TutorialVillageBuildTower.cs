/*
 * Drives the build-an-archer-tower step of the village tutorial as a per-frame state machine.
 * Update reads whether the shop or its Defense category is visible and the state of the archer
 * tower's controller. It then picks the first pending event in a fixed order from 24 to 32, and
 * checkEvents runs the finish handler of the old event and the start handler of the new one.
 * Handlers point an on-screen or world arrow at the next thing to tap and restrict the shop to the
 * archer tower. Update also hides the old-guy text box while any popup is open and shows it again
 * afterwards.
 */
using System.Collections.Generic;
using Cocos2D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialVillageBuildTower : MonoBehaviour
{
	private TutorialDirector _tutDir;

	/// <summary>
	/// true means the event can still be chosen. Events 24, 31 and 32 clear their flags when they
	/// start; the flags for 25–30 stay set, so the tutorial can step back, for example to 25 if the
	/// shop is closed again.
	/// </summary>
	private bool _event24,
				 _event25,
				 _event26,
				 _event27,
				 _event28,
				 _event29,
				 _event30,
				 _event31,
				 _event32;

    /// <summary>
    /// For each target, PosOffset is added to the target's position, and MovOffset is passed as the
    /// arrow's movement only when its x or y is non-zero.
    /// </summary>
    [Header("battle info")]
    public Vector3 _arrowWorldOffset;
    public Vector3 _arrowScreenOffset;

	[Header("shop button")]
    public Vector3 _arrowShopButtonPosOffset;
    public Vector3 _arrowShopButtonMovOffset;

    [Header("Defense button")]
    public Vector3 _arrowDefenseButtonPosOffset;
    public Vector3 _arrowDefenseButtonMovOffset;

    [Header("Tower button")]
    public Vector3 _arrowTowerButtonPosOffset;
    public Vector3 _arrowTowerButtonMovOffset;

    [Header("Confirm button")]
    public Vector3 _arrowConfirmButtonPosOffset;
    public Vector3 _arrowConfirmButtonMovOffset;

    [Header("archer tower building")]
    public Vector3 _arrowArcherBuildingPosOffset;
    public Vector3 _arrowArcherBuildingMovOffset;

    [Header("Finish Now button")]
    public Vector3 _arrowFinishNowButtonPosOffset;
    public Vector3 _arrowFinishNowButtonMovOffset;

    public enum Events
	{
		NONE = 0,
		EVENT24,
		EVENT25,
		EVENT26,
		EVENT27,
		EVENT28,
		EVENT29,
		EVENT30,
		EVENT31,
        EVENT32
    }

	public Events _lastEvent;
	public Events _currentEvent;

	List<GameObject> _objectsToEnable;
	GUIShop _shopDialog;
    GUIShopDialog _shopDefenseDialog;
    DefenseBuilding _archerTower;
    Button _shopCategoryArmy,
        _shopCategoryResource,
        _shopCategoryTreasure;
    ScrollRect _shopScroll;
	/// <summary>
	/// Set once the popup check has handled an open popup, so the text box is hidden or re-shown
	/// only once per popup.
	/// </summary>
	bool _hideForPopUp;

    bool _clickable = true;

    #region INIT
    public void init()
	{
			_tutDir = GetComponent<TutorialDirector> ();
    }

	private void onBattleMapSceneWasLoaded()
	{
        
    }

	public void startBuildTower()
	{
		enabled = true;

		_event24 = true;
		_event25 = true;
		_event26 = true;
		_event27 = true;
		_event28 = true;
		_event29 = true;
		_event30 = true;
		_event31 = true;
		_event32 = true;
	}

    #endregion
    #region UPDATE
    void Update () 
	{
		if(enabled == false)
		{
			return;
		}

		bool shopVisible = false,
			defenseDialogVisible = false,
			isCreating = false,
			isPreCreating = false,
			isEnabled = false,
			isSelected = false,
			isBuilt = false;

		// The shop is looked up by name until it is found; on that first find, every building
		// except the archer tower is made unbuildable.
		if(_shopDialog != null)
		{
			shopVisible = _shopDialog.getDialog().isVisible();
		}
		else
		{
			// if aren't refered
			GameObject GUIShopObj = GameObject.Find ("GUIShop");
			if(GUIShopObj != null)
			{
				// Find the component
				_shopDialog = GUIShopObj.GetComponent <GUIShop>();

				// if we find it
				if(_shopDialog != null)
				{
					shopVisible = _shopDialog.getDialog().isVisible();

					_shopDialog.canBuildAll(false);
					_shopDialog.modifyBuildingCanBuild(true, TID.TID_BUILDING_ARCHER_TOWER);
				}
			}
		}

		if(_shopDefenseDialog != null)
		{     
                defenseDialogVisible = _shopDefenseDialog.isActiveAndEnabled
                                            && _shopDefenseDialog.getCurrentCategory() == "Defense";
            // While the Defense category is showing, it counts as the shop being visible, which
            // rules out event 25.
            shopVisible |= defenseDialogVisible;
		}
		else
		{
			// if aren't refered
			GameObject GUIShopObj = GameObject.Find ("Archer Tower");
			if(GUIShopObj != null)
			{
				// Find the component
				_shopDefenseDialog = GUIShopObj.GetComponentInParent <GUIShopDialog>();

				// if we find it
				if(_shopDefenseDialog != null)
				{
					defenseDialogVisible = _shopDefenseDialog.getDialog().isVisible();
				}
			}
		}

        // Check if a building is selected
        // Find Building Archer Tower
        BattleMapGameEntity tempArcherTower = Singleton<BuildingManager>.Instance.getCurrentBuilding();
        // Uses the currently selected building if it is a DefenseBuilding; otherwise uses the
        // first archer tower on the map, if there is one.
        if (!(tempArcherTower is DefenseBuilding))
        {
            tempArcherTower = null;
            // Find in all the buildings
            List<Building> ats = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_ARCHER_TOWER);
            // If we find some
            if (ats.Count > 0)
            {
                tempArcherTower = ats[0];
            }
        }

        // If we find the building
        if (tempArcherTower != null)
        {
            _archerTower = (DefenseBuilding)tempArcherTower;

            isEnabled = _archerTower.getController().isCreating();
            isPreCreating = _archerTower.getController().isPreCreating();
            isCreating = _archerTower.getController().isCreating();
            isSelected = _archerTower.getController().isSelected();
            // The tower counts as built once it is neither pre-creating nor creating.
            isBuilt = !_archerTower.getController().isPreCreating() && !_archerTower.getController().isCreating();
        }
        else
        {
            // With no tower yet, isCreating is forced true so the shop-guiding events 25–27 can be
            // chosen.
            isCreating = true;
        }

		// First time
		if (_event24)
		{
			_currentEvent = Events.EVENT24;
		}
		// else if Shop is not visible
		else if (_event25 == true &&
			shopVisible == false &&
			isPreCreating == false &&
			isCreating == true &&
			isEnabled == false)
		{
			_currentEvent = Events.EVENT25;
		}
		// Else if Shop visible and not Defense
		else if(_event26 == true && 
				shopVisible == true &&
				defenseDialogVisible == false &&
				isCreating == true &&
				isEnabled == false)
		{
			_currentEvent = Events.EVENT26;
		}
		// Else if Defense is visible
		else if(_event27 == true &&
				defenseDialogVisible == true &&
				isCreating == true)
		{
			_currentEvent = Events.EVENT27;
		}
		// else if tower it's precreating
		else if(_event28 == true && 
				isPreCreating == true)
		{
			_currentEvent = Events.EVENT28;
		}
		// Else if creating (the building)
		else if (_event29 == true && 
			isCreating == true &&
			isEnabled == true &&
			isSelected == false)
		{
			_currentEvent = Events.EVENT29;
		}
		// Else if selected (the building)
		else if(_event30 == true && 
				isCreating == true &&
				isEnabled == true &&
				isSelected == true)
		{
            _currentEvent = Events.EVENT30;
		}
		// Else if the tower is built
		else if(_event31 == true && isBuilt == true)
        {
			_currentEvent = Events.EVENT31;
        }
		else if(_event32 == true)
        {
			_currentEvent = Events.EVENT32;
		}
		else
		{
			_currentEvent = Events.NONE;
		}

		checkEvents();
		_lastEvent = _currentEvent;

		// Check Pop up open
		if(SingletonMono<GUIManager>.Instance != null)
		{
			if(SingletonMono<GUIManager>.Instance.isSomePopUpOpen() == true 
				&& _hideForPopUp == false)
			{
				if(_tutDir.getTextBox().isVisible())
				{
					_tutDir.showTextBox(false, 0f, false);
					_tutDir.showOldGuyImage(false, 0f);
				}
				_hideForPopUp = true;
			}
			else if(SingletonMono<GUIManager>.Instance.isSomePopUpOpen() == false 
					&& _hideForPopUp == true)
			{
				if(_tutDir.getTextBox().isVisible() == false)
				{
					_tutDir.showTextBox(true, 0f, false);
					_tutDir.showOldGuyImage(true, 0f);
				}
				_hideForPopUp = false;
			}
		}
	}
    #endregion
    #region EVENTS
    public void checkEvents()
	{
		if(_lastEvent != _currentEvent)
		{
			switch(_lastEvent)
			{
			case Events.EVENT24: finishEvent24 (); break;
			case Events.EVENT25: finishEvent25 (); break;
			case Events.EVENT26: finishEvent26 (); break;
			case Events.EVENT27: finishEvent27 (); break;
			case Events.EVENT28: finishEvent28 (); break;
			case Events.EVENT29: finishEvent29 (); break;
			case Events.EVENT30: finishEvent30 (); break;
			case Events.EVENT31: finishEvent31 (); break;
			case Events.EVENT32: finishEvent32 (); break;
			}

			switch(_currentEvent)
			{
			case Events.EVENT24: startEvent24 (); break;
			case Events.EVENT25: startEvent25 (); break;
			case Events.EVENT26: startEvent26 (); break;
			case Events.EVENT27: startEvent27 (); break;
			case Events.EVENT28: startEvent28 (); break;
			case Events.EVENT29: startEvent29 (); break;
			case Events.EVENT30: startEvent30 (); break;
			case Events.EVENT31: startEvent31 (); break;
			case Events.EVENT32: startEvent32 (); break;
			case Events.NONE: noEvent (); break;
			}
		}
	}

	/// <summary>
	/// Without a GUI manager, resetting to NONE makes _lastEvent NONE, so EVENT24 is chosen and
	/// retried on the next frame.
	/// </summary>
	public void startEvent24()
	{
		if(SingletonMono<GUIManager>.Instance == null)
		{
			_currentEvent = Events.NONE;
			return;
		}

        GUIBuildingButtonsManager buildingsButtons = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
        buildingsButtons.enableButtonForBuilding(TID.TID_BUILDING_ARCHER_TOWER);

		// Re-activates HUD objects hidden earlier; this relies on setGUIObjects having been
		// called.
		showObjectHiddenWithName ("ShopButton");
		showObjectHiddenWithName ("BuilderCounter");
		showObjectHiddenWithName ("ExpCounter");
		_tutDir.showOldGuyImage (true);
		_tutDir.showTextBox (true);
		_tutDir.showText(true);

		nextText ();
		// Clearing the flag makes EVENT24 last a single frame; the next frame moves on to a later
		// event.
		_event24 = false;
	}

	public void finishEvent24()
	{

	}

	public void startEvent25()
	{
		// Move the arrow
		_tutDir.setArrowScreenMovement(_arrowShopButtonMovOffset);

        GameObject shopButton = GameObject.Find ("ShopButton");
        RectTransform r = shopButton.GetComponent<RectTransform>();
        // Offset to the button's top-left: half its scaled width to the left and its full scaled
        // height up. A 100x80 button at scale 0.01 gives (-0.5, 0.8, 0).
        Vector3 currentOffset = new Vector3(-r.sizeDelta.x * r.lossyScale.x * 0.5f,
                                            r.sizeDelta.y * r.lossyScale.y,
                                            0f);
        Vector3 newPos = shopButton.transform.position + currentOffset;

        // add the original offset
        if (_arrowShopButtonMovOffset.x != 0f || _arrowShopButtonMovOffset.y != 0f)
        {
            _tutDir.setArrowScreenMovement(_arrowShopButtonMovOffset);
        }

        _tutDir.setArrowPosition(newPos);
		_tutDir.showArrow (true, 0.0f, false);

		if(!_tutDir.getTextBox().isVisible())
		{
			_tutDir.showOldGuyImage (true, 0.0f);
			_tutDir.showTextBox (true, 0.0f, false);
		}
	}

	public void finishEvent25()
	{
		_tutDir.showArrow (false, 0.0f, true);
	}

	public void startEvent26()
	{
		// Other shop categories are made non-interactable so only Defense can be picked;
		// finishTutorialBuildTower turns them back on.
		_shopCategoryTreasure = GameObject.Find ("TreasureCategory").GetComponent<Button>();
		_shopCategoryTreasure.interactable = false;

		_shopCategoryResource = GameObject.Find ("ResourceCategory").GetComponent<Button>();
		_shopCategoryResource.interactable = false;

		_shopCategoryArmy = GameObject.Find ("ArmyCategory").GetComponent<Button>();
		_shopCategoryArmy.interactable = false;

		// Move the arrow
		// add the original offset
		if(_arrowDefenseButtonMovOffset.x != 0f || _arrowDefenseButtonMovOffset.y != 0f)
		{
			_tutDir.setArrowScreenMovement(_arrowDefenseButtonMovOffset);
		}
		Vector3 newPos = GameObject.Find ("DefenseCategory").transform.position;
		newPos += _arrowDefenseButtonPosOffset;
		_tutDir.setArrowPosition(newPos);
        // Following by name with the same offset keeps the arrow on the category if it moves.
        _tutDir.setArrowFollow(true, "DefenseCategory", _arrowDefenseButtonPosOffset);
        _tutDir.showArrow (true, 0.0f, false);
		_tutDir.showOldGuyImage (false, 0.0f);
		_tutDir.showTextBox (false, 0.0f, false);

	}

	public void finishEvent26()
	{
		_tutDir.showArrow (false, 0.0f, true);
	}

	public void startEvent27()
	{
		// Move the arrow
		// add the original offset
		if(_arrowTowerButtonMovOffset.x != 0f || _arrowTowerButtonMovOffset.y != 0f)
		{
			_tutDir.setArrowScreenMovement(_arrowTowerButtonMovOffset);
		}

		// The "Wall" entry's parent holds the shop's building entries. Every entry except the
		// archer tower is disabled, and horizontal scrolling is locked.
		Transform shopDialog = GameObject.Find ("Wall").transform.parent;

		foreach (Transform child in shopDialog)
		{
			if(child.name == "Archer Tower")
				continue;
			child.GetComponent<Button> ().interactable = false;
		}

		_shopScroll = shopDialog.parent.GetComponent<ScrollRect>();
		_shopScroll.horizontal = false;

		Vector3 newPos = GameObject.Find ("Archer Tower").transform.position;
		newPos += _arrowTowerButtonPosOffset;
		_tutDir.setArrowPosition(newPos);
        _tutDir.setArrowFollow(true, "Archer Tower", _arrowTowerButtonPosOffset);
        _tutDir.showArrow (true, 0.0f, false);
	}

	public void finishEvent27()
	{
		_tutDir.showArrow (false, 0.0f, true);
	}

	public void startEvent28()
	{
		// Move the arrow
		// add the original offset
		if(_arrowConfirmButtonMovOffset.x != 0f || _arrowConfirmButtonMovOffset.y != 0f)
		{
			// From here on the target is in the world, so the world arrow and world movement are
			// used instead of the screen arrow.
			_tutDir.setArrowWorldMovement(_arrowConfirmButtonMovOffset);
		}
		Transform transformConstructionAccept = GameObject.Find ("ConstructionAcceptSprite").transform;
		Vector3 newPosAccept = transformConstructionAccept.position;
		newPosAccept += _arrowConfirmButtonPosOffset;
        _tutDir.setArrowWorldFollow(false, "ConstructionAcceptSprite/Button", _arrowConfirmButtonPosOffset);
        _tutDir.setArrowWorldFollow(true, "ConstructionAcceptSprite/Button", _arrowConfirmButtonPosOffset);
		_tutDir.showArrowWorld (true, 0.0f, false);

		if(!_tutDir.getTextBox().isVisible())
		{
			_tutDir.showOldGuyImage (true, 0.0f);
			_tutDir.showTextBox (true, 0.0f, false);
		}
	}

	public void finishEvent28()
	{
		_tutDir.showArrowWorld (false, 0.0f, true);
	}

	public void startEvent29()
	{
		// Move the arrow
		// add the original offset
		if(_arrowArcherBuildingMovOffset.x != 0f || _arrowArcherBuildingMovOffset.y != 0f)
		{
			_tutDir.setArrowWorldMovement(_arrowArcherBuildingMovOffset);
		}

		Vector3 posArcherTower = (Vector3)_archerTower.getCenter();

		posArcherTower += _arrowArcherBuildingPosOffset;
        // The world arrow follows the tower by its GameObject name.
        _tutDir.setArrowWorldFollow(true, _archerTower.name, _arrowArcherBuildingPosOffset);
		_tutDir.showArrowWorld (true, 0.0f, false);

		if(!_tutDir.getTextBox().isVisible())
		{
			_tutDir.showOldGuyImage (true, 0.0f);
			_tutDir.showTextBox (true, 0.0f, false);
		}
	}

	public void finishEvent29()
	{
        // Clears the world follow target before hiding the arrow.
        _tutDir.setArrowWorldFollow(false, null, Vector3.zero);
		_tutDir.showArrowWorld (false, 0.0f, true);
	}

	public void startEvent30()
	{
		// Move the arrow
		// add the original offset
		if(_arrowFinishNowButtonMovOffset.x != 0f || _arrowFinishNowButtonMovOffset.y != 0f)
		{
			_tutDir.setArrowWorldMovement(_arrowFinishNowButtonMovOffset);
		}
		Transform transformFinishNow = GameObject.Find("FinishNowButton").transform;
		Vector3 newPosAccept = transformFinishNow.position;
		newPosAccept += _arrowFinishNowButtonPosOffset;
        _tutDir.setArrowWorldFollow(true, "FinishNowButton", _arrowFinishNowButtonPosOffset);
        _tutDir.showArrowWorld (true, 0.0f, false);

		if(!_tutDir.getTextBox().isVisible())
		{
			_tutDir.showOldGuyImage (true, 0.0f);
			_tutDir.showTextBox (true, 0.0f, false);
		}
	}

	public void finishEvent30()
	{
		_tutDir.showArrowWorld (false, 0.0f, true);
	}

	public void startEvent31()
	{
		// Clearing both flags makes the next frame choose NONE, so finishEvent31 ends the tutorial
		// and event 32 is not reached.
		_event31 = false;
		_event32 = false;
	}

	public void finishEvent31()
	{
		_tutDir.showArrowWorld (false, 0.0f, true);

		finishTutorialBuildTower ();
    }

    public void startEvent32()
    {
        // Clearing the flag makes the next frame choose NONE, which runs finishEvent32.
        _event32 = false;
    }

	public void finishEvent32()
	{
		_shopScroll.horizontal = true;

		finishTutorialBuildTower ();
	}

	/// <summary>
	/// Hides the arrow and the old-guy box and tells the director this step is done. The null
	/// checks are there because the category buttons are set only if event 26 ran.
	/// </summary>
	public void finishTutorialBuildTower()
	{
		_tutDir.showArrow (false, 0.0f, true);
		_tutDir.showOldGuyImage (false);
		_tutDir.showTextBox (false, 0.0f, false);
		_tutDir.onFinishBuildTower ();

		if (_shopCategoryArmy != null)
			_shopCategoryArmy.interactable = true;

		if (_shopCategoryResource)
			_shopCategoryResource.interactable = true;

		if (_shopCategoryTreasure)
			_shopCategoryTreasure.interactable = true;
	}

	public void noEvent()
	{
		
	}

	public void nextText()
	{
        // Check clickable
        if (_clickable == false)
        {
            return;
        }

        // First time
        if (_event24 == true)
		{
			// The text shows only while _event24 is still pending, which is when startEvent24
			// calls this.
			_tutDir.setText ("Village old guy 4 build tower");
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
    #region ENABLE/DISABLE
    /// <summary>
    /// Activates and removes only the first object with that name; a name that isn't in the list
    /// does nothing.
    /// </summary>
    public void showObjectHiddenWithName(string name)
	{
		bool found = false;

		// Find object to delete
		for(int i = 0; found == false && i < _objectsToEnable.Count; i++)
		{
			if(_objectsToEnable[i].name == name)
			{
				_objectsToEnable [i].SetActive (true);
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
	#region OTHERS

	/// <summary>
	/// Undoes the archer-only restriction on the shop, fetching the shop from the GUI manager if
	/// Update never cached it.
	/// </summary>
	public void finishAllTutorials()
	{
		if(_shopDialog == null)
		{
			_shopDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.Shop).GetComponent<GUIShop>();
			_shopDialog.canBuildAll(true);
		}
		else
		{
			_shopDialog.canBuildAll(true);
		}
	}
	#endregion
}
