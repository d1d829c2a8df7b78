using TMPro;
using UnityEngine;

/// <summary>
/// The labels of a march on the world map: owner name, time left, the selection ring (green for
/// the player's own marches) and the ready-to-send button while a march waits to start.
/// </summary>
public class MovableItemGUI : MonoBehaviour
{
	public SpriteRenderer ringSR;
	public GameObject readyBtn;
	public TextMeshPro readyBtnText;
	public TextMeshPro nameText;
	public TextMeshPro timeText;

	public void init(bool isMainPlayer)
	{
		MovableItem item = GetComponent<MovableItem>();
		nameText.text = item.getMoveInfo().name;
		ringSR.color = isMainPlayer ? Color.green : Color.red;
		ringSR.enabled = false;
		readyBtn.SetActive(isMainPlayer && item.getMoveInfo().moveState == BigMapMoveInfo.MoveState.NotStarted);
		item.OnTimeChanged += onTimeChanged;
		item.OnMovableItemSelectedChanged += onSelectedChanged;
		item.OnBigMapMoveStarted += onMoveStarted;
	}

	private void onTimeChanged(string time)
	{
		timeText.text = time;
	}

	private void onSelectedChanged(bool selected)
	{
		ringSR.enabled = selected;
	}

	private void onMoveStarted(MovableItem item)
	{
		readyBtn.SetActive(false);
	}
}
