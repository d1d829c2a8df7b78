/*
 * Animates a UI hand image that fades in at _firstPos, glides in small timed steps to _lastPos
 * plus a scaled offset, fades out, and starts again after _delayRepetat. The movement comes from
 * chained GlobalTimePlanner callbacks: each moving call advances the glide by _steps seconds and
 * schedules itself again. The id of the pending step is kept in _invokeId, which finishAnimation
 * unregisters to stop the loop.
 */
using UnityEngine;
using Cocos2D;
using UnityEngine.UI;

public class TutorialGUIHandSpellDialog : TutorialGUI
{
    public float _delayStarFade;
    public float _timeFadding;
    public float _timeMoving;
    public float _delayRepetat;

    public Image _hand;

    public Vector3 _firstPos;
    public Vector3 _lastPos;
    public Vector3 _offsetLastPos;

    public float _steps;

    private Vector3 _aux;
    private float _timeAux;
    private float _timeMovement;

    public override void init()
    {        
        base.init();
        // Multiplies the end offset by the object's world x scale, so the offset follows that
        // scale.
        _offsetLastPos *= transform.lossyScale.x;
    }

    public override void startAnimation()
    {
        transform.position = _firstPos;
        Color c = _hand.color;
        c = new Color(1, 1, 1, 0);
        _hand.color = c;
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
           AdminID.getNextValidID(), _delayStarFade, onComplete: delegate ()
           {
               fadeIn();
           }, _delayStarFade).id;
    }

    public void fadeIn()
    {
        transform.position = _firstPos;
        Color c = _hand.color;
        c = new Color(1, 1, 1, 0);
        _hand.color = c;
        _hand.gameObject.SetActive(true);
        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeIn(_timeFadding), _hand);
        _aux = _firstPos;
        _timeAux = 0f;
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), _timeFadding, onComplete: delegate ()
            {
                moving();
            }, _timeFadding).id;
    }

    public void moving()
    {
        // _timeAux counts elapsed glide time, and dividing by _timeMoving gives a fraction; for
        // example, _steps 0.05 with _timeMoving 1 gives 0.05, 0.10 and so on, with fadeOut on the
        // 20th call.
        _timeAux += _steps;
        _timeMovement = _timeAux / _timeMoving;
        _aux = Vector3.Lerp(_firstPos, _lastPos + _offsetLastPos, _timeMovement);
        transform.position = _aux;
        // A threshold below 1 lets an accumulated float sum that lands just under 1 still end the
        // glide; Lerp clamps anything above 1.
        if (_timeMovement >= 0.98f)
        {
            fadeOut();
        }
        else
        {
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), _steps, onComplete: delegate ()
            {
                moving();
            }, _steps).id;
        }
    }

    public void fadeOut()
    {
        // Snaps to the exact end point in case the last step stopped short of it.
        transform.position = _lastPos + _offsetLastPos;
        CancelInvoke("moving");
        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeOut(_timeFadding), _hand);
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), _timeFadding + _delayRepetat, onComplete: delegate ()
            {
                fadeIn();
            }, _timeFadding + _delayRepetat).id;
    }

    public override void finishAnimation()
    {
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
    }

    /// <summary>
    /// Both endpoints are read again at each fadeIn and moving step, so a change applies from the
    /// next step.
    /// </summary>
    public void setFirstPos(Vector3 pos)
    {
        _firstPos = pos;
    }

    public void setLastPos(Vector3 pos)
    {
        _lastPos = pos;
    }
}
