/*
 * Quest button that appears when the main player's current area has a quest to start, with an
 * optional bouncing arrow. On top of the base class's refresh triggers, it watches main-player
 * moves that go to a different area group. It re-checks visibility when such a move starts or is
 * canceled, and once when a chapter becomes available. checkVisibility decides visibility, then
 * calls checkArrow, which either animates the arrow or removes it for good once the
 * QUEST_AREA_FIRST_GET value is saved.
 */
using UnityEngine;
using Cocos2D;

public class GUIQuestAvaliableHereBtn : GUIQuestBtn {
    [Header("Arrow movement")]
    public Transform _arrow;
    public Vector3 _localRelativeMov;
    public float _durationMove;
    /// <summary>
    /// Rest position of the arrow, recorded in Awake and restored in OnDisable after the bounce
    /// stops.
    /// </summary>
    private Vector3 _originalPos;

    protected override void Awake() {
        base.Awake();
        SingletonMono<BigMap>.Instance.getMoveController().OnMoveAdded += handleOnMoveAdded;
        if(_arrow != null) {
            _originalPos = _arrow.localPosition;
        }
    }

    /// <summary>
    /// Only a main-player move between different area groups is hooked. handleOnChapterAvailable
    /// removes itself, so it fires once per subscription.
    /// </summary>
    private void handleOnMoveAdded(MovableItem move) {
        BigMapMoveInfo fullMoveInfo = move.moveInfo;
        if (fullMoveInfo.isMainPlayer() && BigMapSectorRulesModel.isMovingToDifferentAreaGroup(fullMoveInfo.origin, fullMoveInfo.dest)) {
            move.OnBigMapMoveStarted += mainPlayerMoveBaseStarted;
            move.OnBigMapMoveCanceled += mainPlayerMoveBaseFinish;
            Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().OnChapterAvailable += handleOnChapterAvailable;
        }
    }

    private void handleOnChapterAvailable(Chapter chapter) {
        Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().OnChapterAvailable -= handleOnChapterAvailable;
        checkVisibility();
    }

    private void mainPlayerMoveBaseStarted(MovableItem move) {
        checkVisibility();
    }
    private void mainPlayerMoveBaseFinish(MovableItem move) {
        checkVisibility();
    }

    /// <summary>
    /// Visible only when all of these hold: player data is loaded; the scene is the big map, or the
    /// village with QUEST_AREA_FIRST_GET saved as non-empty; no quest is in progress or waiting to
    /// be claimed; a chapter exists; the chapter is not the completed last one without daily
    /// quests; and the main player is not away from base on a move to another area group. Otherwise
    /// the button is deactivated.
    /// </summary>
    protected override void checkVisibility() {
        bool suscribed = false;
        if (chPerArea != null && (SingletonMono<SceneManager>.Instance.isBigMapScene() ||
            (SingletonMono<SceneManager>.Instance.isVillage() && !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("QUEST_AREA_FIRST_GET", string.Empty, SaveSys.Mode.Local)))))
        {
            QuestSys questSys = chPerArea.getQuestSys();
            bool existingPendingQuest = questSys.isDoingAQuest();
            bool existingQuestToClaim = questSys.isThereAnyQuestToClaim();
            suscribed = (!existingPendingQuest && !existingQuestToClaim);
            if(chPerArea.getChapter() != null) {
                if(chPerArea.getChapter().isLastChapter() && chPerArea.getChapter().isCompleted() && !chPerArea.getChapter().getChModel().hasDailyQuests()) {
                    suscribed = false;
                }
                if(suscribed) {
                    //the main player is not in the new area
                    MoveBaseSys moveBaseSys = Singleton<DataPersistent>.Instance.getMainPlayer().getBigMapMoveBaseSys();
                    if (!moveBaseSys.isAtMyBase() && BigMapSectorRulesModel.isMovingToDifferentAreaGroup(moveBaseSys.getMoveInfo().origin, moveBaseSys.getMoveInfo().dest)) {
                        suscribed = false;
                    }
                }
            }
            else {
                suscribed = false;
            }
        }
        // checkArrow runs before SetActive, so the arrow action is added, or the arrow removed, to
        // match the state being shown.
        checkArrow(suscribed);
        gameObject.SetActive(suscribed);
    }

    private void checkArrow(bool buttonVisible) {
        if(_arrow == null || !buttonVisible) {
            return;
        }
        // While the value is unset, the arrow moves to _originalPos plus _localRelativeMov and
        // back, each leg taking _durationMove, and repeats. Once the value is set, the arrow is
        // destroyed and _arrow cleared, so later calls and OnDisable skip it.
        if (string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("QUEST_AREA_FIRST_GET", string.Empty,SaveSys.Mode.Local))) {
            CCLocalMoveTo locMoveTo = new CCLocalMoveTo(_durationMove, _originalPos + _localRelativeMov);
            CCLocalMoveTo locMoveBack = new CCLocalMoveTo(_durationMove, _originalPos);
            CCSequence seq = new CCSequence(locMoveTo, locMoveBack);
            CCRepeatForever repetitiveMove = new CCRepeatForever(seq); 
            // The bounce loops forever and is only stopped in OnDisable. A visible check adds
            // the action only when the arrow is not already running one.
            if (SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_arrow) == 0) {
                SingletonMono<CCActionManager>.Instance.AddAction(repetitiveMove, _arrow, false);
            }
        }
        else {
            Destroy(_arrow.gameObject);
            _arrow = null;
        }
    }

    protected override void setupButton() {
        checkVisibility();
    }

    /// <summary>
    /// Stops the bounce and puts the arrow back at its rest position, so a later checkArrow starts
    /// from there. The manager instance is checked first because it may be absent.
    /// </summary>
    private void OnDisable() {
        if(_arrow == null) {
            return;
        }
        if (SingletonMono<CCActionManager>.Instance != null && SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_arrow) > 0) {
            SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_arrow);
            _arrow.localPosition = _originalPos;
        }
    }
}
