using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One action button of the selected-node menu; its type decides which menu handler it runs.
/// </summary>
public class GUIBigMapNodeButton : MonoBehaviour
{
	public PVEBigMapNodeSelectedGUI.TypeButton _typeButton;

	public PVEBigMapNodeSelectedGUI.TypeButton getTypeButton()
	{
		return _typeButton;
	}

	public void init()
	{
		PVEBigMapNodeSelectedGUI menu = GetComponentInParent<PVEBigMapNodeSelectedGUI>();
		GetComponent<Button>().onClick.AddListener(() => onClick(menu));
	}

	private void onClick(PVEBigMapNodeSelectedGUI menu)
	{
		switch (_typeButton)
		{
			case PVEBigMapNodeSelectedGUI.TypeButton.ATTACK: menu.attackHandler(); break;
			case PVEBigMapNodeSelectedGUI.TypeButton.SCOUT: menu.scoutHandler(); break;
			case PVEBigMapNodeSelectedGUI.TypeButton.HOME: menu.goHomeHandler(this); break;
			case PVEBigMapNodeSelectedGUI.TypeButton.SUPPORT: menu.supportHandler(); break;
			case PVEBigMapNodeSelectedGUI.TypeButton.QUEST_INFO: menu.questInfoHandler(); break;
			case PVEBigMapNodeSelectedGUI.TypeButton.MOVE_BASE: menu.moveBaseHandler(); break;
			case PVEBigMapNodeSelectedGUI.TypeButton.DONATE: menu.donateTroopHandler(); break;
		}
	}

	public void show(BigMapGraphNode node)
	{
		gameObject.SetActive(true);
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}
}
