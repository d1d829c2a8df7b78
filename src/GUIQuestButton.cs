/*
 * Daily quest button whose look follows the main player's daily quest system. checkIfShow rebuilds
 * the whole state each time it runs, on scene load and on every quest-system state change. The
 * button is hidden when the scene does not show it or daily quests are disabled. Otherwise it
 * shows a claim prompt, a countdown to the next quest, or the current progress.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GarnoVik.Loading;

public class GUIQuestButton : GUISceneActivation {
    public GameObject crownsCounterGO;
    public Image symbol;
    public Image bar;
    public TextMeshProUGUI counterText;
    public GameObject claimRewardGO;
    public TextMeshProUGUI nextAvaliableText;
    public Image[] goldFoodGemsImgs;
    /// <summary>
    /// Time value of the next available quest, read by updateText every second while waiting.
    /// </summary>
    private double nextAvaliableCt;

    protected override void Awake() {
        base.Awake();
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerWasLoaded;
    }

    public override void sceneLoaded() {
        checkIfShow();
    }

    public void checkIfShow() {
        // Stops a countdown left over from a previous call, so repeated checks do not stack
        // InvokeRepeating timers.
        CancelInvoke();
        if (!showInCurrentScene()) {
            gameObject.SetActive(false);
            return;
        }
        
        QuestSys questSys = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys();
        if (questSys.isDisabled()) {
            gameObject.SetActive(false);
            return;    
        }
        bool onlyOneAvaliableReward = questSys.isThereAnyQuestToClaim();
        bool doingAQuest = questSys.isDoingAQuest();
        bool itsNotTimeYet = questSys.isWaitingForAnyQuestAvaliable();
        // Starts as white, so leaving the waiting state restores the color of the images.
        Color lockedColor = Color.white;
        crownsCounterGO.SetActive(!onlyOneAvaliableReward);
        claimRewardGO.SetActive(onlyOneAvaliableReward);
        symbol.enabled = !itsNotTimeYet;
        bar.enabled = !itsNotTimeYet;
        nextAvaliableText.gameObject.SetActive(itsNotTimeYet);
        counterText.gameObject.SetActive(!itsNotTimeYet && !onlyOneAvaliableReward);
        // While waiting, the symbol and bar are hidden, the countdown ticks every second, and the
        // images in goldFoodGemsImgs are grayed to 0.5.
        if (itsNotTimeYet) {
            InvokeRepeating("updateText", 0, 1f);
            nextAvaliableCt = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().getQuestGuyHistory().getNextAvailableQuestCt();
            lockedColor = new Color(.5f, .5f, .5f, 1);
        }
        else if (doingAQuest) {
            Quest quest = questSys.getCurQuest();
            int currentValue = quest.getValue();
            int maxValue = quest.getQuestModel().ActionCount;
            counterText.text = currentValue + "/" + maxValue;
            bar.fillAmount = (float)currentValue / (float)maxValue;
        }
        setColor(lockedColor);
        gameObject.SetActive(true);
    }

    private void onPlayerWasLoaded(Player p, bool isMainP) {
        if (isMainP) {
            DailyQuestSys questSys = p.getDailyQuestSys();
            questSys.OnQuestSysStateChanged += handleOnQuestSysStateChanged;
        }
    }

    private void updateText() {
        double pendingTimeSec = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(nextAvaliableCt);
        nextAvaliableText.text = TimeUtils.getTimeString(pendingTimeSec);
    }

    public void setColor(Color color) {
        for (int i = 0; i < goldFoodGemsImgs.Length; i++) {
            goldFoodGemsImgs[i].color = color;
        }
    }

    public void clickInClaimRewardButton() {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.DailyBountyDialog);
    }

    /// <summary>
    /// Uses the main player from DataPersistent to remove the state handler added in
    /// onPlayerWasLoaded.
    /// </summary>
    protected override void OnDestroy() {
        if (StartGameFlow.reLoading || GameApplication.quitting) {
            // we dont need to check this if the game is closing
            return;
        }
        base.OnDestroy();
        DataPersistent dataPersistent = Singleton<DataPersistent>.Instance;
        dataPersistent.OnPlayerWasLoaded -= onPlayerWasLoaded;
        DailyQuestSys dailyQuestSys = dataPersistent.getMainPlayer().getDailyQuestSys();
        dailyQuestSys.OnQuestSysStateChanged -= handleOnQuestSysStateChanged;   
    }

    private void handleOnQuestSysStateChanged(QuestSys.State state) {
        checkIfShow();
    }
}
