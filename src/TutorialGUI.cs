using UnityEngine;

/// <summary>
/// Base of the tutorial's pointers, texts and pictures. show(true) makes the object active, after a
/// delay if one is given; show(false) deactivates it after the delay, which subclasses stretch so
/// their hide animation can play first. A disabled component refuses both.
/// </summary>
public class TutorialGUI : MonoBehaviour
{
	public float _animationDuration = 0.3f;

	protected int _invokeId;
	protected Transform _transform;

	private int _visibilityInvokeId;
	private bool _visible;

	protected virtual void Awake()
	{
		_transform = transform;
	}

	public virtual void init()
	{
		_transform = transform;
	}

	public virtual bool show(bool show, float delay = 0f, bool force = false)
	{
		if (!enabled)
		{
			return false;
		}
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_visibilityInvokeId);
		_visible = show;
		if (delay > 0f && !force)
		{
			_visibilityInvokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, new InvokeTimeFinish(applyVisibility), delay).id;
		}
		else
		{
			applyVisibility();
		}
		return true;
	}

	private void applyVisibility()
	{
		if (gameObject.activeSelf != _visible)
		{
			gameObject.SetActive(_visible);
		}
	}

	public bool isVisible()
	{
		return _visible && gameObject.activeSelf;
	}

	public virtual void setText(string text)
	{
	}

	public virtual void setPosition(Vector3 position)
	{
		_transform.position = position;
	}

	public virtual void startAnimation()
	{
	}

	public virtual void finishAnimation()
	{
	}

	/// <summary>
	/// Mirrors the picture horizontally; original puts it back the way it was made.
	/// </summary>
	public void flip(bool original)
	{
		Vector3 scale = _transform.localScale;
		scale.x = original ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
		_transform.localScale = scale;
	}

	public float getAnimationTime()
	{
		return _animationDuration;
	}

	public void setAnimationTime(float time)
	{
		_animationDuration = time;
	}
}
