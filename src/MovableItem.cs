/*
 * Drives one marching item on the big map. init places it on the line between its origin and
 * destination cells, and update, called once per frame, turns the move's state into elapsed time
 * and position. Progress is read from the shared GlobalTimePlanner against moveInfo.completeTime,
 * so dt only drives animation and the once-per-second countdown text. At the end of a move the
 * item either parks in WaitAtDest (WaitThenReturn) or runs its finish behaviour and drops all
 * listeners. refreshState overwrites moveInfo and rebuilds the visuals, and MovableItemFactory
 * builds the prefab, attaches a squad or cart sprite by move type and sets GUI sorting orders.
 */
using System;
using UnityEngine;
using GarnoVik.Loading;

public class MovableItem : BaseGameEntity {

	public const float MOVABLE_ITEM_BOUNDING_RADIUS = 0.5f;

	public BigMapMoveInfo moveInfo;
	public delegate void BigMapMovePosChanged(Vector2 pos);
	public delegate void BigMapMoveStateChanged(MovableItem move);
	public event BigMapMoveStateChanged OnBigMapMoveArrivedAtDest;
	public event BigMapMoveStateChanged OnBigMapMoveWaitatDest;
	public event BigMapMoveStateChanged OnBigMapMoveStarted;
	public event BigMapMoveStateChanged OnBigMapMoveCanceled;
	public event BigMapMoveStateChanged OnBigMapMoveRecall;
	public event BigMapMovePosChanged OnBigMapMovePosChanged;
	public delegate void MovableItemSelectedChanged(bool selected);
	public event MovableItemSelectedChanged OnMovableItemSelectedChanged;
	public delegate void TimeChanged(string newTime);
	public event TimeChanged OnTimeChanged;
	protected BigMap bigMap;
	private Vector2 endPos;
	private Vector2 startP;
	private bool selected;
	/// <summary>
	/// Countdown to the next OnTimeChanged: it is reduced by dt and reset to 1 after each firing,
	/// so the time text is raised about once per second, and setting it to 0 forces a refresh on
	/// the next updateItem.
	/// </summary>
	private CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat secElapsed;
	private MovableItemLine bigMapQuadStepsLine;
	private MoveController moveController;

	/// <summary>
	/// Makes the snap to endPos and its position event run only once per wait; init resets it.
	/// </summary>
	private bool waitAtDestPosSetted = false;

	//used for US animations with retrocesso and return
	private SquadRepresentation squadRepresentation;

	/// <summary>
	/// Set by arrivedAtDest or cancel so the ToBeDestroyed branch does not run the arrival
	/// behaviour a second time.
	/// </summary>
	private bool didFinishBehaviour = false;

	/// <summary>
	/// Must run before update, since it assigns the move info, controller, map and step line that
	/// every other method reads; it always returns true.
	/// </summary>
	public bool init(BigMap bigmap, BigMapMoveInfo moveInfo, int ID, SquadRepresentation sq) {
		// BaseGameEntity
		init(ID);
		// Actual init
		this.moveInfo = moveInfo;
		this.moveController = bigmap.getMoveController();
		this.bigMap = bigmap;
		this.squadRepresentation = sq;

		//instance of the quad steps
		this.bigMapQuadStepsLine = ((GameObject)GameObject.Instantiate(Resources.Load<GameObject>("items/big_map/BigMapQuadStepsLine"))).GetComponent<MovableItemLine>();
		this.bigMapQuadStepsLine.init(this);

		Vector2 originWorldSpace = moveInfo.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 destWorldSpace = moveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		// Both endpoints are inset 0.6 world units along the travel direction: origin (0,0) and
		// dest (10,0) give startP (0.6,0) and endPos (9.4,0). If origin equals dest, the
		// normalized zero vector is zero and both points sit on the cell.
		Vector2 normalizedDir = (destWorldSpace - originWorldSpace).normalized;
		Vector2 originMovableItemTargetPos = originWorldSpace + normalizedDir * 0.6f;
		Vector2 destMovableItemTargetPos = destWorldSpace - normalizedDir * 0.6f;

		this.startP = originMovableItemTargetPos;
		this.endPos = destMovableItemTargetPos;

        // Fraction of the trip done; elapsed 30 of duration 120 gives t 0.25, placing the item a
        // quarter of the way from startP.
        float t = moveInfo.elapsedMove / moveInfo.durationMove;
        Vector2 currPos = startP + (endPos - startP) * t;

		this.setPos(currPos);

		// Only these four move types carry a squad representation.
		if (this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT
			 ||  this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE
			  || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY
			  || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT) {
			if (t < 1.0f) squadRepresentation.setAnimation("walk");
			else squadRepresentation.setAnimation("idle");
		}

		waitAtDestPosSetted = false;

        GUIMarchButtonsDispatcher.dispatchMove(this);

        return true;
    }

    public void update(float dt) {

		// The state switch only advances timing and state; drawing is left to updateItem at the
		// end.
		switch (this.moveInfo.moveState) {
			case BigMapMoveInfo.MoveState.NotStarted:{
				// A move that has not started starts only when ReadyToSend, or when
				// SendWhenBigMapLoads and the map is open; otherwise it stays NotStarted and is
				// re-checked every frame.
				bool actionOnStartActuallyOnStart = (moveInfo.actionOnStart == BigMapMoveInfo.Action.ReadyToSend
                                                     || (moveInfo.actionOnStart == BigMapMoveInfo.Action.SendWhenBigMapLoads && bigMap.bigMapOpen));
				if (actionOnStartActuallyOnStart) {

					this.moveInfo.moveState = this.moveInfo.toDest() ? BigMapMoveInfo.MoveState.GoToDest : BigMapMoveInfo.MoveState.GoToOrigin;
	                if (this.OnBigMapMoveStarted != null)
						this.OnBigMapMoveStarted(this);
                }
                break;
			}
            case BigMapMoveInfo.MoveState.GoToDest:
			case BigMapMoveInfo.MoveState.GoToOrigin:{
                // Compute cur pos
				bool destDontGiveup = this.moveInfo.actionOnComplete == BigMapMoveInfo.Action.WaitThenReturn;
				if (destDontGiveup) {
					float waitAtDestTime = BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue;
					this.moveInfo.elapsedMove = this.moveInfo.durationMove - ((float)SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(this.moveInfo.completeTime - waitAtDestTime));
				} else {
					this.moveInfo.elapsedMove = this.moveInfo.durationMove - ((float)SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(this.moveInfo.completeTime));
				}

				this.checkDorDest(destDontGiveup);

				break;

		
            }
            // completeTime here is the end of the wait, and once it has passed the move is
            // cancelled through the cancel finish behaviour.
            case BigMapMoveInfo.MoveState.WaitAtDest:{
				
				double destTime = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(this.moveInfo.completeTime);
				if (destTime < 0) {
					this.cancel();
				}
				break;
            }
            // Waits for completeTime, then removes the item through the controller. The early
            // return skips updateItem for an item that is about to go.
            case BigMapMoveInfo.MoveState.ToBeDestroyed:{
				bool destroyMovable = SingletonMono<GlobalTimePlanner>.Instance.isComplete(this.moveInfo.completeTime);
				if (destroyMovable) {

					if (!this.didFinishBehaviour && moveInfo.actionOnComplete != BigMapMoveInfo.Action.WaitThenReturn) {
						// The argument is always false here, because the condition already
						// excludes WaitThenReturn, so this can only lead to arrivedAtDest.
						this.checkDorDest(moveInfo.actionOnComplete == BigMapMoveInfo.Action.WaitThenReturn);
					}

					this.moveController.removeAndDestroyMovableItem(this);
                }
                return;
			}
            default: break;
        }

		// Runs the per-frame visual and countdown update for states that did not return.
		this.updateItem(dt);
	}

	/// <summary>
	/// Does nothing until elapsed reaches the duration, then either starts the wait or finishes the
	/// move.
	/// </summary>
	private void checkDorDest(bool waitThenReturn) {
		if (this.moveInfo.elapsedMove >= this.moveInfo.durationMove) {
			if (waitThenReturn) {
				this.waitAtDest();

			} else {
				this.arrivedAtDest();
			}
		}
	}

	private void waitAtDest() {
		// The state changes first, so the updateItem(0) below takes the WaitAtDest branch and
		// snaps to endPos.
		moveInfo.moveState = BigMapMoveInfo.MoveState.WaitAtDest;

		if (this.bigMap.bigMapOpen) {
			// Zeroing the countdown makes the next updateItem publish the wait time at once.
			this.completeMovement();
		}

		if (moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT
			 ||  this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE
			  || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY
			  || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT) {
			squadRepresentation.setAnimation("idle");
		}

		// The arrival effect plays only for the main player, outside the tutorial and not during
		// scene loading.
		if (!SingletonMono<GameInfo>.Instance.playingTutorial && this.moveInfo.isMainPlayer() && !SingletonMono<SceneManager>.Instance.isLoadingScene()) {
			EffectManager.Instance.addEffectAndPlay("Unit Arrived", 0, 0, 0, 0, 0, null);
		}

		if (this.selected) {

			if (!waitAtDestPosSetted) {
				this.updateItem(0);
			}

			// If the camera was following the selected item, it is moved onto the item's final
			// position and stops following.
			TouchCameraInertiaTest tcit = Camera.main.GetComponent<TouchCameraInertiaTest>();
			// if moving towards or destination, be on the move too.
			if (tcit.isFollowing()) {
				tcit.moveCameraToPosition(this.getPos(), false);
				tcit.stopFollow();
			}
		}

        if (this.OnBigMapMoveWaitatDest != null)
			this.OnBigMapMoveWaitatDest(this);
	}

	/// <summary>
	/// Marks the move finished, runs the arrival behaviour and raises the arrival event. It then
	/// clears all eight events, so no listener hears from this item again.
	/// </summary>
	private void arrivedAtDest() {
		this.didFinishBehaviour = true;

		new MovableItemFinishBehaviour(this).moveArrivedDestination();

		if (this.OnBigMapMoveArrivedAtDest != null)
			this.OnBigMapMoveArrivedAtDest(this);
		
		OnBigMapMoveArrivedAtDest = null;
		OnBigMapMoveWaitatDest = null;
		OnBigMapMoveStarted = null;
		OnBigMapMoveCanceled = null;
		OnBigMapMoveRecall = null;
		OnBigMapMovePosChanged = null;
		OnMovableItemSelectedChanged = null;
		OnTimeChanged = null;
	}

    /// <summary>
    /// Position, squad and line update only while the map is open, but the countdown keeps running
    /// when it is closed.
    /// </summary>
    public void updateItem(float dt) {

		switch (this.moveInfo.moveState)
        {
			case BigMapMoveInfo.MoveState.GoToDest: 
			case BigMapMoveInfo.MoveState.GoToOrigin:{

				if (this.bigMap.bigMapOpen) {
					// Compute cur pos
					float t = this.moveInfo.elapsedMove / moveInfo.durationMove;
					Vector2 currPos = startP + (endPos - startP) * t;
					this.setPos(currPos);

					// Raise event if selected
					if (this.selected && this.OnBigMapMovePosChanged != null) {
						this.OnBigMapMovePosChanged(currPos);
					}

					if (moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT
						 ||  moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE
						  || moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY
						  || moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT) {
						squadRepresentation.update(dt);
					}

					this.bigMapQuadStepsLine.update(dt);
				}
				
				// update seconds in GUI
				this.secElapsed -= dt;
				if (this.secElapsed < 0) {
					this.secElapsed = 1.0f;
					float timeToWait = (this.moveInfo.durationMove - this.moveInfo.elapsedMove);
					this.OnTimeChanged(TimeUtils.getTimeString(timeToWait));
				}
				break;
			}
			case BigMapMoveInfo.MoveState.WaitAtDest:{
				if (this.bigMap.bigMapOpen) {
					// Snaps to the end position once per wait; after that only the step line is
					// animated.
					if (!waitAtDestPosSetted) {
						waitAtDestPosSetted = true;

						this.setPos(endPos);

						// Raise event if selected
						if (this.selected && this.OnBigMapMovePosChanged != null) {
							this.OnBigMapMovePosChanged(endPos);
						}

					}

					this.bigMapQuadStepsLine.update(dt);
				}

				// update seconds in GUI
				this.secElapsed -= dt;

				if (this.secElapsed < 0) {
					 this.secElapsed = 1.0f;
					 double timeToWait = GlobalTimePlanner.Instance.remainingTimeSec(this.moveInfo.completeTime);
                     // Remaining wait time below zero is shown as zero.
                     timeToWait = (timeToWait > 0) ? timeToWait : 0;
					 this.OnTimeChanged(TimeUtils.getTimeString(timeToWait));
				 }
				break; 
			}
		}
    }

    /// <summary>
    /// Seconds left: move time while travelling, wait time while waiting (not clamped), and 0 in
    /// any other state.
    /// </summary>
    public float getTimeSec() {

		float timeToWait = 0.0f;
		switch (this.moveInfo.moveState)
        {
			case BigMapMoveInfo.MoveState.GoToDest: 
			case BigMapMoveInfo.MoveState.GoToOrigin: {
				timeToWait = (this.moveInfo.durationMove - this.moveInfo.elapsedMove);
				break;
			}
			case BigMapMoveInfo.MoveState.WaitAtDest: {
				timeToWait = (float) SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(this.moveInfo.completeTime);
				break;
			}
		}

		return timeToWait;
	}

	public BigMapMoveInfo getMoveInfo() {
		return this.moveInfo;
	}

	public void applyBoost() {
	}

	/// <summary>
	/// Refuses, returning false, when the item is waiting, about to be destroyed or in StandBy;
	/// other states, NotStarted included, complete at once. completeTime becomes now, plus the wait
	/// for WaitThenReturn, and elapsed is set to the full duration so checkDorDest fires
	/// immediately.
	/// </summary>
	public bool finishNow() {

		if (moveInfo.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed
			 || moveInfo.moveState == BigMapMoveInfo.MoveState.WaitAtDest
			 || moveInfo.moveState == BigMapMoveInfo.MoveState.StandBy) {
			return false;
		}

		bool destDontGiveup = this.moveInfo.actionOnComplete == BigMapMoveInfo.Action.WaitThenReturn;
		this.moveInfo.completeTime = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
		if (destDontGiveup) {
			float waitAtDestTime = BaseModel<GlobalsModel>.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue;
			this.moveInfo.completeTime += waitAtDestTime;
		}
		this.moveInfo.elapsedMove = this.moveInfo.durationMove;

		this.checkDorDest(destDontGiveup);

		return true;
	}

	/// <summary>
	/// Ignored once ToBeDestroyed; otherwise it marks the finish behaviour as run before raising
	/// the cancel event.
	/// </summary>
	public void cancel() {
		
		if (moveInfo.moveState != BigMapMoveInfo.MoveState.ToBeDestroyed) {
			this.didFinishBehaviour = true;
			new MovableItemFinishBehaviour(this).moveCanceled();

			if (this.OnBigMapMoveCanceled != null) {
				this.OnBigMapMoveCanceled(this);
			}
		}
	}

	public void completeMovement() {
		this.secElapsed = 0;
	}

	public float getBoundingRadius() {
		return MOVABLE_ITEM_BOUNDING_RADIUS;
	}

	/// <summary>
	/// Returns early when nothing changes, so the sound and events fire once per actual change.
	/// update(0) refreshes state and position without advancing time.
	/// </summary>
	public void setSelected(bool sel) {

		if (this.selected == sel) {
			return;
		}

		this.selected = sel;

        if (this.selected) {
            EffectManager.Instance.addEffectAndPlay("Generic Pick Up", 0, 0, 0, 0, 0, null);
        }

		this.update(0);

		if (this.OnMovableItemSelectedChanged != null) {
			this.OnMovableItemSelectedChanged(this.selected);
		}

		// The instance is not kept, so it is created only for what its constructor does.
		new PVEMovableItemSelected(this);
	}

	public bool isSelected() {
		return this.selected;
	}

	public bool waitAtDestNode() {
		return this.moveInfo.moveState == BigMapMoveInfo.MoveState.WaitAtDest;
	}

	/// <summary>
	/// Clears every event. The step line object is not destroyed while the game reloads or quits.
	/// </summary>
	private void OnDestroy() { 

		this.OnBigMapMoveArrivedAtDest = null;
		this.OnBigMapMoveWaitatDest = null;
		this.OnBigMapMoveStarted = null;
		this.OnBigMapMoveCanceled = null;
		this.OnBigMapMoveRecall = null;
		this.OnBigMapMovePosChanged = null;
		this.OnMovableItemSelectedChanged = null;
		this.OnTimeChanged = null;

		if (StartGameFlow.reLoading || GameApplication.quitting) {
			return;
		}

		UnityEngine.Object.Destroy(this.bigMapQuadStepsLine.gameObject);
    }

	/// <summary>
	/// Items already marked for destruction ignore updates. The fields are copied one by one rather
	/// than replacing the reference, so anyone holding this moveInfo object sees the new values.
	/// </summary>
	public void refreshState(BigMapMoveInfo newMoveInfo) {

		if (this.moveInfo.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed) {
			return;
		}

		// A selected item whose move ID changed is renamed in the touch target list as well as on
		// itself.
		if (this.selected && this.moveInfo.moveID != newMoveInfo.moveID) {
			// Rename on the target list
			SingletonMono<TouchController>.Instance.getTouchOnBigMap().replaceMoveId(moveInfo.moveID, newMoveInfo.moveID);
			// Rename in this item
			this.setID(newMoveInfo.moveID);
		}

		// A recall is detected by a changed origin node, and must be read before the fields are
		// overwritten.
		bool moveRecalled = (this.moveInfo.nodeOriginID != newMoveInfo.nodeOriginID);

		// Update local
		this.moveInfo.playerID = newMoveInfo.playerID;
		this.moveInfo.name = newMoveInfo.name;
		this.moveInfo.moveID = newMoveInfo.moveID;
		this.moveInfo.moveTID = newMoveInfo.moveTID;
		this.moveInfo.actionOnComplete = newMoveInfo.actionOnComplete;
		this.moveInfo.actionOnStart = newMoveInfo.actionOnStart;
		this.moveInfo.nodeOriginID = newMoveInfo.nodeOriginID;
		this.moveInfo.nodeDestinationID = newMoveInfo.nodeDestinationID;
		this.moveInfo.origin = newMoveInfo.origin;
		this.moveInfo.dest = newMoveInfo.dest;

		this.moveInfo.moveState = newMoveInfo.moveState;
		this.moveInfo.completeTime = newMoveInfo.completeTime;
		this.moveInfo.durationMove = newMoveInfo.durationMove;
		this.moveInfo.elapsedMove = newMoveInfo.elapsedMove;

		this.moveInfo.boostsTimeStamps = newMoveInfo.boostsTimeStamps;

		this.moveInfo.comingBack = newMoveInfo.comingBack;
		this.moveInfo.applyBoostNextFrame = newMoveInfo.applyBoostNextFrame;

		this.moveInfo.boostTimes = newMoveInfo.boostTimes;

		this.moveInfo.posGroup = newMoveInfo.posGroup;

		// Raise event if recalled
		if (moveRecalled) {
			// Forces the countdown to refresh on the next frame.
			this.secElapsed = 0;
			if (this.OnBigMapMoveRecall != null)
				this.OnBigMapMoveRecall(this);
		}

		bool destDontGiveup = this.moveInfo.actionOnComplete == BigMapMoveInfo.Action.WaitThenReturn;
		// The new data may already be past arrival, so this can move the item straight into
		// waiting or finishing.
		this.checkDorDest(destDontGiveup);

		this.updatedVisuals(moveRecalled);
	}

	/// <summary>
	/// Recomputes the inset endpoints exactly as init does. On a recall the squad is recreated
	/// because it was built with the old origin and destination positions.
	/// </summary>
	public void updatedVisuals(bool moveRecalled) {

		Vector2 originWorldSpace = moveInfo.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 destWorldSpace = moveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 normalizedDir = (destWorldSpace - originWorldSpace).normalized;
		Vector2 originMovableItemTargetPos = originWorldSpace + normalizedDir * 0.6f;
		Vector2 destMovableItemTargetPos = destWorldSpace - normalizedDir * 0.6f;

		this.startP = originMovableItemTargetPos;
		this.endPos = destMovableItemTargetPos;

		if (moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT
			 || moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE
			  || moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY
			  || moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT) {

			if (moveRecalled) {
				UnityEngine.Object.Destroy(this.squadRepresentation.gameObject);
				this.squadRepresentation = MovableItemFactory.createUnitSpritesOfMovableItem(this.gameObject, moveInfo, this);
			}

			// A waiting squad idles, and any other state walks.
			string anim = (moveInfo.moveState == BigMapMoveInfo.MoveState.WaitAtDest) ? "idle" : "walk";
			squadRepresentation.setAnimation(anim);
		}

		// Re-initialises the step line against the updated endpoints.
		this.bigMapQuadStepsLine.init(this);
		
		this.secElapsed = 0;
	}

	public MovableItemLine getMovableItemLine() {
		return this.bigMapQuadStepsLine;
	}

	public Vector2 getEndPos() {
		return endPos;
	}

	public Vector2 getStartPos() {
		return startP;
	}
}

public class MovableItemFactory {

	private BigMap bigMap;
	private GameObject movableItemRef;
	private Transform movableItemsContainer;
    
	/// <summary>
	/// Requires a WorldGUI object in the scene. It creates a container for step lines and sets up
	/// their pool from the line prefab.
	/// </summary>
	public MovableItemFactory(BigMap bigMap) {
		this.bigMap = bigMap;

		movableItemRef = Resources.Load("items/big_map/BigMapMovableItem") as GameObject;

        Transform world_gui = GameObject.Find("WorldGUI").transform;
        var movableLineContainer = new GameObject("MovableLineContainer").transform;
		movableLineContainer.SetParent(world_gui);
		movableItemsContainer = world_gui.Find("MovableItemsContainer");

        PoolSystem.initMovableItemLinesPrefabPool(Resources.Load("items/big_map/BigMapQuadStepsLine") as GameObject, movableLineContainer);
    }

    public MovableItem createMovableItem(BigMapMoveInfo bigMapMoveInfo, int ID) {

		GameObject moveContainerPref = (GameObject)GameObject.Instantiate(movableItemRef);
		moveContainerPref.transform.SetParent(movableItemsContainer);
        
		MovableItem movableItem = moveContainerPref.GetComponent<MovableItem>();
		// Null for resource moves and for any unhandled type.
		SquadRepresentation squad = this.setSpriteOrGetSquadRepresentation(moveContainerPref, bigMapMoveInfo, movableItem);

		//init
		movableItem.init(bigMap, bigMapMoveInfo, ID, squad);

		MovableItemGUI movableGUI = movableItem.GetComponent<MovableItemGUI>();
		movableGUI.init(bigMapMoveInfo.isMainPlayer());

		//sorting order
		const int movablesSortOrder = 501;
		movableGUI.ringSR.sortingOrder = 3;

		// Ready to send action button
		SpriteRenderer readyBtnSR = movableGUI.readyBtn.GetComponent<SpriteRenderer>();
		readyBtnSR.sortingOrder = movablesSortOrder + 5;
		movableGUI.readyBtnText.sortingOrder = movablesSortOrder + 6;
		movableGUI.readyBtnText.sortingLayerName = "ItemsGUI";

		movableGUI.nameText.sortingOrder = movablesSortOrder + 2;
		movableGUI.nameText.sortingLayerName = "ItemsGUI";

		movableGUI.timeText.sortingOrder = movablesSortOrder + 1;
		movableGUI.timeText.sortingLayerName = "ItemsGUI";

		return movableItem;
	}

	/// <summary>
	/// Unit and base moves get a squad, which is returned. Resource moves get a cart sprite and
	/// return null, like other types.
	/// </summary>
	private SquadRepresentation setSpriteOrGetSquadRepresentation(GameObject nodeStructure, BigMapMoveInfo bigMapMoveInfo, MovableItem movableItem) {

		switch (bigMapMoveInfo.moveTID) {
			case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
			case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
			case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
			case TID.TID_BIG_MAP_MOVABLE_BASE: 
			{
					return createUnitSpritesOfMovableItem(nodeStructure, bigMapMoveInfo, movableItem);
            }
			case TID.TID_BIG_MAP_MOVABLE_RESOURCE: {
                // The cast throws InvalidCastException if a resource-typed move is not a
                // BigMapResourceMoveInfo.
                createResourceSpritesOfMovableItem(nodeStructure, (BigMapResourceMoveInfo)bigMapMoveInfo, movableItem);
				break;
			}
			default: {break;}
		}

		return null;
	}

	/// <summary>
	/// Public and static so updatedVisuals can rebuild a squad after a recall.
	/// </summary>
	public static SquadRepresentation createUnitSpritesOfMovableItem(GameObject nodeStructure, BigMapMoveInfo bigMapMoveInfo, MovableItem movableItem) {

		// The sorting order comes from a fixed point, so it is the same for every squad.
		int movablesSortOrder = TileUtils.calculateLayerSortingOrder(new Point(1368, 0), 1369) + 101;

		BigMapUnitMoveInfo bigMapUnitMoveInfo = (BigMapUnitMoveInfo) bigMapMoveInfo;

		UnitProfiles origin_units = bigMapUnitMoveInfo.army;
		UnitProfiles support_units = bigMapUnitMoveInfo.supportArmy;

		Vector2 originWorldSpace = bigMapMoveInfo.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 destWorldSpace = bigMapMoveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);

		// Support units are shown only for support moves that carry at least one support unit.
		bool sup = bigMapMoveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT && support_units != null && (support_units.getUnitCount() > 0);

		SquadRepresentation squad = SquadRepresentation.create(origin_units, support_units, originWorldSpace, destWorldSpace, 0.15f, 0.21f, "Items", movablesSortOrder, sup);

		Transform sqTransf = squad.transform;
		sqTransf.SetParent(nodeStructure.transform);
		sqTransf.setLocalPosition(0, 0);

		return squad;
	}

	/// <summary>
	/// Builds a cart sprite at 0.6 scale under the item, on the Items layer.
	/// </summary>
	private void createResourceSpritesOfMovableItem(GameObject nodeStructure, BigMapResourceMoveInfo bigMapResMoveInfo, MovableItem movableItem) {

		int movablesSortOrder = TileUtils.calculateLayerSortingOrder(new Point(1368, 0), 1369) + 101;

		Sprite spriteFrame = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(bigMapResMoveInfo.cartModel.ExportName, bigMapResMoveInfo.cartModel.ExportNameBase);

		GameObject examplePref = this.createExamplePrefab();

		Transform exampleSpriteTransf = examplePref.transform;
		exampleSpriteTransf.setScale(0.6f, 0.6f);
		exampleSpriteTransf.SetParent(nodeStructure.transform);

		SpriteRenderer exampleSpriteSR = exampleSpriteTransf.GetComponent<SpriteRenderer>();
		exampleSpriteSR.sprite = spriteFrame;
		exampleSpriteSR.sortingLayerName = "Items";
		exampleSpriteSR.sortingOrder = movablesSortOrder;

		Vector2 normDir = bigMapResMoveInfo.origin.dir(bigMapResMoveInfo.dest);
		BigMapPositionGroup posGr = bigMapResMoveInfo.posGroup;

		bool posGroupActivated = (posGr != null);
		// Carts in a position group are pushed back along the travel direction: offset factor 2
		// with direction (1,0) gives local position (-2,0).
		if (posGroupActivated) {
			float posOffsetFactor = posGr.getOffsetOrder(bigMapResMoveInfo);
			exampleSpriteTransf.localPosition = -normDir * posOffsetFactor;
		} else {
			exampleSpriteTransf.setLocalPosition(0, 0);
		}
    }

	private GameObject createExamplePrefab() {
		GameObject examplePref = new GameObject("Sprite");
		examplePref.AddComponent<SpriteRenderer>();
		return examplePref;
	}

	private void destroyExamplePrefab(GameObject examplePref) {
		GameObject.Destroy(examplePref);
	}
    
}
