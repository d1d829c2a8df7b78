/*
 * Tracks the current and loading scene, starts scene loads and raises events around them.
 * loadScene sets the loading flag, disables the event system and touch input, fires
 * OnPreLoadingScene, then picks a loader by the scene's TID and hands it to the transition
 * together with the current scene. The matching on...WasLoaded callback later re-enables input,
 * clears the flag and fires OnPostLoadingScene. GUI scenes are added additively by a coroutine
 * that calls its callback one frame later. The is... predicates read curScene's TID or open mode.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using GarnoVik.Loading;

/// <summary>
/// SceneManager manages an enumeration of what scenes are currently loaded.
/// Encapsulates the function of loading and unloading specifc scenes and possibly
/// even prepares them.
/// </summary>
public class SceneManager : SingletonMono<SceneManager>
{
    //---------------------------------------
    // Nested classes and interfaces
    //---------------------------------------

    public delegate void PrePosLoading(IScene newScene);
    /// <summary>
    /// OnPreLoadingScene receives the scene being loaded. OnPostLoadingScene receives curScene as
    /// it is when loading ends, not the scene that was passed to loadScene.
    /// </summary>
    public event PrePosLoading OnPreLoadingScene;
    public event PrePosLoading OnPostLoadingScene;

    public delegate void Loading(IScene oldScene, IScene newScene);

    public delegate void Loaded();
    public event Loading OnBattleMapSceneStartLoading;  // como el que le sigue pero cuando las escenas es de battlemap
    public event Loading OnMapSceneStartLoading;        // es para cuando la siuacion esta empezando en la escena y antes que todos los MonoBehaviours reciban el Start
    public event Loaded OnMapSceneWasLoaded;            // eventhandlers para cuando la escena esta completamente cargada
    public event Loaded OnBattleMapSceneWasLoaded;      //   "   "   "   "
    public event Loaded OnQuestGuySceneWasLoaded;
    public event Loaded OnStartSceneWasLoaded;
    /// <summary>
    /// Raised with this manager as sender and null event args, so subscribers must not read the
    /// args.
    /// </summary>
    public event EventHandler<EventArgs> OnTransitionComplete;

	//-------------------------------------------
	// Scene constants
	//-------------------------------------------

    public const string LoadingScene = "LoadingScene";
    public const string PostDebugScene = "PostDebugScene";
    public const string PreDebugScene = "PreDebugScene";
    public const string BattleMapScene = "BattleMapScene";
    public const string BigMapScene = "BigMapScene";
    public const string QuestGuyScene = "QuestGuyScene";
    public const string StartScene = "StartScene";
    public const string TutorialScene = "TutorialScene";
    public const string VillageScene = "VillageScene";
    public const string ReplayScene = "ReplayScene";
    public const string AttackScene = "AttackScene";
    public const string ZLogoScene = "Z.LogoScene";
    

	//Variables to control what we are loading.
	private bool bLoadingScene;

	//Scene we are loading.
	private IScene loadingScene;
	//Scene that is currently active.
	private IScene curScene;
    /// <summary>
    /// Set only through setBattleMapSceneCached and cleared by reset. It is matched by player ID or
    /// by open mode.
    /// </summary>
    private IScene battleMapSceneCached;
	public GameObject bigMapScene;
	public GameObject villageScene;
	public GameObject battleMapScene;
    /// <summary>
    /// True from reset until onBattleMapSceneWasLoaded. While it is true, loadMainPlayerGameState
    /// does not read the player ID from DataPersistent.
    /// </summary>
    private bool loadingForTheFirstTime;
    /// <summary>
    /// Also true from reset. It is cleared when a battle map finishes loading, or through
    /// setStartingTheGame.
    /// </summary>
    private bool startingTheGame;
    /// <summary>
    /// Filled lazily by getTransition, or set directly with setSceneTransition.
    /// </summary>
    private ScenesTransition _transition;

    #region MonoBehaviour Methods
    public override void Awake()
    {
        base.Awake();
        // Runs reset so the flags and curScene hold values before any load or predicate call.
        reset();
    }
    #endregion
    
    //---------------------------------------
    // Public Methods
    //---------------------------------------
    public void reset(bool bigmapvisible = true)
    {
        loadingForTheFirstTime = true;
        // Gives curScene a village-mode BattleMapScene with ID "1", so the predicates and the
        // first transition have a non-null old scene.
        curScene = new BattleMapScene("1",EScene.Village);
        startingTheGame = true;
        battleMapSceneCached = null;

    }

    public void loadMainPlayerGameState()
    {
        // On the first load this stays empty, so the first BattleMapScene carries an empty player
        // ID.
        string playerID = string.Empty;
        SingletonMono<BigMap>.Instance.setLastVisitedNodeInfo(null);

        if (!loadingForTheFirstTime) // esto es para saber si debemos cargar el playerID del MainPlayer que guardamos en DataPersistent
        {
            playerID = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();// si la escena es la primera y no ha sido cargada todavia no se puede buscar en DataPersistent el MainPlayerID
        }
        
        loadScene(new BattleMapScene(playerID,EScene.Village));
    }

    public void loadVillageGUI(Action onFinishLoadVillageGUI)
    {
        StartCoroutine(loadSceneCo(VillageScene, onFinishLoadVillageGUI));
    }
    public void loadAttackGUI()
    {
        // Attack and Replay GUIs finish through onBattleMapSceneWasLoaded, so loading them also
        // re-enables input, clears the loading flags and fires the battle map events.
        StartCoroutine(loadSceneCo(AttackScene, onBattleMapSceneWasLoaded));
    }
    public void loadReplayGUI()
    {
        StartCoroutine(loadSceneCo(ReplayScene, onBattleMapSceneWasLoaded));
    }

    public void loadQuestGuyScene(Action onFinish)
    {
        StartCoroutine(loadSceneCo(QuestGuyScene, onFinish));
    }
    public void loadStartScene(Action onFinish)
    {
        StartCoroutine(loadSceneCo(StartScene, onFinish));
    }

    public void loadLoadingScene(Action onFinish)
    {
        // Loads by a literal name with the "Z." prefix, which differs from the value of the
        // LoadingScene constant.
        StartCoroutine(loadSceneCo("Z.LoadingScene", onFinish));
    }

    IEnumerator loadSceneCo(string sceneName, Action onFinish)
    {
        // Additive mode keeps the scenes that are already loaded, and Unity completes LoadScene on
        // the next frame.
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        // Waiting one frame lets the new scene's objects exist before onFinish runs.
        yield return 0;
        if (onFinish != null)
        {
            onFinish();
        }
    }

    public void loadScene(IScene scene)
    {
        bLoadingScene = true;
        loadingScene = scene;
        // Input is disabled here and enabled again only by the on...WasLoaded callbacks.
        setEventSysActive(false);
        if (OnPreLoadingScene != null)
        {
            OnPreLoadingScene(scene);
        }


        // A TID outside these three starts no loader, so nothing in this class re-enables input or
        // clears bLoadingScene.
        switch (scene.getTID())
        {
            case TID.TID_SCENE_BATTLEMAP: loadBattleMapScene(scene); break;
            case TID.TID_SCENE_BIGMAP: loadBigMapScene(scene); break;
            case TID.TID_SCENE_QUEST_GUY: loadQuestGuyScene(scene); break;
        }
    }

    private void loadBattleMapScene(IScene scene)
    {
        // curScene is passed as the old scene. The loader gets this manager and the target scene.
        getTransition().playTransition(curScene, scene, new BattleMapLoader(this, scene));
    }

    // Loads BigMapScene and transitions in case needed
    private void loadBigMapScene(IScene scene)
    {
        getTransition().playTransition(curScene, scene, new BigMapLoader(this, scene));
    }
    private void loadQuestGuyScene(IScene scene)
    {
        getTransition().playTransition(curScene, scene, new QuestGuyLoader(this, scene));
    }

    /// <summary>
    /// OnMapSceneWasLoaded fires while input is still disabled and bLoadingScene is still true.
    /// OnPostLoadingScene fires after both have been restored.
    /// </summary>
    public void onMapSceneWasLoaded()
    {
        if (OnMapSceneWasLoaded != null)
        {
            OnMapSceneWasLoaded();
        }
        setEventSysActive(true);
        bLoadingScene = false;
        if (OnPostLoadingScene != null)
        {
            OnPostLoadingScene(curScene);
        }
    }
    public void onMapSceneStartLoading(IScene newScene)
    {
        if (OnMapSceneStartLoading != null)
        {
            OnMapSceneStartLoading(curScene, newScene);
        }
    }

    public void onBattleMapSceneStartLoading(IScene newScene)
    {
        if (OnBattleMapSceneStartLoading != null)
        {
            OnBattleMapSceneStartLoading(curScene, newScene);
        }
    }

    /// <summary>
    /// Beyond what the map callback does, this also clears loadingForTheFirstTime and
    /// startingTheGame. Later loadMainPlayerGameState calls then read the stored main player ID.
    /// </summary>
    public void onBattleMapSceneWasLoaded()
    {
        if (OnBattleMapSceneWasLoaded != null)
        {
            OnBattleMapSceneWasLoaded();
        }
        setEventSysActive(true);
        bLoadingScene = false;
        loadingForTheFirstTime = false;
        startingTheGame = false;
        if (OnPostLoadingScene != null)
        {
            OnPostLoadingScene(curScene);
        }
    }

    /// <summary>
    /// Clears the loading flag before enabling input, which is the reverse of the other two
    /// callbacks; both still happen before OnPostLoadingScene.
    /// </summary>
    public void onQuestGuySceneWasLoaded()
    {
        if (OnQuestGuySceneWasLoaded != null)
        {
            OnQuestGuySceneWasLoaded();
        }
        bLoadingScene = false;
        setEventSysActive(true);
        if (OnPostLoadingScene != null)
        {
            OnPostLoadingScene(curScene);
        }
    }

    /// <summary>
    /// Toggles the StartGameFlow event system object and the TouchController object together, so UI
    /// and touch input are blocked or allowed as one.
    /// </summary>
    void setEventSysActive(bool active)
    {
        SingletonMono<StartGameFlow>.Instance.eventSystemGo.SetActive(active);
        SingletonMono<TouchController>.Instance.gameObject.SetActive(active);
    }

    //Setters
    public IScene getCurScene()
    {
        return curScene;
    }
    public void setCurScene(IScene newScene)
    {
        curScene = newScene;
    }
    public void setBattleMapSceneCached(IScene other)
    {
        battleMapSceneCached = other;
    }
    /// <summary>
    /// Matches only by player ID, so a cached scene with the same ID counts whatever its open mode.
    /// </summary>
    public bool isBattleMapSceneCached(IScene other)
    {
        return (battleMapSceneCached != null && battleMapSceneCached.getPlayerID() == other.getPlayerID());
    }
    public bool isBattleMapSceneCachedOpenMode(EScene openMode)
    {
        return (battleMapSceneCached != null && battleMapSceneCached.getOpenMode() == openMode);
    }
    /// <summary>
    /// Gives the same result as isBattleMapSceneCachedOpenMode(EScene.Village).
    /// </summary>
    public bool isMainPlayerBattleMapSceneCached()
    {
        return (battleMapSceneCached != null && battleMapSceneCached.getOpenMode() == EScene.Village);
    }

    /// <summary>
    /// Performs the same test as isMapScene but without the null check, relying on reset having set
    /// curScene in Awake.
    /// </summary>
    public bool isBigMapScene()
    {
        return curScene.getTID() == TID.TID_SCENE_BIGMAP;
    }
    /// <summary>
    /// This getter and the next two all return curScene's player ID.
    /// </summary>
    public string getCurSceneBattleMapName()
    {
        return curScene.getPlayerID();
    }
    public string getCurScenePlayerID()
    {
        return curScene.getPlayerID();
    }
    public string getCommingFromMapID()
    {
        return curScene.getPlayerID();
    }

    public void loadBigMapScene()
    {
        // The big map scene is built from the current scene before loadScene starts the transition
        // away from it.
        IScene oldScene = getCurScene();
        loadScene(new BigMapScene(oldScene));
    }

    public void loadHomeThenBigMapScene()
    {
        // Skips loadScene entirely: this method sets no loading flag, disables no input and fires
        // no pre-load event itself. The home scene uses the main player's stored ID.
        new BattleMapThenBigMapLoader(this,new BattleMapScene(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(),EScene.Village), new BigMapScene(curScene)).load();
    }

    public bool isVillage()
    {
        // Checks the open mode, not the TID, so a battle map opened in Village mode counts for any
        // player ID.
        return (curScene!= null && curScene.getOpenMode() == EScene.Village);
    }
    public bool isAttack()
    {
        return (curScene != null && curScene.getOpenMode() == EScene.Attack);
    }
    public bool isAttackOrReplay()
    {
        return (curScene != null && (curScene.getOpenMode() == EScene.Attack || curScene.getOpenMode() == EScene.Replay));
    }
    public bool isScout()
    {
        return (curScene != null && curScene.getOpenMode() == EScene.Scout);
    }
    public bool isReplay()
    {
        return (curScene != null && curScene.getOpenMode() == EScene.Replay);
    }
    public bool isQuestGuy()
    {
        return (curScene != null && curScene.getTID() == TID.TID_SCENE_QUEST_GUY);
    }
    public bool isMapScene()
    {
        return (curScene != null && curScene.getTID() == TID.TID_SCENE_BIGMAP);
    }
    public bool isLoadingScene()
    {
        return bLoadingScene;
    }
    /// <summary>
    /// loadingScene keeps the last requested scene after loading ends; only bLoadingScene is
    /// cleared.
    /// </summary>
    public IScene getLoadingScene()
    {
        return loadingScene;
    }
    public void setLoadingScene(bool loadingScene)
    {
        // Changes only the flag; the loading scene and the input state stay as they are.
        this.bLoadingScene = loadingScene;
    }

    public bool isLoadingForTheFirstTime()
    {
        return loadingForTheFirstTime;
    }
    public bool isStartingTheGame()
    {
        return startingTheGame;
    }
    public bool setStartingTheGame(bool sGame)
    {
        startingTheGame = sGame;
        // Returns the value that was just stored.
        return startingTheGame;
    }

    public void setSceneTransition(ScenesTransition transition)
    {
        _transition = transition;
    }
    public ScenesTransition getTransition()
    {
        // Find runs on every call, but its result is used only while _transition is null. If
        // neither was set nor found, this returns null and the loaders' playTransition calls
        // throw.
        GameObject goFind = GameObject.Find("SceneTransition");
        if (_transition == null && goFind != null)
        {
            _transition = goFind.GetComponent<ScenesTransition>();
        }
        return _transition;
    }

    private void OnDestroy()
    {
        // Drops every subscriber so that none remains referenced by this manager once it is
        // destroyed.
        OnPreLoadingScene = null;
        OnPostLoadingScene = null;
        OnBattleMapSceneStartLoading = null;
        OnMapSceneStartLoading = null;
        OnMapSceneWasLoaded = null;
        OnBattleMapSceneWasLoaded = null;
        OnQuestGuySceneWasLoaded = null;
        OnStartSceneWasLoaded = null;
        OnTransitionComplete = null;
    }

    // called by animation over via UnityEditor
    public bool isTransitionOn()
    {
        // Reads _transition directly rather than through getTransition, so a transition must
        // already have been set or found.
        return _transition.isTransitionOn();
    }
    // call by animation OnComplete via UnityEditor
    public void onTransistionComplete()
    {
        if (OnTransitionComplete != null)
        {
            // Sends null event args to every subscriber.
            OnTransitionComplete(this, null);
        }
    }
}
