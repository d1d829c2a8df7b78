/*
 * Movement state of UHEXPGain. On each entry it recomputes the target point and starts a Bezier
 * move of the image toward it, and on its first entry it also starts a fade on the SpriteRenderer.
 * On exit it removes all actions on both. UHTEXPGainMoveCamera loops back into this state, so a
 * camera move restarts the curve from the current position using the time left.
 */
using Cocos2D;
using UnityEngine;

public class UHSEXPGainSetMovement : UserHelperState
{
    private Vector3 _expWorldPos;

    private Transform _graphicTransform;

    private bool _fadeOutSetted;

    /// <summary>
    /// Remaining flight time in seconds; update subtracts elapsed time, so a restarted curve uses
    /// only what is left.
    /// </summary>
    private float _time = 1f;

    private CCFiniteTimeAction _curveAction;

    public UHSEXPGainSetMovement(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void init()
    {
        if (_graphicTransform == null)
        {
            _graphicTransform = (_stateMachine as UHEXPGain).getImage();
        }

        _expWorldPos = (_stateMachine as UHEXPGain).calculateFinalPoint();

        if (!_fadeOutSetted)
        {
            SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeOut(_time), _graphicTransform.GetComponent<SpriteRenderer>());
            _fadeOutSetted = true;
        }

        createCurve();

    }

    public override void update(float time)
    {
        _time -= time;
        base.update(time);
    }

    public override void finish()
    {
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_graphicTransform.GetComponent<SpriteRenderer>());
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_graphicTransform);
    }

    private void createCurve()
    {
        // Clamped to at least 0.1 s, so a late restart still gets a short curve instead of a zero
        // or negative duration.
        _time = Mathf.Max(0.1f, _time);
        SingletonMono<CCActionManager>.Instance.RemoveAction(_curveAction);
        CCBezierConfig curveConfig;

        curveConfig = new CCBezierConfig();
        curveConfig.EndPosition = _expWorldPos;

        Vector2 dirEnd = _expWorldPos - _graphicTransform.position;

        Vector2 midPointForCurve = (_expWorldPos + _graphicTransform.position) * 0.5f;

        // Rotating (1, 1, 1) by 180 degrees about y gives (-1, 1, -1). Scaled by a fifth of the
        // distance and subtracted, this shifts the midpoint by (+d, -d), so at a distance of 10
        // the control point sits 2 right of and 2 below the midpoint.
        dirEnd = Quaternion.Euler(0, 180, 0) * (Vector3.one * dirEnd.magnitude * 0.2f);

        midPointForCurve -= dirEnd;

        curveConfig.ControlPoint1 = midPointForCurve;

        curveConfig.ControlPoint2 = _expWorldPos;

        // curveFinish hides the image after 80% of the flight time.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),
            _time * 0.8f, new InvokeTimeFinish(curveFinish), _time * 0.8f);

        _curveAction = new CCBezierTo(_time, curveConfig);

        SingletonMono<CCActionManager>.Instance.AddAction(_curveAction, _graphicTransform);
    }

    private void curveFinish()
    {
        if (_graphicTransform != null)
        {
            _graphicTransform.gameObject.SetActive(false);
        }
    }
}
