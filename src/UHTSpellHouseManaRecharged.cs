/*
 * Fires when UnitProductionManager reports production running for the spell house. The first
 * building of that type is cached on the first check, so one must exist on the BattleMap.
 */
using UnityEngine;

public class UHTSpellHouseManaRecharged : UserHelperTransition
{
    private Building _spellHouse;

    public UHTSpellHouseManaRecharged(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_spellHouse == null)
        {
            _spellHouse = SingletonMono<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];

        }

        return SingletonMono<UnitProductionManager>.Instance.isProductionOn(_spellHouse.getID());

    }
}
