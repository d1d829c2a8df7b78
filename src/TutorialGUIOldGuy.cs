/*
 * Slides a character image up 173 units from below while fading it in when shown, and slides it
 * back down while fading it out when hidden. init records the resting position that each show
 * returns to.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class TutorialGUIOldGuy : TutorialGUI
{

    public Vector3 _originalPos;

    public override void init()
    {
        // The resting position; startAnimation moves back here on every show.
        _originalPos = _transform.position;

        base.init();
    }

    public override bool show(bool show, float delay = 0, bool force = false)
    {
        if (show)
        {
            if (base.show(show, delay, force))
            {
                startAnimation();
                return true;
            }
        }
        else
        {
            // Hiding passes base.show a delay longer by _animationDuration, while the slide-out
            // starts at the original delay; for example, delay 1 with duration 0.3 starts the
            // slide at 1.0 and passes 1.3 to base.show.
            delay += _animationDuration;
            base.show(show, delay, force);
            if (!force)
            {
                _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                    AdminID.getNextValidID(), delay - _animationDuration, onComplete: delegate ()
                {
                    finishAnimation();
                }, delay - _animationDuration).id;
            }

            // Hiding reports true whatever base.show returns.
            return true;
        }
        return false;
    }

    public override void startAnimation()
    {
        _transform.position = _originalPos;
        // Starting 173 below and moving up by 173 lands exactly on _originalPos.
        _transform.position -= Vector3.up * 173;
        CCMoveBy moveTo = new CCMoveBy(_animationDuration, Vector3.up * 173);
        SingletonMono<CCActionManager>.Instance.AddAction(moveTo, _transform);
        CCFadeIn fadeIn = new CCFadeIn(_animationDuration);
        SingletonMono<CCActionManager>.Instance.AddAction(fadeIn, GetComponent<Image>());
    }

    public override void finishAnimation()
    {
        if (gameObject == null || !this.enabled) return;
        CCMoveBy moveOut = new CCMoveBy(_animationDuration, -Vector3.up * 173);
        SingletonMono<CCActionManager>.Instance.AddAction(moveOut, _transform);
        CCFadeOut fadeOut = new CCFadeOut(_animationDuration);
        SingletonMono<CCActionManager>.Instance.AddAction(fadeOut, GetComponent<Image>());
    }

    void OnDestroy()
    {
        Resources.UnloadAsset(GetComponent<Image>().sprite);
    }
}
