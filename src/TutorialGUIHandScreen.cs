using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// THIS CLASS CONTAINS INHERITED COMPONENTS FROM TUTORIALGUI
/// </summary>
public class TutorialGUIHandScreen : TutorialGUI 
{
	/// <summary>
	/// Sibling component on the same object; init expects it to be there and starts it disabled.
	/// </summary>
	TutorialGUIHandScreenHoldBarbarianButton _barbarianButton;

	public override void init ()
	{
		base.init ();
		_barbarianButton = GetComponent<TutorialGUIHandScreenHoldBarbarianButton> ();
		_barbarianButton.enabled = false;
	}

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
		// The hold hand is anchored at the same point, since its _firstPos comes from setPosition.
		_barbarianButton.setPosition (position);
	}
	
	public override void startAnimation ()
	{
		// spawn units of barbarian
		if (SingletonMono<TutorialDirector>.Instance.isTutorialVillageTrainArmy ()) {

			gameObject.SetActive(true);
			_barbarianButton.enabled = true;
			_barbarianButton.startAnimation ();

		} else {
			_barbarianButton.enabled = false;
		}
	}
	
	/// <summary>
	/// Called after the delay becasue of finish
	/// </summary>
	public override void finishAnimation ()
	{
		if (!enabled) {
			return;
		}

		if (_transform != null) {
			Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget (_transform);
		}

		// We stop all the animations on the TutorialGUIs components if there are
		if (_barbarianButton != null) {
			_barbarianButton.enabled = false;
			_barbarianButton.finishAnimation ();
		}
	}

	void OnDestroy ()
	{
		Image[] images = GetComponents<Image> ();
		
		foreach (Image img in images) {
			// Sprites are unloaded on destroy so loaded hand textures do not stay in memory after
			// the overlay is gone.
			Resources.UnloadAsset (img.sprite);
		}
	}
}
