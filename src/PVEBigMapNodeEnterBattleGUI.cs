using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The enter-battle button shown where a march waits at its target node.
/// </summary>
public class PVEBigMapNodeEnterBattleGUI : MonoBehaviour
{
	public Button _enterButton;

	private PVEBigMapNodeEnterBattle enterBattle;

	void Awake()
	{
		_enterButton.onClick.AddListener(enter);
	}

	public void showInfo(PVEBigMapNodeEnterBattle enterBattle, Vector2 pos)
	{
		this.enterBattle = enterBattle;
		transform.setPosition(pos);
	}

	private void enter()
	{
		hide();
		enterBattle.onEnterBattleHandler();
	}

	public void hide()
	{
		transform.setPosition(new Vector2(-10f, -10f));
	}
}
