/*
 * Shows a looping tap hint. After _delayStarFade the moving hand fades in, and after
 * _timeTappingDelay the hand alternates between tapping for _timeTapping and resting for
 * _delayRepetat. Each callback schedules the next step through GlobalTimePlanner and overwrites
 * _invokeId, so the id held refers to the next pending step. _active gates every step, and
 * finishAnimation clears it before the planner is unregistered.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUIHandSpell : TutorialGUI
{
    public float _delayStarFade;
    public float _timeTapping;
    public float _timeTappingDelay;
    public float _delayRepetat;

    [Header("Hand Objects")]

    public Transform _handMoving;
    public Transform _handTapping;

    /// <summary>
    /// Set by startAnimation and cleared by finishAnimation; callbacks exit while it is false.
    /// </summary>
    bool _active;

    public override void startAnimation()
    {
        _active = true;
        this.enabled = true;
        _handMoving.gameObject.SetActive(false);
        _handTapping.gameObject.SetActive(false);
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), _delayStarFade, onComplete: delegate ()
            {
               fadeIn();
            },_delayStarFade).id;
    }

    public void fadeIn()
    {
        if (!_active)
            return;
        Color c = _handMoving.GetComponent<SpriteRenderer>().color;
        // Forced to transparent white so the fade-in starts from alpha 0.
        c = new Color(1, 1, 1, 0);
        _handMoving.GetComponent<SpriteRenderer>().color = c;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);

        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeIn(_animationDuration), _handMoving.GetComponent<SpriteRenderer>());
        // With _animationDuration 0.4 and _timeTappingDelay 0.6, the first tap comes 1.0 s after
        // fadeIn.
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), _animationDuration + _timeTappingDelay, onComplete: delegate ()
            {
                tap();
            }, _animationDuration + _timeTappingDelay).id;
    }

    public void tap()
    {
        if (!_active)
            return;
        _handMoving.gameObject.SetActive(false);
        _handTapping.gameObject.SetActive(true);
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), _timeTapping, onComplete: delegate ()
            {
                unTap();
            }, _timeTapping).id;
    }

    public void unTap()
    {
        if (!_active)
            return;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);
        // Re-arms tap, so the cycle continues until finishAnimation stops it.
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), _delayRepetat, onComplete: delegate ()
            {
                tap();
            }, _delayRepetat).id;
    }

    public void fadeOut()
    {
        if (!_active)
            return;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);
        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeOut(_animationDuration), _handMoving.GetComponent<SpriteRenderer>());
    }

    public override void finishAnimation()
    {
        // Calling it twice or while disabled does nothing; otherwise the finish is passed to the
        // TutorialGUIHand component on this object.
        if (!_active || !this.enabled) return;
        _active = false;
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        GetComponent<TutorialGUIHand>().finishAnimation();
    }
}
