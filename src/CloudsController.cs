/*
 * Animates two cloud halves apart or together over a fixed time and reports when the move ends.
 * openClouds or closeClouds sets the start and end local positions, marks the state as opening or
 * closing, and enables the component so Update runs. Update lerps both transforms by elapsed time
 * over _timeToRemove. At the end it disables itself, advances the state and raises
 * OnCloudsComplete, passing true only when the clouds ended open. A finished opening also
 * deactivates the whole object.
 */
using UnityEngine;

public class CloudsController : MonoBehaviour
{
	public enum State : byte {opened, opening, closing, closed}
	private State state = State.closed;

	public Transform _left;
	public Transform _right;
	public float _timeToRemove;
	public float _limitX;
	public float _delay;
	private bool openingForFirstTime;

	public delegate void CloudsComplete(bool open);
	public event CloudsComplete OnCloudsComplete;

	/// <summary>
	/// Set by openClouds and closeClouds so the first Update after a start resets elapsed time to
	/// zero instead of adding a frame.
	/// </summary>
	private bool _firstTick;

	/// <summary>
	/// While true, every Update jumps elapsed time to the full duration, so the move completes in a
	/// single frame.
	/// </summary>
	private bool _playInstantly;

	private float _elapsed;
	private Vector3 _startPosRight;
	private Vector3 _finalPosRight;
	private Vector3 _startPosLeft;
	private Vector3 _finalPosLeft;

	void Awake()
	{
		this.enabled = false;
		state = State.closed;
	}

	// Update is called once per frame
	void Update ()
	{
		if (_playInstantly)
		{
			_elapsed = _timeToRemove;
		}
		else if (_firstTick)
		{
			_elapsed = 0;
			_firstTick = false;
		}
		else
		{
			// Each frame adds at most 0.032 s. After a 0.5 s stall the clouds still advance only
			// 0.032 s instead of jumping.
			_elapsed += Mathf.Min(0.032f, Time.deltaTime); // Limit por si se pausa un solo frame mucho tiempo que no salte. 
		}

		// With _timeToRemove 0.5 and _elapsed 0.25, t is 0.5 and each half sits midway. Lerp
		// clamps t above 1 to the final position.
		float t = _elapsed / _timeToRemove;

		_left.localPosition = Vector3.Lerp(_startPosLeft, _finalPosLeft, t);
		_right.localPosition = Vector3.Lerp(_startPosRight, _finalPosRight, t);

		if (t >= 1)
		{
			this.enabled = false;

			if (state == State.opening)
			{
				state = State.opened;
				gameObject.SetActive(false);
			}
			else if (state == State.closing)
			{
				state = State.closed;
			}

			if (OnCloudsComplete != null)
			{
				OnCloudsComplete(state == State.opened);
			}
		}
	}

	public void openClouds()
	{
		_firstTick = true;

		this.enabled = true;	// activar el Update
		_right.localPosition = _left.localPosition = _startPosLeft = _startPosRight = Vector3.zero;
		_finalPosLeft = Vector3.left * _limitX;
		_finalPosRight = Vector3.right * _limitX;
		state = State.opening;
		gameObject.SetActive(true);
	}

	public void closeClouds()
	{
		_firstTick = true;

		this.enabled = true;   // activar el Update
		_finalPosLeft = _finalPosRight = Vector3.zero;
		_left.localPosition = _startPosLeft = Vector3.left * _limitX;
		_right.localPosition = _startPosRight = Vector3.right * _limitX;
		state = State.closing;
		gameObject.SetActive(true);
	}

	//Tiempo que tarda en mover totalmente las nubes
	public float getTravelTime()
	{
		// Adds one 60 Hz frame, so 0.5 becomes 0.516. The first Update after a start only resets
		// elapsed time and does not move the clouds forward.
		return _timeToRemove + 0.016f;   // for a 60Hz screen update
	}

	public void setPlayInstantly(bool playInstantly)
	{
		_playInstantly = playInstantly;
		SwapVisibilityHelper.setVisibleRecursive(transform, !playInstantly);
	}

	public bool areOpen()
	{
		return state == State.opened;
	}

	public bool areOpening()
	{
		return state == State.opening;
	}

	public bool areClosed()
	{
		return state == State.closed;
	}

	public bool areClosing()
	{
		return state == State.closing;
	}

	private void OnDestroy()
	{
		OnCloudsComplete = null;
	}

	public State getCloudsState()
	{
		return state;
	}
}
