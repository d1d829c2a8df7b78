/*
 * Fades a TextMeshPro label in when it is shown, and when it is hidden slides it 173 units down
 * while fading it out. As in the other tutorial pieces, the base hide gets one extra animation
 * duration and finishAnimation is scheduled at the original delay, while a forced hide skips the
 * exit.
 */
using UnityEngine;

public class TutorialGUIFloatingText : TutorialGUI 
{
	public Vector3 _originalPos;

	public override void init ()
	{
		base.init ();
		// Captured once and read by every startAnimation, so later moves never change the anchor.
		_originalPos = _transform.position;
	}
	
	public override bool show (bool show, float delay = 0, bool force = false)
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
	
	public override void setText (string text)
	{
		GetComponent<TMPro.TextMeshProUGUI>().text = text;
	}

	public override void startAnimation ()
	{
		// Resetting to the position from init first keeps repeated shows from drifting. Each show
		// starts exactly 173 units below it, wherever an earlier exit move left the label.
		_transform.position = _originalPos;
		_transform.position -= Vector3.up*173;
		
		Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCFadeIn (_animationDuration), GetComponent<TMPro.TextMeshProUGUI>(), false);
	}
	
	public override void finishAnimation ()
	{
		if (gameObject == null || 
		    !enabled) {
			return;
		}

		Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCMoveBy (_animationDuration, -Vector3.up*173), _transform, false);
		Cocos2D.CCActionManager.Instance.AddAction (new Cocos2D.CCFadeOut (_animationDuration), GetComponent<TMPro.TextMeshProUGUI>(), false);
	}
}
