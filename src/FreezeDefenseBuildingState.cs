/// <summary>
/// A slept tower: no detection and no fire for the given seconds, then it detects again. One
/// instance per freeze.
/// </summary>
public class FreezeDefenseBuildingState : State
{
	private float seconds;

	public FreezeDefenseBuildingState(float seconds)
	{
		this.seconds = seconds;
	}

	public override void enter(BaseGameEntity entity)
	{
		((DefenseBuilding)entity).getTargetSys().clearTarget();
	}

	public override void execute(BaseGameEntity entity, float dt)
	{
		seconds -= dt;
		if (seconds <= 0f)
		{
			((DefenseBuilding)entity).FSM.changeState(DetectUnitsDefenseBuildingState.Instance);
		}
	}

	public override void exit(BaseGameEntity entity)
	{
	}

	public override bool onMessage(BaseGameEntity entity, Telegram msg)
	{
		return false;
	}
}
