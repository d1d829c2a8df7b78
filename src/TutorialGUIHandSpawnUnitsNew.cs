/*
 * Plays a repeating hold hint. A hand fades in, moves to a point, shrinks while rotating and
 * sliding to _lastPos, holds, fades out, and then the whole cycle restarts. The hand runs three CC
 * action sequences in parallel, and the rotate and slide are delayed to line up with the shrink.
 * Two GlobalTimePlanner entries drive the rest: one calls startAnimation again after _totalTime,
 * and one starts the wave effect as the shrink ends. A pulsing text label that fades in is set up
 * once and kept across repeats. finishAnimation removes all actions and both planners.
 */
using UnityEngine;
using Cocos2D;
using TMPro;

public class TutorialGUIHandSpawnUnitsNew : TutorialGUI
{

    public Vector3 _initPos;
    public Vector3 _initScale;

    public float _handOpacity;

    public float _fadeInTime;
    public float _fadeInTimeWait;

    public float _timeMove;
    public Vector3 _posToScale;

    public float _timeMoveWait;
    public float _scaleDownTime;
    public float _scaleFinal;

    public float _rotateAngle;
    public Vector3 _lastPos;

    public float _waitingHoldingTime;
    public float _fadeOutTime;
    public float _repeatTime;
    /// <summary>
    /// Recomputed in each startAnimation as the sum of all the hand's phase durations.
    /// </summary>
    public float _totalTime;

    [Header("Hand Objects")]
    public Transform _hand;

    [Header("Wave Effect")]
    public Transform _wave;
    public Vector3 _wavePosition;

    [Header("Text")]
    public TextMeshProUGUI _text;
    public float _scaleTime = 0.2f;
    public float _scaleRate = 1.2f;

    /// <summary>
    /// Planner id for the wave start; startWave later replaces it with the wave's finish planner.
    /// </summary>
    private int _invokeWaveId;

    private bool _active;

    public override void startAnimation()
    {
        gameObject.SetActive(true);
        _hand.gameObject.SetActive(true);
        // Position, scale, rotation and alpha are reset on every cycle, because repeatAnim calls
        // back into startAnimation.
        _hand.transform.position = _initPos;
        _hand.transform.localScale = _initScale;
        _hand.transform.localRotation = Quaternion.identity;
        _hand.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

        // The restart planner below uses this sum, so a new cycle starts as the fade-out ends,
        // after all three hand sequences have finished.
        _totalTime = _fadeInTime + _fadeInTimeWait + _timeMove + _timeMoveWait + _scaleDownTime + _waitingHoldingTime + _fadeOutTime;
        CCFadeTo fadeIn = new CCFadeTo(_fadeInTime, _handOpacity);
        CCDelayTime fadeInWait = new CCDelayTime(_fadeInTimeWait);
        CCMoveTo moveTo = new CCMoveTo(_timeMove, _posToScale);
        CCDelayTime moveToWait = new CCDelayTime(_timeMoveWait);
        CCScaleTo scaleDown = new CCScaleTo(_scaleDownTime, _scaleFinal);
        // This delay equals the time before the shrink starts, so the rotate and slide below begin
        // with scaleDown and, since they last _scaleDownTime, end with it.
        CCDelayTime scaleDownWait = new CCDelayTime(_fadeInTime + _fadeInTimeWait + _timeMove + _timeMoveWait);
        CCRotateBy rotate = new CCRotateBy(_scaleDownTime, _rotateAngle);
        CCMoveTo moveBack = new CCMoveTo(_scaleDownTime, _lastPos);
        CCDelayTime waitingHolding = new CCDelayTime(_waitingHoldingTime);
        CCFadeTo fadeOut = new CCFadeTo(_fadeOutTime, 0);
        CCSequence sequence = new CCSequence(new CCFiniteTimeAction[]{ fadeIn, fadeInWait, moveTo, moveToWait, scaleDown, waitingHolding, fadeOut});

        SingletonMono<CCActionManager>.Instance.AddAction(sequence, _hand);
        CCSequence sequence2 = new CCSequence(scaleDownWait, rotate);
        SingletonMono<CCActionManager>.Instance.AddAction(sequence2, _hand);
        CCSequence sequence3 = new CCSequence(scaleDownWait, moveBack);
        SingletonMono<CCActionManager>.Instance.AddAction(sequence3, _hand);
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                AdminID.getNextValidID(), _totalTime, delegate ()
                {
                    repeatAnim();
                }, 1f).id;

        _wave.position = _wavePosition;
        _wave.gameObject.SetActive(false);
        // The wave fires when the shrink ends; for example, 0.3 + 0.2 + 0.5 + 0.1 + 0.2 = 1.3 s
        // after the start.
        float waveWait = _fadeInTime + _fadeInTimeWait + _timeMove + _timeMoveWait + _scaleDownTime;
        _invokeWaveId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
        AdminID.getNextValidID(), waveWait, delegate ()
        {
            startWave();
        }, 0.5f).id;


        // The text is set up only while it is inactive, so repeated cycles do not stack more
        // forever-pulse actions on it.
        if (!_text.gameObject.activeSelf)
        {
            _text.gameObject.SetActive(true);
            _text.color = new Color(1, 1, 1, 0);
            CCScaleBy sBy = new CCScaleBy(_scaleTime, _scaleRate);
            CCScaleTo sTo = new CCScaleTo(_scaleTime, 1);
            CCSequence sequenceScale = new CCSequence(sBy, sTo);
            CCRepeatForever pulseForever = new CCRepeatForever(sequenceScale);
            SingletonMono<CCActionManager>.Instance.AddAction(pulseForever, _text.transform);
            CCFadeIn fadeInText = new CCFadeIn(_fadeInTime);
            SingletonMono<CCActionManager>.Instance.AddAction(fadeInText, _text);
            _text.text = TextModel.findByNameAndReplaceLbs(TID.TID_TUTORIAL_HOLD_TO_SPAWN);
        }      
    }

    public void startWave()
    {
        _wave.gameObject.SetActive(true);
        _wave.GetComponent<Animation>().Play();
        _wave.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        // The 2.5 s planner matches the 2 s delay plus the 0.5 s fade below, so finishWave hides
        // the wave just as it reaches alpha 0.
        _invokeWaveId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
        AdminID.getNextValidID(), 2.5, delegate ()
        {
            finishWave();
        }, 1f).id;

        CCDelayTime delay = new CCDelayTime(2.0f);
        CCFadeTo waveFade = new CCFadeTo(0.5f, 0);
        CCSequence sequence = new CCSequence(delay, waveFade);
        SingletonMono<CCActionManager>.Instance.AddAction(sequence, _wave);
    }

    public void finishWave()
    {
        // Clears any remaining wave actions before hiding, so the next startWave begins from a
        // fresh state.
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_wave);
        _wave.gameObject.SetActive(false);
        _wave.GetComponent<Animation>().Stop();
    }

    public void repeatAnim()
    {
        startAnimation();
    }

    public override void finishAnimation()
    {
        _text.gameObject.SetActive(false);
        // The fade was added on the text and the pulse on its transform, so both targets need
        // clearing.
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_text);
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_text.transform);
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_wave);
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_hand);
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeWaveId);
        gameObject.SetActive(false);
        _hand.gameObject.SetActive(false);
        base.finishAnimation();
    }

    void OnDestroy()
    {
        Resources.UnloadAsset(_hand.GetComponent<SpriteRenderer>().sprite);
        Resources.UnloadAsset(_wave.GetComponent<SpriteRenderer>().sprite);
    }
}
