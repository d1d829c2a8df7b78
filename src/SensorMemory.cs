using System.Collections.Generic;

/// <summary>
/// What an entity currently sees of the opposing team. Inactive memories see nothing.
/// </summary>
public abstract class SensorMemory
{
	protected BattleMapGameEntity owner;
	protected CombatRangeBehavior combatRange;
	protected List<BattleMapGameEntity> fieldOfView = new List<BattleMapGameEntity>();
	protected bool active = true;
	public bool allowUpdate;

	protected SensorMemory(BattleMapGameEntity owner, CombatRangeBehavior combatRange)
	{
		this.owner = owner;
		this.combatRange = combatRange;
	}

	public CombatRangeBehavior getCombatRangeBehavior()
	{
		return combatRange;
	}

	public virtual void setActive(bool active)
	{
		this.active = active;
		if (!active)
		{
			fieldOfView.Clear();
		}
	}

	public bool isActive()
	{
		return active;
	}

	public IList<BattleMapGameEntity> getFieldOfView()
	{
		return fieldOfView;
	}

	/// <summary>
	/// Whether the owner can hit the entity from where it stands now.
	/// </summary>
	public abstract bool isEntityAttacable(BattleMapGameEntity entity);

	public abstract void update();

	public virtual void finalize()
	{
		fieldOfView.Clear();
		allowUpdate = false;
	}
}
