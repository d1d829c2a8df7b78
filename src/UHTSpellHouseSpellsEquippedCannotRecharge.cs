/*
 * Uses the same save-entry gate and equipped check as UHTSpellHouseSpellsEquipped, but fires when
 * the player's MANA resource is full. In UHSpellHouseTut it has no next state, so it ends the
 * tutorial.
 */
using System.Collections.Generic;

public class UHTSpellHouseSpellsEquippedCannotRecharge : UserHelperTransition
{
    private bool _alreadySetFirstTime;
    public List<TID> _spells;

    public UHTSpellHouseSpellsEquippedCannotRecharge(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
        _alreadySetFirstTime = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
    }

    public override bool checkChangeState()
    {
        if (!_alreadySetFirstTime)
        {
            // Finding the entry returns false for this call; the spell checks start on the next
            // call.
            _alreadySetFirstTime = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
            return false;
        }

        bool isSpellsEquipped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().haveSpellsEquipped();

        if (isSpellsEquipped)
        {
            return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.MANA);
        }

        return false;
    }
}
