/*
 * Spawns units on the battle map while fingers are held inside a rectangular area. Per-finger
 * arrays are indexed by touch buttonId and sized _maxFingers, and they are allocated in Start. A
 * touch that begins inside the area enables the component and starts a _timeToBeginSpawn
 * countdown, which Update decrements by battleDt. When the countdown expires, spawning starts and
 * repeats every _frequencySpawnUnit while the finger stays down. Releasing before that spawns one
 * unit. If the touch controller reports MOVING before spawning starts, the pending spawn is
 * cancelled instead. Each handler returns whether any finger is spawning.
 */
using UnityEngine;

public class TouchOnUnitSpawnArea : TouchDelegate {
	public Vector2 _sizeTrigger;
	public Transform _botLeft, _topRight;
	public float _timeToBeginSpawn = 1.0f;
	public float _frequencySpawnUnit = 0.1f;
	public int _maxFingers;
	public float _sensibilityMovement;
	public float _sensibilityZoom;
	
	private bool _enable = false;
	private GameTriggerRegionRectangle _spawnArea;

	private int _finger;
	private int _fingerNoUsed;
	private float[] _timeStamps;

	private bool _anySpawning;
	private bool[] _spawning;

	private bool[] _touching;
	private Vector3[] _touchPosition;
	
	void Start () {
		// Only the corner positions are kept, and the marker objects are destroyed once the area
		// is built.
		_spawnArea = new GameTriggerRegionRectangle (_botLeft.position, _topRight.position);
		GameObject.Destroy(_botLeft.gameObject);
		GameObject.Destroy(_topRight.gameObject);

		_touchPosition = new Vector3[_maxFingers];
		_timeStamps = new float[_maxFingers];
		_spawning = new bool[_maxFingers];
		_touching = new bool[_maxFingers];
	}

	public override void init(){
		base.init ();
		finishAllSpawn ();
	}
	
	public override bool onTouchBegan( TouchData[] touch, TouchController.TouchState state, int numberTouches) {
		for(_finger = 0;_finger < numberTouches; _finger++) {
			if(touch[_finger].phase == TouchData.TouchPhase.Began) {
				// State is indexed by buttonId rather than by loop index, so buttonId must stay
				// below _maxFingers.
				_touching[touch[_finger].buttonId] = true;
				_touchPosition[touch[_finger].buttonId] = Camera.main.ScreenToWorldPoint(touch[_finger].position);
				if(_spawnArea.isTouching(_touchPosition[touch[_finger].buttonId], 0f)) {
					setEnable(true); 
					// The countdown only starts for touches inside the area, while touches outside
					// are still tracked as touching.
					_timeStamps[touch[_finger].buttonId] = _timeToBeginSpawn; 
				}
			}
		}

		return _anySpawning;
	}

	public override bool onTouchMoved( TouchData[] touch, TouchController.TouchState state, int numberTouches){
		// Slots whose index is at or above the current touch count are marked as lifted, and a
		// spawning finger marked this way is cancelled on its next spawnUnit.
		for(_finger = 0;_finger < _maxFingers; _finger++) {
			if(_finger >= numberTouches) {
				_touching[_finger] = false;
			}
		}
		for(_finger = 0;_finger < numberTouches; _finger++) {
			if(touch[_finger].phase == TouchData.TouchPhase.Moved) {
				_touchPosition[touch[_finger].buttonId] = Camera.main.ScreenToWorldPoint(touch[_finger].position);
				_touching[touch[_finger].buttonId] = true;
                // A drag that turns into camera movement before any spawn has started cancels that
                // finger's pending spawn.
                if (!_anySpawning && SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING)
				{ 
					finishSpawn(touch[_finger].buttonId, true); 
				} else {
					_touchPosition[touch[_finger].buttonId] = Camera.main.ScreenToWorldPoint(touch[_finger].position);
					_touching[touch[_finger].buttonId] = true;
				}
			}
		}
		return _anySpawning;
	}

	public override bool onTouchReleased( TouchData[] touch, TouchController.TouchState state, int numberTouches){
        // Once the controller is moving, _enable is cleared so the release below cancels instead
        // of doing the one-unit tap spawn.
        if (SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.MOVING)
        {
            _enable = false;
        }
		bool release = false;
		for(_finger = 0;_finger < numberTouches; _finger++) {
			if(touch[_finger].phase == TouchData.TouchPhase.Release) { 
				// release becomes true if the lifted finger was spawning.
				release |= finishSpawn(touch[_finger].buttonId, !_enable);
				_touching[touch[_finger].buttonId] = false;
			}
		}
		return (_anySpawning || release);
	}

	public void beginSpawn(int finger) {
		_spawning[finger] = true;
		_anySpawning = true;
		spawnUnit(finger, false);
	}

	public void finishAllSpawn() {
		for(int i = 0; i < _maxFingers; ++i) {
			finishSpawn(i, true);
		}
		setEnable(false);
	}

	public bool finishSpawn(int finger, bool cancel = false) {
		// Guards calls made before Start allocates the arrays, such as finishAllSpawn from init.
		if (_spawning == null) return false;
		// A tap released before the delay ends still spawns one unit. The result reports the
		// spawning state from before the reset.
		if(!cancel && !_spawning[finger]) {
			spawnUnit(finger, cancel); //make minimum 1 spawn
		}
		bool result = _spawning[finger];
		_spawning[finger] = false;
		_timeStamps[finger] = 0;

		checkAnySpawning ();
		return result;
	}

	bool canSpawn(int finger) {
		if(_spawnArea.isTouching(_touchPosition[finger], 0f)) {
			return true;
		}
		return false;
	}

	bool checkContinueSpawning(int finger) {
		if(!_touching[finger]) {
			// A lifted finger is cancelled here, so the caller stops spawning for it.
			finishSpawn(finger, true);
			return false;
		}
		return true;
	}
	
	public void spawnUnit(int finger, bool cancel = false) {
		if (!checkContinueSpawning (finger)) return;
		if (canSpawn (finger)) {
			// Converts the world touch point to a battle grid cell. BattleMap decides whether a
			// unit can actually appear there.
			Point p = GridExtensions.worldSpaceToGridSpace(_touchPosition[finger], Constants.BATTLE_MAP_GRID_SPACE);
			
			BattleMap battleMap = SingletonMono<BattleMap>.Instance;
			battleMap.tryToSpawnUnit(p);
		}
		// Reschedules the next spawn. With cancel set, the timer stays as it is.
		if (!cancel) {
			_timeStamps[finger] = _frequencySpawnUnit;
		}
	}
	
	void Update () {
		if (!_enable) return;
		_fingerNoUsed = 0;
		for(_finger = 0; _finger < _maxFingers; _finger++) {
			// Example: with _timeToBeginSpawn 1.0 and battleDt 0.02, spawning starts after about
			// 50 frames, then repeats about every 5 frames at the 0.1 frequency.
			if(_timeStamps[_finger] > 0) {
                _timeStamps[_finger] -= SingletonMono<GlobalTimePlanner>.Instance.battleDt;
				if(!_spawning[_finger]) {
					if(_timeStamps[_finger] <= 0) {
						beginSpawn(_finger);
					}
				} else {
					if( _timeStamps[_finger] <= 0) {
						_timeStamps[_finger] = 0;
						spawnUnit(_finger, false);
					}
				}
			} else {
				_fingerNoUsed ++;
			}
			// Once every finger's timer is idle the component disables itself, so Update does no
			// work until a new touch begins.
			if(_fingerNoUsed >= _maxFingers) {
				setEnable(false);
			}
		}
	}

	public void setEnable(bool enable) {
		_enable = enable;
		// Disabling clears only the summary flag. The per-finger _spawning flags are left as they
		// are.
		if (!_enable) _anySpawning = false; 
	}

	public void checkAnySpawning() {
		_anySpawning = false;
		// Stops scanning at the first finger found spawning.
		for(int i = 0; !_anySpawning && i < _maxFingers; ++i) _anySpawning |= _spawning[i];
	}
}
