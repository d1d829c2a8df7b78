/// <summary>
/// A state of a finite state machine; the machine passes its owner to every call.
/// </summary>
public abstract class State
{
	public abstract void enter(BaseGameEntity entity);

	public abstract void execute(BaseGameEntity entity, float dt);

	public abstract void exit(BaseGameEntity entity);

	public abstract bool onMessage(BaseGameEntity entity, Telegram msg);
}
