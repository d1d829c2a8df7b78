/*
 * Inverse of UHTSpellHouseSelected: fires while the cached first spell-house building is not
 * selected.
 */
using UnityEngine;

public class UHTSpellHouseUnSelected : UserHelperTransition
{
    private Building _building;

    public UHTSpellHouseUnSelected(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_building == null)
        {
            _building = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }

        return !_building.getController().isSelected();
    }
}
