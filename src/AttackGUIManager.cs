/*
 * Runs the battle HUD for attack, scout and replay scenes. Awake caches HUD parts, fills the
 * defender's name and level, and starts the treasure, resource and crown counters against the
 * BattleMap's attack manager. When the battle map scene loads, the handler shows or hides buttons
 * by mode, fills in the defender's honor badge, title and clan, and subscribes to the battle
 * controller's events. Those events are forwarded to the star counter and the time counter, and on
 * end of battle they lead to the end dialog. The end dialog, star counter and unit buttons
 * register themselves through the setters, and openEndDialog needs them set.
 */
using UnityEngine;
using UnityEngine.UI;


public class AttackGUIManager : SingletonMono<AttackGUIManager>
{
    public CloudsController _clouds;
    protected UnitsButtonsManager _buttonManagers;

    protected EndDialog _endDialog;
    protected StarsCounter _starCounter;
    protected TimeCounter _timeCounter;

    protected GameObject _attackingObjects;

    public GUIStandardText _playerNameText;
    public GUIStandardText _playerLevelText;
    public Image _playerLevelBadge;
    public TMPro.TextMeshProUGUI _playerTittle;
    public GUIClanBadge _playerClanBadge;
    public GUIStandardText _treasureAmountText;
    protected BattleManager attackManager;

    protected GameObject _preBattleTexts;

    public override void Awake()
    {
        base.Awake();
        // The time counter is looked up and initialised before AttackingHUD is deactivated,
        // because GetComponentInChildren without arguments skips inactive objects.
        _attackingObjects = transform.Find("AttackingHUD").gameObject;
        _timeCounter = _attackingObjects.GetComponentInChildren<TimeCounter>();
        _timeCounter.init();
        _attackingObjects.SetActive(false);

        _playerNameText = transform.Find("HUD/Texts/Defender/NamePlayerText").GetComponent<GUIStandardText>();
        _playerLevelText = transform.Find("HUD/Texts/Defender/LevelPlayerText").GetComponent<GUIStandardText>();
        _playerLevelBadge = transform.Find("HUD/Texts/Defender/LevelPlayerText/Background").GetComponent<Image>();
        _playerTittle = transform.Find("HUD/Texts/Defender/PlayerTitle").GetComponent<TMPro.TextMeshProUGUI>();
        _playerClanBadge = transform.Find("HUD/Texts/Defender/ClanBadge").GetComponent<GUIClanBadge>();

        _preBattleTexts = transform.Find("PreBattle").gameObject;

        // BattleMap must already exist with its attack manager, because init reads battle info
        // from it at once.
        init(SingletonMono<BattleMap>.Instance.getAttackManager());
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoadedHandler;
        // Disabling the component does not stop the event handlers below, since C# events fire no
        // matter what Unity's enabled flag says.
        this.enabled = false;
    }

    void init(BattleManager attackManager)
    {
        this.attackManager = attackManager;
        BattleInfo battleInfo = attackManager.getBattleController().getBattleInfo();
        _playerNameText.setText(battleInfo.getName());
        _playerLevelText.setText(battleInfo.getLevel().ToString());



        // Each slot gets a fixed index: TreasureCounter01 gets 0, 02 gets 1 and 03 gets 2. The
        // pre-increment runs whenever a slot is found, so the index follows the slot's position
        // and not how many slots exist.
        int treausureCounter = 0;
        Transform tresaureCounterTrans = transform.Find("HUD/Counters/LeftGroup/TreasureCounter01");
        if (tresaureCounterTrans != null)
        {
            tresaureCounterTrans.GetComponent<BattleTreasureCounter>().init(attackManager, treausureCounter);
        }
        tresaureCounterTrans = transform.Find("HUD/Counters/LeftGroup/TreasureCounter02");
        if (tresaureCounterTrans != null)
        {
            tresaureCounterTrans.GetComponent<BattleTreasureCounter>().init(attackManager, ++treausureCounter);
        }
        tresaureCounterTrans = transform.Find("HUD/Counters/LeftGroup/TreasureCounter03");
        if (tresaureCounterTrans != null)
        {
            tresaureCounterTrans.GetComponent<BattleTreasureCounter>().init(attackManager, ++treausureCounter);
        }

        // The gold, food, stone and crown paths are not null-checked, so these children must exist
        // under the HUD or init fails.
        GameObject go = transform.Find("HUD/Counters/LeftGroup/GoldCounter").gameObject;
        go.GetComponent<BattleResourceCounter>().init(attackManager);
        go = transform.Find("HUD/Counters/LeftGroup/FoodCounter").gameObject;
        go.GetComponent<BattleResourceCounter>().init(attackManager);
        go = transform.Find("HUD/Counters/LeftGroup/StoneCounter").gameObject;
        go.GetComponent<BattleResourceCounter>().init(attackManager);
        go = transform.Find("HUD/Counters/LeftGroup/CrownCounter").gameObject;
        go.GetComponent<BattleCrownCounter>().init(attackManager);



        // The enemy-side counters get the same attack manager. Which resource each one shows comes
        // from the serialized _resource on its component.
        go = transform.Find("HUD/Counters/RightGroup/GoldCounterEnemy").gameObject;
        go.GetComponent<BattleResourceCounter>().init(attackManager);
        go = transform.Find("HUD/Counters/RightGroup/FoodCounterEnemy").gameObject;
        go.GetComponent<BattleResourceCounter>().init(attackManager);
        go = transform.Find("HUD/Counters/RightGroup/StoneCounterEnemy").gameObject;
        go.GetComponent<BattleResourceCounter>().init(attackManager);
    }


    /// <summary>
    /// The event handlers come back once per scene load. Because the handler calls this each time,
    /// goHome and returnMap unsubscribe first so no duplicate handlers pile up. Two
    /// updateStarsCounter overloads exist, and the one matching the event's delegate type is bound.
    /// </summary>
    protected void register(BattleManager attackManager)
    {
        attackManager.getBattleController().OnCurStarsChanged += updateStarsCounter;
        attackManager.getBattleController().OnCurPercentageDestroyedChanged += updatePercentageDestroyed;
        attackManager.getBattleController().OnTimeChanged += updateTime;
        attackManager.getBattleController().OnPostEndBattle += endBattle;
        attackManager.getBattleController().OnStartBattle += startBattle;
    }

    protected void unRegister(BattleManager attackManager)
    {
        // attackManager stays null if init never ran, so there is nothing to unsubscribe from.
        if (attackManager != null)
        {
            attackManager.getBattleController().OnCurStarsChanged -= updateStarsCounter;
            attackManager.getBattleController().OnCurPercentageDestroyedChanged -= updatePercentageDestroyed;
            attackManager.getBattleController().OnTimeChanged -= updateTime;
            attackManager.getBattleController().OnPostEndBattle -= endBattle;
            attackManager.getBattleController().OnStartBattle -= startBattle;
        }
    }

    public void OnDestroy()
    {
        // Unsubscribing is skipped while the game is reloading or quitting.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        unRegister(attackManager);
        if (SingletonMono<SceneManager>.Instance != null)
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;
        }
    }

    public void updateStarsCounter(int stars, float currentDestroyed)
    {
        _starCounter.updateData(stars, currentDestroyed);
    }

    public void updateStarsCounter(int stars, int inc)
    {
        _starCounter.updateStars(stars);
    }

    public void updatePercentageDestroyed(float currentDestroyed)
    {
        _starCounter.updatePercentageDestroyed(currentDestroyed);
    }

    private void disableAllGUI()
    {
        transform.Find("AttackingHUD").gameObject.SetActive(false);
        transform.Find("HUD").gameObject.SetActive(false);
        transform.Find("UnitsButtonsManager").gameObject.SetActive(false);
        transform.Find("PreBattle").gameObject.SetActive(false);
    }

    public void clickInEndBattleHUD()
    {
        attackManager.getBattleController().endTheBattle();
    }

    /// <summary>
    /// Opens the end dialog through the global time planner instead of directly, so the dialog
    /// comes up after a delay once the battle has ended.
    /// </summary>
    void endBattle()
    {
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1f, new InvokeTimeFinish(openEndDialog), 1f);
    }
    public void clickMapButtonHUD()
    {
        // Clicks during a scene transition are ignored, so a second scene load cannot be started.
        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
        {
            return;
        }
        SingletonMono<BigMap>.Instance.gotoCellWhenBigMapOpens(SingletonMono<BigMap>.Instance.getNodeCellToGoTo());
        SingletonMono<SceneManager>.Instance.loadHomeThenBigMapScene();
    }

    /// <summary>
    /// Hides the whole HUD and the unit buttons, then shows the end dialog. In attack mode, when a
    /// league promotion is pending, the promotion dialog comes first and the end dialog waits for
    /// its OK. _buttonManagers and _endDialog must have been set through their setters.
    /// </summary>
    public void openEndDialog()
    {
        disableAllGUI();
        _buttonManagers.hide();
        if (SingletonMono<SceneManager>.Instance.isAttack())
        {
            if (Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().hasAnyPromoteLeague())
            {
                GUIPromotionDialog promoDialog = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialog").GetComponent<GUIPromotionDialog>();
                // The handler is removed again inside openEndDialogAfterPromotion, so each OK
                // press opens the end dialog once.
                promoDialog.onPressOk +=openEndDialogAfterPromotion;                    
                SingletonMono<BothGUIManager>.Instance.showOtherGUIByName("PromotionDialog", true);
            }
            else
            {
                _endDialog.updateData();
                _endDialog.show(true);
            }
        }
        else
        {
            _endDialog.updateData();
            _endDialog.show(true);
        }
    }

    void openEndDialogAfterPromotion()
    {
        GUIPromotionDialog promoDialog = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialog").GetComponent<GUIPromotionDialog>();
        promoDialog.onPressOk -= openEndDialogAfterPromotion;
        _endDialog.updateData();
        _endDialog.show(true);
    }

    /// <summary>
    /// Unsubscribes from the battle and scene events before loading the main player's state,
    /// because this object's handlers should not fire during or after the scene change.
    /// </summary>
    public virtual void goHome()
    {
        unRegister(attackManager);
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;
        SingletonMono<SceneManager>.Instance.loadMainPlayerGameState();
    }

    public void returnMap()
    {
        unRegister(attackManager);
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;
        SingletonMono<BigMap>.Instance.gotoCellWhenBigMapOpens(SingletonMono<BigMap>.Instance.getNodeCellToGoTo());
        SingletonMono<SceneManager>.Instance.loadHomeThenBigMapScene();
    }


    public void hideButtonManagers()
    {
        _buttonManagers.hide();
    }

    void changeToAttackingMode()
    {
        // The attacking HUD stays hidden while a TutorialDirector object is in the scene. The
        // pre-battle texts are hidden either way.
        GameObject goT = GameObject.Find("TutorialDirector");
        if (goT == null)
        {
            _attackingObjects.SetActive(true);
        }
        _preBattleTexts.SetActive(false);
    }
    public void startBattle()
    {
        changeToAttackingMode();
    }


    public void updateTime(int elapsedTime)
    {
        _timeCounter.updateTime(elapsedTime);
    }

    public void setEndDialog(EndDialog endDialog)
    {
        _endDialog = endDialog;
    }


    public void setUnitButtonsManagers(UnitsButtonsManager buttonsManagers)
    {
        _buttonManagers = buttonsManagers;
    }

    public UnitsButtonsManager getUnitButtonsManagers()
    {
        return _buttonManagers;
    }

    public void setStarCounter(StarsCounter starCounter)
    {
        _starCounter = starCounter;
    }

    public void setTimeCounter(TimeCounter timeCounter)
    {
        _timeCounter = timeCounter;
    }

    public void setPlayerName(string playerName)
    {
        _playerNameText.setText(playerName);
    }

    public void setPlayerLevel(string level)
    {
        _playerLevelText.setText(level);
    }

    public void clickInFindAnotherUser()
    {
    }

    /// <summary>
    /// Sets up the HUD for the mode of the battle map scene that just loaded. Scout shows the map
    /// button. Attack or replay shows the star counter and the end button, and also shows mana and
    /// spells when spells are equipped or a spell house exists. The defender details are filled
    /// only in scout, attack or replay.
    /// </summary>
    protected virtual void onBattleMapSceneWasLoadedHandler()
    {
        ManaSys manaSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAvaliableManaSys();
        bool spellsEquipped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().haveSpellsEquipped();
        bool spellHouse = manaSys.hasSpellHouse();
        bool scout = SingletonMono<SceneManager>.Instance.isScout();
        bool attackOrReplay = SingletonMono<SceneManager>.Instance.isAttackOrReplay();

        SwapVisibilityHelper.setVisibleRecursive(transform.Search("SendArmyButton"), scout);
        SwapVisibilityHelper.setVisibleRecursive(transform.Search("ManaCounter"), attackOrReplay && spellsEquipped);
        SwapVisibilityHelper.setVisibleRecursive(transform.Search("Spells"), attackOrReplay && spellHouse);
        SwapVisibilityHelper.setVisibleRecursive(transform.Search("MapButton"), scout);
        SwapVisibilityHelper.setVisibleRecursive(transform.Search("StarCounter"), attackOrReplay);
        // SendArmyButton is set twice, and this later call with false is the one that takes
        // effect.
        SwapVisibilityHelper.setVisibleRecursive(transform.Search("SendArmyButton"), false);
        SwapVisibilityHelper.setVisibleRecursive(transform.Search("EndBattleButton"), attackOrReplay);

        if (scout || attackOrReplay)
        {
            BattleInfo battleInfo = attackManager.getBattleController().getBattleInfo();
            _playerNameText.setText(battleInfo.getName());

            int honor = Singleton<DataPersistent>.Instance.getPlayerOfTheBattleMap().getPlayerInfo().getHonor();
            HonorModel honorModel = HonorModel.getHonorModel(honor);
            _playerLevelBadge.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(honorModel.LevelBadgeExportName);
            // The badge is set to its sprite's native size and then doubled. A 40×40 sprite, for
            // example, ends up 80×80.
            _playerLevelBadge.SetNativeSize();
            _playerLevelBadge.rectTransform.sizeDelta *= 2f;

            if (!string.IsNullOrEmpty(honorModel.TitleText))
            {
                _playerTittle.text = TextModel.findByNameAndReplaceLbs(honorModel.TitleText);
                // Honor colours are stored as 0–255 channel values and scaled to Unity's 0–1
                // range, so 255 becomes 1.0 and 128 becomes about 0.5.
                _playerTittle.color = new Color(honorModel.RedColor / 255f, honorModel.GreenColor / 255f, honorModel.BlueColor / 255f);
            }
            else
            {
                // With no title text the field is cleared, so nothing from a previous battle is
                // left showing.
                _playerTittle.text = string.Empty;
            }

            _playerClanBadge.setUp(Singleton<DataPersistent>.Instance.getOtherPlayer().getClanSys().getClanInfo());
        }

        // Subscribes to the current attack manager on every scene load. This is why goHome and
        // returnMap unregister before leaving.
        register(SingletonMono<BattleMap>.Instance.getAttackManager());
    }
}
