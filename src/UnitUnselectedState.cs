/*
 * Singleton state whose enter, execute and exit do nothing and whose onMessage reports every
 * message as not handled. Unlike the selected state, it never casts the entity to Unit.
 */
using UnityEngine;

public class UnitUnselectedState : State
{
    UnitUnselectedState()
    {
    }
    private static UnitUnselectedState instance = new UnitUnselectedState();
    public static State Instance { get { return instance; } }

    public override void enter(BaseGameEntity entity)
    {
    }

    public override void execute(BaseGameEntity entity, float dt)
    {

    }

    public override void exit(BaseGameEntity entity)
    {
    }

    public override bool onMessage(BaseGameEntity agent, Telegram msg)
    {
        return false;
    }
}
