using UnityEngine;

/// <summary>
/// Arrow that bobs between _originalPos and _originalPos plus _movementPosition, and can track a
/// named object so it stays above it when that object moves.
/// </summary>
public class TutorialGUIArrowScreen : TutorialGUI 
{	
	public Vector2 _movementPosition;
	Vector2 _originalMovement;
	
	Transform _objetive;  // Transform of the objetive building
	string _objetiveName; // For searching the objetive building
	Vector3 _offset;      // Oiffset from the building

	bool _following;
	Vector3 _lastPos;
	Vector3 _originalPos;
	Vector3 _moveTo;

	public override void init ()
	{
		base.init ();
		// Kept so a finish or forced hide can restore the movement that a building may have
		// changed through setMovement.
		_originalMovement = _movementPosition;
	}

	public override bool show (bool show, float delay, bool force = false)
	{
		if (show) {
			if (base.show (show, delay, force)) {
				startAnimation ();
				return true;
			}
		} else {
			// Hiding is stretched by one animation length; the finish callback is then planned at
			// the caller's original delay, so the fade has time to play before the base hide
			// completes.
			delay += _animationDuration;
			base.show (show, delay, force);
			if (!force) {
				// Cancel the pending bob callback so it cannot unregister the finish planner
				GlobalTimePlanner.Instance.unRegisterPlanner (_invokeId);
				// Register a delay for finishing the animation
				_invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (),
				                                                                       delay - _animationDuration, 
				                                                                       new InvokeTimeFinish (finishAnimation), 
				                                                                       delay - _animationDuration).id;
			} else {
				// Revert everything
				Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_transform);
				// A forced hide skips finishAnimation, so the pending bob callback is cancelled
				// here or it would keep restarting the loop.
				GlobalTimePlanner.Instance.unRegisterPlanner (_invokeId);

				_following = false;
				_movementPosition = _originalMovement;
			}

			return true;
		}

		return false;
	}

	// Up and down arrow
	public void startAnimation ()
	{
		// Each half of the bob cancels the previous planner first, so only one of startAnimation
		// and revertAnimation is ever pending.
		GlobalTimePlanner.Instance.unRegisterPlanner (_invokeId);
		
		Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCMoveTo (_animationDuration, _moveTo), _transform,
		                                            false);

		_invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (),
		                                                                       _animationDuration, 
		                                                                       new InvokeTimeFinish (revertAnimation), 
		                                                                       _animationDuration).id;
	}

	// Down and up arrow
	public void revertAnimation ()
	{
		GlobalTimePlanner.Instance.unRegisterPlanner (_invokeId);
		
		// Revert the move
		Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCMoveTo (_animationDuration, _originalPos), _transform,
		                                            false);
		
		_invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (),
		                                                                       _animationDuration, 
		                                                                       new InvokeTimeFinish (startAnimation), 
		                                                                       _animationDuration).id;
	}

	// Called after the delay becasue of finish
	public override void finishAnimation ()
	{
		// We cancel all the animation
		Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_transform);
		// Cancel the last delay
		GlobalTimePlanner.Instance.unRegisterPlanner (_invokeId);

		_following = false;
		_movementPosition = _originalMovement;
	}

	/// <summary>
	/// Any running move is dropped first, because a CCMoveTo still in flight would carry the arrow
	/// away from the new anchor.
	/// </summary>
	public override void setPosition (Vector3 position)
	{
		Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_transform);
		base.setPosition (position);
		_originalPos = position;
		// Recomputes _moveTo against the new anchor; for example an anchor at (100, 50, 0) with
		// movement (0, 20) bobs up to (100, 70, 0).
		setMovement (_movementPosition);
	}

	// Needed by Building game objects
	public void setMovement (Vector2 newMovement)
	{
		_movementPosition = newMovement;
		// We have to take in account the originalPos
		_moveTo = _originalPos + (Vector3)newMovement;
	}

	public void setRotation (Vector3 rotation)
	{
		transform.eulerAngles = rotation;
	}

	public void stopFollow ()
	{
		_following = false;
	}

	/// <summary>
	/// If no object has this name, nothing changes and the arrow is not followed.
	/// </summary>
	public void followObjetive (string objetiveName, Vector3 offset)
	{
		GameObject go = GameObject.Find (objetiveName);

		if (go == null) {
			return;
		}

		_objetiveName = objetiveName;
		_objetive = go.transform;
		_offset = offset;

		_following = true;

		// Buildings are followed by their center
		Vector3 center = Vector3.zero;
		Building building = _objetive.GetComponent<Building> ();
		if (building != null) {
			center = building.getCenter ();
		} else {
			center = _objetive.position;
		}
		setPosition (center + _offset);
		// The raw transform position is stored, not the center, because checkIfMoveObjetive
		// compares against the transform position.
		_lastPos = _objetive.position;

		// We check every x seconds if the objetive has been moved
		InvokeRepeating ("checkIfMoveObjetive", 0.001f, 0.001f);
	}

	public void checkIfMoveObjetive ()
	{
		// After stopFollow or when the target was destroyed, the name is looked up again; if it is
		// gone the polling stops for good.
		if (!_following || _objetive == null) {
			GameObject go = GameObject.Find (_objetiveName);

			if (go != null) {
				_objetive = go.transform;
			} else {
				CancelInvoke ("checkIfMoveObjetive");
				return;
			}
		}

		// Take the position of the actual objetive transform
		if (_objetive.position.x != _lastPos.x || _objetive.position.y != _lastPos.y) {
			Vector3 center = Vector3.zero;
			Building building = _objetive.GetComponent<Building> ();
			if (building != null) {
				center = building.getCenter ();
			} else {
				center = _objetive.position;
			}
			setPosition (center + _offset);
			_lastPos = _objetive.position;

			// Cancel the move animation and the last delay
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (transform);
			GlobalTimePlanner.Instance.unRegisterPlanner (_invokeId);
			_following = true;

			// Restarts the bob from the new anchor, since setPosition removed the running move.
			startAnimation ();
		}
	}

	/// <summary>
	/// Called on Disable.
	/// </summary>
	void OnDisable ()
	{
		setRotation (Vector3.zero);
	}

	public Vector2 getMovement ()
	{
		return _movementPosition;
	}

	void OnDestroy ()
	{
		if (Cocos2D.CCActionManager.Instance != null) {
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (transform);
		}
	}
}
