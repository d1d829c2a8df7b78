using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// The troops part of the end-of-battle dialog: how many of each unit and squad went into battle.
/// </summary>
public class EndDialogTroopLost : MonoBehaviour
{
	private TextMeshProUGUI _text;

	public void init()
	{
		_text = GetComponentInChildren<TextMeshProUGUI>(true);
	}

	public void updateData(BattleManager battleManager)
	{
		StringBuilder troops = new StringBuilder();
		foreach (AttackItem item in battleManager.getAttackItems().getItems())
		{
			TID type = item.getAttackItemTID();
			if ((type == TID.TID_ATTACK_ITEM_UNIT || type == TID.TID_ATTACK_ITEM_SQUAD) && item.getSpawnCount() > 0)
			{
				string name = type == TID.TID_ATTACK_ITEM_UNIT ? TextModel.findByNameAndReplaceLbs(UnitModel.getByTID(item.getTID(), item.getLevel()).getNameTID()) : item.getTID().ToString();
				troops.Append(name).Append(" x").Append(item.getSpawnCount()).Append('\n');
			}
		}
		_text.text = troops.ToString();
	}
}
