/*
 * Fires while the spell dialog is not visible. The dialog is looked up on the first check and then
 * cached, and UHSpellHouseTut adds this one instance to two states, so they share the cache.
 */
using UnityEngine;

public class UHTSpellHouseDialogClosed : UserHelperTransition
{
    private GUIElement _spellHouseDialog;

    public UHTSpellHouseDialogClosed(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        if (_spellHouseDialog == null)
        {
            _spellHouseDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.SpellDialog).getDialog();
        }
        return !_spellHouseDialog.isVisible();
    }
}
