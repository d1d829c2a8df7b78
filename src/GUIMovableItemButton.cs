/*
 * Routes a click on this button to the handler of the enclosing PVEMovableItemSelectedGUI that
 * matches the button's set type, passing the button itself along. init must run before clicks do
 * anything, because it looks up the menu and registers the listener. show and hide only toggle the
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One action button of the selected-march menu; its type decides which menu handler it runs.
/// </summary>
public class GUIMovableItemButton : MonoBehaviour
{
	public PVEMovableItemSelectedGUI.TypeButton _typeButton;

	public PVEMovableItemSelectedGUI.TypeButton getTypeButton()
	{
		return _typeButton;
	}

	public void init()
	{
		// The menu is looked up once here and captured by the listener.
		PVEMovableItemSelectedGUI menu = GetComponentInParent<PVEMovableItemSelectedGUI>();
		GetComponent<Button>().onClick.AddListener(() => onClick(menu));
	}

	private void onClick(PVEMovableItemSelectedGUI menu)
	{
		// A type with no case here does nothing on click.
		switch (_typeButton)
		{
			case PVEMovableItemSelectedGUI.TypeButton.INFO: menu.onInfoHandler(this); break;
			case PVEMovableItemSelectedGUI.TypeButton.RECALL: menu.onCallBackHandler(this); break;
			case PVEMovableItemSelectedGUI.TypeButton.BOOST: menu.onBoostHandler(this); break;
			case PVEMovableItemSelectedGUI.TypeButton.FINISH_NOW: menu.onFinishNowHandler(this); break;
			case PVEMovableItemSelectedGUI.TypeButton.BATTLE: menu.onAttackHandler(this); break;
			case PVEMovableItemSelectedGUI.TypeButton.SCOUT: menu.onScoutHandler(this); break;
			case PVEMovableItemSelectedGUI.TypeButton.CANCEL: menu.onCancelHandler(this); break;
		}
	}

	public void show(MovableItem item)
	{
		gameObject.SetActive(true);
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}
}
