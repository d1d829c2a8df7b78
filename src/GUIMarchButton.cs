/*
 * Shows one on-screen timer button for a big-map move of the main player. The dispatcher
 * instantiates it, and trackMove binds it to a MovableItem by subscribing to that move's events.
 * Those handlers switch between the outbound bar, the call-back bar and a waiting look, while
 * Update fills the active bar from the move's normalized progress. When the move reaches its
 * origin or is canceled, the button hides itself and asks the dispatcher to destroy it, and
 * OnDestroy then unsubscribes. Clicks go through a nested MarchModel chosen by the move's TID,
 * which by default focuses the big map on the move.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using Cocos2D;
using SimpleJSON;
using System.Collections.Generic;
using Warlanders.Networking;
using GarnoVik.Loading;

public class GUIMarchButton : MonoBehaviour {
	protected BigMap bigMap;
	protected MovableItem move;
	protected Transform _isInMarchObject;

	protected Image _bar;
	protected Image _callBackBar;

	protected TextMeshProUGUI _timeText;
	protected MarchModel marchBtnModel;
	protected float secElapsed = 0;
	protected int boostsApplied;
	protected float localScaleY;
	protected float localScaleZ;
    private static Color WAIT_TIME_COLOR = new Color (1, .7f, .7f);

    #region init

    /// <summary>
    /// Runs at Instantiate, before trackMove, so the button starts invisible (alpha 0, time text
    /// inactive) until a move is bound. init runs while move is still null, so setInMarch shows the
    /// outbound bar.
    /// </summary>
    void Awake() {
        _timeText = transform.Search<TextMeshProUGUI>("Time");
        bigMap = SingletonMono<BigMap>.Instance;
        init();
        setEnable(false);
    }

	protected void init() {
		_bar = transform.Find("isInMarch/Bar").GetComponent<Image>();
		_callBackBar = transform.Find("isInMarch/CallBackBar").GetComponent<Image>();
		_isInMarchObject = transform.Find("isInMarch");
		setInMarch(false);
	}

	/// <summary>
	/// Must be called once, right after instantiation, because each call adds the handlers again.
	/// setEnable(true) comes before setInMarch(true) because setEnable only recolors the time text
	/// and setInMarch is what reactivates it. The time text is filled at once instead of waiting
	/// for the first OnTimeChanged.
	/// </summary>
	public void trackMove(MovableItem move) {
		this.move = move;
		this.boostsApplied = move.getMoveInfo().boostTimes;
		marchBtnModel = MarchModel.create(move.getMoveInfo());
		setEnable(true);
		setInMarch(true);
		move.OnBigMapMoveWaitatDest += moveArrivedAtDest;
		move.OnBigMapMoveArrivedAtDest += moveArrivedAtOrigin;
		move.OnBigMapMoveCanceled += moveCanceled;
		move.OnBigMapMoveRecall += moveRecall;
		move.OnTimeChanged += onTimeChanged;
		onTimeChanged(TimeUtils.getTimeString(move.getTimeSec(), false, 2));
		// A move that is already waiting at its destination gets the waiting look here, as if its
		// WaitatDest event had fired.
		if (move.getMoveInfo().moveState == BigMapMoveInfo.MoveState.WaitAtDest) {
			moveArrivedAtDest(move);
		}
	}
	#endregion
	#region listenning movable item events

	/// <summary>
	/// Hides the progress object and tints the time text with WAIT_TIME_COLOR. A later recall calls
	/// setEnable(true), which resets the color to white.
	/// </summary>
	private void moveArrivedAtDest(MovableItem move) {
		setInMarch(false);
		transform.Search<TextMeshProUGUI>("Time").color = WAIT_TIME_COLOR;
		secElapsed = 0;
	}

	/// <summary>
	/// Also handles cancellation. destroyMarchBtn destroys this GameObject immediately, so nothing
	/// on this button should run after this call.
	/// </summary>
	private void moveArrivedAtOrigin(MovableItem move) {
		setEnable(false);
		SingletonMono<GUIMarchButtonsDispatcher>.Instance.destroyMarchBtn(this);
	}

	/// <summary>
	/// setInMarch reads toDest on the move info, so a recalled move shows the call-back bar instead
	/// of the outbound one.
	/// </summary>
	private void moveRecall(MovableItem move) {
		setEnable(true);
		setInMarch(true);
		secElapsed = 0;
	}

	private void moveCanceled(MovableItem move) {
		moveArrivedAtOrigin(move);
	}
	#endregion
	#region utility methods
	public BigMapMoveInfo getMoveInfo() {
		return move.getMoveInfo();
	}

	public MovableItem getMove() {
		return move;
	}
    #endregion
    #region destroy handlers
    void OnDestroy() {
        if (StartGameFlow.reLoading || GameApplication.quitting) {
            // we dont need to check this if the game is closing
            return;
        }
        // move is null when trackMove was never called.
        if (move != null) {
            move.OnBigMapMoveWaitatDest -= moveArrivedAtDest;
            move.OnBigMapMoveArrivedAtDest -= moveArrivedAtOrigin;
            move.OnBigMapMoveCanceled -= moveCanceled;
            move.OnBigMapMoveRecall -= moveRecall;
            move.OnTimeChanged -= onTimeChanged;
        }
    }

    private void onTimeChanged(string newTime) {
        _timeText.text = newTime;
    }
    #endregion
    #region Update and anim handlers
    /// <summary>
    /// Only the bar for the current leg is filled. In any other state, such as waiting, both fills
    /// keep their last value.
    /// </summary>
    void Update() {
        switch (move.getMoveInfo().moveState) {
            case BigMapMoveInfo.MoveState.GoToDest:
                _bar.fillAmount = move.getMoveInfo().getNormalizedDone();
                break;
            case BigMapMoveInfo.MoveState.GoToOrigin:
                _callBackBar.fillAmount = move.getMoveInfo().getNormalizedDone();
                break;
        }
    }

	/// <summary>
	/// Converts the move's world position to a big-map grid cell and makes the main camera follow
	/// the move with 0.2. From the village, the cell and the selection are queued to apply when the
	/// big map opens, and they must be queued before loadBigMapScene. On the big map they apply at
	/// once.
	/// </summary>
	public void loadSceneAndCheckBigMapFlags() {
		Point pointInBigmap = move.getPos().worldSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE);
		Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(move.transform, 0.2f);
		if (SingletonMono<SceneManager>.Instance.isVillage()) {
			// Clears any village selection and any unfinished building placement before leaving
			// the scene.
			GameObject villageEntityManager = GameObject.Find("TouchOnBattleMapEntity");
			if (villageEntityManager != null) {
				villageEntityManager.GetComponent<TouchOnBattleMapEntity>().unselectAll();
				Singleton<BuildingManager>.Instance.deleteBuildingIfCreating();
			}
			SingletonMono<BigMap>.Instance.gotoCellWhenBigMapOpens(pointInBigmap);
			SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectMoveWhenBigmapOpen(move.getID());
			SingletonMono<SceneManager>.Instance.loadBigMapScene();
		}
		else {
			SingletonMono<BigMap>.Instance.getBigMapRefresh().goingToBigMapTargetCell(pointInBigmap);
			SingletonMono<TouchController>.Instance.getTouchOnBigMap().selectMoveNow(move);
		}
	}


	/// <summary>
	/// This is the only place that switches the time text on; setEnable(false) switches it off. The
	/// call-back bar is used when a move exists and is not heading to its destination; otherwise
	/// the outbound bar is shown.
	/// </summary>
	public void setInMarch(bool inMarch) {
		_isInMarchObject.gameObject.SetActive(inMarch);
		if (inMarch) {
			_timeText.gameObject.SetActive(inMarch);
		}
		if (move != null && !move.getMoveInfo().toDest()) {
			_bar.gameObject.SetActive(false);
			_callBackBar.gameObject.SetActive(true);
		}
		else {
			_bar.gameObject.SetActive(true);
			_callBackBar.gameObject.SetActive(false);
		}
	}

	private string getMarchPath(bool inMarch) {
		return marchBtnModel.getMarchPath(inMarch);
	}

	/// <summary>
	/// Hiding sets the CanvasGroup alpha instead of deactivating the GameObject, so Update and the
	/// event handlers keep running while the button is hidden.
	/// </summary>
	public void setEnable(bool enable) {
		if (enable) {
            GetComponent<CanvasGroup>().alpha = 1;
			transform.Search<TextMeshProUGUI>("Time").color = Color.white;
		}
        else {
            GetComponent<CanvasGroup>().alpha = 0;
			transform.Search<TextMeshProUGUI>("Time").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clicks made during a scene transition are ignored.
	/// </summary>
	public void onClickHandler() {
		if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn()) {
			return;
		}
		marchBtnModel.onClickHandler(this);
	}

	/// <summary>
	/// Orders by ascending completeTime. x is placed after y whenever its time is greater than or
	/// equal to y's, so the comparer never returns 0.
	/// </summary>
	internal class CompareGUIMarchButton : IComparer<GUIMarchButton> {
		public int Compare(GUIMarchButton x, GUIMarchButton y) {
			if (x.move.getMoveInfo().completeTime >= y.move.getMoveInfo().completeTime) {
				return 1;
			}
			return -1;
		}

	}

    /// <summary>
    /// Chooses the click and path behaviour for a move type. Army, support and base moves share
    /// MarchArmyModel, and any other TID gives null.
    /// </summary>
    public abstract class MarchModel {
        public static MarchModel create(BigMapMoveInfo info) {
            MarchModel model = null;
            switch (info.moveTID) {
                case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
                    model = new MarchResourceModel();
                    break;
                case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
                    model = new MarchScoutModel();
                    break;
                case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
                case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
                case TID.TID_BIG_MAP_MOVABLE_BASE:
                    model = new MarchArmyModel();
                    break;
            }
            return model;
        }

        /// <summary>
        /// Returns a resource path for either the in-march or the ready variant.
        /// </summary>
        public abstract string getMarchPath(bool inMarch);

        public virtual void onClickHandler(GUIMarchButton GUIBtn) {
            GUIBtn.loadSceneAndCheckBigMapFlags();
        }
    }

    public class MarchScoutModel : GUIMarchButton.MarchModel {
		public override string getMarchPath (bool inMarch)
		{
			return inMarch ? "gui/buttons/march_timers/ScoutMarch" : "gui/buttons/march_timers/ScoutReady";
		}
	}

	public class MarchArmyModel : GUIMarchButton.MarchModel {
		public override string getMarchPath (bool inMarch)
		{
			return inMarch ? "gui/buttons/march_timers/ArmyMarch" : "gui/buttons/march_timers/ArmyReady";
		}
	}

	public class MarchResourceModel : GUIMarchButton.MarchModel {
		public override string getMarchPath (bool inMarch)
		{
			return inMarch ? "gui/buttons/march_timers/village_resource_march_btn" : "gui/buttons/march_timers/village_resource_ready_btn";
		}
	}
	#endregion
}
