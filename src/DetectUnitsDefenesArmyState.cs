/// <summary>
/// A house of defending units looks for an enemy in its range and sends its squad after it.
/// </summary>
public class DetectUnitsDefenesArmyState : State
{
	private static readonly DetectUnitsDefenesArmyState instance = new DetectUnitsDefenesArmyState();
	public static DetectUnitsDefenesArmyState Instance { get { return instance; } }

	private DetectUnitsDefenesArmyState()
	{
	}

	public override void enter(BaseGameEntity entity)
	{
	}

	public override void execute(BaseGameEntity entity, float dt)
	{
		HouseBuilding house = (HouseBuilding)entity;
		house.detectUnits();
		house.targetUnits();
		TargetingSystem targSys = house.getTargetSys();
		if (targSys.isTargetPresent())
		{
			BattleMapGameEntity target = targSys.getTarget();
			// Cleared first: notifying may switch the house to inactive, and a later detection picks
			// the next enemy.
			targSys.clearTarget();
			house.notifyUnitsToAttackTarget(target);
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
