/*
 * Fires once the local save holds a non-empty EQUIP_SPELL_FIRST_TIME entry, the main player has
 * spells equipped, and Requirements.haveEnoughEmptyResource returns true for MANA and 1.
 */
using System.Collections.Generic;

public class UHTSpellHouseSpellsEquipped : UserHelperTransition
{
    private bool _alreadySetFirstTime;
    public List<TID> _spells;

    public UHTSpellHouseSpellsEquipped(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
        _alreadySetFirstTime = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
    }

    public override bool checkChangeState()
    {
        // The save entry is read again on each check until it is found. The check that first finds
        // it still returns false, so firing waits one more call.
        if (!_alreadySetFirstTime)
        {
            _alreadySetFirstTime = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
            return false;
        }

        bool isSpellsEquipped = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().haveSpellsEquipped();

        if (isSpellsEquipped)
        {
            return Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.MANA, 1);
        }

        return false;
    }
}
