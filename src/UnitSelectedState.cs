/*
 * Singleton state that switches a unit's "selection" customization on when entered and off when
 * exited. It does nothing each update and handles no messages.
 */
using UnityEngine;

public class UnitSelectedState : State
{
    UnitSelectedState()
    {
    }
    private static UnitSelectedState instance = new UnitSelectedState();
    public static State Instance { get { return instance; } }

    //KERNEL
    public override void enter(BaseGameEntity entity)
    {
        // The entity must be a Unit or the cast throws.
        var unit = ((Unit)entity);
        unit.setCustomization("selection", true);
    }

    public override void execute(BaseGameEntity entity, float dt)
    {

    }

    public override void exit(BaseGameEntity entity)
    {
        var unit = ((Unit)entity);
        // Turns off what enter turned on, so selection shows only while this state is active.
        unit.setCustomization("selection", false);
    }

    public override bool onMessage(BaseGameEntity agent, Telegram msg)
    {
        return false;
    }
}
