using UnityEngine;

/// <summary>
/// A unit's goal: activated once, then processed each frame until it completes or fails.
/// </summary>
public abstract class Goal
{
	public Unit owner;
	public GoalResults status;
	protected GoalType type;

	protected Goal(Unit owner, GoalType type)
	{
		this.owner = owner;
		this.type = type;
		status = GoalResults.inactive;
	}

	public GoalType getType()
	{
		return type;
	}

	public virtual void activate()
	{
		status = GoalResults.active;
	}

	public abstract GoalResults process();

	public virtual void terminate()
	{
	}

	public virtual bool handleMessage(Telegram msg)
	{
		return false;
	}

	public void activateIfInactive()
	{
		if (status == GoalResults.inactive)
		{
			activate();
		}
	}

	public bool isComplete()
	{
		return status == GoalResults.completed;
	}

	public bool hasFailed()
	{
		return status == GoalResults.failed;
	}

	public virtual void render()
	{
	}

	/// <summary>
	/// Writes the goal's name on screen at pos and moves pos a line down.
	/// </summary>
	public virtual void renderAtPos(ref Vector2 pos)
	{
		GUI.Label(new Rect(pos.x, Screen.height - pos.y, 300f, 20f), type + " (" + status + ")");
		pos.y -= 15f;
	}

	/// <summary>
	/// Pooled goals go back to their pool once terminated.
	/// </summary>
	public void free()
	{
		if (this is GoalAttackTarget)
			PoolSystem.GAttackTargetPool.free((GoalAttackTarget)this);
		else if (this is GoalMoveCloseToTarget)
			PoolSystem.GMoveCloseToTargetPool.free((GoalMoveCloseToTarget)this);
		else if (this is GoalWait)
			PoolSystem.GoalWaitPool.free((GoalWait)this);
		else if (this is GoalFollowPathCheckingToAttack)
			PoolSystem.GFPathCheckAttackPool.free((GoalFollowPathCheckingToAttack)this);
	}
}
