/// <summary>
/// The tower fires at its target until the target dies, leaves its range or stops being targetable;
/// then it looks for another one.
/// </summary>
public class AttackUnitDefenseBuildingState : State
{
	private static readonly AttackUnitDefenseBuildingState instance = new AttackUnitDefenseBuildingState();
	public static AttackUnitDefenseBuildingState Instance { get { return instance; } }

	private AttackUnitDefenseBuildingState()
	{
	}

	public override void enter(BaseGameEntity entity)
	{
	}

	public override void execute(BaseGameEntity entity, float dt)
	{
		DefenseBuilding building = (DefenseBuilding)entity;
		TargetingSystem targSys = building.getTargetSys();
		BattleMapGameEntity target = targSys.getTarget();
		if (target == null || !target.isTargetable(false) || !building.getSensorMem().isEntityAttacable(target))
		{
			targSys.clearTarget();
			building.FSM.changeState(DetectUnitsDefenseBuildingState.Instance);
			return;
		}
		building.attackUnit();
	}

	public override void exit(BaseGameEntity entity)
	{
	}

	public override bool onMessage(BaseGameEntity entity, Telegram msg)
	{
		return false;
	}
}
