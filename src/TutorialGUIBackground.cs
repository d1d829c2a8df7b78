/*
 * Fades an Image overlay in to half opacity when shown and back out to zero when hidden. On a
 * non-forced hide, the base hide gets the original delay plus one animation duration, and
 * finishAnimation is scheduled on the global time planner at the original delay, which leaves one
 * duration for the fade-out. A forced hide schedules no fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialGUIBackground : TutorialGUI 
{	
	private Vector3 _originalPosition;
	
	public override bool show (bool show, float delay, bool force = false)
	{
		if (show) {
			
			if (base.show(show, delay, force)) {
				
				startAnimation();
				return true;
			
			}
		} else {
			
			delay += _animationDuration;
			base.show(show, delay, force);
			
			if (!force) {
				// Register a delay for finishing the animation
				_invokeId = GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID(), 
				                                                                       delay - _animationDuration, 
				                                                                       new InvokeTimeFinish (finishAnimation), 
				                                                                       delay - _animationDuration).id;
			}
			
			return true;
		}
		
		return false;
	}
	
	public override void startAnimation ()
	{
		Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCActionFadeInImage (_animationDuration, 0, 0.5f),
		                                            GetComponent<Image> (), false);
	}
	
	public override void finishAnimation ()
	{
		// Skips the fade-out while this component is disabled.
		if (!enabled) {
			return;
		}

		Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCActionFadeOutImage (_animationDuration, 0.5f, 0),
		                                            GetComponent<Image> (), false);
	}
}
