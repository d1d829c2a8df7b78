/*
 * Fires while the spell dialog content's GameObject is itself active; activeSelf ignores inactive
 * parents. The dialog is looked up again on every check.
 */
using UnityEngine;

public class UHTSpellHouseDialogOpen : UserHelperTransition
{
    public UHTSpellHouseDialogOpen(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        GUIDialogContent  spellDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.SpellDialog);
        return spellDialog.gameObject.activeSelf;
    }
}
