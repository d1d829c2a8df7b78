using UnityEngine;

/// <summary>
/// A receiver of touches from the TouchController. Each handler returns true to claim the touch, so
/// the delegates after it and the camera do not get it. Delegates take part while they are enabled.
/// </summary>
public abstract class TouchDelegate : MonoBehaviour
{
	public virtual void init()
	{
	}

	public abstract bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches);

	public abstract bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches);

	public abstract bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches);

	protected virtual void OnEnable()
	{
		// A delegate woken before the controller exists is picked up by the controller's Awake.
		if (SingletonMono<TouchController>.Instance != null)
		{
			SingletonMono<TouchController>.Instance.addDelegate(this);
		}
	}

	protected virtual void OnDisable()
	{
		if (SingletonMono<TouchController>.Instance != null)
		{
			SingletonMono<TouchController>.Instance.removeDelegate(this);
		}
	}
}
