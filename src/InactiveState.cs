/// <summary>
/// The defense does nothing: outside battle, before a charge, or once the battle ended.
/// </summary>
public class InactiveState : State
{
	private static readonly InactiveState instance = new InactiveState();
	public static InactiveState Instance { get { return instance; } }

	private InactiveState()
	{
	}

	public override void enter(BaseGameEntity entity)
	{
	}

	public override void execute(BaseGameEntity entity, float dt)
	{
	}

	public override void exit(BaseGameEntity entity)
	{
	}

	public override bool onMessage(BaseGameEntity entity, Telegram msg)
	{
		return false;
	}
}
