/// <summary>
/// setCurrentState only swaps the state (for set-up); changeState also runs exit and enter.
/// </summary>
public class DefenseBuildingStateMachine
{
	private DefenseBuilding owner;
	private State currentState;

	public DefenseBuildingStateMachine(DefenseBuilding owner)
	{
		this.owner = owner;
	}

	public void setCurrentState(State state)
	{
		currentState = state;
	}

	public State getCurrentState()
	{
		return currentState;
	}

	public void update(float dt)
	{
		if (currentState != null)
		{
			currentState.execute(owner, dt);
		}
	}

	public void changeState(State newState)
	{
		if (currentState != null)
		{
			currentState.exit(owner);
		}
		currentState = newState;
		currentState.enter(owner);
	}

	/// <summary>
	/// Compares the kind of state, so any freeze state matches any other.
	/// </summary>
	public bool isInState(State state)
	{
		return currentState != null && currentState.GetType() == state.GetType();
	}

	public bool handleMessage(Telegram msg)
	{
		return currentState != null && currentState.onMessage(owner, msg);
	}
}
