/*
 * Dialog registered with GUIManager; accept opens the shop on the "Treasure" page and closes it,
 * and being disabled also hides the dialog.
 */
using UnityEngine;

public class GUIGemsDialog : GUIElement
{
	public override void init()
	{
		base.init();
		SingletonMono<GUIManager>.Instance.addGUIElement(this);
	}
	
	public override void hide()
	{
		base.hide();
	}
	
	void OnDisable()
	{
		SingletonMono<GUIManager>.Instance.hideDialog();
	}

	public void clickInAccept()
	{
		SingletonMono<GUIManager>.Instance.showShop("Treasure");
		hide();
	}
}
