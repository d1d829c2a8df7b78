/*
 * Runs the tutorial as a chain of step components on the same GameObject: battle, big map,
 * training troops, building a tower, setting a name and achievements. Start finds the components
 * and disables them, finds the shared overlay widgets (text boxes, old-guy images, arrows, hands),
 * scales their pixel offsets to the screen, and either waits for the battle scene or resumes the
 * saved step. Each onFinishX callback turns off the finished component, passes the list of hidden
 * HUD objects to the next one, and schedules its start through GlobalTimePlanner. Progress is
 * saved under "TUTURIAL_STEPS" at each hand-off. At the end the hidden HUD is restored and the
 * tutorial root is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDirector : SingletonMono<TutorialDirector>
{
    /// <summary>
    /// Reference screen width the authored offsets were made for; RX is Screen.width divided by
    /// this, so it must be non-zero.
    /// </summary>
    public float _refX;
    public float _refY;

    /// <summary>
    /// Screen-to-reference ratios computed in Start and used by modAllPublicVars to scale every
    /// step's offsets.
    /// </summary>
    public float RX;
    public float RY;

    private TutorialBattle _battle;
    private TutorialBigMap _bigMap;
    private TutorialVillageTrainArmy _villageTrainArmy;
    private TutorialVillageRechargeMana _villageRechargeMana;
	private TutorialVillageBuildTower _villageBuildTower;
	private TutorialVillageSetNameTutorial _villageSetName;
	private TutorialVillageAchievementTutorial _villageAchievement;
	private TutorialVillageEndingTutorial _villageEndingTutorial;

	private TutorialGUI _background;
	private TutorialGUI _text;
    private TutorialGUI _textRight;
    private TutorialGUI _textBox;
    private TutorialGUI _oldGuyTutorial;
    private TutorialGUI _oldGuyTutorialCaged;
	private TutorialGUI _arrow;
    private TutorialGUI _arrowWorld;
    private TutorialGUI _oldGuyRightTutorial;
    private TutorialGUI _textBoxRight;
    private TutorialGUI _handScreen;
	private TutorialGUI _hand;
	private TutorialGUI _handSwipe01;
	private TutorialGUI _handSwipe02;
	private TutorialGUI _handSwipe03;
    private TutorialGUI _floatingText;
    private TutorialGUI _handSpell;

    /// <summary>
    /// Text waiting for the delayed setTextLeftDelayed/setTextRightDelayed callback. The callback
    /// reads this field when it fires, so it shows whatever value it holds at that moment.
    /// </summary>
    private string _textToAdd;

    /// <summary>
    /// The numeric order is what matters: hideGUIElements and Start compare steps with &lt;= and
    /// saveTutorialStep subtracts 1, so a new value must keep its place in the sequence. Size is
    /// only a sentinel meaning nothing was saved yet.
    /// </summary>
    public enum TutorialStates
    {
        enterTutorial = -5,
        trainUnits = -3,
        buildTower = -2,
        setName = -1,
        achievement = 0,
        FinishTutorial = 5,
        Size = 9999
    };

    private TutorialSetNameDialog _setNameDialog;
    private Text _userName;

    /// <summary>
    /// Page counter for setText. A value of 1 to 3 selects TutorialText1 to TutorialText3, and 4
    /// means the event's text is used up. Left and right text share it.
    /// </summary>
    private int _textNum = 0;

    /// <summary>
    /// HUD objects hidden for the tutorial. The list is passed from step to step and switched back
    /// on in finishAllTutorialDelayed. The same object can appear more than once.
    /// </summary>
    private List<GameObject> _objectsToEnableGUI;

    List<GameObject> _objectsToEnable;
    /// <summary>
    /// Last step passed to saveTutorialStep, kept so the value sent to the server can be derived
    /// from it.
    /// </summary>
    private TutorialStates _lastState;

    public TutorialStates getState()
    {
        // Parses the saved step. With nothing saved, this returns enterTutorial. Start uses Size
        // as its default so it can tell a first run apart. A stored value that is not an integer
        // makes int.Parse throw.
        return (TutorialStates)(int.Parse(Singleton<SaveSys>.Instance.getString("TUTURIAL_STEPS", ((int)TutorialStates.enterTutorial).ToString())));
    }

    // Use this for initialization
    void Start ()
    {
        // Raised first so the rest of the game sees tutorial mode while the steps set up. It is
        // cleared in finishAllTutorialDelayed or OnDestroy.
        SingletonMono<GameInfo>.Instance.playingTutorial = true;
        // Every step component starts disabled. A component's enabled flag is the marker that its
        // step is running, which clickInBackground and the tutorialIs... queries rely on.
        _battle = gameObject.GetComponent<TutorialBattle>();
        _battle.enabled = false;
        _bigMap = gameObject.GetComponent<TutorialBigMap>();
        _bigMap.enabled = false;
        _villageTrainArmy = gameObject.GetComponent<TutorialVillageTrainArmy>();
        _villageTrainArmy.enabled = false;
        _villageRechargeMana = gameObject.GetComponent<TutorialVillageRechargeMana>();
        _villageRechargeMana.enabled = false;
		_villageBuildTower = gameObject.GetComponent<TutorialVillageBuildTower>();
		_villageBuildTower.enabled = false;
		_villageSetName = gameObject.GetComponent<TutorialVillageSetNameTutorial>();
		_villageSetName.enabled = false;
		_villageAchievement = gameObject.GetComponent<TutorialVillageAchievementTutorial>();
		_villageAchievement.enabled = false;
		_villageEndingTutorial = gameObject.GetComponent<TutorialVillageEndingTutorial>();
		_villageEndingTutorial.enabled = false;

        Transform GUITransform = transform.parent.Find("GUI");

        // Fix for going into battle scene
        if (GUITransform == null)
        {
            // In the battle scene the director sits one level deeper, so GUI is looked up under
            // the grandparent. If neither level has it, the Find calls below throw.
            GUITransform = transform.parent.parent.Find("GUI");
        }

		_background = GUITransform.Find("Background").GetComponent<TutorialGUI>();
        
		_text = GUITransform.Find("Images/TextBox/Text").GetComponent<TutorialGUI>();
        _text.init();
        _textRight = GUITransform.Find("Images/TextBoxRight/Text").GetComponent<TutorialGUI>();
        _textRight.init();
        _textBox = GUITransform.Find("Images/TextBox").GetComponent<TutorialGUI>();
        _textBox.init();
		_oldGuyTutorial = GUITransform.Find("Images/oldGuy").GetComponent<TutorialGUI>();
		_oldGuyTutorial.init();
        _oldGuyTutorialCaged = GUITransform.Find("Images/oldGuyCaged").GetComponent<TutorialGUI>();
        _oldGuyTutorialCaged.init();
        _arrow = GUITransform.Find("Images/arrow").GetComponent<TutorialGUI>();
        _arrow.init();

        _handScreen = GUITransform.Find("Images/Hand").GetComponent<TutorialGUI>();
        _handScreen.init();
        _handSpell = GUITransform.Find("Images/HandSpell").GetComponent<TutorialGUI>();
        _handSpell.init();
        _floatingText = GUITransform.Find("Images/FloatingText").GetComponent<TutorialGUI>();
        _floatingText.init();

        _textBoxRight = GUITransform.Find("Images/TextBoxRight").GetComponent<TutorialGUI>();
        _textBoxRight.init();
        _oldGuyRightTutorial = GUITransform.Find("Images/oldGuyRight").GetComponent<TutorialGUI>();
        _oldGuyRightTutorial.init();

        _arrowWorld = transform.parent.Find("WorldGUI/arrow").GetComponent<TutorialGUI>();
		_arrowWorld.init();

		_hand = transform.parent.Find("WorldGUI/Hand").GetComponent<TutorialGUI>();
        _hand.init();
		_handSwipe01 = transform.parent.Find("WorldGUI/HandSwipe01").GetComponent<TutorialGUI>();
		_handSwipe02 = transform.parent.Find("WorldGUI/HandSwipe02").GetComponent<TutorialGUI>();
		_handSwipe03 = transform.parent.Find("WorldGUI/HandSwipe03").GetComponent<TutorialGUI>();


		_setNameDialog = GUITransform.Find("TutorialSetNameDialog").GetComponent<TutorialSetNameDialog>();
		_userName = _setNameDialog.transform.Find("Dialog/Content/InputField/Text").GetComponent<Text>();

		//Start with every new tutorial image to disabled state.
		hideAll(true);

        //modify offset and movement for supporting higher resolutions
        RX = Screen.width / _refX;
        // Float division. For example, a 1920 px wide screen with _refX 1280 gives RX = 1.5, and
        // an authored x offset of 100 becomes 150.
        RY = Screen.height / _refY;
        modAllPublicVars();

        // Size is the default so that "no key" can be told apart from a saved enterTutorial.
        TutorialStates step = (TutorialStates)(int.Parse(Singleton<SaveSys>.Instance.getString("TUTURIAL_STEPS", ((int)TutorialStates.Size).ToString())));

        if (step == TutorialStates.Size)
        {
            step = TutorialStates.enterTutorial;
            // A first run writes enterTutorial at once, which also reports it to the server
            // through saveTutorialStep.
            saveTutorialStep(step);
        }

        // At enterTutorial or earlier, every step is initialised and nothing starts until the
        // battle scene fires OnBattleMapSceneWasLoaded. Later steps resume directly through
        // initStep.
        if (step <= TutorialStates.enterTutorial)
        {
            _battle.init();
            _bigMap.init();
            _villageTrainArmy.init();
            _villageRechargeMana.init();
            _villageBuildTower.init();
            _villageSetName.init();
            _villageAchievement.init();
            _villageEndingTutorial.init();
        }
        else
        {
            initStep(step);
        }

        // Subscribed on every path. onStartTutorial, finishAllTutorialDelayed and OnDestroy remove
        // it. On a resumed run it stays attached until one of those runs.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onStartTutorial;
    }

    /// <summary>
    /// Resumes a saved step. It hides the HUD for that step, hands the hidden list to the step
    /// component, initialises that step and every later one, then starts the step. Steps without a
    /// case (FinishTutorial, Size) do nothing.
    /// </summary>
    void initStep(TutorialStates step)
    {
        switch (step)
        {
            case TutorialStates.trainUnits:
                _villageTrainArmy.init();
                hideGUIElements((int)TutorialStates.trainUnits);
                _villageTrainArmy.setGUIObjects(_objectsToEnableGUI);
                _villageTrainArmy.startTrainArmy();

                _villageRechargeMana.init();
				_villageBuildTower.init();
				_villageSetName.init();
				_villageAchievement.init();
				_villageEndingTutorial.init();
                break;

			case TutorialStates.buildTower:
				// From buildTower on, the building buttons are hidden and all disabled. FINISH_NOW
				// and BARRACK_TROOPS are then re-enabled, so those two stay usable.
				GUIBuildingButtonsManager mBuildings = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
				mBuildings.showButtonsForAllBuildings(false);
				mBuildings.enableAllButtonFuncionality(false);
				mBuildings.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);
				mBuildings.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.BARRACK_TROOPS);
				hideGUIElements((int)TutorialStates.buildTower);
				_villageBuildTower.setGUIObjects(_objectsToEnableGUI);
				_villageBuildTower.init();
				_villageSetName.init();
				_villageAchievement.init();
				_villageEndingTutorial.init();
				_villageBuildTower.startBuildTower();
				
				break;

			case TutorialStates.setName:
				GUIBuildingButtonsManager mBuildings2 = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
				mBuildings2.showButtonsForAllBuildings(false);
				mBuildings2.enableAllButtonFuncionality(false);
				mBuildings2.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);
				mBuildings2.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.BARRACK_TROOPS);
				hideGUIElements((int)TutorialStates.setName);
				_villageSetName.setGUIObjects(_objectsToEnableGUI);
				_villageSetName.init();
				_villageAchievement.init();
				_villageEndingTutorial.init();
				_villageSetName.startSetName();
				
				break;

			case TutorialStates.achievement:
				GUIBuildingButtonsManager mBuildings3 = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
				mBuildings3.showButtonsForAllBuildings(false);
				mBuildings3.enableAllButtonFuncionality(false);
				mBuildings3.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW);
				mBuildings3.enableButtonFuncionality(GUIBuildingButtonsManager.TYPE_BUTTON.BARRACK_TROOPS);
				hideGUIElements((int)TutorialStates.achievement);
				_villageAchievement.setGUIObjects(_objectsToEnableGUI);
				_villageAchievement.init();
				_villageEndingTutorial.init();
				_villageAchievement.startAchievement();
				
				break;
        }

    }


    /// <summary>
    /// Builds the list of HUD paths to hide for a step. An earlier step hides more, because each
    /// block tests &lt;=. For trainUnits (-3), all three blocks apply, so BuilderCounter is listed
    /// three times. For setName (-1) or achievement (0), only the last block plus the common list
    /// apply.
    /// </summary>
    public void hideGUIElements(int currentStep)
    {
		IList<string> objectsToActivateInTutorial = new List<string>(20);

        if (currentStep <= (int)TutorialStates.trainUnits)
        {
			objectsToActivateInTutorial.Add ("HUD/Counters/RightTopCounters/GoldCounter");
			objectsToActivateInTutorial.Add ("HUD/Counters/RightTopCounters/FoodCounter");
			objectsToActivateInTutorial.Add ("HUD/Counters/RightTopCounters/StoneCounter");
			objectsToActivateInTutorial.Add ("HUD/Counters/RightTopCounters/GemsCounter");
			objectsToActivateInTutorial.Add ("HUD/Counters/RightTopCounters/BuilderCounter");
			objectsToActivateInTutorial.Add ("HUD/Counters/RightTopCounters/ClanButton");
			objectsToActivateInTutorial.Add ("HUD/Counters/LefttTopCounters/PoblationCounter");
			objectsToActivateInTutorial.Add ("HUD/Counters/LefttTopCounters/CrownsCounter");
            objectsToActivateInTutorial.Add ("HUD/Buttons/QuestAvaliableButton");
			objectsToActivateInTutorial.Add ("HUD/Counters/LefttTopCounters/AchievementsButton");
        }

        if(currentStep <= (int)TutorialStates.buildTower)
        {
			objectsToActivateInTutorial.Add ("HUD/Counters/RightTopCounters/BuilderCounter");
			objectsToActivateInTutorial.Add ("HUD/Texts");
			objectsToActivateInTutorial.Add ("HUD/Buttons/ShopButton");
        }

        if(currentStep <= (int)TutorialStates.achievement)
        {
			objectsToActivateInTutorial.Add ("HUD/Counters/RightTopCounters/BuilderCounter");
			objectsToActivateInTutorial.Add ("HUD/Counters/LefttTopCounters/CrownsCounter");
			objectsToActivateInTutorial.Add ("HUD/Texts");
			objectsToActivateInTutorial.Add ("HUD/Buttons/ShopButton");
        }

		// Hidden at every step.
		objectsToActivateInTutorial.Add ("HUD/Counters/ShieldCounter");
		objectsToActivateInTutorial.Add ("HUD/Buttons/MapButton");
		objectsToActivateInTutorial.Add ("HUD/Buttons/BattleLogButton");
		objectsToActivateInTutorial.Add ("HUD/Buttons/SettingButton");
		objectsToActivateInTutorial.Add ("HUD/Buttons/GoToSectorButton");
		objectsToActivateInTutorial.Add ("HUD/Buttons/QuestGuyButton");
		objectsToActivateInTutorial.Add ("HUD/Buttons/MarchButtons");
		objectsToActivateInTutorial.Add ("HUD/Buttons/QuestLogButton");
		objectsToActivateInTutorial.Add ("HUD/Buttons/QuestCompletedLogButton");
		objectsToActivateInTutorial.Add ("HUD/Buttons/InventoryButton");
		objectsToActivateInTutorial.Add ("HUD/Chat");


        // Replaces the previous list instead of appending. Objects hidden by an earlier call stay
        // inactive but are no longer tracked.
        _objectsToEnableGUI = new List<GameObject>(objectsToActivateInTutorial.Count);

		for(int i = 0; i < objectsToActivateInTutorial.Count; i++)
		{
			// Each path must exist under GUIManager. A path that is not found makes Find return
			// null, and reading .gameObject then throws.
			var guiItem = SingletonMono<GUIManager>.Instance.transform.Find(objectsToActivateInTutorial[i]).gameObject;
			guiItem.SetActive(false);
			_objectsToEnableGUI.Add(guiItem);
		}
    }

	public void showOldGuyImage(bool show, float delay = 0)
	{
		_oldGuyTutorial.show(show, delay);
	}
    public void showOldGuyRightImage(bool show, float delay = 0)
    {
        _oldGuyRightTutorial.show(show, delay);
    }
	
	public void flipOldGuyImage(bool original = false)
	{
		_oldGuyTutorial.flip(original);
	}

	public void showOldGuyCagedImage(bool show, float delay = 0)
	{
		_oldGuyTutorialCaged.show(show, delay);
	}

	public void flipOldGuyCagedImage(bool original = false)
	{
		_oldGuyTutorialCaged.flip(original);
	}
	
	public void showTextBox(bool show, float delay = 0, bool force=false)
    {
        _textBox.show(show, delay, force);
    }
    public void showTextBoxRight(bool show, float delay = 0, bool force = false)
    {
        _textBoxRight.show(show, delay, force);
    }

    /// <summary>
    /// Showing resets paging, so the next setText starts again at TutorialText1.
    /// </summary>
    public void showText(bool show, float delay = 0)
    {
        _text.gameObject.SetActive(show);
        if (show)
        {
            _textNum = 1;
        }
    }
    public void showTextRight(bool show, float delay = 0)
    {
        _textRight.gameObject.SetActive(show);
        if (show)
        {
            _textNum = 1;
        }
    }

    /// <summary>
    /// Shows the next page of tutorial event TID and returns whether there was one. For example,
    /// after showText(true): the first call gives text 1 (_textNum becomes 2), the second gives
    /// text 2, and the third gives text 3 (becomes 4). A fourth call returns false. An empty
    /// TutorialText2 ends paging early at the second call. The text appears after delay seconds.
    /// </summary>
    public bool setText(string TID, float delay = 0, bool right = false)
    {
        if (right)
        {
            // Opening a hidden box also resets paging to the first page.
            if (!_textRight.isActiveAndEnabled)
            {
                showTextRight(true);
                _textNum = 1;
            }
        }
        else
        {
            if (!_text.isActiveAndEnabled)
            {
                showText(true);
                _textNum = 1;
            }
        }

        string textToAdd;
        TutorialEventModel t = TutorialEventModel.findByProperty("Name", TID);

        if (_textNum == 1)
        {
            textToAdd = t.TutorialText1;
            _textNum = 2;
        }
        else if (_textNum == 2)
        {
            textToAdd = t.TutorialText2;
            _textNum = 3;
        }
        else if (_textNum == 3)
        {
            textToAdd = t.TutorialText3;
            _textNum = 4;
        }
        else
        {
            // Already past the third page. Calls keep returning false until showText or
            // showTextRight resets the counter.
            return false;
        }

        // Not filled is completed
        if (string.IsNullOrEmpty(textToAdd))
        {
            // An empty page ends the sequence, so later pages are never shown even if they are
            // filled.
            _textNum = 4;
            return false;
        }
        
        textToAdd = TextModel.findByNameAndReplaceLbs(textToAdd);
        // Stored in a field because the timer callback takes no arguments.
        _textToAdd = textToAdd;

        if (right)
        {
			SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, setTextRightDelayed, delay);
        }
        else
        {
			SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, setTextLeftDelayed, delay);
        }
        

        return true;
    }

    void setTextRightDelayed()
    {
        _textRight.setText(_textToAdd);
    }
    void setTextLeftDelayed()
    {
        _text.setText(_textToAdd);
    }

    public void showBackground(bool show, float delay = 0)
    {
        _background.show(show, delay);
    }
	
	public void showArrow(bool show, float delay = 0, bool force=false)
    {
        _arrow.show(show,delay, force);
    }

	public TutorialGUI getArrow()
	{
		return _arrow;
    }

    public TutorialGUI getArrowWorld()
    {
        return _arrowWorld;
    }

    public void showArrowWorld(bool show, float delay = 0, bool force=false)
    {
        _arrowWorld.show(show,delay, force);
    }

	/// <summary>
	/// The screen arrow must be a TutorialGUIArrowScreen. Otherwise the 'as' cast yields null and
	/// the call throws.
	/// </summary>
	public void setArrowRotation(Vector3 rotation)
	{
		(_arrow as TutorialGUIArrowScreen).setRotation(rotation);
	}

    public void setArrowPosition(Vector3 position)
    {
        _arrow.setPosition(position);
    }
	
	public void setArrowScreenMovement(Vector2 newMov)
	{
		TutorialGUIArrowScreen myArrow = (TutorialGUIArrowScreen)_arrow;
		myArrow.setMovement(newMov);
	}

	/// <summary>
	/// Following an object by name keeps the arrow on it with the given offset until stopFollow is
	/// called.
	/// </summary>
	public void setArrowFollow(bool follow, string objetiveName, Vector3 offset)
	{
		if (follow) {
			(_arrow as TutorialGUIArrowScreen).followObjetive(objetiveName, offset);
		} else {
			(_arrow as TutorialGUIArrowScreen).stopFollow();
		}
	}

    public void setArrowWorldPosition(Vector3 position)
    {
        _arrowWorld.setPosition(position);
    }

    /// <summary>
    /// The world arrow is also driven through TutorialGUIArrowScreen, so it must be that type too.
    /// </summary>
    public void setArrowWorldFollow(bool follow, string objetiveName, Vector3 offset)
    {
        if (follow)
        {
            (_arrowWorld as TutorialGUIArrowScreen).followObjetive(objetiveName, offset);
        }
        else
        {
            (_arrowWorld as TutorialGUIArrowScreen).stopFollow();
        }
    }

    public void setArrowWorldMovement(Vector2 newMov)
    {
        TutorialGUIArrowScreen myArrow = (TutorialGUIArrowScreen)_arrowWorld;
        myArrow.setMovement(newMov);
    }

    public void showFloatingText(bool show, float delay = 0, bool force = false)
    {
        _floatingText.show(show, delay, force);
    }
    public TutorialGUI getFloatingText()
    {
        return _floatingText;
    }


    public void setFloatingTextPosition(Vector3 position)
    {
        _floatingText.setPosition(position);
    }

    public void setFloatingTextText(string text)
    {
        _floatingText.setText(text);
    }

    public void setHandScreenPosition(Vector3 position)
    {
        _handScreen.setPosition(position);
    }

    public void showHandScreen(bool show, float delay = 0, bool force = false)
    {
        _handScreen.show(show, delay, force);
    }

    public void setHandPosition(Vector3 position)
    {
        _hand.setPosition(position);
    }

	public void showHand(bool show)
	{
		_hand.show(show);
    }

    public void showHandSwipe01(bool show, float delay = 0, bool force = false)
    {
        _handSwipe01.show(show, delay, force);
    }
    public void showHandSwipe02(bool show, float delay = 0, bool force = false)
    {
        _handSwipe02.show(show, delay, force);
    }
    public void showHandSwipe03(bool show, float delay = 0, bool force = false)
    {
        _handSwipe03.show(show, delay, force);
    }
    public void setHandSwipe01Position(Vector3 position)
    {
        _handSwipe01.setPosition(position);
    }
    public void setHandSwipe02Position(Vector3 position)
    {
        _handSwipe02.setPosition(position);
    }
    public void setHandSwipe03Position(Vector3 position)
    {
        _handSwipe03.setPosition(position);
    }

    public void showHandSpell(bool show, float delay = 0, bool force = false)
    {
        _handSpell.show(show, delay, force);
    }


    public TutorialGUI getBackground()
	{
		return _background;
    }

    public TutorialGUI getHandSpell()
    {
        return _handSpell;
    }

    public void startHandAnimation()
	{
		_hand.startAnimation();
    }

    public void startHandScreenAnimation()
    {
        _handScreen.startAnimation();
    }

    /// <summary>
    /// Turns off the tutorial overlay widgets. With force true they go at once; with false,
    /// TutorialGUI decides how they are hidden.
    /// </summary>
    public void hideAll(bool force = true)
    {
        _oldGuyTutorialCaged.show(false, 0f, force);
        _oldGuyTutorial.show(false, 0f, force);
        _textBox.show(false, 0f, force);

        _oldGuyRightTutorial.show(false, 0f, force);
        _textBoxRight.show(false, 0f, force);

        _text.show(false,0f,force);
        _background.show(false,0f,force);
        _arrow.show(false,0f,force);
        _arrowWorld.show(false, 0f, force);
        _handScreen.show(false, 0f, force);
        _hand.show(false, 0f, force);
        _handSwipe01.show(false, 0f, force);
        _handSwipe02.show(false, 0f, force);
        _handSwipe03.show(false, 0f, force);
        _handSpell.show(false, 0f, force);
        _floatingText.show(false, 0f, force);

    }

    /// <summary>
    /// These queries report the running step through the component's enabled flag.
    /// </summary>
    public bool tutorialIsBattle()
    {
        return _battle.enabled;
    }

    public bool tutorialIsBigMap()
    {
        return _bigMap.enabled;
    }

	public bool isTutorialVillageTrainArmy()
	{
		return _villageTrainArmy.enabled;
	}

    public TutorialBattle getTutorialBattle()
    {
        return _battle;
    }

    public TutorialBigMap getTutorialBigMap()
    {
        return _bigMap;
    }

    public TutorialVillageTrainArmy getTutorialVillageTrainArmy()
    {
        return _villageTrainArmy;
    }

    public TutorialGUI getTextBox()
    {
        return _textBox;
    }
    public TutorialGUI getTextBoxRight()
    {
        return _textBoxRight;
    }
    public TutorialGUI getText()
    {
        return _text;
    }

    public TutorialGUI getHandScreen()
    {
        return _handScreen;
    }

    public TutorialGUI getOldGuyRight()
    {
        return _oldGuyRightTutorial;
    }

    /// <summary>
    /// Runs once, when the battle scene loads. It unsubscribes first, so a later scene load cannot
    /// restart the battle.
    /// </summary>
    public void onStartTutorial()
    {
        // Unsubscribe start tutorial call
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onStartTutorial;

        _background.gameObject.SetActive(true);
        Color c = _background.gameObject.GetComponent<Image>().color;
        // The background is made active but fully transparent before the battle step starts.
        c.a = 0;
        _background.gameObject.GetComponent<Image>().color = c;
        _battle.startBattle();
    }

    /// <summary>
    /// Advances text for the running step, checked in this order: battle, big map, train army,
    /// build tower, set name, ending. Clicks during the big map, recharge-mana or achievement steps
    /// change nothing here.
    /// </summary>
    public void clickInBackground()
    {

        if (_battle.enabled)
        {
            _battle.nextText();
            // Returns so that no village step is also advanced by the same click.
            return;
        }

        if (_bigMap.enabled)
        {
            return;
        }

        if(_villageTrainArmy.enabled)
        {
            _villageTrainArmy.nextText();
        }
		else if (_villageBuildTower.enabled)
		{
			_villageBuildTower.nextText();
		}
		else if (_villageSetName.enabled)
		{
			_villageSetName.nextText();
		}
		else if (_villageEndingTutorial.enabled)
		{
			_villageEndingTutorial.nextText();
		}
    }

	/// <summary>
	/// Text-box clicks advance text only in the battle, build-tower, set-name and ending steps.
	/// During train army they do nothing.
	/// </summary>
	public void clickInTextBox()
	{
		if (_battle.enabled)
		{
			clickInBackground();
			return;
		}
		else if (_villageBuildTower.enabled)
		{
			clickInBackground();
		}
		else if (_villageSetName.enabled)
		{
			clickInBackground();
		}
		else if (_villageEndingTutorial.enabled)
		{
			clickInBackground();
		}
	}

	public void clickInOldGuy()
	{
		if (_battle.enabled)
		{
			clickInBackground();
			return;
		}
		else if (_villageBuildTower.enabled)
		{
			clickInBackground();
		}
		else if (_villageSetName.enabled)
		{
			clickInBackground();
		}
		else if (_villageEndingTutorial.enabled)
		{
			clickInBackground();
		}
	}

	/// <summary>
	/// The battle hands over straight to the big map. No step is saved here.
	/// </summary>
	public void onFinishBattle()
	{
		_battle.enabled = false;
		_bigMap.startBigMap();
        CustomEventsSystem.sendEvent_tutorial_step02_goToMap();
    }

    /// <summary>
    /// Moves from the big map to the village. HomeButton is hidden and added to the shared list so
    /// that the end of the tutorial restores it. Train army starts after the StartDelay of the
    /// named event. No step is saved here.
    /// </summary>
    public void onFinishBigMap()
    {
        // Finish tutorial, destroy pointers and hide troops
        _bigMap.finishTutorial();

        var home = SingletonMono<GUIManager>.Instance.transform.Find("HUD/Buttons/HomeButton").gameObject;
        home.SetActive(false);
        _objectsToEnableGUI.Add(home);
        _villageTrainArmy.setGUIObjects(_objectsToEnableGUI);

        TutorialEventModel t = TutorialEventModel.FindByName("Village old guy 1 collect caravan", 1);
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), t.StartDelay, new InvokeTimeFinish(_villageTrainArmy.startTrainArmy), t.StartDelay);
        CustomEventsSystem.sendEvent_tutorial_step03_goVillage();
    }

	public void onFinishTrainArmy()
	{
        // Hides with force before handing over, so no widget of the train-army step stays on
        // screen during the delay.
        hideAll();
		_villageTrainArmy.enabled = false;
		_villageBuildTower.setGUIObjects(_villageTrainArmy.getGUIObjects());

		TutorialEventModel t = TutorialEventModel.FindByName("Village old guy 4 build tower", 1);
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), t.StartDelay, new InvokeTimeFinish(_villageBuildTower.startBuildTower), t.StartDelay);

		// Saved after scheduling, so a restart during the delay resumes at buildTower through
		// initStep.
		saveTutorialStep(TutorialStates.buildTower);
        CustomEventsSystem.sendEvent_tutorial_step04_trainArmy();
    }

    public void onFinishRechargeMana()
    {
        hideAll();
        // hideAll already ran, so widgets are hidden even when this step was not active and
        // nothing else happens.
        if (!_villageRechargeMana.enabled)
            return;
        _villageRechargeMana.enabled = false;
        _villageBuildTower.setGUIObjects(_villageRechargeMana.getGUIObjects());

        TutorialEventModel t = TutorialEventModel.FindByName("Village old guy 4 build tower", 1);
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), t.StartDelay, new InvokeTimeFinish(_villageBuildTower.startBuildTower), t.StartDelay);

        saveTutorialStep(TutorialStates.buildTower);
    }

	/// <summary>
	/// Hands over to set name. The delay is the StartDelay of the event "Finish tutorial 1".
	/// </summary>
	public void onFinishBuildTower()
	{
		_villageBuildTower.enabled = false;
		hideAll(false);
		_villageSetName.enabled = false;
		_villageSetName.setGUIObjects(_villageBuildTower.getGUIObjects());
		
		TutorialEventModel t = TutorialEventModel.FindByName("Finish tutorial 1", 1);
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), t.StartDelay, new InvokeTimeFinish(_villageSetName.startSetName), t.StartDelay);
		saveTutorialStep(TutorialStates.setName);
        CustomEventsSystem.sendEvent_tutorial_step05_buildTower();
    }

	public void onFinishSetName()
	{
		_villageSetName.enabled = false;
		_villageAchievement.enabled = false;
		_villageAchievement.setGUIObjects(_villageSetName.getGUIObjects());
		
		//Save new player name
		Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.ChangeName, new string[1] { _userName.text });
		Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerName(_userName.text);
		GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().updateData();
		
		// Saved before scheduling, so a restart resumes at achievement.
		saveTutorialStep(TutorialStates.achievement);
		
		TutorialEventModel t = TutorialEventModel.FindByName("Finish tutorial 1", 1);
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), t.StartDelay, new InvokeTimeFinish(_villageAchievement.startAchievement), t.StartDelay);

        CustomEventsSystem.sendEvent_tutorial_step06_playerName();
    }

	public void onFinishAchievement()
	{
        CustomEventsSystem.sendEvent_tutorial_step07_achievement();
        _villageAchievement.enabled = false;
		finishAllTutorial();
    }

    /// <summary>
    /// Hides without force, then finishes at once. Despite its name, finishAllTutorialDelayed runs
    /// immediately.
    /// </summary>
    public void finishAllTutorial()
    {
		hideAll(false);
        finishAllTutorialDelayed();
    }

	/// <summary>
	/// Leaves tutorial mode, restores every building button and every HUD object tracked in
	/// _objectsToEnableGUI, tells the steps that keep state to finish, saves FinishTutorial, and
	/// destroys the whole tutorial root after 2 seconds.
	/// </summary>
	public void finishAllTutorialDelayed()
	{
		SingletonMono<GameInfo>.Instance.playingTutorial = false;
        
        //We show the buildings buttons and associated buttons
        GUIBuildingButtonsManager mBuildings = GameObject.Find("BuildingsButtons").GetComponent<GUIBuildingButtonsManager>();
        mBuildings.showButtonsForAllBuildings(true);
        mBuildings.enableAllButtonFuncionality(true);

        // Fix active of GUI objects activated in tutorial
        List<GameObject> objectsToEnable = _objectsToEnableGUI;
        // For each object, a GUISceneActivation component decides whether it stays active. Objects
        // without one are switched on. QuestAvaliableButton is always left off. Duplicate entries
        // just set the same object again.
        for (int i = objectsToEnable.Count - 1; i >= 0; --i)
        {
            bool activeDefault = true;
            var sceneActivation = objectsToEnable[i].GetComponent<GUISceneActivation>();
            if (sceneActivation == null)
            {
                activeDefault = true;
            }
            else
            {
                sceneActivation.sceneLoaded();
                activeDefault = sceneActivation.isActiveAndEnabled;
            }
            
            if (objectsToEnable[i].name.CompareTo("QuestAvaliableButton") == 0)
            {
                activeDefault = false;
            }
            objectsToEnable[i].SetActive(activeDefault);
        }

        _villageTrainArmy.finishAllTutorial();
        _villageRechargeMana.finishAllTutorial();

        _villageBuildTower.finishAllTutorials();
       
        GameObject.Find("Chat").GetComponent<GUIChat>().getChatSys().fillMyData();

        saveTutorialStep(TutorialStates.FinishTutorial);
        // The parent holds the director and its GUI, so destroying it removes both. OnDestroy then
        // runs.
        Destroy(transform.parent.gameObject, 2f);
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onStartTutorial;
    }

    /// <summary>
    /// Saves the step locally and on the server, then reports the step just finished. For example,
    /// buildTower (-2) is stored as "-2" and reported as -3, "trainUnits"; achievement (0) is
    /// reported as -1, "setName". enterTutorial and FinishTutorial are reported as themselves.
    /// </summary>
    void saveTutorialStep(TutorialStates tutorialState)
    {
        _lastState = tutorialState;
        Singleton<SaveSys>.Instance.setString("TUTURIAL_STEPS", ((int)tutorialState).ToString(), SaveSys.Mode.LocalAndServer);
        TutorialStates tutorialStateToSave = _lastState;
        if (_lastState != TutorialStates.FinishTutorial && _lastState != TutorialStates.enterTutorial)
            tutorialStateToSave -= 1;
        Warlanders.Networking.Client.sendCmd(Warlanders.Networking.CMD.FinishTutorialStep, new string[2] { ((int)tutorialStateToSave).ToString(), tutorialStateToSave.ToString() });
    }

	public TutorialSetNameDialog getTutorialSetNameDialog()
	{
		return _setNameDialog;
    }

    /// <summary>
    /// Multiplies the authored screen offsets of every step by RX and RY; z is left as is. It must
    /// run once, after Start has fetched the components. A second call would scale the offsets
    /// again.
    /// </summary>
    void modAllPublicVars()
    {
        //battle
        Vector3 auxV3 = _battle._arrowPosOnBarbarianIcon;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _battle._arrowPosOnBarbarianIcon = auxV3;

        auxV3 = _battle._arrowMovOnBarbarianIcon;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _battle._arrowMovOnBarbarianIcon = auxV3;

        auxV3 = _battle._arrowPosOnLightingSpell;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _battle._arrowPosOnLightingSpell = auxV3;

        auxV3 = _battle._arrowMovOnLightingSpell;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _battle._arrowMovOnLightingSpell = auxV3;

        //bigMap
        auxV3 = _bigMap._offsetHomeArrow;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _bigMap._offsetHomeArrow = auxV3;

        //villageTrainArmy
        auxV3 = _villageTrainArmy._arrowPosOnBarbarianButton;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageTrainArmy._arrowPosOnBarbarianButton = auxV3;

        auxV3 = _villageTrainArmy._arrowPosOnFinishNowButton;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageTrainArmy._arrowPosOnFinishNowButton = auxV3;

        auxV3 = _villageTrainArmy._posTextBarbarianButtonOffset;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageTrainArmy._posTextBarbarianButtonOffset = auxV3;

        auxV3 = _villageTrainArmy._handScreenOffsetOnBarrackOffset;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageTrainArmy._handScreenOffsetOnBarrackOffset = auxV3;

        //villageRechargeMana
        auxV3 = _villageRechargeMana._arrowRechargeManaPosOffset;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageRechargeMana._arrowRechargeManaPosOffset = auxV3;

        auxV3 = _villageRechargeMana._arrowRechargeManaMovOffset;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageRechargeMana._arrowRechargeManaMovOffset = auxV3;

        //villageBuildTower
        auxV3 = _villageBuildTower._arrowShopButtonPosOffset;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageBuildTower._arrowShopButtonPosOffset = auxV3;

        auxV3 = _villageBuildTower._arrowShopButtonMovOffset;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageBuildTower._arrowShopButtonMovOffset = auxV3;

        auxV3 = _villageBuildTower._arrowDefenseButtonPosOffset;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageBuildTower._arrowDefenseButtonPosOffset = auxV3;

        auxV3 = _villageBuildTower._arrowDefenseButtonMovOffset;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageBuildTower._arrowDefenseButtonMovOffset = auxV3;

        auxV3 = _villageBuildTower._arrowTowerButtonPosOffset;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageBuildTower._arrowTowerButtonPosOffset = auxV3;

        auxV3 = _villageBuildTower._arrowTowerButtonMovOffset;
        auxV3.Set(auxV3.x * RX, auxV3.y * RY, auxV3.z);
        _villageBuildTower._arrowTowerButtonMovOffset = auxV3;
    }


	void OnDestroy()
	{
        // The event is not removed while the application quits.
        if (!GameApplication.quitting)
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onStartTutorial;
        // Is not a manual quit
        if (GarnoVik.Loading.StartGameFlow.reLoading
            || GameApplication.quitting)
            return;
        if (SingletonMono<GameInfo>.Instance.playingTutorial)
        {
            SingletonMono<GameInfo>.Instance.playingTutorial = false;
        }

        Resources.UnloadUnusedAssets();
    }

    public void setCaravanLoot(Dictionary<EResource, int> dictionary)
    {

    }
	
	/// <summary>
	/// Accepts a name of 3 to 12 characters that the filter finds clean. On a failure it shows a
	/// red message and returns false. For example, "Bo" (2) fails, and a 13-character name fails.
	/// An empty or null name gets the same message as a short one.
	/// </summary>
	public bool checkCorrectNameAndContinue(string text, TextFilter filter)
	{
		bool canContinue = true;
		
		if (string.IsNullOrEmpty(text))
		{
			var _errorSetNameText = TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_LESS_THAN_3_CHAR);
			SingletonMono<BothGUIManager>.Instance.showMessage(_errorSetNameText, Color.red);
			canContinue = false;
		}
		else if (text.Length < 3)
		{
			var _errorSetNameText = TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_LESS_THAN_3_CHAR);
			SingletonMono<BothGUIManager>.Instance.showMessage(_errorSetNameText, Color.red);
			canContinue = false;
		}
		else if (text.Length > 12)
		{
			var _errorSetNameText = TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_MORE_THAN_12_CHAR);
			SingletonMono<BothGUIManager>.Instance.showMessage(_errorSetNameText, Color.red);
			canContinue = false;
		}
		else if (filter.textHasBadWords(text))
		{
			var _errorSetNameText = TID.TID_TEXT_BAD_WORDS_MESSAGE;
			SingletonMono<BothGUIManager>.Instance.showMessage(_errorSetNameText, Color.red);
			canContinue = false;
		}
		
		return canContinue;
	}

}
