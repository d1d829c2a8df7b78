/*
 * Fires while the first spell-house building on the BattleMap is selected through its controller.
 * The building is found once and cached.
 */
using UnityEngine;

public class UHTSpellHouseSelected : UserHelperTransition
{
    private Building _building;

    public UHTSpellHouseSelected(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_building == null)
        {
            _building = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }

        return _building.getController().isSelected();
    }
}
