/// <summary>
/// The tower looks for an enemy in range and starts attacking as soon as it has a target.
/// </summary>
public class DetectUnitsDefenseBuildingState : State
{
	private static readonly DetectUnitsDefenseBuildingState instance = new DetectUnitsDefenseBuildingState();
	public static DetectUnitsDefenseBuildingState Instance { get { return instance; } }

	private DetectUnitsDefenseBuildingState()
	{
	}

	public override void enter(BaseGameEntity entity)
	{
	}

	public override void execute(BaseGameEntity entity, float dt)
	{
		DefenseBuilding building = (DefenseBuilding)entity;
		building.detectUnits();
		building.targetUnits();
		if (building.getTargetSys().isTargetPresent())
		{
			building.FSM.changeState(AttackUnitDefenseBuildingState.Instance);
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
