using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The send-troops panel over a node chosen for an attack; its button sends the army.
/// </summary>
public class PVEBigMapNodeAttackGUI : MonoBehaviour
{
	public Button _sendButton;

	private PVEBigMapNodeAttack nodeAttack;

	void Awake()
	{
		_sendButton.onClick.AddListener(sendUnits);
	}

	public void showInfo(PVEBigMapNodeAttack nodeAttack)
	{
		this.nodeAttack = nodeAttack;
		transform.setPosition(nodeAttack.getNnode().getPos());
	}

	private void sendUnits()
	{
		nodeAttack.sendUnitsHandler();
	}

	public void hide()
	{
		transform.setPosition(new Vector2(-10f, -10f));
	}
}
