/// <summary>
/// A state of a unit's own state machine.
/// </summary>
public abstract class UnitState
{
	public abstract void enter(Unit entity);

	public abstract void execute(Unit entity, float dt);

	public abstract void exit(Unit entity);

	public abstract bool onMessage(Unit entity, Telegram msg);
}
