using GarnoVik.Ai.TPS;

/// <summary>
/// The owner attacks its target from where it stands, holding the tactical spot it stands on, until
/// the target is gone, changes or gets out of reach.
/// </summary>
public class GoalAttackTarget : Goal
{
	private BattleMapGameEntity target;

	public GoalAttackTarget() : base(null, GoalType.goal_attack_target)
	{
	}

	public void init(Unit owner)
	{
		this.owner = owner;
		target = null;
		status = GoalResults.inactive;
	}

	private UnitTargetingSystem targSys()
	{
		return (UnitTargetingSystem)owner.getTargetSys();
	}

	public override void activate()
	{
		target = targSys().getTarget();
		if (!targSys().isTargetAttackable())
		{
			status = GoalResults.failed;
			return;
		}
		status = GoalResults.active;
		if (!owner.isAttacking())
		{
			// Units are told who hits them, so they can fight back.
			owner.attack(!targSys().isTargetingABuilding());
		}
		if (SingletonMono<SceneManager>.Instance.isAttackOrReplay())
		{
			owner.battleMap.getTPS().setPointStateOfTarget(owner, target, (byte)TPointState.POINT_STATE_LOCK);
		}
	}

	public override GoalResults process()
	{
		activateIfInactive();
		if (status == GoalResults.active && (targSys().getTarget() != target || !targSys().isTargetAttackable()))
		{
			status = GoalResults.completed;
		}
		return status;
	}

	public override void terminate()
	{
		if (owner.isAttacking())
		{
			owner.stopAttack();
		}
		if (target != null && SingletonMono<SceneManager>.Instance.isAttackOrReplay())
		{
			owner.battleMap.getTPS().setPointStateOfTarget(owner, target, (byte)TPointState.POINT_STATE_UNLOCK);
		}
		target = null;
	}
}
