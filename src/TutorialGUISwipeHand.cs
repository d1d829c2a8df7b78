/*
 * Loops a swipe gesture. The hand is placed half a movement before its stored position, fades in
 * briefly, moves by _movement, fades out near the end, and starts again after _delay. show records
 * the position at show time, and a forced hide unregisters the pending planner.
 */
using UnityEngine;
using Cocos2D;

public class TutorialGUISwipeHand : TutorialGUI
{

    public float _delay;

    public Vector3 _orientation;
    public Vector3 _movement;
    public Vector3 _originalPosition;

    public override bool show(bool show, float delay, bool force = false)
    {
        if (show)
        {
            if (base.show(show, delay, force))
            {
                // The current position becomes the centre of the swipe for every later cycle.
                _originalPosition = _transform.position;
                startAnimation();
                return true;
            }
        }
        else
        {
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
            else
            {
                SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
            }

            return true;
        }
        return false;
    }

    public override void startAnimation()
    {
        if (gameObject == null) return;
        transform.localEulerAngles = _orientation;
        // With _movement (200,0,0), the hand runs from x−100 to x+100 around _originalPosition.
        transform.position = _originalPosition - _movement * 0.5f;
        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeIn(_animationDuration*.1f), GetComponent<SpriteRenderer>());
        SingletonMono<CCActionManager>.Instance.AddAction(new CCMoveBy(_animationDuration, _movement), transform);
        // The fade-out starts at 90% of the move, so its 10% duration ends together with the move.
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                AdminID.getNextValidID(), _animationDuration * 0.9f, onComplete: delegate ()
                {
                    fadeOut();
                }, _animationDuration * 0.9f).id;
        // This registration replaces _invokeId, so the id held is the one for the finishAnimation
        // step.
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                AdminID.getNextValidID(), _animationDuration, onComplete: delegate ()
                {
                    finishAnimation();
                }, _animationDuration).id;
    }

    private void fadeOut()
    {
        if (gameObject == null) return;
        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeOut(_animationDuration*.1f), GetComponent<SpriteRenderer>());
    }

    public override void finishAnimation()
    {
        if (gameObject == null || !this.enabled) return;
        // Schedules the next cycle after _delay instead of stopping, which makes finishAnimation
        // the pause between swipes.
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                AdminID.getNextValidID(), _delay, onComplete: delegate ()
                {
                    startAnimation();
                }, _delay).id;
    }
}
