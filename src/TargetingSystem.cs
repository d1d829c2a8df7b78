/// <summary>
/// The entity an owner is after. A forced target (a wall in the way, a spell's building) is kept by
/// update until it is cleared or dies.
/// </summary>
public abstract class TargetingSystem
{
	public delegate void TargetChanged(BattleMapGameEntity target, bool isBuilding);

	public event TargetChanged OnTargetChanged;

	public bool allowUpdate;
	protected BattleMapGameEntity owner;
	protected BattleMapGameEntity target;
	protected bool targetingABuilding;
	protected bool forcedTarget;
	protected bool active = true;

	protected TargetingSystem(BattleMapGameEntity owner)
	{
		this.owner = owner;
	}

	public BattleMapGameEntity getTarget()
	{
		return target;
	}

	public bool isTargetPresent()
	{
		return target != null;
	}

	public bool isTargetingABuilding()
	{
		return targetingABuilding;
	}

	public virtual void setTarget(BattleMapGameEntity newTarget, bool forceSetAsTarget = false)
	{
		bool changed = newTarget != target;
		target = newTarget;
		targetingABuilding = newTarget != null && TIDExtensions.isBuilding(newTarget.getCommonModel().getTID());
		forcedTarget = newTarget != null && forceSetAsTarget;
		if (changed && OnTargetChanged != null)
		{
			OnTargetChanged(target, targetingABuilding);
		}
	}

	public void clearTarget()
	{
		setTarget(null);
	}

	/// <summary>
	/// An inactive system keeps the target it was given and picks none by itself.
	/// </summary>
	public void setActive(bool active)
	{
		this.active = active;
	}

	public bool isActive()
	{
		return active;
	}

	/// <summary>
	/// Whether the current target is of the kind the owner deals extra damage to; percentage is then
	/// the damage multiplier.
	/// </summary>
	public virtual bool isPreferedTarget(ref int percentage)
	{
		return false;
	}

	protected bool isValid(BattleMapGameEntity entity)
	{
		return entity != null && !entity.isDead() && !entity.isDisabled();
	}

	public abstract void update();

	public virtual void finalize()
	{
		target = null;
		targetingABuilding = false;
		forcedTarget = false;
		allowUpdate = false;
	}
}
