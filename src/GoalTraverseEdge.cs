using UnityEngine;

/// <summary>
/// Walks the owner along one path edge. Fails when the walk takes more than twice the time the edge
/// needs at the owner's speed plus a second, as when the owner is held back.
/// </summary>
public class GoalTraverseEdge : Goal
{
	private PathEdge edge;
	private bool lastEdge;
	private double timeLimit;

	public GoalTraverseEdge(Unit owner) : base(owner, GoalType.goal_traverse_edge)
	{
	}

	public void init(Unit owner, PathEdge edge, bool lastEdge)
	{
		this.owner = owner;
		this.edge = edge;
		this.lastEdge = lastEdge;
		status = GoalResults.inactive;
	}

	private static double now()
	{
		return SingletonMono<GlobalTimePlanner>.Instance.battleNowSec();
	}

	public override void activate()
	{
		status = GoalResults.active;
		Vector2 pos = owner.getPos();
		float expected = owner.speed > 0f ? (edge.destination - pos).magnitude / owner.speed : 0f;
		timeLimit = now() + expected * 2f + 1f;
		Utils.Orientation or = Unit.getOrientation(pos, edge.destination);
		if (or != owner.orientation || owner.getAnimSys().animName != "walk")
		{
			owner.setAnimAndOr("walk", or);
		}
		owner.getSteering().moveTo(edge.destination);
	}

	public override GoalResults process()
	{
		activateIfInactive();
		if (owner.isAtPosition(edge.destination))
		{
			status = GoalResults.completed;
			if (lastEdge)
			{
				owner.getSteering().moveToOff();
			}
		}
		else if (!owner.getSteering().isMoving() && !owner.isAttacking())
		{
			owner.getSteering().moveTo(edge.destination);
		}
		if (status == GoalResults.active && now() > timeLimit)
		{
			status = GoalResults.failed;
		}
		return status;
	}

	public override void terminate()
	{
		if (status != GoalResults.completed || lastEdge)
		{
			owner.getSteering().moveToOff();
		}
	}

	public override void render()
	{
		// A traverse goal owned by a path follower has no edge until the first edge is popped.
		if (edge != null)
			DebugUtils.drawLine(edge.source, edge.destination, Color.green, 0f);
	}
}
