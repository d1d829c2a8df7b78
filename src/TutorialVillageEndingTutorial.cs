using UnityEngine;

/// <summary>
/// Closing words of the village tutorial: each tap shows the next line, and after the last one the
/// whole tutorial ends.
/// </summary>
public class TutorialVillageEndingTutorial : MonoBehaviour
{
	private const string ENDING_TEXT = "Finish tutorial 1";

	private TutorialDirector _tutDir;

	public void init()
	{
		_tutDir = GetComponent<TutorialDirector>();
	}

	public void nextText()
	{
		if (!_tutDir.setText(ENDING_TEXT, 0.15f, true))
		{
			enabled = false;
			_tutDir.finishAllTutorial();
		}
	}
}
