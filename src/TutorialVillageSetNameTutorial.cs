using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial stage after the tower: the old guy talks, then the set-name dialog opens. Its accept
/// button calls clickInAcceptName, and a valid name ends the stage.
/// </summary>
public class TutorialVillageSetNameTutorial : MonoBehaviour
{
	private TutorialDirector _tutDir;
	private List<GameObject> _objectsToEnable;
	private bool _dialogOpen;

	public void init()
	{
		_tutDir = GetComponent<TutorialDirector>();
	}

	public void startSetName()
	{
		enabled = true;
		_dialogOpen = false;
		_tutDir.showOldGuyRightImage(true);
		_tutDir.showTextBoxRight(true);
		_tutDir.showTextRight(true);
		nextText();
	}

	/// <summary>
	/// Each tap shows the next line; after the last one the name dialog opens.
	/// </summary>
	public void nextText()
	{
		if (_dialogOpen)
		{
			return;
		}
		if (!_tutDir.setText(TutorialEventModel.VILLAGE_OLD_GUY_5_CHOSE_A_NAME, 0.15f, true))
		{
			_dialogOpen = true;
			_tutDir.showOldGuyRightImage(false);
			_tutDir.showTextBoxRight(false);
			_tutDir.getTutorialSetNameDialog().show();
		}
	}

	public void clickInAcceptName()
	{
		TutorialSetNameDialog dialog = _tutDir.getTutorialSetNameDialog();
		string name = dialog.transform.Find("Dialog/Content/InputField/Text").GetComponent<Text>().text;
		if (_tutDir.checkCorrectNameAndContinue(name, new TextFilter()))
		{
			dialog.hide();
			_tutDir.onFinishSetName();
		}
	}

	public void setGUIObjects(List<GameObject> guiObjects)
	{
		_objectsToEnable = guiObjects;
	}

	public List<GameObject> getGUIObjects()
	{
		return _objectsToEnable;
	}
}
