/*
 * Shows a single tap hint. After _delayStarFade the moving hand fades in, switches to the tapping
 * sprite for _timeTapping, switches back, and fades out after _timeTappingDelay. Each timed step
 * is registered with GlobalTimePlanner and its id replaces the previous one in _invokeId, so
 * finishAnimation cancels whichever step is pending. Every step returns early once _active is
 * false.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUIHandSpawnUnits : TutorialGUI
{

    public float _delayStarFade;
    public float _timeTapping;
    public float _timeTappingDelay;
    public float _delayRepetat;

    [Header("Hand Objects")]

    public Transform _handMoving;
    public Transform _handTapping;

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
        // Alpha is set to 0 first so the fade-in starts from fully transparent.
        c = new Color(1,1,1,0);
        _handMoving.GetComponent<SpriteRenderer>().color = c;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);

        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeIn(_animationDuration), _handMoving.GetComponent<SpriteRenderer>());
        // The tap begins once the fade finishes plus _timeTappingDelay; with 0.5 and 0.3 that is
        // 0.8 s after fadeIn starts.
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
        // The chain ends here, because fadeOut registers no further planner.
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), _timeTappingDelay, onComplete: delegate ()
            {
                fadeOut();
            }, _timeTappingDelay).id;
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
        // Returns early if already finished or disabled; otherwise it clears _active before
        // unregistering, so late callbacks are ignored.
        if (!_active || !this.enabled) return;
        _active = false;
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        GetComponent<TutorialGUIHand>().finishAnimation();
    }
}
