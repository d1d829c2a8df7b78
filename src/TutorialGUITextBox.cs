/*
 * Animates a tutorial text box in and out with Cocos2D actions. When shown, it turns its z
 * rotation from minus _rotationAngle.z back to zero, fades its Image in and grows its scale from
 * zero to one over _animationDuration. A timed callback then sets the scale to exactly one. When
 * hidden without force, the base hide gets a delay one animation longer, so the fade and shrink
 * can play before it. _animated records whether the show animation has run, and startAnimation
 * uses it to play the out-animation first and retry itself.
 */
using Cocos2D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialGUITextBox : TutorialGUI
{
	#region VARS

	[Header("Vars")]
	public Vector3		_originalPos;
	public Vector3		_rotationAngle;

	public bool _animated;

	#endregion
	#region GRAL METHODS
	public override void init () 
	{
        // Stores the starting position so that each show can put the box back at the same spot.
        _originalPos = _transform.position;
		base.init ();
	}

	#endregion
	#region SHOW/HIDE

	public override bool show(bool show, float delay = 0.0f, bool force = false)
	{
		if(show)
		{
			if(base.show (show, delay, force))
			{
				startAnimation ();
				return true;
			}
		}
		else
		{
			// Example with delay 0 and a duration of 0.3: the base hide gets 0.3, and
			// finishAnimation is scheduled for 0.0, so the box shrinks and fades during those 0.3
			// seconds.
			delay += _animationDuration;
			base.show (show, delay, force);

			if(!force)
			{
				_animated = false;
                // Subtracting the duration restores the caller's delay, so the out-animation
                // starts at the requested time.
                _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay - _animationDuration, new InvokeTimeFinish(finishAnimation), delay - _animationDuration).id;
            }
			else
			{
                // A forced hide stops the running rotate and scale actions on the transform
                // instead of playing an out-animation.
                SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget (_transform);
				_animated = false;
			}
			
			return true;
		}
		return false;
	}

    #endregion
    #region ANIMATIONS
    public override void startAnimation()
	{
		// If the box is already shown, it first plays the out-animation and then calls itself
		// again one duration later, when _animated has been cleared.
		if(_animated)
		{
			finishAnimation ();
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration, new InvokeTimeFinish(startAnimation), _animationDuration).id;
            return;
		}

		_animated = true;

		
		// The z rotation starts at minus the angle, and the CCRotateBy of +z below brings it back
		// to zero.
		_transform.localEulerAngles = -_rotationAngle;
		SingletonMono<CCActionManager>.Instance.AddAction (new CCRotateBy (_animationDuration, _rotationAngle.z), _transform);
		_transform.position = _originalPos;
		SingletonMono<CCActionManager>.Instance.AddAction (new CCFadeIn(_animationDuration), GetComponent<Image>());
		_transform.localScale = Vector3.zero;
		SingletonMono<CCActionManager>.Instance.AddAction (new CCScaleTo(_animationDuration,1), _transform);

		// The extra 0.01 s lets the scale action finish before the scale is set to exactly one.
		_invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animationDuration + 0.01f, new InvokeTimeFinish(setOriginalScale), _animationDuration + 0.01f).id;
	}

	public override void finishAnimation()
	{
		// A disabled component skips the out-animation and leaves _animated unchanged.
		if(gameObject == null || !enabled)
		{
			return;
		}

		_animated = false;
        
		SingletonMono<CCActionManager>.Instance.AddAction (new CCFadeOut(_animationDuration), GetComponent<Image>());
		SingletonMono<CCActionManager>.Instance.AddAction (new CCScaleTo(_animationDuration,0), _transform);
		SingletonMono<CCActionManager>.Instance.AddAction (new CCScaleTo(_animationDuration,0), _transform);
	}

	public void setOriginalScale()
	{
		_transform.localScale = Vector3.one;
	}

    void OnDestroy()
    {
        if (SingletonMono<CCActionManager>.Instance != null)
        {
            SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_transform);
            SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_transform.GetComponent<Image>());
        }

        // The sprite asset is unloaded along with the box, after its pending actions are removed.
        Resources.UnloadAsset(GetComponent<Image>().sprite);
    }
    #endregion
}
