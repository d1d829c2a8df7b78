/*
 * Acts as the scene-wide hub for shared GUI services. It sets up the alert-message pool and
 * initialises the listed GUI elements on Awake. Alert messages and the confirmation dialog are
 * only forwarded once their components register through setAlertMessages and
 * setConfirmationDialog; until then, calls are dropped. Other GUI elements register with
 * addGUIElement and are then found by their GameObject name. Whenever a map or battle map scene
 * starts loading, every alert message is cleared, and OnDestroy detaches those handlers again.
 */
using System.Collections.Generic;
using UnityEngine;

public class BothGUIManager : SingletonMono<BothGUIManager> {

    /// <summary>
    /// Members with their own dedicated fields, returned directly by
    /// getOtherGUIByName(GUIElements).
    /// </summary>
    public enum GUIElements
    {
        GUIArrowScreen,
        GUIArrowWorld,
        HandSpell
    }

    [Header("Elements to Init")]
    public List<GUIElement> _elemtnsToInit;
    
    [Header("Event System")]
    public GUIEventSystem _eventSystem;

    [Header("Others")]
    public Transform _poolGUIContainer;
    public GameObject _prefabAlertMessages;
    private GUIAlertMessageManager _alertMessages;
    /// <summary>
    /// Elements added at runtime through addGUIElement; name lookups return the first match in
    /// insertion order.
    /// </summary>
    private List<GUIElement> _otherGui;
    private GUIConfirmationDialog _confirDialog;
    /// <summary>
    /// Holds only the most recent request that arrived while the dialog was visible; a later
    /// request overwrites an earlier one.
    /// </summary>
    private GUIConfirmationDialogInfo _newData;

    [Header("Adicional elements")]
    public GameObject _arrowScreen;
    public GameObject _arrowWorld;
    public GameObject _handSpell;

    public override void Awake()
    {
        base.Awake();

        // Created before anything else runs so that addGUIElement calls made during element
        // initialisation find a list.
        _otherGui = new List<GUIElement>();

        initGUIPools();

        SingletonMono<SceneManager>.Instance.OnMapSceneStartLoading += HandleOnMapSceneStartLoading;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading += HandleOnMapSceneStartLoading;

		// Runs after the scene-loading handlers are attached, so an element's init already sees a
		// fully wired manager.
		initGUIElemets();
    }

	void initGUIElemets()
	{
        // Iterates from the last element to the first, so elements are initialised in reverse
        // inspector order.
        for (int i = _elemtnsToInit.Count-1; i >= 0; i--)
		{
            _elemtnsToInit[i].init();
		}
	}

    void HandleOnMapSceneStartLoading(IScene oldScene, IScene newScene)
    {
        clearAllMsgs();
    }

    private void initGUIPools()
    {
        PoolSystem.initGUIMessagesPrefabPool(_prefabAlertMessages, _poolGUIContainer);
    }

    public void showMessage(string text, Color color)
    {
        if (_alertMessages != null)
        {
            _alertMessages.addMessage(text, color);
        }
    }
    public void showMessage(TID tidText, Color color, params string[] replaceLbs)
    {
        if (_alertMessages != null)
        {

            // Pairs are built from the flat argument list; for example ("a", "1", "b", "2")
            // becomes the pairs a→1 and b→2.
            KeyValuePair<string, string>[] replaces = new KeyValuePair<string, string>[0];

            if (replaceLbs.Length > 0)
            {
                replaces = new KeyValuePair<string, string>[replaceLbs.Length/2];

                for (int i = 0; i < replaceLbs.Length; i = i + 2)
                {
                    replaces[i/2] = new KeyValuePair<string, string>(replaceLbs[i], replaceLbs[i + 1]);
                }
            }

            string text = TextModel.findByNameAndReplaceLbs(tidText, replaces);

            _alertMessages.addMessage(text, color);
        }
    }

    public void showConfirmationDialog(GUIConfirmationDialogInfo data)
    {
        if (_confirDialog != null)
        {
            if (_confirDialog.isVisible())
            {
                // Instead of replacing the dialog that is showing, the request waits until it
                // hides. Removing the handler before adding it keeps it subscribed at most once,
                // however many requests arrive.
                _newData = data;
                _confirDialog.OnHide -= showConfirmationDialogDelayed;
                _confirDialog.OnHide += showConfirmationDialogDelayed;
            }
            else
            {
                _confirDialog.open(data);
            }
        }
        else
        {
            Debug.Log("confirmation dialog disable");
        }
    }
    /// <summary>
    /// Unsubscribes first, so that a dialog opened by the call below does not trigger this handler
    /// again. If the dialog is still visible, the request is queued again.
    /// </summary>
    public void showConfirmationDialogDelayed()
    {
        _confirDialog.OnHide -= showConfirmationDialogDelayed;

        showConfirmationDialog(_newData);
    }

    public void showOtherGUIByName(string name, bool show)
    {
        for (int i = 0; i < _otherGui.Count; i++ )
        {
            if (_otherGui[i].name == name)
            {
                if (show)
                {
                    _otherGui[i].show();
                }
                else
                {
                    _otherGui[i].hide();
                }
                // Only the first element with a matching name is shown or hidden; an unknown name
                // changes nothing.
                break;
            }
        }
    }

    public GameObject getOtherGUIByName(GUIElements element)
    {
        switch(element)
        {
            case GUIElements.GUIArrowScreen:
                return _arrowScreen;
            case GUIElements.GUIArrowWorld:
                return _arrowWorld;
            case GUIElements.HandSpell:
                return _handSpell;
        }
        // The switch returns for all three declared members, so this name lookup is reached only
        // for values outside them.
        GUIElement fromList = getOtherGUIByName(element.ToString());
        return (fromList != null) ? fromList.gameObject : null;
    }

    public GUIElement getOtherGUIByName(string name)
    {
        for (int i = 0; i < _otherGui.Count; i++)
        {
            if (_otherGui[i].name == name)
            {
                return _otherGui[i];
            }
        }
        return null;
    }

    public void setAlertMessages(GUIAlertMessageManager alertMessages)
    {
        _alertMessages = alertMessages;
    }
    private void clearAllMsgs()
    {
        _alertMessages.clearAllMessages();
    }

    public GUIConfirmationDialog getConfirmationDialog()
    {
        return _confirDialog;
    }

    public void setConfirmationDialog(GUIConfirmationDialog confirDialog)
    {
        _confirDialog = confirDialog;
    }

    public void addGUIElement(GUIElement element)
    {
        _otherGui.Add(element);
    }

    public GUIEventSystem getEventSystem()
    {
        return _eventSystem;
    }

    void OnDestroy()
    {
        // While either flag is set, the scene-loading handlers are left attached.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) 
            return;
        SceneManager sceneManager = SingletonMono<SceneManager>.Instance;
        sceneManager.OnMapSceneStartLoading -= HandleOnMapSceneStartLoading;
        sceneManager.OnBattleMapSceneStartLoading -= HandleOnMapSceneStartLoading;
    }
}
