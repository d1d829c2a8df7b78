/*
 * Runs a looping tap hint with two hand images through a chain of planner callbacks. After
 * _delayStarFade the canvas group fades in showing the moving hand. The tapping hand then replaces
 * it for _timeTapping, the moving hand returns, and the group fades out. After _delayRepetat,
 * fadeIn runs again. Each step schedules the next one and stores the pending id in _invokeId,
 * which finishAnimation cancels to stop the chain. Hiding through show calls finishAnimation.
 */
using UnityEngine;

public class TutorialGUIHandScreenSpawnUnits : TutorialGUI 
{
	public float _delayStarFade;
	public float _timeTapping;
	public float _timeTappingDelay;
	public float _delayRepetat;

	[Header("Hand Objects")]
	public Transform _handMoving;
	public Transform _handTapping;

	public override bool show (bool show, float delay, bool force = false)
	{
		if (base.show (show, delay, force)) {
			
			if (!show) {
				finishAnimation ();
			}
			
			return true;
		}
		
		return false;
	}

	public override void startAnimation ()
	{
		// Both hands stay hidden during the first _delayStarFade wait.
		_handMoving.gameObject.SetActive (false);
		_handTapping.gameObject.SetActive (false);

		_invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), 
		                                                                       _delayStarFade, 
		                                                                       new InvokeTimeFinish (fadeIn), 
		                                                                       _delayStarFade).id;
	}

	public void fadeIn ()
	{
		GetComponent<CanvasGroup> ().alpha = 1;
		// Both hands' visibility is reset here because fadeIn is also re-entered from fadeOut on
		// every loop.
		_handMoving.gameObject.SetActive (true);
		_handTapping.gameObject.SetActive (false);

		Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCActionFadeInCanvasGroup (_animationDuration, 0, 1),
		                                            GetComponent<CanvasGroup> (), false);

		// The tap begins _timeTappingDelay after the fade-in ends. With a duration of 0.3 and a
		// delay of 0.5, tap fires 0.8 after fadeIn.
		_invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), 
		                                                                       _animationDuration + _timeTappingDelay, 
		                                                                       new InvokeTimeFinish (tap), 
		                                                                       _animationDuration + _timeTappingDelay).id;
	}

	public void tap () {
		_handMoving.gameObject.SetActive (false);
		_handTapping.gameObject.SetActive (true);

		_invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), 
		                                                                       _timeTapping, 
		                                                                       new InvokeTimeFinish (unTap), 
		                                                                       _timeTapping).id;
	}

	public void unTap () {
		_handMoving.gameObject.SetActive (true);
		_handTapping.gameObject.SetActive (false);

		// The same _timeTappingDelay separates the release from the fade-out, matching the pause
		// before the tap.
		_invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), 
		                                                                       _timeTappingDelay, 
		                                                                       new InvokeTimeFinish (fadeOut), 
		                                                                       _timeTappingDelay).id;

	}

	public void fadeOut () {
		_handMoving.gameObject.SetActive (true);
		_handTapping.gameObject.SetActive (false);

		Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCActionFadeOutCanvasGroup (_animationDuration, 1, 0),
		                                            GetComponent<CanvasGroup> (), false);

		// The wait is counted from the start of the fade-out, so the fade-out itself uses up part
		// of _delayRepetat.
		_invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), 
		                                                                       _delayRepetat, 
		                                                                       new InvokeTimeFinish (fadeIn), 
		                                                                       _delayRepetat).id;
	}

	public override void finishAnimation ()
	{
		// Only the pending step is cancelled. Hand visibility, the canvas alpha and any running
		// fade action are left as they are.
		GlobalTimePlanner.Instance.unRegisterPlanner (_invokeId);
	}
}
