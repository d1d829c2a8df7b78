using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A goal made of subgoals worked front to back. subGoal is built on the first addSubgoal, so
/// setting it to null empties the goal.
/// </summary>
public abstract class GoalComposite : Goal
{
	protected List<Goal> subGoal;

	protected GoalComposite(Unit owner, GoalType type) : base(owner, type)
	{
	}

	/// <summary>
	/// The new subgoal goes to the front.
	/// </summary>
	public void addSubgoal(Goal goal)
	{
		if (subGoal == null)
		{
			subGoal = new List<Goal>(2);
		}
		subGoal.Insert(0, goal);
	}

	public Goal getFrontSubgoal()
	{
		return subGoal != null && subGoal.Count > 0 ? subGoal[0] : null;
	}

	/// <summary>
	/// Drops the finished subgoals at the front, then processes the next one. Completed while more
	/// are waiting counts as active.
	/// </summary>
	public GoalResults processSubgoals()
	{
		while (subGoal != null && subGoal.Count > 0 && (subGoal[0].isComplete() || subGoal[0].hasFailed()))
		{
			Goal done = subGoal[0];
			subGoal.RemoveAt(0);
			done.terminate();
			done.free();
		}
		if (subGoal == null || subGoal.Count == 0)
		{
			return GoalResults.completed;
		}
		GoalResults result = subGoal[0].process();
		if (result == GoalResults.completed && subGoal.Count > 1)
		{
			return GoalResults.active;
		}
		return result;
	}

	public void removeAllSubgoals()
	{
		if (subGoal == null)
		{
			return;
		}
		List<Goal> goals = subGoal;
		subGoal = null;
		for (int i = 0; i < goals.Count; i++)
		{
			goals[i].terminate();
			goals[i].free();
		}
	}

	public override bool handleMessage(Telegram msg)
	{
		Goal front = getFrontSubgoal();
		return front != null && front.handleMessage(msg);
	}

	public override void render()
	{
		if (subGoal != null)
		{
			for (int i = 0; i < subGoal.Count; i++)
			{
				subGoal[i].render();
			}
		}
	}

	public override void renderAtPos(ref Vector2 pos)
	{
		base.renderAtPos(ref pos);
		if (subGoal != null)
		{
			pos.x += 10f;
			for (int i = 0; i < subGoal.Count; i++)
			{
				subGoal[i].renderAtPos(ref pos);
			}
			pos.x -= 10f;
		}
	}
}
