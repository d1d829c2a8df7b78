/*
 * Builds the spell-house tutorial graph in the constructor. UHSpellHouseArrowOnBuilding goes to
 * UHSpellHouseArrowOnButton when the spell house is selected, and comes back when it is
 * unselected. An open spell dialog leads on to UHSpellHouseDragHand. From there a closed dialog
 * returns to the button state, equipped spells with full mana end the machine, and other equipped
 * cases go to UHSpellHouseRechargeMana, which returns on close or ends once production starts.
 */
using UnityEngine;
using Cocos2D;

public class UHSpellHouseTut : UserHelperStateMachine
{
    public UHSpellHouseTut() : base()
    {
        UserHelperState state1 = new UHSpellHouseArrowOnBuilding(this);
        UserHelperState update = state1;
        UserHelperState state = state1;
        UserHelperState buttonState;
        UserHelperTransition dialogClosed;
        // The first state is set here but not initialised, so init must be called before the first
        // update.
        _currentState = update;

        UserHelperTransition trans1 = new UHTSpellHouseSelected(this);

        update.addTransition(trans1);

        if (true)
        {
            UserHelperState state2 = new UHSpellHouseArrowOnButton(this);
            update = state2;
            buttonState = state2;

            trans1.setNextState(update);
        }

        UserHelperTransition trans2 = new UHTSpellHouseUnSelected(this);

        trans2.setNextState(state);
        update.addTransition(trans2);


        UserHelperTransition trans3 = new UHTSpellHouseDialogOpen(this);
        update.addTransition(trans3);

        if (true)
        {
            UserHelperState state2 = new UHSpellHouseDragHand(this);
            update = state2;
            trans3.setNextState(update);

            if (true)
            {
                // This same transition object is also added to UHSpellHouseRechargeMana below, so
                // both states return to the button state when the dialog closes.
                UserHelperTransition trans4 = new UHTSpellHouseDialogClosed(this);
                dialogClosed = trans4;

                update.addTransition(trans4);
                trans4.setNextState(buttonState);
            }
            if (true)
            {
                // Has no next state, so firing it finishes the machine. It is checked before
                // UHTSpellHouseSpellsEquipped, so full mana takes precedence.
                UserHelperTransition trans4 = new UHTSpellHouseSpellsEquippedCannotRecharge(this);
                update.addTransition(trans4);
            }

            if (true)
            {
                UserHelperTransition trans4 = new UHTSpellHouseSpellsEquipped(this);
                update.addTransition(trans4);

                if (true)
                {
                    state2 = new UHSpellHouseRechargeMana(this);
                    update = state2;
                    trans4.setNextState(update);

                    if (true)
                    {
                        update.addTransition(dialogClosed);
                    }


                    if (true)
                    {
                        UserHelperTransition trans5 = new UHTSpellHouseManaRecharged(this);
                        update.addTransition(trans5);
                    }
                }
            }
        }
    }
}
