/*
 * Timed sleep for one unit. Entering stores the unit's status, marks it asleep, clears its target,
 * makes it static and tints it half-transparent blue. Exiting puts back the stored status, lets
 * the unit move again and sets a white tint. Each sleep is its own instance, so the countdown and
 * stored status belong to that one unit.
 */
using GarnoVik;

public class UnitSleepState : UnitState
{
    private float seconds;
    private BattleMapGameEntity.Status prevState;
    private UnityEngine.Color color;

    public UnitSleepState(float seconds)
    {
        this.seconds = seconds;
    }

    // KERNEL
    public override void enter(Unit entity)
    {
        
        // Stored before setSleep runs, so exit can restore the status the unit had before
        // sleeping.
        this.prevState = entity.state;
        entity.setSleep();
        entity.getTargetSys().clearTarget();
        entity.becomeStatic(true);
        entity.getAnimSys().setColor(new UnityEngine.Color(0,0,1f,0.5f));
        // Exit applies this white tint, not whatever colour the unit had before the blue tint.
        color = UnityEngine.Color.white;

    }

    public override void execute(Unit entity, float dt)
    {
        // Counts down by the frame time; it reaches 0 or below after the given number of seconds.
        seconds -= dt;
        if(seconds <= 0)
        {
        }
    }

    public override void exit(Unit entity)
    {
        entity.state = this.prevState;
        entity.becomeStatic(false);
        entity.getAnimSys().setColor(color);
        
    }

    public void setNewPrevState(BattleMapGameEntity.Status state)
    {
        // Lets a caller change the status that exit will restore, for when the unit's proper
        // status changes while it sleeps.
        this.prevState = state;

    }

    //KERNEL
    public override bool onMessage(Unit agent, Telegram msg)
    {
        return false;
    }
}
