/*
 * Each LateUpdate reads the TouchController's state and picks one input action: a one-finger
 * MOVING drag pans, two fingers while ZOOMING pinch, and anything else lets the camera glide. Pan
 * and glide share _velocity: pan sets it from the last finger step and glide spends and decays it.
 * After that, a running transition moves the camera, or else it eases toward the follow target.
 * Setting a follow or a move clears _velocity so old inertia does not carry over.
 */
using UnityEngine;

/// <summary>
/// Camera control on the main camera: it pans with the finger while the TouchController is MOVING
/// and keeps gliding with decaying speed after release, zooms with two fingers while ZOOMING, can
/// follow a transform, and can move to a point at once or over a given time.
/// </summary>
public class TouchCameraInertiaTest : MonoBehaviour
{
	/// <summary>
	/// Share of the speed lost per second; at 5 and dt 0.02, each glide frame keeps 90% of the
	/// speed.
	/// </summary>
	public float _inertiaDamping = 5f;
	/// <summary>
	/// Bounds of orthographicSize, so _maxZoom shows the most world and is the farthest zoom out.
	/// </summary>
	public float _minZoom = 2f;
	public float _maxZoom = 12f;

	private Camera _camera;
	private Vector3 _velocity;
	private Vector2 _lastScreenPos;
	private float _lastPinchDistance;
	private bool _dragging;

	private Transform _followTarget;
	private float _followSmoothTime;

	private bool _moving;
	private Vector3 _moveFrom;
	private Vector3 _moveTo;
	private float _moveTime;
	private float _moveDelay;
	private float _moveElapsed;

	private void Awake()
	{
		_camera = GetComponent<Camera>();
	}

	private void LateUpdate()
	{
		float dt = Time.deltaTime;
		TouchController touch = SingletonMono<TouchController>.Instance;
		// A missing or disabled controller counts as NONE, so the camera only glides or follows.
		TouchController.TouchState state = touch != null && touch.enabled ? touch.getState() : TouchController.TouchState.NONE;

		if (state == TouchController.TouchState.MOVING && touch.getNumTouches() == 1)
		{
			pan(touch.getTouches()[0].position, dt);
		}
		else
		{
			// Cleared so the next drag starts from its own first point rather than a stale
			// _lastScreenPos.
			_dragging = false;
			if (state == TouchController.TouchState.ZOOMING && touch.getNumTouches() > 1)
			{
				zoom(touch.getTouches()[0].position, touch.getTouches()[1].position);
			}
			else
			{
				_lastPinchDistance = 0f;
				glide(dt);
			}
		}

		// A transition wins over following; it does not clear _followTarget, so following resumes
		// once it ends.
		if (_moving)
		{
			updateTransition(dt);
		}
		else if (_followTarget != null)
		{
			Vector3 target = keepZ(_followTarget.position);
			// Closes most of the gap every _followSmoothTime seconds.
			transform.position = Vector3.Lerp(transform.position, target, 1f - Mathf.Exp(-dt / Mathf.Max(_followSmoothTime, 0.0001f)));
		}
	}

	private void pan(Vector2 screenPos, float dt)
	{
		if (!_dragging)
		{
			_dragging = true;
			_lastScreenPos = screenPos;
			_velocity = Vector3.zero;
			return;
		}
		// Old minus new: a finger moving right moves the camera left, keeping the same world point
		// under the finger.
		Vector3 delta = _camera.ScreenToWorldPoint(_lastScreenPos) - _camera.ScreenToWorldPoint(screenPos);
		delta.z = 0f;
		transform.position += delta;
		if (dt > 0f)
		{
			_velocity = delta / dt;
		}
		_lastScreenPos = screenPos;
	}

	private void glide(float dt)
	{
		if (_velocity.sqrMagnitude < 0.0001f)
		{
			_velocity = Vector3.zero;
			return;
		}
		transform.position += _velocity * dt;
		_velocity = Vector3.Lerp(_velocity, Vector3.zero, Mathf.Clamp01(_inertiaDamping * dt));
	}

	private void zoom(Vector2 first, Vector2 second)
	{
		_velocity = Vector3.zero;
		float distance = Vector2.Distance(first, second);
		// Size 6 with the fingers going from 200 to 300 pixels apart gives 6 * 200 / 300 = 4.
		if (_lastPinchDistance > 0f && distance > 0f)
		{
			// Spreading the fingers apart zooms in.
			_camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize * _lastPinchDistance / distance, _minZoom, _maxZoom);
		}
		_lastPinchDistance = distance;
	}

	private void updateTransition(float dt)
	{
		// Elapsed time only starts counting once the delay has run out.
		if (_moveDelay > 0f)
		{
			_moveDelay -= dt;
			return;
		}
		_moveElapsed += dt;
		// A time of zero or less puts the camera at the target at once.
		float t = _moveTime > 0f ? Mathf.Clamp01(_moveElapsed / _moveTime) : 1f;
		transform.position = Vector3.Lerp(_moveFrom, _moveTo, Mathf.SmoothStep(0f, 1f, t));
		if (t >= 1f)
		{
			_moving = false;
		}
	}

	private Vector3 keepZ(Vector3 position)
	{
		position.z = transform.position.z;
		return position;
	}

	public void setFollow(Transform target, float smoothTime)
	{
		_moving = false;
		_velocity = Vector3.zero;
		_followTarget = target;
		_followSmoothTime = smoothTime;
	}

	public void stopFollow()
	{
		_followTarget = null;
	}

	public bool isFollowing()
	{
		return _followTarget != null;
	}

	/// <summary>
	/// immediate jumps there; otherwise the camera travels there over a short moment.
	/// </summary>
	public void moveCameraToPosition(Vector3 position, bool immediate)
	{
		_velocity = Vector3.zero;
		if (immediate)
		{
			_moving = false;
			transform.position = keepZ(position);
		}
		else
		{
			transitionMoveToPosIn(position, 0.3f, 0f);
		}
	}

	public void transitionMoveToPosIn(Vector3 position, float time, float delay)
	{
		_velocity = Vector3.zero;
		_moving = true;
		_moveFrom = transform.position;
		_moveTo = keepZ(position);
		_moveTime = time;
		_moveDelay = delay;
		_moveElapsed = 0f;
	}
}
