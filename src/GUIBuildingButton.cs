using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One button of the selected building's button bar; pressing it goes to GUIManager with its type.
/// </summary>
public class GUIBuildingButton : MonoBehaviour
{
	public GUIBuildingButtonsManager.TYPE_BUTTON _type;

	private void Awake()
	{
		GetComponent<Button>().onClick.AddListener(clickInButton);
	}

	public void clickInButton()
	{
		SingletonMono<GUIManager>.Instance.clickInBuildingButton(this);
	}

	public GUIBuildingButtonsManager.TYPE_BUTTON getTypeButton()
	{
		return _type;
	}
}
