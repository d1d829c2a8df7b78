/*
 * A name-entry dialog that keeps the base show and hide. When it is destroyed during normal play,
 * it tells the GUI manager to recheck open popups and remove it from its element list. On reload
 * or quit it skips that step.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TutorialSetNameDialog : GUIDialog {

	public override void show(bool addToPopUpOpen = true)
	{
		base.show(addToPopUpOpen);
	}

	public override void hide()
	{
		base.hide();
	}

    protected override void OnDestroy()
    {
        // On exit
        if (GarnoVik.Loading.StartGameFlow.reLoading ||
            GameApplication.quitting)
        {
            return;
        }

        // If some pop up is open
        SingletonMono<GUIManager>.Instance.checkSomePopUpOpen(this);

        // Remove element from GUIElementsArray
        SingletonMono<GUIManager>.Instance.removeGUIElement(this);
    }
}
