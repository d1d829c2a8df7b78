using UnityEngine;

// THIS CLASS CONTAINS INHERITED COMPONENTS FROM TUTORIALGUI
public class TutorialGUIHand : TutorialGUI 
{
	/// <summary>
	/// Hides stop both child hand animations at once instead of waiting for a delay.
	/// </summary>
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

	public override void setPosition (Vector3 position)
	{
		base.setPosition (position);
	}

	/// <summary>
	/// Only battle tutorials use this hand: EVENT3 switches to the spell hand and EVENT5 back to
	/// the spawn hand; any other event leaves both as they are.
	/// </summary>
	public override void startAnimation ()
	{
		// We adjust the hand to the specific tutorial

		// BATTLES
		if (SingletonMono<TutorialDirector>.Instance.tutorialIsBattle ()) {
			TutorialBattle.Events currentEvent = SingletonMono<TutorialDirector>.Instance.getTutorialBattle ().getCurrentEvent ();
			
			// Hand changes depending on the tutorial event
			if (currentEvent == TutorialBattle.Events.EVENT3) {
				// We disable the spawn units hand
				GetComponent<TutorialGUIHandSpawnUnitsNew> ().enabled = false;

				// We enable the spell hand
				GetComponent<TutorialGUIHandSpell> ().startAnimation ();
			} else if (currentEvent == TutorialBattle.Events.EVENT5) {
				// We disable the spell hand
				GetComponent<TutorialGUIHandSpell> ().enabled = false;

				// We enable the spawn units hand
				GetComponent<TutorialGUIHandSpawnUnitsNew> ().startAnimation ();
			}

		}

	}

	/// <summary>
	/// Called after the delay becasue of finish
	/// </summary>
	public override void finishAnimation ()
	{
		// When disabled, the child hands are left untouched as well.
		if (!enabled) {
			return;
		}

		if (_transform != null) {
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_transform);
		}

		GetComponent<TutorialGUIHandSpawnUnitsNew> ().finishAnimation();
		GetComponent<TutorialGUIHandSpell> ().finishAnimation();
	}

	void OnDestroy ()
	{
		if (Cocos2D.CCActionManager.Instance != null) {
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_transform);
		}
	}
}
