/*
 * Singleton unit state that does nothing: enter, execute and exit have empty bodies, and onMessage
 * reports every message as not handled.
 */
using UnityEngine;
using Cocos2D;

public class UnitNormalState : UnitState
{


    UnitNormalState()
    {
    }
    /// <summary>
    /// Built eagerly; the private constructor makes this the only instance.
    /// </summary>
    private static UnitNormalState instance = new UnitNormalState();
    public static UnitState Instance { get { return instance; } }

    //KERNEL
    public override void enter(Unit entity)
    {
    }

    /// MockUp
    public override void execute(Unit entity, float dt)
    {

    }

    public override void exit(Unit entity)
    {
    }

    public override bool onMessage(Unit agent, Telegram msg)
    {
         // false means the message is not handled by this state.
         return false;
    }
}
