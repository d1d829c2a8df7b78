/*
 * Drives the big-map stage of the tutorial as a small state machine with two steps. init
 * subscribes to scene-manager and big-map refresh events. When the sector holding the player's
 * cell loads, a tutorial battle node is placed at a fixed offset from the player. When the map
 * scene finishes loading, the node-selection GUIs are hidden and initVars is scheduled after the
 * event's start delay. Once initVars raises both flags, Update maps them to an Events value each
 * frame, and checkEvents runs finish and start handlers only when that value changes.
 * finishTutorial, the scene-change handlers and OnDestroy remove the tutorial node again.
 */
using UnityEngine;
using System.Collections.Generic;
using GarnoVik;

public class TutorialBigMap : MonoBehaviour {

    #region Attributes
    // Reference to all the elements we want to use
    private TutorialDirector _tutDir;

    // Events: those events will let us know which of the elements we have to show, hide, move, etc.
    private bool _event6 = false;
    /// <summary>
    /// Both flags are raised together by initVars, and _event6 wins in Update, so step 7 begins
    /// only after step 6 has cleared its own flag.
    /// </summary>
    private bool _event7 = false;
    /// <summary>
    /// Value from the previous Update. Both this and _currentEvent start as NONE, the enum default,
    /// so the first non-NONE value counts as a change.
    /// </summary>
    private Events _lastEvent;
    private Events _currentEvent;

    /// <summary>
    /// GUIs deactivated when the map loads, kept here so finishTutorial can switch them back on.
    /// </summary>
    private List<GameObject> _objectsToEnable;
    private GameObject _homeButton;

    public enum Events
    {
        NONE,EVENT6,EVENT7
    }

    // Delay values
    [Header("GUI delay")]
    public float _delayOldGuy = 0.0f;
    public float _delayText = 0.0f;

    // GUI offset values
    [Header("GUI positions")]
    public Vector3 _offsetHomeArrow;
    public Vector3 _positionSecondSwipeHand;
    public Vector3 _positionThirdSwipeHand;

    //Private attributes
    private float _modX;
    private float _modY;

    private bool _ignoreFirstMovement;

    /// <summary>
    /// Id of the latest planner registered with GlobalTimePlanner. startEvent7 overwrites the one
    /// stored by onMapSceneWasLoaded, and finishEvent6 unregisters whichever id is stored.
    /// </summary>
    private int _invokeId;
    #endregion

    //=========================================================================================================
    // Unity
    //=========================================================================================================
    // Use this for initialization
    public void init()
    {
        _tutDir = GetComponent<TutorialDirector>();
        // Removing before adding keeps this handler from being attached twice if init runs again.
        SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
        SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded += onMapSceneWasLoaded;
        SingletonMono<SceneManager>.Instance.OnMapSceneStartLoading += onMapSceneStartLoading;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading += HandleOnBattleMapSceneStartLoading;
        // Fires for each loaded map cell; onCellLoaded detaches itself once the player's sector
        // arrives.
        SingletonMono<BigMap>.Instance.getBigMapRefresh().OnCellLoaded += onCellLoaded;
    }

    void HandleOnBattleMapSceneStartLoading(IScene oldScene, IScene newScene)
    {
            // Only a scene opened in Village mode counts: the step value is saved as the string
            // "-3" locally and on the server, then the handler detaches so it runs once.
            if (newScene.getOpenMode() == EScene.Village)
            {
                Singleton<SaveSys>.Instance.setString("TUTURIAL_STEPS", (-3).ToString(), SaveSys.Mode.LocalAndServer);
                SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading -= HandleOnBattleMapSceneStartLoading;
            }
    }
    
    private void onMapSceneWasLoaded()
    {
        // Acts only while the big map is open and this component is enabled; otherwise the handler
        // stays subscribed and waits for a later load.
        if (SingletonMono<BigMap>.Instance.bigMapOpen && enabled)
        {
            SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;

            TutorialEventModel dataEvent = TutorialEventModel.FindByName("Big map old guy 1 thank you", 1);
            // Schedules initVars after the event's StartDelay. Until then both step flags are
            // false, so Update sees NONE against NONE and does nothing.
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                AdminID.getNextValidID(),
                dataEvent.StartDelay,
                new InvokeTimeFinish(initVars),
                dataEvent.StartDelay).id;

            // Without a GUIManager the GUI set-up is skipped, but the initVars timer above is
            // already registered.
            if (SingletonMono<GUIManager>.Instance == null)
            {
                _currentEvent = Events.NONE;
                return;
            }
            
            _tutDir.hideGUIElements(-3);

            // Each GUI is looked up by name, deactivated and remembered for finishTutorial.
            // GameObject.Find returns only active objects, so each one must be active at this
            // point.
            _objectsToEnable = new List<GameObject>();
            GameObject obj;
            obj = GameObject.Find ("PVEBigMapNodeSelectedGUI");
            obj.SetActive (false);
            _objectsToEnable.Add(obj);
            obj = GameObject.Find ("PVEMovableItemSelectedGUI");
            obj.SetActive (false);
            _objectsToEnable.Add(obj);
            obj = GameObject.Find ("PVEBigMapNodeEnterBattleGUI");
            obj.SetActive (false);
            _objectsToEnable.Add (obj);
            obj = GameObject.Find ("PVEBigMapMyVillageNodeSelectedGUI");
            obj.SetActive( false );
            _objectsToEnable.Add(obj);

            _homeButton = SingletonMono<GUIManager>.Instance.transform.Find("HUD/Buttons/HomeButton").gameObject;
        }
    }

    private void onCellLoaded(int cellId)
    {
        BigMap map = SingletonMono<BigMap>.Instance;
        
            Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
            Point playerPosition = mainPlayer.getPlayerInfo().getMapCell();
            // Converts the player's cell from big-map grid space to sector grid space and then to
            // a sector index, the same form as cellId.
            Point sectorCell = GridExtensions.gridSpaceToGridSpace(playerPosition, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
            int cell = GridExtensions.cellToIndx(sectorCell, Constants.BIG_MAP_SECTOR_GRID_SPACE);
            
            if (cellId == cell)
            {
                // The tutorial node sits at a fixed offset from the player. Any node already at
                // that position is removed before the tutorial node is created there.
                Point nodePosition = playerPosition + new Point(TutorialBattle.TUT_BASE_OFFSET_FROM_MP_X, TutorialBattle.TUT_BASE_OFFSET_FROM_MP_Y);
                
                BigMapNodeInfo validNode = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo(nodePosition);
                if (validNode != null)
                {
                    map.getGraph().removeRepresentationOrDestroyNode(validNode.ID);
                }
                
                BigMapNodeInfo tutorialNode = TutorialBattle.createTutorialNode(nodePosition);
                map.createAndAddBigMapNode(tutorialNode);
                map.setLastVisitedNodeInfo(tutorialNode);
                map.getBigMapRefresh().OnCellLoaded -= onCellLoaded;
            }
        }

    public void startBigMap()
    {
        enabled = true;
    }

    /// <summary>
    /// Timer callback: raises both step flags and enables the component so Update starts driving
    /// the steps.
    /// </summary>
    public void initVars()
    {
        _event6 = true;
        _event7 = true;
        enabled = true;
    }

    /// <summary>
    /// Trace after initVars. Frame 1 gives EVENT6, and startEvent6 clears _event6. Frame 2 gives
    /// EVENT7: finishEvent6 finds _event6 already false and does nothing, then startEvent7 runs.
    /// Nothing here clears _event7, so the state holds at EVENT7.
    /// </summary>
    private void Update()
    {
        if (!enabled) return;

        if (_event6)
        {
            _currentEvent = Events.EVENT6;
        }
        else if (_event7)
        {
            _currentEvent = Events.EVENT7;
        }
        else
        {
            _currentEvent = Events.NONE;
        }

        checkEvents();
        _lastEvent = _currentEvent;
    }


    //=========================================================================================================
    // Events
    //=========================================================================================================
    public void checkEvents()
    {
        // Handlers run only on a change: first the finish for the old value, then the start for
        // the new one. NONE has no finish handler.
        if (_lastEvent != _currentEvent)
        {
            switch (_lastEvent)
            {
                case Events.EVENT6:
                    finishEvent6();
                    break;
                case Events.EVENT7:
                    finishEvent7();
                    break;
            }

            switch (_currentEvent)
            {
                case Events.EVENT6:
                    startEvent6();
                    break;
                case Events.EVENT7:
                    startEvent7();
                    break;
                case Events.NONE:
                    noEvent();
                    break;
            }
        }
    }

    //=========================================================================================================
    // Event 6
    //=========================================================================================================
    public void startEvent6()
    {
        _event6 = false;
    }

    public void finishEvent6()
    {
        // Acts only while _event6 is still set. startEvent6 clears it, so after the usual
        // start-then-finish order this body is skipped.
        if (_event6)
        {
            _event6 = false;
            SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner( _invokeId );
            nextText();
        }
    }

    //=========================================================================================================
    // Event 7
    //=========================================================================================================
    public void startEvent7()
    {
        // Leaves the step unshown when no GUIManager exists, while _currentEvent still reads
        // EVENT7.
        if (SingletonMono<GUIManager>.Instance == null)
        {
            return;
        }
        // Re-fetched here because onMapSceneWasLoaded returns before setting it when no GUIManager
        // existed at that time.
        _homeButton = SingletonMono<GUIManager>.Instance.transform.Find("HUD/Buttons/HomeButton").gameObject;
        _homeButton.SetActive(true);

        if (!_tutDir.getOldGuyRight().isVisible())
        {
            _tutDir.showOldGuyRightImage(true, 0.0f);
        }
        _tutDir.showTextBoxRight( true, 0.0f );
        _tutDir.showText(true, 0.1f);

        // After 0.1 s, nextText shows the village line, since _event6 is false by then.
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(),
            0.1f,
            new InvokeTimeFinish(nextText),
            0.1f).id;

        RectTransform button = _homeButton.GetComponent<RectTransform>();
        // The arrow point is half the button's width to the right and its full height up, scaled
        // to world size. For example, a 100 by 40 button at scale 1 gives an offset of (50, 40, 0)
        // from its position.
        Vector3 off = Vector3.right * button.sizeDelta.x * 0.5f * button.lossyScale.x + Vector3.up * button.sizeDelta.y * button.lossyScale.y;
        Vector3 pos = _homeButton.transform.position;
        _tutDir.setArrowPosition(pos + off);
        
        _tutDir.showArrow(true, 0.0f, false);
    }

    public void finishEvent7()
    {
    }

    /// <summary>
    /// Called when the state falls back to NONE; hides every tutorial element.
    /// </summary>
    public void noEvent()
    {
        _tutDir.hideAll(false);
    }

    //=========================================================================================================
    // Utils
    //=========================================================================================================
    public void nextText()
    {
        // Chooses the line from whichever flag is still set, checking _event6 first. If neither
        // flag is set, the text is left unchanged.
        if (_event6)
        {
            _tutDir.setText("Big map old guy 1 thank you", 0.0f, true);
        }
        else if (_event7)
        {
            _tutDir.setText("Big map old guy 2 prepare in village", 0.0f, true);
        }
    }

    public Events getCurrentEvent()
    {
        return _currentEvent;
    }

    /// <summary>
    /// Expects _objectsToEnable to have been filled by onMapSceneWasLoaded. The GUIs are
    /// reactivated and the node at the tutorial offset from the player is removed.
    /// </summary>
    public void finishTutorial()
    {
        enabled = false;
        _tutDir.hideAll(false);
        for( int i = _objectsToEnable.Count - 1; i >= 0; i-- ){
                      _objectsToEnable[i].SetActive( true );
        }
        
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        Point playerPosition = mainPlayer.getPlayerInfo().getMapCell();
        Point nodePosition = playerPosition + new Point(TutorialBattle.TUT_BASE_OFFSET_FROM_MP_X, TutorialBattle.TUT_BASE_OFFSET_FROM_MP_Y);
        
        BigMapNodeInfo nextPlayerNode = SingletonMono<BigMap>.Instance.getGraph().getNodeInfo(nodePosition);
        if (nextPlayerNode != null)
        {
            SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(nextPlayerNode.ID);
        }
    }

    private void onMapSceneStartLoading(IScene oldScene, IScene newScene)
    {
        // One-shot handler: the node with the tutorial player id is recorded as last visited
        // before that node is removed, then the handler detaches.
        SingletonMono<BigMap>.Instance.setLastVisitedNodeInfo(SingletonMono<BigMap>.Instance.getGraph().getNodeInfo(TutorialBattle.tutorialPlayerID));
        SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(TutorialBattle.tutorialPlayerID);

        SingletonMono<SceneManager>.Instance.OnMapSceneStartLoading -= onMapSceneStartLoading;
    }

    void OnDestroy()
    {
        // During a reload or an application quit, the big-map cleanup below is skipped.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
            return;

        SingletonMono<BigMap>.Instance.getGraph().removeRepresentationOrDestroyNode(TutorialBattle.tutorialPlayerID);
        SingletonMono<BigMap>.Instance.setLastVisitedNodeInfo(null);
    }
}
