/*
 * Plays a looping "hold to train" hint. A hand fades in at an offset from the stored position,
 * shrinks while rotating and moving to a second offset, holds, then fades out, and a wave effect
 * and a pulsing text can go with it. startAnimation schedules repeatAnim after the whole sequence,
 * and repeatAnim calls startAnimation again. It also schedules startWave, which in turn schedules
 * finishWave. finishAnimation cancels both planner entries and the running actions, then
 * deactivates the object and the hand, which ends the loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialGUIHandScreenHoldBarbarianButton : TutorialGUI 
{
	private Vector3 _firstPos;

	public Vector3 _firstPosOffset;
	public Vector3 _initScale;
	public float _handOpacity;
	public float _fadeInTime;
	public float _fadeInTimeWait;
	public float _scaleDownTime;
	public float _scaleFinal;
	public float _rotateAngle;
	public Vector3 _lastPosOffset;
	public float _waitingHoldingTime;
	
	public float _waveTimeShowing = 2f;
	public float _waveTimeFadingOut = 0.5f;
	
	public float _fadeOutTime;
	
	public float _repeatTime;
	private float _totalTime;

	[Header("Hand Objects")]
	public Transform _hand;

	[Header("Wave Effect")]
	public Transform _wave;
	public Vector3 _wavePosition;

	[Header("Text")]
	public TMPro.TextMeshProUGUI _text;
	public Vector3 _textOffsetPos;
	public Color _textColor;
	public float _scaleTime = 0.2f;
	public float _scaleRate = 1.2f;

	private int _invokeWaveId;
	private bool _active;
	
	public override void startAnimation ()
	{
		gameObject.SetActive(true);
		_hand.gameObject.SetActive(true);
		_hand.localScale = _initScale;
		_hand.localRotation = Quaternion.identity;
		
		// Offsets are multiplied by the hand's world x scale, read after _initScale is applied.
		// With a scale of 0.5, an offset of (100, 40) puts the hand 50 right of and 20 above
		// _firstPos.
		float scale = _hand.lossyScale.x;
		Vector3 pos = new Vector3(_firstPos.x + _firstPosOffset.x * scale, _firstPos.y + _firstPosOffset.y * scale, 0);
		_hand.position = pos;
		_hand.GetComponent<Image>().color = new Color (1, 1, 1, 0);

		// Length of the main hand sequence. The repeat is scheduled at this time, so each cycle
		// starts as the previous one ends. The rotation and move are not added because they run
		// alongside scale1 and end within it.
		_totalTime = _fadeInTime + _fadeInTimeWait + _scaleDownTime + _waitingHoldingTime + _fadeOutTime;
		
		// Actions
		Cocos2D.CCFadeTo fadeIn = new Cocos2D.CCFadeTo (_fadeInTime, _handOpacity);
		Cocos2D.CCDelayTime delayFadeIn = new Cocos2D.CCDelayTime (_fadeInTimeWait);
		Cocos2D.CCScaleTo scale1 = new Cocos2D.CCScaleTo (_scaleDownTime, _scaleFinal);
		// The rotation and move wait out the fade-in and the pause, so they line up with scale1 in
		// the main sequence.
		Cocos2D.CCDelayTime delay1 = new Cocos2D.CCDelayTime (_fadeInTime + _fadeInTimeWait);
		Cocos2D.CCRotateBy rotateEffect = new Cocos2D.CCRotateBy (_scaleDownTime, _rotateAngle);
		// The end point is measured from this object's own transform position, not from _firstPos.
		pos = new Vector3(transform.position.x + _lastPosOffset.x * scale, transform.position.y + _lastPosOffset.y * scale, 0);
		Cocos2D.CCMoveTo moveTo = new Cocos2D.CCMoveTo (_scaleDownTime, pos);
		Cocos2D.CCDelayTime delayHolding = new Cocos2D.CCDelayTime (_waitingHoldingTime);
		Cocos2D.CCFadeTo fadeOut = new Cocos2D.CCFadeTo (_fadeOutTime, 0);
		
		/////// Animations
		// Left Hand Gettin smaller and showing
		Cocos2D.CCSequence sequence = new Cocos2D.CCSequence (new Cocos2D.CCFiniteTimeAction[] { fadeIn, delayFadeIn, 
			scale1, delayHolding, fadeOut });
		Cocos2D.CCActionManager.Instance.AddAction (sequence, _hand, false);
		
		// Left hand Rotation
		Cocos2D.CCSequence sequenceRotation = new Cocos2D.CCSequence (delay1, rotateEffect);
		Cocos2D.CCActionManager.Instance.AddAction (sequenceRotation, _hand, false);
		
		// Left hand moving
		Cocos2D.CCSequence sequenceMove = new Cocos2D.CCSequence (delay1, moveTo);
		Cocos2D.CCActionManager.Instance.AddAction (sequenceMove, _hand, false);
		
		// Repeat the animation
		_invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), _totalTime, 
			new InvokeTimeFinish (repeatAnim), 1).id;


		if (_wave != null) {
			var scaleRT = _wave.GetComponent<RectTransform> ();
			// Without a RectTransform, _wavePosition is an absolute world position. With one, it
			// is an offset from _firstPos scaled by the wave's world scale.
			if (scaleRT == null) {
				_wave.position = _wavePosition;
			} else {
				_wave.position = _firstPos + _wavePosition * scaleRT.lossyScale.x;
			}
			_wave.gameObject.SetActive (false);

			// The wave starts when the hand has finished shrinking, which is the moment the hold
			// begins.
			float timeWave = _fadeInTime + _fadeInTimeWait + _scaleDownTime;		
			_invokeWaveId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), 
																						timeWave, 
																						new InvokeTimeFinish (startWave), 
																						.5f).id;
		}

		if (_text != null) {
			// The text is set up only while it is inactive, so repeats through repeatAnim leave
			// its pulse and fade running instead of stacking new actions. finishAnimation
			// deactivates it, which lets the next start set it up again.
			if (!_text.gameObject.activeSelf) {
				_text.transform.localScale = new Vector3 (1, 1, 1);
				_text.gameObject.SetActive (true);
				_text.color = _textColor;
				// Alpha is zeroed so that the CCFadeIn below starts from invisible, in the colour
				// of _textColor.
				_text.color = new Color (_text.color.r, _text.color.g, _text.color.b, 0);
				Cocos2D.CCFiniteTimeAction scaleUp = new Cocos2D.CCScaleBy (_scaleTime, _scaleRate);
				Cocos2D.CCFiniteTimeAction scaleDown = new Cocos2D.CCScaleTo (_scaleTime, 1.0f);

				Cocos2D.CCSequence pulse = new Cocos2D.CCSequence (scaleUp, scaleDown);

				Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCRepeatForever (pulse), _text.transform, false);

				Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCFadeIn (_fadeInTime), _text, false);
				_text.text = TextModel.findByNameAndReplaceLbs (TID.TID_TUTORIAL_HOLD_TO_TRAIN);
				_text.transform.position = new Vector3 (_firstPos.x + _textOffsetPos.x * scale, _firstPos.y + _textOffsetPos.y * scale, 0);
			}
		}
	}

	public void startWave ()
	{
		_wave.gameObject.SetActive (true);
		
		SpriteRenderer light = _wave.GetComponent<SpriteRenderer> ();
		if (light != null) {
			light.color = new Color (1, 1, 1, 1);
		} else {
			Image light2 = _wave.GetComponent<Image> ();
			light2.color = new Color (1, 1, 1, 1);
		}

		// The fixed 2.5 equals the default show time plus the fade time (2 + 0.5). Changing those
		// two fields does not move this callback.
		_invokeWaveId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), 
																					2.5, 
																					new InvokeTimeFinish (finishWave), 
																					1).id;

		Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCSequence (new Cocos2D.CCDelayTime (_waveTimeShowing),
																			new Cocos2D.CCFadeTo (_waveTimeFadingOut, 0)),															
		                                            _wave, false);

		Animation waveAnimation = _wave.GetComponent<Animation> ();
		waveAnimation.Play ();
	}

	public void finishWave () {
		Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_wave);
		_wave.gameObject.SetActive (false);

		Animation waveAnimation = _wave.GetComponent<Animation> ();
		waveAnimation.Stop ();
	}

	public void repeatAnim ()
	{
		startAnimation ();
	}
	
	/// <summary>
	/// Cancelling both planner ids stops repeatAnim and whichever of startWave or finishWave is
	/// pending, so nothing restarts after the hint is stopped.
	/// </summary>
	public override void finishAnimation ()
	{
		if(_text != null){			
			_text.gameObject.SetActive (false);
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_text);
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_text.transform);
		}

		if (_wave != null) {
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_wave);
		}

		Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_hand);
		GlobalTimePlanner.Instance.unRegisterPlanner (_invokeId);
		GlobalTimePlanner.Instance.unRegisterPlanner (_invokeWaveId);
		gameObject.SetActive (false);
		_hand.gameObject.SetActive (false);

		base.finishAnimation();
	}

	public override void setPosition (Vector3 position)
	{
		// Stored before the base call. startAnimation reads it as the anchor for the hand's start,
		// the text and a wave that has a RectTransform.
		_firstPos = position;
		base.setPosition (position);
    }

	void OnDestroy ()
	{
		Resources.UnloadAsset (_hand.GetComponent<Image> ().sprite);
	}
}
