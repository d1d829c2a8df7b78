/*
 * Runs a looping tap hint with two hand sprites. After an initial delay the moving hand fades in,
 * then the hand switches between its tapping and moving sprites on timed planners until
 * finishAnimation. Each step registers the next step with GlobalTimePlanner and stores its id in
 * the shared _invokeId, so only the latest pending step is held for cancelling. startAnimation
 * sets _active and finishAnimation clears it, and every step checks it first, so a callback that
 * fires after finishing does nothing.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUIHandSpawnHold : TutorialGUI
{

    public float _delayStarFade;
    public float _timeTapping;
    public float _timeTappingDelay;
    public float _delayRepetat;

    [Header("Hand Objects")]

    public Transform _handMoving;
    public Transform _handTapping;

    /// <summary>
    /// True from startAnimation until finishAnimation, and gates every timed step.
    /// </summary>
    bool _active;

    public override void startAnimation()
    {
        _active = true;
        this.enabled = true;
        _handMoving.gameObject.SetActive(false);
        _handTapping.gameObject.SetActive(false);
        // Both hands start hidden, and fadeIn runs when the _delayStarFade planner completes.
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
        // The hand is forced to fully transparent white so CCFadeIn starts from alpha 0.
        c = new Color(1,1,1,0);
        _handMoving.GetComponent<SpriteRenderer>().color = c;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);

        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeIn(_animationDuration), _handMoving.GetComponent<SpriteRenderer>());
        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeIn(_animationDuration), _handMoving.GetComponent<SpriteRenderer>());
        // The first tap waits for the fade plus _timeTappingDelay; for example, 0.5 + 0.3 gives a
        // tap 0.8 s after fadeIn.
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
        if (gameObject == null || !_active)
            return;
        _handMoving.gameObject.SetActive(true);
        _handTapping.gameObject.SetActive(false);
        // Schedules tap again after _delayRepetat, which closes the tap/unTap cycle that repeats
        // until _active is cleared.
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
        // A second call does nothing; otherwise the finish is passed to the TutorialGUIHand
        // component on the same object.
        if (gameObject == null || !_active || !this.enabled) return;
        _active = false;
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        GetComponent<TutorialGUIHand>().finishAnimation();
    }
}
