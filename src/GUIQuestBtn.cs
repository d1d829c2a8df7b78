/*
 * Abstract base for quest buttons that refresh themselves from scene and quest events. Awake
 * subscribes to scene loads and player loads. When the main player loads, its ChapterPerArea is
 * stored and its quest events are routed to setupButton, which subclasses implement. OnDestroy
 * removes the same handlers unless the game is reloading or quitting, and playAnim gives a short
 * drop-in and fade when a map scene loads after setAnimateWhenShow(true).
 */
using TMPro;
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;
using GarnoVik.Loading;

public abstract class GUIQuestBtn : GUISceneActivation {
    private bool animateWhenShow;
    /// <summary>
    /// Null until the main player loads, so subclasses must treat null as meaning no data yet.
    /// </summary>
    protected ChapterPerArea chPerArea;

    protected override void Awake() {
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoadedHandler;
        SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded += onMapSceneWasLoaded;
        SingletonMono<SceneManager>.Instance.OnQuestGuySceneWasLoaded += onQuestGuySceneWasLoadedHandler;
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerWasLoaded;
    }

    protected void onQuestClaimed(Quest q) {
        setupButton();
    }
    protected void onQuestCancel(Quest q) {
        setupButton();
    }
    protected void onQuestStart(Quest q) {
        setupButton();
    }

    /// <summary>
    /// Hides the button and its children when the quest-giver scene loads.
    /// </summary>
    private void onQuestGuySceneWasLoadedHandler() {
        SwapVisibilityHelper.setVisibleRecursive(transform, false);
    }

    /// <summary>
    /// Only the main player's quest system is watched; loads of other players are ignored.
    /// </summary>
    private void onPlayerWasLoaded(Player p, bool isMainP) {
        if (isMainP) {
            chPerArea = p.getChapterPerArea();
            QuestSys questSys = chPerArea.getQuestSys();
            questSys.OnQuestClaimed += onQuestClaimed;
            questSys.OnQuestCancel += onQuestCancel;
            questSys.OnQuestStart += onQuestStart;
            questSys.OnQuestProgressChanged += refreshHandler;
            questSys.OnQuestCompleted += refreshHandler;
        }
    }
        private void refreshHandler(Quest quest){
        setupButton();
    }
    /// <summary>
    /// Refreshes only when the loaded scene is the village.
    /// </summary>
    private void onBattleMapSceneWasLoadedHandler() {
        if (SingletonMono<SceneManager>.Instance.isVillage()) {
            setupButton();
        }
    }

    private void onMapSceneWasLoaded() {
        setupButton();
        // The animate flag is one-shot: it is cleared before playing, so later map loads do not
        // replay the animation.
        if (animateWhenShow) {
            animateWhenShow = false;
            playAnim();
        }
    }

    protected override void OnDestroy() {
        if (StartGameFlow.reLoading || GameApplication.quitting) {
            // we dont need to check this if the game is closing
            return;
        }
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;
        SingletonMono<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
        SingletonMono<SceneManager>.Instance.OnQuestGuySceneWasLoaded -= onQuestGuySceneWasLoadedHandler;
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerWasLoaded;
        // chPerArea is only set by onPlayerWasLoaded, so the quest handlers are subscribed only
        // when it is set.
        if (chPerArea != null) {
            QuestSys questSys = chPerArea.getQuestSys();
            questSys.OnQuestProgressChanged -= refreshHandler;
            questSys.OnQuestCompleted -= refreshHandler;
            questSys.OnQuestStart -= onQuestStart;
            questSys.OnQuestClaimed -= onQuestClaimed;
            questSys.OnQuestCancel -= onQuestCancel;
        }
    }

    public void setAnimateWhenShow(bool animate) {
        animateWhenShow = animate;
    }

    /// <summary>
    /// Shifts the button by (0, 40). On the CanvasGroup it then runs an instant fade-out, a 0.2 s
    /// wait and a 0.2 s fade-in. Meanwhile the transform waits 0.2 s and moves back to its start in
    /// 0.2 s, so both finish 0.4 s after the call.
    /// </summary>
    public void playAnim() {
        Vector2 offOffset = new Vector2(0, 40);
        Vector2 quePos = CSTransform.getPosition(transform);
        Vector2 originalPos = quePos + offOffset;
        CSTransform.setPosition(transform, originalPos);
        CanvasGroup alphaTarget = GetComponent<CanvasGroup>();
        SingletonMono<CCActionManager>.Instance.AddAction(new CCSequence(new CCFiniteTimeAction[] {
            new CCActionFadeOutCanvasGroup(0f, 1f, 0),
            new CCDelayTime(.2f),
            new CCActionFadeInCanvasGroup(.2f, 0, 1f)}), alphaTarget, false);
        SingletonMono<CCActionManager>.Instance.AddAction(new CCSequence(
            new CCDelayTime(.2f),
            new CCMoveTo(.2f, quePos)), transform,false);

    }

    protected abstract void checkVisibility();
    protected abstract void setupButton();

}
