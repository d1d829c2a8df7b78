using UnityEngine;

/// <summary>
/// The shared arrows drawn around the building being moved; they bind to the selected entity and
/// free themselves when it is deselected.
/// </summary>
public class MoveArrowParent : MonoBehaviour
{
	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		BHUDMoveArrow[] arrows = GetComponentsInChildren<BHUDMoveArrow>(true);
		for (int i = 0; i < arrows.Length; i++)
		{
			if (selected)
			{
				arrows[i].setBuildingAndRegisterListeners(battleMapEntity);
			}
			else
			{
				arrows[i].hide();
				arrows[i].unRegisterAllListeners();
			}
		}
	}
}
