using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the fingers (or the mouse) each frame and hands them to the enabled touch delegates, GUI
/// delegates first. The first delegate that claims a touch stops it. An unclaimed drag becomes
/// MOVING, which TouchCameraInertiaTest follows to pan the camera, and two fingers become ZOOMING.
/// </summary>
public class TouchController : SingletonMono<TouchController>
{
	public enum TouchState
	{
		NONE,
		MOVING,
		ZOOMING,
		MOVING_BUILDING,
		CREATING_BUILDING
	}

	public const int MAX_TOUCHES = 5;
	// Screen pixels a finger travels before a press counts as a drag.
	public float _dragThreshold = 10f;

	private List<TouchDelegate> _delegates = new List<TouchDelegate>();
	private TouchOnBattleMapEntity _touchOnBattleMapEntity;
	private TouchOnBigMap _touchOnBigMap;

	private TouchState _state = TouchState.NONE;
	private TouchState _lastState = TouchState.NONE;
	private TouchData[] _touches;
	private int _numTouches;
	private bool _touching;
	private bool _claimed;
	private Vector2 _startPosition;
	private Vector2 _lastMousePosition;
	private double _lastGameTouchTS;

	public override void Awake()
	{
		base.Awake();
		_touches = new TouchData[MAX_TOUCHES];
		for (int i = 0; i < MAX_TOUCHES; i++)
		{
			_touches[i] = new TouchData();
		}
		foreach (TouchDelegate touchDelegate in FindObjectsOfType<TouchDelegate>())
		{
			addDelegate(touchDelegate);
		}
	}

	private void Start()
	{
		// Delegates of a newly loaded scene are set up for it once the load is complete.
		SingletonMono<SceneManager>.Instance.OnPostLoadingScene += onPostLoadingScene;
	}

	private void onPostLoadingScene(IScene scene)
	{
		init();
	}

	public void init()
	{
		_state = TouchState.NONE;
		_lastState = TouchState.NONE;
		_touching = false;
		for (int i = 0; i < _delegates.Count; i++)
		{
			_delegates[i].init();
		}
	}

	public void addDelegate(TouchDelegate touchDelegate)
	{
		if (_delegates.Contains(touchDelegate))
		{
			return;
		}
		// The GUI delegates go first so a touch on a button never reaches the map.
		if (touchDelegate is TouchOnGUI || touchDelegate is TouchOnUnityDebugGUI)
		{
			_delegates.Insert(0, touchDelegate);
		}
		else
		{
			_delegates.Add(touchDelegate);
		}
		// Kept while disabled, because the big map and village ask for them from other scenes.
		if (touchDelegate is TouchOnBattleMapEntity)
		{
			_touchOnBattleMapEntity = (TouchOnBattleMapEntity)touchDelegate;
		}
		else if (touchDelegate is TouchOnBigMap)
		{
			_touchOnBigMap = (TouchOnBigMap)touchDelegate;
		}
	}

	public void removeDelegate(TouchDelegate touchDelegate)
	{
		_delegates.Remove(touchDelegate);
	}

	private void Update()
	{
		readTouches();
		if (_numTouches == 0)
		{
			return;
		}
		bool began = false;
		bool released = true;
		for (int i = 0; i < _numTouches; i++)
		{
			began |= _touches[i].phase == TouchData.TouchPhase.Began;
			released &= _touches[i].phase == TouchData.TouchPhase.Release;
		}

		if (began && !_touching)
		{
			_touching = true;
			_startPosition = _touches[0].position;
			_lastGameTouchTS = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
			_claimed = dispatchBegan();
		}
		else if (released)
		{
			dispatchReleased();
			_touching = false;
			// A pan or pinch ends with the finger; a building drag is ended by its delegate.
			if (_state == TouchState.MOVING || _state == TouchState.ZOOMING)
			{
				returnToLastState();
			}
		}
		else if (_touching)
		{
			bool claimed = dispatchMoved();
			if (!claimed && !_claimed && _state != TouchState.MOVING_BUILDING)
			{
				if (_numTouches > 1)
				{
					setState(TouchState.ZOOMING);
				}
				else if (_state != TouchState.ZOOMING && (_touches[0].position - _startPosition).magnitude > _dragThreshold)
				{
					setState(TouchState.MOVING);
				}
			}
		}
	}

	private bool dispatchBegan()
	{
		for (int i = 0; i < _delegates.Count; i++)
		{
			if (_delegates[i].onTouchBegan(_touches, _state, _numTouches))
			{
				return true;
			}
		}
		return false;
	}

	private bool dispatchMoved()
	{
		for (int i = 0; i < _delegates.Count; i++)
		{
			if (_delegates[i].onTouchMoved(_touches, _state, _numTouches))
			{
				return true;
			}
		}
		return false;
	}

	private void dispatchReleased()
	{
		for (int i = 0; i < _delegates.Count; i++)
		{
			if (_delegates[i].onTouchReleased(_touches, _state, _numTouches))
			{
				return;
			}
		}
	}

	/// <summary>
	/// Fills _touches from the real touches, or from the left mouse button when there are none.
	/// </summary>
	private void readTouches()
	{
		_numTouches = 0;
		int touchCount = Mathf.Min(Input.touchCount, MAX_TOUCHES);
		if (touchCount > 0)
		{
			for (int i = 0; i < touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				TouchData data = _touches[i];
				data.buttonId = touch.fingerId;
				data.position = touch.position;
				switch (touch.phase)
				{
					case UnityEngine.TouchPhase.Began: data.phase = TouchData.TouchPhase.Began; break;
					case UnityEngine.TouchPhase.Moved: data.phase = TouchData.TouchPhase.Moved; break;
					case UnityEngine.TouchPhase.Stationary: data.phase = TouchData.TouchPhase.Stationary; break;
					default: data.phase = TouchData.TouchPhase.Release; break;
				}
			}
			_numTouches = touchCount;
			return;
		}

		Vector2 mousePosition = Input.mousePosition;
		TouchData mouse = _touches[0];
		mouse.buttonId = 0;
		mouse.position = mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			mouse.phase = TouchData.TouchPhase.Began;
			_numTouches = 1;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			mouse.phase = TouchData.TouchPhase.Release;
			_numTouches = 1;
		}
		else if (Input.GetMouseButton(0))
		{
			mouse.phase = mousePosition != _lastMousePosition ? TouchData.TouchPhase.Moved : TouchData.TouchPhase.Stationary;
			_numTouches = 1;
		}
		_lastMousePosition = mousePosition;
	}

	public int getNumTouches()
	{
		return _numTouches;
	}

	public TouchData[] getTouches()
	{
		return _touches;
	}

	/// <summary>
	/// With setAsLast, returnToLastState comes back to this state too, as placing a new building does.
	/// </summary>
	public void setState(TouchState state, bool setAsLast = false)
	{
		if (state != _state)
		{
			_lastState = _state;
		}
		_state = state;
		if (setAsLast)
		{
			_lastState = state;
		}
	}

	public TouchState getState()
	{
		return _state;
	}

	public void returnToLastState()
	{
		_state = _lastState;
	}

	public TouchOnBattleMapEntity getTouchOnBattleMapEntity()
	{
		if (_touchOnBattleMapEntity == null)
		{
			_touchOnBattleMapEntity = FindObjectOfType<TouchOnBattleMapEntity>();
		}
		return _touchOnBattleMapEntity;
	}

	public TouchOnBigMap getTouchOnBigMap()
	{
		if (_touchOnBigMap == null)
		{
			_touchOnBigMap = FindObjectOfType<TouchOnBigMap>();
		}
		return _touchOnBigMap;
	}

	public double getLastGameTouchTS()
	{
		return _lastGameTouchTS;
	}

	public void setLastGameTouchTS(double timeStamp)
	{
		_lastGameTouchTS = timeStamp;
	}

	private void OnDestroy()
	{
		if (SingletonMono<SceneManager>.Instance != null)
		{
			SingletonMono<SceneManager>.Instance.OnPostLoadingScene -= onPostLoadingScene;
		}
	}
}
